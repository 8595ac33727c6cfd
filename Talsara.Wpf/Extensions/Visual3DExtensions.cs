using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Talsara.Extensions;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Visual3D"/>
	/// </summary>
	/// <remarks>They **officially** don't work with <see cref="Viewport3D"/> due to **DEP_NOT_SUPPORTED_EXCEPTION** bugs. Take a look at <see cref="Model3DExtensions"/> then. </remarks>
	/// <see cref="Visual3D"/>
	/// <see cref="Rect3D"/>
	/// <see cref="Viewport3D"/>
	/// <see cref="Model3DExtensions"/>
	/// <see cref="Rect3DExtensions"/>
	public static class Visual3DExtensions
	{
		#region Single visual

		/// <summary>
		/// Moves the specified visual along the specified vector
		/// </summary>
		/// <param name="visual">The visual to be moved.</param>
		/// <param name="vector">The vector.</param>
		/// <returns>The visual itself.</returns>
		public static Visual3D Move(this Visual3D visual, Vector3D vector)
		{
			if (visual == null)
			{
				throw new ArgumentNullException("visual");
			}

			// Same composition as Model3DExtensions.Move: existing transform first, then the
			// translation, flattened into one matrix.
			if (visual.Transform == null)
			{
				visual.Transform = new TranslateTransform3D(vector);
			}
			else
			{
				var group = new Transform3DGroup();
				group.Children.Add(visual.Transform);
				group.Children.Add(new TranslateTransform3D(vector));
				var matrix = new MatrixTransform3D(group.Value);
				visual.Transform = matrix;
			}
			return visual;
		}

		/// <summary>
		/// Rotates the specified visual around it's center point.
		/// </summary>
		/// <param name="visual">The visual.</param>
		/// <param name="angleRoll">The roll angle.</param>
		/// <param name="angleYaw">The yaw angle.</param>
		/// <param name="anglePitch">The pitch angle.</param>
		/// <returns>The visual itself.</returns>
		public static Visual3D RotateAround(this Visual3D visual, double angleRoll, double angleYaw, double anglePitch)
		{
			if (visual == null)
			{
				throw new ArgumentNullException("visual");
			}

			// Clamp the angles on 360 degrees
			angleRoll = angleRoll % 360;
			angleYaw = angleYaw % 360;
			anglePitch = anglePitch % 360;

			// Create the original transform
			Transform3D originalTransform = visual.Transform ?? new TranslateTransform3D();

			// Calculate the rotation center
			Rect3D bounds = visual.GetBounds();
			Vector3D location = (Vector3D)bounds.Location;
			Vector3D size = (Vector3D)bounds.Size;
			Vector3D center = location + (size / 2);

			// Create the rotate transform list (roll > yaw > pitch)
			var transforms = new List<RotateTransform3D>();

			// Create the roll
			if (Math.Abs(angleRoll) > Double.Epsilon)
			{
				transforms.Add(new RotateTransform3D(
					new AxisAngleRotation3D(new Vector3D(1, 0, 0), angleRoll))
				{
					CenterX = center.X,
					CenterY = center.Y,
					CenterZ = center.Z
				});
			}

			// Create the yaw
			if (Math.Abs(angleYaw) > Double.Epsilon)
			{
				transforms.Add(new RotateTransform3D(
					new AxisAngleRotation3D(new Vector3D(0, 1, 0), angleYaw))
				{
					CenterX = center.X,
					CenterY = center.Y,
					CenterZ = center.Z
				});
			}

			// Create the pitch
			if (Math.Abs(anglePitch) > Double.Epsilon)
			{
				transforms.Add(new RotateTransform3D(
					 new AxisAngleRotation3D(new Vector3D(0, 0, 1), anglePitch))
				{
					CenterX = center.X,
					CenterY = center.Y,
					CenterZ = center.Z
				});
			}

			// Fix the transforms
			if (transforms.Empty())
			{
				return visual;
			}

			// Create the group
			var group = new Transform3DGroup();
			if (originalTransform != null) group.Children.Add(originalTransform);
			group.Children.AddRange(transforms);
			var matrix = new MatrixTransform3D(group.Value);
			visual.Transform = matrix;
			return visual;
		}

		/// <summary>
		/// Rotates the specified visual around it's x-axis
		/// </summary>
		/// <param name="visual">The visual to be rotated.</param>
		/// <param name="angle">The angle to rotate.</param>
		/// <returns>The visual itself.</returns>
		public static Visual3D RotateAroundXAxis(this Visual3D visual, double angle)
		{
			return Rotate(visual, new AxisAngleRotation3D(new Vector3D(1, 0, 0), angle));
		}

		/// <summary>
		/// Rotates the specified visual around it's y-axis
		/// </summary>
		/// <param name="visual">The visual to be rotated.</param>
		/// <param name="angle">The angle to rotate.</param>
		/// <returns>The visual itself.</returns>
		public static Visual3D RotateAroundYAxis(this Visual3D visual, double angle)
		{
			return Rotate(visual, new AxisAngleRotation3D(new Vector3D(0, 1, 0), angle));
		}

		/// <summary>
		/// Rotates the specified visual around it's z-axis
		/// </summary>
		/// <param name="visual">The visual to be rotated.</param>
		/// <param name="angle">The angle to rotate.</param>
		/// <returns>The visual itself.</returns>
		public static Visual3D RotateAroundZAxis(this Visual3D visual, double angle)
		{
			return Rotate(visual, new AxisAngleRotation3D(new Vector3D(0, 0, 1), angle));
		}

		/// <summary>
		/// Moves the visual's origin point to 0,0,0.
		/// </summary>
		/// <param name="visual">The visual to be zeroed.</param>
		/// <returns>The visual itself.</returns>
		/// <remarks>Use Move as an alternate method to achieve this.</remarks>
		/// <seealso cref="Move(Visual3D, Vector3D)"/>
		public static Visual3D Zero(this Visual3D visual)
		{
			if (visual == null)
			{
				throw new ArgumentNullException("visual");
			}
			// GetBounds already includes the current transform, so adding the negated corner after
			// it brings the transformed minimum corner to the origin.
			Rect3D bounds = visual.GetBounds();
			var vector = (Vector3D)bounds.Location;
			vector.Negate();

			var move = new TranslateTransform3D(vector);

			if (visual.Transform == null)
			{
				visual.Transform = move;
			}
			else
			{
				var group = new Transform3DGroup();
				group.Children.Add(visual.Transform);
				group.Children.Add(move);
				var matrix = new MatrixTransform3D(group.Value);
				visual.Transform = matrix;
			}
			return visual;
		}

		/// <summary>
		/// Gets the encompassing bounds of this visual.
		/// </summary>
		/// <param name="visual">The visual.</param>
		/// <returns>The shape of the rectangle.</returns>
		public static Rect3D GetBounds(this Visual3D visual)
		{
			if (visual == null)
			{
				throw new ArgumentNullException("visual");
			}
			// Descendant bounds are in the visual's own space; applying its Transform maps them to
			// the parent space.
			Rect3D bounds = VisualTreeHelper.GetDescendantBounds(visual);
			if (visual.Transform == null)
			{
				return bounds;
			}
			return visual.Transform.TransformBounds(bounds);
		}

		#endregion Single visual

		#region Private methods

		private static Visual3D Rotate(this Visual3D visual, AxisAngleRotation3D rotation)
		{
			if (visual == null)
			{
				throw new ArgumentNullException("visual");
			}

			Rect3D bounds = visual.GetBounds();
			// Pivot is the centre of the transformed bounds. The rotation is appended after the
			// existing transform so the visual turns in place.
			Vector3D center = (Vector3D)bounds.Location + (Vector3D)bounds.Size / 2;
			var rotate = new RotateTransform3D(rotation)
			{
				CenterX = center.X,
				CenterY = center.Y,
				CenterZ = center.Z
			};
			if (visual.Transform == null)
			{
				visual.Transform = rotate;
			}
			else
			{
				var group = new Transform3DGroup();
				group.Children.Add(visual.Transform);
				group.Children.Add(rotate);
				var matrix = new MatrixTransform3D(group.Value);
				visual.Transform = matrix;
			}
			return visual;
		}

		#endregion Private methods

		#region Public properties

		/// <summary>
		/// Gets a function to roll visuals.
		/// </summary>
		/// <param name="degrees">The degrees to roll.</param>
		/// <returns>A <see cref="Func{T,T}"/></returns>
		public static Func<Visual3D, Visual3D> Roll(double degrees)
		{
			// The degrees value is captured by the lambda; each call of the returned function
			// rotates by the same amount again.
			return v => v.RotateAroundXAxis(degrees);
		}

		/// <summary>
		/// Gets a function to yaw visuals.
		/// </summary>
		/// <param name="degrees">The degrees to roll.</param>
		/// <returns>A <see cref="Func{T,T}"/></returns>
		public static Func<Visual3D, Visual3D> Yaw(double degrees)
		{
			return v => v.RotateAroundYAxis(degrees);
		}

		/// <summary>
		/// Gets a function to pitch visuals.
		/// </summary>
		/// <param name="degrees">The degrees to roll.</param>
		/// <returns>A <see cref="Func{T,T}"/></returns>
		public static Func<Visual3D, Visual3D> Pitch(double degrees)
		{
			return v => v.RotateAroundZAxis(degrees);
		}

		#endregion Public properties
	}
}
