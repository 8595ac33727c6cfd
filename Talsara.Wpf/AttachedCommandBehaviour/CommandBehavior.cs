/*
 * Each element's BehaviorBindingCollection is created on the first GetBehaviors call. Storing it
 * runs OnBehaviorsChanged, which moves the CollectionChanged subscription from the old collection
 * to the new one and makes the element the owner of the collection and its items. Items added
 * later take the collection's owner, and removed items dispose their event binding.
 */
using System.Collections.Specialized;
using System.Windows;

namespace Talsara.Wpf.AttachedCommandBehaviour
{
    /// <summary>
    /// Attached front end: CommandBehavior.Behaviors holds the <see cref="BehaviorBinding"/>s of
    /// an element and makes the element their owner, which binds their events.
    /// </summary>
    public static class CommandBehavior
    {
        /// <summary>
        /// Private, with no setter method, so XAML reaches the collection only through GetBehaviors
        /// and adds to it.
        /// </summary>
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorBindingCollection), typeof(CommandBehavior), new PropertyMetadata(null, OnBehaviorsChanged));

        /// <summary>
        /// The element's collection, created on first access so XAML can add to it.
        /// </summary>
        public static BehaviorBindingCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorBindingCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorBindingCollection();
                // Storing it raises OnBehaviorsChanged, so the empty collection knows its owner
                // before any item is added.
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var oldBehaviors = e.OldValue as BehaviorBindingCollection;
            if (oldBehaviors != null)
                ((INotifyCollectionChanged)oldBehaviors).CollectionChanged -= OnCollectionChanged;

            var behaviors = e.NewValue as BehaviorBindingCollection;
            if (behaviors == null)
                return;

            // The collection keeps the element because OnCollectionChanged only receives the
            // collection as sender.
            behaviors.Owner = element;
            foreach (var behavior in behaviors)
                behavior.Owner = element;
            ((INotifyCollectionChanged)behaviors).CollectionChanged += OnCollectionChanged;
        }

        private static void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var behaviors = (BehaviorBindingCollection)sender;

            // Same test as in ResetEventBinding: only a bound, not yet disposed binding is
            // disposed.
            if (e.OldItems != null)
                foreach (BehaviorBinding behavior in e.OldItems)
                    if (behavior.Behavior.Owner != null && !behavior.Behavior.Disposed)
                        behavior.Behavior.Dispose();

            if (e.NewItems != null)
                foreach (BehaviorBinding behavior in e.NewItems)
                    behavior.Owner = behaviors.Owner;
        }
    }
}
