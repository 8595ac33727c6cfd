/*
 * Holds an optional position and size that TrayControl writes to the attached properties of the
 * child at the same index.
 */
namespace Talsara.Animations.Controls
{
    using System.Windows;

    public class TrayInstruction
    {
        public TrayInstruction(Vector newPosition, Size? newSize = null)
        {
            this.NewPosition = newPosition;
            this.NewSize = newSize;
        }

        /// <summary>
        /// A null value leaves the child's Position unchanged, but the constructor always sets one.
        /// </summary>
        public Vector? NewPosition { get; set; }

        public Size? NewSize { get; set; }
    }
}
