/*
 * A freezable collection of BehaviorBinding items with an Owner property that this class only
 * stores.
 */
using System.Windows;

namespace Talsara.Wpf.AttachedCommandBehaviour
{
    public class BehaviorBindingCollection : FreezableCollection<BehaviorBinding>
    {
        public DependencyObject Owner { get; set; }

        public BehaviorBindingCollection()
            :base()
        { }
    }
}
