// Stand-in for System.Windows.Interactivity's Interaction: the attached collection of an element's behaviors (XAML: <i:Interaction.Behaviors>).
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so that XAML reaches the collection through GetBehaviors.
        private static readonly DependencyProperty ShadowBehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// The element's behaviors, created empty on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(ShadowBehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
