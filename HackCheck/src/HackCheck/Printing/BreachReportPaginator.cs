/*
 * Splits a mail view model's breaches into printable pages and renders each page as a header, a
 * stack of breaches and a page-number footer. The constructor fixes the page size, looks up the
 * three data templates in application resources, measures header and footer once, then runs
 * Paginate, which fills _pages greedily by each breach's measured height. GetPage later builds
 * fresh presenters for one page's breaches at the body size Paginate stored, so the breach list
 * must not change after construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MinoDor;

namespace HackCheck.Printing
{
    /// <summary>
    /// Custom DocumentPaginator for breach reports: 
    /// Header at top, breaches split to avoid cutting, footer at bottom.
    /// </summary>
    public sealed class BreachReportPaginator : DocumentPaginator
    {
        #region Constants

        private const double mmDip = 96.0 / 25.4; // 1 mm = 3.78 DIPs

        #endregion

        #region Fields

        /// <summary>
        /// Ten millimetres on every side, about 37.8 DIPs each.
        /// </summary>
        private readonly Thickness _pageMargins = new Thickness(10 * mmDip);
        private readonly double _headerHeight;
        private readonly double _footerHeight;

        private readonly HackCheck.ViewModel.ViewModels.MailViewModel _mailViewModel;
        private readonly DataTemplate _headerTemplate;
        private readonly DataTemplate _footerTemplate;
        private readonly DataTemplate _breachTemplate;

        /// <summary>
        /// One list per page, filled once by Paginate and indexed by zero-based page number in
        /// GetPage.
        /// </summary>
        private readonly List<List<HackCheck.ViewModel.ViewModels.BreachViewModel>> _pages = new List<List<HackCheck.ViewModel.ViewModels.BreachViewModel>>();
        private readonly Size _pageSize;
        private Size _bodySize;

        #endregion

        #region Properties

        /// <summary>
        /// A report with no breaches still yields one page, with its header and footer.
        /// </summary>
        public override bool IsPageCountValid => PageCount > 0;
        public override int PageCount { get; }
        public override Size PageSize
        {
            get => _pageSize;
            set => throw new System.NotSupportedException("PageSize is fixed");
        }
        public override IDocumentPaginatorSource Source => null;

        #endregion

        #region Constructor

        public BreachReportPaginator(HackCheck.ViewModel.ViewModels.MailViewModel mailViewModel, Size? pageSize = null)
        {
            // Default A4: 210 × 297 mm becomes about 793.7 × 1122.5 DIPs.
            _pageSize = pageSize ?? new Size(210 / 25.4 * 96, 297 / 25.4 * 96); // A4 @96dpi
            _mailViewModel = mailViewModel;

            _headerTemplate = Application.Current.FindResource("BreachReport.HeaderTemplate") as DataTemplate;
            _footerTemplate = Application.Current.FindResource("BreachReport.FooterTemplate") as DataTemplate;
            _breachTemplate = Application.Current.FindResource("BreachReport.BreachTemplate") as DataTemplate;

            // Measure header and footer once
            _headerHeight = MeasureHeight(_headerTemplate, _mailViewModel);
            // Page numbers are unknown before pagination, so the footer is measured with sample
            // text and assumed to keep that height on every page.
            _footerHeight = MeasureHeight(_footerTemplate, "1/1");

            // Must run last: it reads PageSize and both measured heights.
            PageCount = Paginate();
        }

        #endregion

        #region DocumentPaginator Overrides

        public override DocumentPage GetPage(int pageNumber)
        {
            // Body panel
            var bodyPanel = new StackPanel();
            // Throws for a page number outside 0 to PageCount − 1, since this indexes the list
            // directly.
            foreach (var breach in _pages[pageNumber])
            {
                var breachPresenter = CreatePresenter(_breachTemplate, breach, _bodySize);
                bodyPanel.Children.Add(breachPresenter);
            }

            var pageContainer = new PageContainer
            {
                Width = PageSize.Width,
                Height = PageSize.Height,
                Padding = _pageMargins,
                Style = Application.Current.FindResource(typeof(PageContainer)) as Style,
                Header = CreatePresenter(_headerTemplate, _mailViewModel),
                Footer = CreatePresenter(_footerTemplate, $"{pageNumber + 1}/{_pages.Count}"),
                Body = bodyPanel
            };

            // The container is never placed in a window, so its layout is run here by hand before
            // it is wrapped in the DocumentPage.
            pageContainer.Measure(PageSize);
            pageContainer.Arrange(new Rect(PageSize));
            pageContainer.UpdateLayout();
            return new DocumentPage(pageContainer, PageSize, new Rect(PageSize), new Rect(PageSize));
        }

        #endregion

        #region Helpers

        private int Paginate()
        {
            // With the A4 default, a 100 DIP header and a 30 DIP footer, this is 1122.5 − 100 − 30
            // − 37.8 − 37.8 ≈ 916.9 DIPs.
            double bodyHeight = PageSize.Height - _headerHeight - _footerHeight - _pageMargins.Top - _pageMargins.Bottom;
            _bodySize = new Size(PageSize.Width - _pageMargins.Left - _pageMargins.Right, bodyHeight);
            double currentHeight = 0;

            var currentPage = new List<HackCheck.ViewModel.ViewModels.BreachViewModel>();

            MinoDor.AbstractApplication.Log?.Info($"Paginating {_mailViewModel.Breaches.Count} breaches for {_mailViewModel.Email}...");
            foreach (var breach in _mailViewModel.Breaches)
            {
                var presenter = CreatePresenter(_breachTemplate, breach, _bodySize);
                // A missing breach template yields a null presenter and a height of 0, which puts
                // every breach on one page.
                double breachHeight = presenter?.DesiredSize.Height ?? 0;

                // If the breach doesn't fit on this page, start a new one
                if (currentHeight + breachHeight > bodyHeight && currentPage.Count > 0)
                {
                    // A page is closed only when it already holds a breach, so a breach taller
                    // than the body still gets a page of its own; with a 916.9 DIP body and
                    // heights 500, 400 and 300, the first two share a page (900) and 300 starts
                    // the second.
                    _pages.Add(currentPage);
                    currentPage = new List<HackCheck.ViewModel.ViewModels.BreachViewModel>();
                    currentHeight = 0;
                }

                currentPage.Add(breach);
                currentHeight += breachHeight;
            }

            // Add last page if there is any content, or as the only page of a report without breaches
            if (currentPage.Any() || !_pages.Any())
                _pages.Add(currentPage);

            MinoDor.AbstractApplication.Log?.Info($"Total pages calculated: {_pages.Count} for {_mailViewModel.Email}");
            return _pages.Count;
        }

        private FrameworkElement CreatePresenter(DataTemplate template, object data, Size? availableSize = null)
        {
            // Returning null lets callers treat a missing template or data as height 0.
            if (template == null || data == null) return null;

            ContentPresenter presenter = new ContentPresenter()
            {
                ContentTemplate = template,
                Content = data,
            };

            availableSize = availableSize ?? PageSize;
            // Measure uses the available size as its constraint, so Paginate's heights are taken
            // at the body width rather than the full page width.
            presenter.Measure(availableSize.Value);
            presenter.Arrange(new Rect(0, 0, availableSize.Value.Width, presenter.DesiredSize.Height));

            return presenter;
        }

        private double MeasureHeight(DataTemplate template, object data = null, Size? availableSize = null)
        {
            var presenter = CreatePresenter(template, data, availableSize);
            return presenter?.DesiredSize.Height ?? 0;
        }
        #endregion
    }
}
