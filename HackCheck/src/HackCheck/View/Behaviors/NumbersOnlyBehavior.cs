/*
 * Attached to a TextBox, it rejects any typed text chunk that contains a non-digit by marking the
 * preview text-input event as handled before the box receives it.
 */
using HackCheck.View.Controls;
using Microsoft.Xaml.Behaviors;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace HackCheck.View.Behaviors
{
    public class NumbersOnlyBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewTextInput += NumberValidationInput;
        }

        private void NumberValidationInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex(@"[^0-9]+");

            // A match means at least one character outside 0-9. For example, "5a" or "-" matches,
            // so Handled drops that whole chunk, while "42" passes.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
