// Stand-in for System.Windows.Interactivity's BehaviorCollection: the behaviors of one element, attached as they are added.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            item.Attach(owner);
            base.InsertItem(index, item);
        }
    }
}
