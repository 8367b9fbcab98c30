/*
 * Shows a two-state toggle whose eight looks (foreground, background, border and dot, each
 * unchecked and checked) are set through dependency properties and shown through eight computed
 * brush properties. The brush callbacks store each value in a private field through the computed
 * setters. Those setters, and any change to Inverted, PreferredValue, IsUserPreferredValue or the
 * user-preferred brushes, raise PropertyChanged for all eight computed brushes. The computed
 * getters use those flags to choose between the two stored sides and the user-preferred brushes.
 * Mouse presses on the named Button run Command unless Processing is true, and Processing also
 * switches the Button's visual state.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace HackCheck.View.Controls
{
    public partial class ToggleButtonUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The eight computed brushes are plain CLR properties, so bindings to them refresh only
        /// through this event, not through dependency-property change tracking.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These are the backing stores for the computed brushes. The unchecked fields take
        /// Foreground, DotBrush, Background and BorderBrush, and the checked fields take the
        /// ...Checked values, but the computed getters decide which side shows which field.
        /// </summary>
        Brush _uncheckedForegroundBrush;
        Brush _uncheckedDotBrush;
        Brush _uncheckedBackgroundBrush;
        Brush _uncheckedBorderBrush;
        Brush _checkedForegroundBrush;
        Brush _checkedDotBrush;
        Brush _checkedBackgroundBrush;
        Brush _checkedBorderBrush;

        /// <summary>
        /// Foreground, Background, BorderBrush and DotBrush fill the unchecked slots through their
        /// callbacks. A callback fires only on an actual change, so the constructor copies the
        /// defaults into the fields.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.Black,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetForegroundCallback));

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.White,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetBackgroundCallback));

        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.Black,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetBorderBrushCallback));

        public static readonly DependencyProperty DotBrushProperty =
            DependencyProperty.Register("DotBrush", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.White,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetDotBrushCallback));

        /// <summary>
        /// The four ...Checked properties feed the checked fields through their own callbacks, in
        /// the same way that the four plain brushes feed the unchecked fields.
        /// </summary>
        public static readonly DependencyProperty ForegroundCheckedProperty =
            DependencyProperty.Register("ForegroundChecked", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.Black,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetForegroundCheckedCallback));

        public static readonly DependencyProperty BackgroundCheckedProperty =
            DependencyProperty.Register("BackgroundChecked", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.White,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetBackgroundCheckedCallback));

        public static readonly DependencyProperty BorderBrushCheckedProperty =
            DependencyProperty.Register("BorderBrushChecked", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.Black,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetBorderBrushCheckedCallback));

        public static readonly DependencyProperty DotBrushCheckedProperty =
            DependencyProperty.Register("DotBrushChecked", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.White,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetDotBrushCheckedCallback));

        /// <summary>
        /// Defaults to yellow and is not copied into a field: the border getters read it directly,
        /// so refreshing the computed brushes through ReloadColorsCallback is all that a change
        /// needs.
        /// </summary>
        public static readonly DependencyProperty UserPreferredBorderBrushProperty =
            DependencyProperty.Register("UserPreferredBorderBrush", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.Yellow,
                    FrameworkPropertyMetadataOptions.AffectsRender, ReloadColorsCallback));

        /// <summary>
        /// Returned by the computed background brushes (and UserPreferredBorderBrush by the border
        /// brushes) on the side matching
        /// PreferredValue while IsUserPreferredValue is true. Its callback, like the border brush's,
        /// refreshes those brushes when it changes later.
        /// </summary>
        public static readonly DependencyProperty UserPreferredBackgroundProperty =
            DependencyProperty.Register("UserPreferredBackground", typeof(Brush),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(Brushes.Yellow,
                    FrameworkPropertyMetadataOptions.AffectsRender, ReloadColorsCallback));

        /// <summary>
        /// Registered without a callback because no computed brush reads IsChecked, so checking or
        /// unchecking raises no PropertyChanged here.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Its own bool registration, defaulting to true and without a callback; nothing in this
        /// class's code reads it.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Swaps the two foreground sides; when it is true, the dot, background and border getters
        /// return their unchecked fields unless a user-preferred override applies.
        /// </summary>
        public static readonly DependencyProperty InvertedProperty =
            DependencyProperty.Register("Inverted", typeof(bool),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender, ReloadColorsCallback));

        /// <summary>
        /// While true, mouse presses do not execute Command. Its callback switches the visual
        /// state, also when a binding or style sets it.
        /// </summary>
        public static readonly DependencyProperty ProcessingProperty =
            DependencyProperty.Register("Processing", typeof(bool),
                typeof(ToggleButtonUserControl),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender, SetProcessingCallback));

        /// <summary>
        /// Executed from Button_PreviewMouseDown with CommandParameter; there is no
        /// CanExecuteChanged subscription, so CanExecute is queried only at each press.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand),
                typeof(ToggleButtonUserControl));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object),
                typeof(ToggleButtonUserControl));

        /// <summary>
        /// Chooses which side (true means checked, false means unchecked) gets the checked dot,
        /// background and border fields and, with IsUserPreferredValue, the user-preferred brushes.
        /// The default of true keeps the checked look on the checked side.
        /// </summary>
        public static readonly DependencyProperty PreferredValueProperty =
            DependencyProperty.Register("PreferredValue",
                typeof(bool),
                typeof(ToggleButtonUserControl),
                new PropertyMetadata(true, ReloadColorsCallback));

        /// <summary>
        /// When true, the side matching PreferredValue shows UserPreferredBackground and
        /// UserPreferredBorderBrush instead of its stored background and border; the dot and
        /// foreground are not affected.
        /// </summary>
        public static readonly DependencyProperty IsUserPreferredValueProperty =
            DependencyProperty.Register("IsUserPreferredValue",
                typeof(bool), typeof(ToggleButtonUserControl),
                new PropertyMetadata(false, ReloadColorsCallback));

        /// <summary>
        /// Each callback writes through the computed property's setter, which stores the field and
        /// raises PropertyChanged for every computed brush, as the other side may read that field.
        /// </summary>
        static void SetForegroundCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).UncheckedForegroundBrush = e.NewValue as Brush;

        static void SetBackgroundCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).UncheckedBackgroundBrush = e.NewValue as Brush;

        static void SetBorderBrushCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).UncheckedBorderBrush = e.NewValue as Brush;

        static void SetDotBrushCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).UncheckedDotBrush = e.NewValue as Brush;

        /// <summary>
        /// These set the Checked computed properties, so a value lands in a checked field no matter
        /// which side ends up displaying it.
        /// </summary>
        static void SetForegroundCheckedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).CheckedForegroundBrush = e.NewValue as Brush;

        static void SetBackgroundCheckedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).CheckedBackgroundBrush = e.NewValue as Brush;

        static void SetBorderBrushCheckedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).CheckedBorderBrush = e.NewValue as Brush;

        static void SetDotBrushCheckedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as ToggleButtonUserControl).CheckedDotBrush = e.NewValue as Brush;

        /// <summary>
        /// Moves the named Button to the "Processing" or "Idle" visual state without transitions;
        /// the bool cast holds because Processing is registered as bool.
        /// </summary>
        static void SetProcessingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VisualStateManager.GoToState((d as ToggleButtonUserControl).Button, (bool)e.NewValue ? "Processing" : "Idle", false);
        }

        public ToggleButtonUserControl()
        {
            // The brushes left at their defaults get no callback, so their defaults are copied here.
            _uncheckedForegroundBrush = Foreground;
            _uncheckedDotBrush = DotBrush;
            _uncheckedBackgroundBrush = Background;
            _uncheckedBorderBrush = BorderBrush;
            _checkedForegroundBrush = ForegroundChecked;
            _checkedDotBrush = DotBrushChecked;
            _checkedBackgroundBrush = BackgroundChecked;
            _checkedBorderBrush = BorderBrushChecked;
            InitializeComponent();
            // InitializeComponent assigns the named Button field, so this subscription has to come
            // after that call.
            Button.PreviewMouseDown += Button_PreviewMouseDown;
        }

        /// <summary>
        /// Runs when any mouse button is pressed, before the Button handles it, and leaves
        /// e.Handled unset so the Button still gets the event; IsChecked is not changed here. For
        /// example, with Command set, CanExecute true and Processing false, it calls
        /// Execute(CommandParameter); if Processing is true, nothing runs.
        /// </summary>
        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Command != null && Command.CanExecute(CommandParameter) && !Processing)
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Stores IsChecked as a local value, which replaces a one-way binding on it; no brush
        /// refresh follows, because no computed brush reads IsChecked.
        /// </summary>
        public void Toggle(bool toggle)
        {
            IsChecked = toggle;
        }

        /// <summary>
        /// Shared by the flags and user-preferred brushes that the getters read directly, so
        /// re-announcing the computed brushes is enough.
        /// </summary>
        static void ReloadColorsCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToggleButtonUserControl).ReloadColors();
        }

        /// <summary>
        /// Announces all eight at once because each getter reads several inputs, including the
        /// other side's field. For example, with Inverted false and PreferredValue false, setting
        /// BackgroundChecked changes UncheckedBackgroundBrush, not CheckedBackgroundBrush.
        /// </summary>
        void ReloadColors()
        {
            OnPropertyChanged(nameof(UncheckedForegroundBrush));
            OnPropertyChanged(nameof(UncheckedDotBrush));
            OnPropertyChanged(nameof(UncheckedBackgroundBrush));
            OnPropertyChanged(nameof(UncheckedBorderBrush));
            OnPropertyChanged(nameof(CheckedForegroundBrush));
            OnPropertyChanged(nameof(CheckedDotBrush));
            OnPropertyChanged(nameof(CheckedBackgroundBrush));
            OnPropertyChanged(nameof(CheckedBorderBrush));
        }

        /// <summary>
        /// Foreground, Background, BorderBrush and IsEnabled re-declare members that Control or
        /// UIElement already have, so code holding a Control or UIElement reference reaches the
        /// inherited properties, not these registrations.
        /// </summary>
        [Category("Brush")]
        [Browsable(true)]
        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush DotBrush
        {
            get { return (Brush)GetValue(DotBrushProperty); }
            set { SetValue(DotBrushProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush ForegroundChecked
        {
            get { return (Brush)GetValue(ForegroundCheckedProperty); }
            set { SetValue(ForegroundCheckedProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush BackgroundChecked
        {
            get { return (Brush)GetValue(BackgroundCheckedProperty); }
            set { SetValue(BackgroundCheckedProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush BorderBrushChecked
        {
            get { return (Brush)GetValue(BorderBrushCheckedProperty); }
            set { SetValue(BorderBrushCheckedProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush DotBrushChecked
        {
            get { return (Brush)GetValue(DotBrushCheckedProperty); }
            set { SetValue(DotBrushCheckedProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush UserPreferredBorderBrush
        {
            get { return (Brush)GetValue(UserPreferredBorderBrushProperty); }
            set { SetValue(UserPreferredBorderBrushProperty, value); }
        }

        [Category("Brush")]
        [Browsable(true)]
        public Brush UserPreferredBackground
        {
            get { return (Brush)GetValue(UserPreferredBackgroundProperty); }
            set { SetValue(UserPreferredBackgroundProperty, value); }
        }

        [Category("Common")]
        [Browsable(true)]
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        [Category("Common")]
        [Browsable(true)]
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        [Category("ToggleButtonUserControl")]
        [Browsable(true)]
        public bool Inverted
        {
            get { return (bool)GetValue(InvertedProperty); }
            set { SetValue(InvertedProperty, value); }
        }

        [Category("ToggleButtonUserControl")]
        [Browsable(true)]
        public bool Processing
        {
            get { return (bool)GetValue(ProcessingProperty); }
            set
            {
                SetValue(ProcessingProperty, value);
            }
        }

        [Category("Common")]
        [Browsable(true)]
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        [Category("Common")]
        [Browsable(true)]
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        [Category("ToggleButtonUserControl")]
        [Browsable(true)]
        public bool PreferredValue
        {
            get { return (bool)GetValue(PreferredValueProperty); }
            set
            {
                SetValue(PreferredValueProperty, value);
            }
        }

        [Category("ToggleButtonUserControl")]
        [Browsable(true)]
        public bool IsUserPreferredValue
        {
            get { return (bool)GetValue(IsUserPreferredValueProperty); }
            set { SetValue(IsUserPreferredValueProperty, value); }
        }

        /// <summary>
        /// The foreground follows Inverted alone: false shows the Foreground value here and true
        /// shows ForegroundChecked, whatever PreferredValue is.
        /// </summary>
        public Brush UncheckedForegroundBrush
        {
            get => Inverted ? _checkedForegroundBrush : _uncheckedForegroundBrush;
            set { _uncheckedForegroundBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// Shows the checked dot field only when both Inverted and PreferredValue are false, and
        /// the unchecked field otherwise, so with Inverted true both dot sides return the same
        /// brush.
        /// </summary>
        public Brush UncheckedDotBrush
        {
            get => (!Inverted && !PreferredValue) ? _checkedDotBrush : _uncheckedDotBrush;
            set { _uncheckedDotBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// The user-preferred override is checked first and applies to this side only when
        /// PreferredValue is false. For example, with PreferredValue false and IsUserPreferredValue
        /// true, this returns UserPreferredBackground whatever Inverted is.
        /// </summary>
        public Brush UncheckedBackgroundBrush
        {
            get
            {
                if (!PreferredValue && IsUserPreferredValue)
                    return UserPreferredBackground;
                return (!Inverted && !PreferredValue) ? _checkedBackgroundBrush : _uncheckedBackgroundBrush;
            }
            set { _uncheckedBackgroundBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// Uses the same selection as the background getter, with UserPreferredBorderBrush as the
        /// override.
        /// </summary>
        public Brush UncheckedBorderBrush
        {
            get
            {
                if (!PreferredValue && IsUserPreferredValue)
                    return UserPreferredBorderBrush;
                return (!Inverted && !PreferredValue) ? _checkedBorderBrush : _uncheckedBorderBrush;
            }
            set { _uncheckedBorderBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// Reads the opposite fields to UncheckedForegroundBrush, so Inverted simply swaps the two
        /// foreground sides.
        /// </summary>
        public Brush CheckedForegroundBrush
        {
            get => Inverted ? _uncheckedForegroundBrush : _checkedForegroundBrush;
            set { _checkedForegroundBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// With Inverted false, PreferredValue true gives this side the checked dot field and the
        /// unchecked side the unchecked field; PreferredValue false swaps them.
        /// </summary>
        public Brush CheckedDotBrush
        {
            get => (!Inverted && PreferredValue) ? _checkedDotBrush : _uncheckedDotBrush;
            set { _checkedDotBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// Here the override applies only when PreferredValue is true, so at most one side shows
        /// UserPreferredBackground at a time.
        /// </summary>
        public Brush CheckedBackgroundBrush
        {
            get
            {
                if (PreferredValue && IsUserPreferredValue)
                    return UserPreferredBackground;
                return (!Inverted && PreferredValue) ? _checkedBackgroundBrush : _uncheckedBackgroundBrush;
            }
            set { _checkedBackgroundBrush = value; ReloadColors(); }
        }

        /// <summary>
        /// Uses the same selection as CheckedBackgroundBrush, with UserPreferredBorderBrush as the
        /// override.
        /// </summary>
        public Brush CheckedBorderBrush
        {
            get
            {
                if (PreferredValue && IsUserPreferredValue)
                    return UserPreferredBorderBrush;
                return (!Inverted && PreferredValue) ? _checkedBorderBrush : _uncheckedBorderBrush;
            }
            set { _checkedBorderBrush = value; ReloadColors(); }
        }
    }
}
