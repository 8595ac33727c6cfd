/*
 * Maps a slide direction to the offset, one control width or height long, at which the incoming
 * control waits beside the visible one. Both sliding presenters add this offset to their center
 * for the incoming control and subtract it for where the outgoing one ends.
 */
using System.Windows;

namespace Talsara.Animations.Controls
{
    internal class PositionHelper
    {
        #region Constants and Fields

        /// <summary>
        /// Duration in milliseconds of the repositioning moves, as opposed to the slides
        /// themselves.
        /// </summary>
        public const int ANIMATION_TIME = 100;

        #endregion

        #region Functions

        /// <summary>
        /// Gives a unit vector toward the waiting side, which is opposite the slide, so Left waits
        /// to the right. Any value not listed, such as None, gives the zero vector.
        /// </summary>
        private static Vector GetRelativeVectorForOffScreenControl(SlideDirection direction)
        {
            switch (direction)
            {
                case SlideDirection.Left:
                    return new Vector(1, 0);
                case SlideDirection.Right:
                    return new Vector(-1, 0);
                case SlideDirection.Up:
                    return new Vector(0, 1);
                case SlideDirection.Down:
                    return new Vector(0, -1);
                default:
                    return default(Vector);
            }
        }

        /// <summary>
        /// Scales X by the width and Y by the height. For example, Up with a 400 by 300 control
        /// gives (0, 300), below the control, since y grows downward in WPF.
        /// </summary>
        internal static Vector GetAbsoluteVectorForOffScreenControl(SlideDirection direction, double controlWidth, double controlHeight)
        {
            Vector relativeVectorForOffScreenControl = GetRelativeVectorForOffScreenControl(direction);
            return new Vector(relativeVectorForOffScreenControl.X * controlWidth, relativeVectorForOffScreenControl.Y * controlHeight);
        }

        #endregion
    }
}
