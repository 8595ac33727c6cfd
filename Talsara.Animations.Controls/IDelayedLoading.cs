namespace Talsara.Animations.Controls
{
    /// <summary>
    ///     More controls need a way to understand when they can start animations inside
    ///     {@link Loaded} event because can start animations on startup.
    /// </summary>
    public interface IDelayedLoading
    {
        /// <summary>
        ///     Takes the place usually performed by FrameworkElement.Loaded event handler.
        /// </summary>
        void Loaded();

        /// <summary>
        ///    Takes the place usually performed by FrameworkElement.Unloaded event handler.
        /// </summary>
        void Unloaded();
    }

    /// <summary>
    /// Directions a slide can take. None is the value for no direction.
    /// </summary>
    public enum SlideDirection
    {
        None, 

        Left, 

        Right, 

        Up, 

        Down
    }
}
