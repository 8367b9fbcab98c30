/*
 * Message-box content that shows a headline and a body text, both held in bindable dependency
 * properties, and reports a single OK result to its host through the IAbMessageBoxResultCommand
 * ButtonClicked event when its button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;

namespace AccountAlarm.View.Controls.MessageBoxControl
{
    /// <summary>
    /// Interaction logic for WrongEmailControl.xaml
    /// </summary>
    public partial class WrongEmailControl : UserControl, IAbMessageBoxResultCommand
    {
        /// <summary>
        /// Registered under the same lowercase names as the CLR properties, with an empty string as
        /// default so bindings show nothing until a value is set.
        /// </summary>
        public static readonly DependencyProperty uiTextProperty =
            DependencyProperty.Register("uiText", typeof(string), typeof(WrongEmailControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty uiTextHeadlineProperty =
            DependencyProperty.Register("uiTextHeadline", typeof(string), typeof(WrongEmailControl), new PropertyMetadata(string.Empty));

        public string uiText
        {
            get { return (string)GetValue(uiTextProperty); }
            set { SetValue(uiTextProperty, value); }
        }

        public event ButtonClicked ButtonClicked;

        public string uiTextHeadline
        {
            get { return (string)GetValue(uiTextHeadlineProperty); }
            set { SetValue(uiTextHeadlineProperty, value); }
        }

        public WrongEmailControl()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Assigns through the CLR setters, so both texts go into the dependency properties and
        /// replace the empty defaults.
        /// </summary>
        public WrongEmailControl(string uiText, string uiTextHeadline)
        {
            InitializeComponent();
            this.uiText = uiText;
            this.uiTextHeadline = uiTextHeadline;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing.
            ButtonClicked?.Invoke(MessageBoxResult.OK);
        }
    }
}
