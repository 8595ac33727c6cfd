/*
 * Holds an element's translation, scale, rotation and size as a plain value. The value can be
 * cloned, printed, tested for the untransformed state, and applied to a FrameworkElement through
 * Initialize.
 */
using System;
using System.Windows;
using Talsara.Animations.Core;

namespace Talsara.Animations.Animations
{
    public class TransformInfo
    {
        /// <summary>
        /// Scale and DynamicRenderAtScaleFactor start at 1 and ElementId at -1, and a null argument
        /// keeps that starting value. Rotation's parameter defaults to 0 rather than null, so
        /// Rotation is assigned 0 unless a value is given.
        /// </summary>
        public TransformInfo(Vector? position = null, double? scale = null, double? rotation = 0)
        {
            Scale = 1.0;
            DynamicRenderAtScaleFactor = 1.0;
            ElementId = -1;
            if (position != null) Position = position.Value;
            if (scale != null) Scale = scale.Value;
            if (rotation != null) Rotation = rotation.Value;
        }

        /// <summary>
        /// Runs the public constructor first, then overwrites its -1 id.
        /// </summary>
        internal TransformInfo(int elementId, Vector? position = null, double? scale = null, double? rotation = 0) : this(position, scale, rotation)
        {
            ElementId = elementId;
        }

        public int ElementId { get; private set; }
        public double DynamicRenderAtScaleFactor { get; set; }
        public bool EnableDynamicRenderAtScale { get; set; }
        public Vector Position { get; set; }
        public double Rotation { get; set; }
        public double Scale { get; set; }

        public Vector Size { get; set; }

        public bool IsDefault
        {
            get
            {
                // Comparing with double.Epsilon, the smallest positive double, makes these tests
                // effectively exact: a Scale of 1.0000001 is not default.
                return
                    Position == default(Vector) &&
                    Math.Abs(Scale - 1.0) < double.Epsilon &&
                    Math.Abs(Rotation) < double.Epsilon &&
                    Size == default(Vector) &&
                    !EnableDynamicRenderAtScale;
            }
        }

        public double X => Position.X;

        public double Y => Position.Y;

        public double Width => Size.X;

        public double Height => Size.Y;

        public TransformInfo Clone()
        {
            // ElementId is not copied, so a clone carries -1.
            return new TransformInfo { Position = Position, Scale = Scale, Rotation = Rotation, Size = Size, EnableDynamicRenderAtScale = EnableDynamicRenderAtScale, DynamicRenderAtScaleFactor = DynamicRenderAtScaleFactor };
        }

        public void Initialize(FrameworkElement element)
        {
            // Width and Height come from Size before this object is handed to
            // Animator.SetTransformInfo; a default Size gives a 0 by 0 element.
            element.Width = Size.X;
            element.Height = Size.Y;
            Animator.SetTransformInfo(element, this);
        }

        public override string ToString()
        {
            // E.g. position (1,2), scale 1, rotation 0 and size (3,4) print as
            // T=1,2;S=1;R=0;Dim[3,4].
            return $"T={X},{Y};S={Scale};R={Rotation}" + $";Dim[{Width},{Height}]";
        }
    }
}
