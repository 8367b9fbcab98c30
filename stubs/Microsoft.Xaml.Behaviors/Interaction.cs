// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the attached Interaction.Behaviors
// collection, reachable in XAML as xmlns:i="http://schemas.microsoft.com/xaml/behaviors".
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so that XAML adds to the collection of GetBehaviors
        // instead of setting the property.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The behaviors of the element, created on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }
}
