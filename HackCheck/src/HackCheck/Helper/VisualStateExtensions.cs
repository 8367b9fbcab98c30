using System.Collections;
using System.Windows;

namespace HackCheck.Helper
{
    /// <summary>
    /// Attached properties to load visual state groups from a template, extended with a property for the width over x, since in .net6 and newer this function is missing
    /// </summary>
    public class VisualStateExtensions : DependencyObject
    {
        //Register the dependency properties to be used in the .xaml
        public static readonly DependencyProperty VisualStateGroupTemplateProperty
                = DependencyProperty.RegisterAttached("VisualStateGroupTemplate",
                                                      typeof(DataTemplate),
                                                      typeof(VisualStateExtensions),
                                                      new PropertyMetadata(null));

        /// <summary>
        /// Each assignment runs VisualStateFromTemplateChanged, which swaps the element's visual
        /// state groups for the template's.
        /// </summary>
        public static readonly DependencyProperty VisualStateFromTemplateProperty =
                            DependencyProperty.RegisterAttached("VisualStateFromTemplate",
                                                               typeof(DataTemplate),
                                                               typeof(VisualStateExtensions),
                                                               new PropertyMetadata(null, VisualStateFromTemplateChanged));

        //Set the template to a specific element
        public static void SetVisualStateGroupTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateGroupTemplateProperty, value);
        }

        //Get the template from a specific element
        public static DataTemplate GetVisualStateGroupTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateGroupTemplateProperty);
        }

        /// <summary>
        /// Reads VisualStateGroupTemplateProperty, so it returns the same value as
        /// GetVisualStateGroupTemplate.
        /// </summary>
        public static DataTemplate GetOverWidth(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateGroupTemplateProperty);
        }

        public static void SetVisualStateFromTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(VisualStateFromTemplateProperty, value);
        }

        public static DataTemplate GetVisualStateFromTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(VisualStateFromTemplateProperty);
        }

        //Check for changes on visual states
        private static void VisualStateFromTemplateChanged(DependencyObject d,
                                                           DependencyPropertyChangedEventArgs e)
        {
            // If the dependency object is a FrameworkElement
            if (d is FrameworkElement)
            {
                // Get the visual states
                IList? visualStatesGroup = VisualStateManager.GetVisualStateGroups(d as FrameworkElement);

                // If the visual states are not null and a template is set (a cleared template keeps them)
                if (visualStatesGroup != null && e.NewValue != null)
                {
                    // Get the new visual states from a new dependency object
                    DependencyObject newDependencyObject = ((DataTemplate)e.NewValue).LoadContent();
                    // LoadContent builds a new instance of the template's root, and the groups are
                    // taken from that instance.
                    IList? newVisualStateGroupCollection = VisualStateManager.GetVisualStateGroups(newDependencyObject as FrameworkElement);

                    // If the new visual states are not null, remove existing visual states and add the new visual states
                    if (newVisualStateGroupCollection != null && newVisualStateGroupCollection.Count > 0)
                    {
                        // Groups are cleared only when the template brings at least one group. An
                        // empty template leaves the current groups in place.
                        visualStatesGroup.Clear();
                        foreach (var temp in newVisualStateGroupCollection)
                        {
                            // The groups from the loaded content go into the target element's
                            // collection. The layout is updated afterwards even if nothing was
                            // replaced.
                            visualStatesGroup.Add(temp);
                        }
                    }
                }

                // Update the layout
                (d as FrameworkElement).UpdateLayout();
            }
        }
    }
}
