// Stand-in for System.Windows.Interactivity's Behavior and Behavior<T>: an object attached to one element, told when it is attached (the project never detaches one).
namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        internal Behavior()
        {
        }

        internal DependencyObject AssociatedElement { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal void Attach(DependencyObject element)
        {
            AssociatedElement = element;
            OnAttached();
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject
        {
            get { return (T)AssociatedElement; }
        }
    }
}
