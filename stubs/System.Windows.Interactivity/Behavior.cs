// Stand-in for System.Windows.Interactivity's Behavior and Behavior<T>: an object attached to one element, told when it is attached and detached.
namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        internal DependencyObject AssociatedElement { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// Attaches the behavior to the element; a behavior belongs to one element at a time, of its associated type.
        /// </summary>
        internal void Attach(DependencyObject element)
        {
            if (element == AssociatedElement)
            {
                return;
            }
            if (AssociatedElement != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            if (!associatedType.IsInstanceOfType(element))
            {
                throw new InvalidOperationException($"The behavior can only be attached to a {associatedType.Name}.");
            }

            AssociatedElement = element;
            OnAttached();
        }

        internal void Detach()
        {
            if (AssociatedElement == null)
            {
                return;
            }

            OnDetaching();
            AssociatedElement = null;
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedElement; }
        }
    }
}
