/*
 * Lays out one printed page as three content slots, header, body and footer, held in object-typed
 * dependency properties. The control defines no visuals itself; its appearance comes from a style
 * looked up by its type, which BreachReportPaginator also assigns explicitly.
 */
using System.Windows;
using System.Windows.Controls;

namespace HackCheck.Printing
{
    public sealed class PageContainer : Control
    {
        /// <summary>
        /// Each slot defaults to null and is flagged AffectsMeasure and AffectsRender, so new
        /// content after layout triggers a fresh measure and redraw.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(
                "Header",
                typeof(object),
                typeof(PageContainer),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender
                )
            );

        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.Register(
                "Body",
                typeof(object),
                typeof(PageContainer),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender
                )
            );

        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register(
                "Footer",
                typeof(object),
                typeof(PageContainer),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender
                )
            );

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public object Body
        {
            get => GetValue(BodyProperty);
            set => SetValue(BodyProperty, value);
        }

        public object Footer
        {
            get => GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }

        static PageContainer()
        {
            // Pointing the default style key at this type makes WPF look for a style keyed by
            // PageContainer; without one the control has no template and shows nothing.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PageContainer),
                new FrameworkPropertyMetadata(typeof(PageContainer))
            );
        }
    }
}
