// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): the behaviors of one element, attached to
// it as they are added and detached as they are removed.
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _associatedObject;

        internal BehaviorCollection(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(_associatedObject);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(_associatedObject);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }
}
