using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Talsara.Extensions;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Model3D"/>
	/// </summary>
	/// <see cref="Model3D"/>
	/// <see cref="GeometryModel3D"/>
	/// <see cref="Rect3D"/>
	/// <see cref="Material"/>
	/// <see cref="Light"/>
	/// <see cref="Visual3D"/>
	/// <see cref="Visual3DExtensions"/>
	/// <see cref="MaterialExtensions"/>
	/// <see cref="Model3DExtensions"/>
	/// <see cref="Rect3DExtensions"/>
	public static class Model3DExtensions
	{
		#region Single visual

		/// <summary>
		/// Moves the model along the specified vector
		/// </summary>
		/// <param name="model">The visual to be moved.</param>
		/// <param name="vector">The vector.</param>
		/// <returns>The model with the transformation applied.</returns>
		public static Model3D Move(this Model3D model, Vector3D vector)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}

			// A model without a transform just gets a plain translation.
			if (model.Transform == null)
			{
				model.Transform = new TranslateTransform3D(vector);
			}
			else
			{
				// The existing transform is applied first and the translation after, so the move
				// happens in parent space. The group is flattened into a single matrix so
				// transforms do not nest deeper on every call.
				var group = new Transform3DGroup();
				group.Children.Add(model.Transform);
				group.Children.Add(new TranslateTransform3D(vector));
				var matrix = new MatrixTransform3D(group.Value);
				model.Transform = matrix;
			}

			return model;
		}

		/// <summary>
		/// Moves the model's origin point to 0,0,0.
		/// </summary>
		/// <param name="model">The visual to be zeroed.</param>
		/// <returns>The model with the processing applied.</returns>
		/// <remarks>Use Move as an alternate method to achieve this.</remarks>
		/// <see cref="Move(Model3D, Vector3D)"/>
		public static Model3D Zero(this Model3D model)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}

			// The transform is cleared before the bounds are read, so the offset comes from the
			// untransformed geometry it is applied to; any rotation or scale in the old transform
			// is dropped.
			model.Transform = null;

			Rect3D bounds = model.Bounds;

			// Moving by the negated bounds corner places the minimum corner at the origin, e.g. a
			// corner at (2,-1,5) gives the translation (-2,1,-5).
			var vector = (Vector3D)bounds.Location;
			vector.Negate();

			model.Transform = new TranslateTransform3D(vector);

			return model;
		}

		/// <summary>
		/// Sets a coloring on the visuals material or lightsource
		/// </summary>
		/// <param name="model">The visual.</param>
		/// <param name="color">The color.</param>
		public static void Colorize(this Model3D model, Color color)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			if (model as Model3DGroup != null)
			{
				//go deeper
				{
					foreach (var visual3DModel in (model as Model3DGroup).Children)
						Colorize(visual3DModel, color);
					return;
				}
			}
			var geoModel = model as GeometryModel3D;
			// A geometry model without a material is skipped. The return keeps the light branch
			// from running for geometry models.
			if (geoModel != null)
			{
				if (geoModel.Material != null)
					geoModel.Material.Colorize(color);
				return;
			}

			//colorize light
			var light = model as Light;
			if (light != null)
				light.Color = color;
		}

		/// <summary>
		/// Freezes the visual and all children bottom up, for bug resolving in WWF controls
		/// </summary>
		/// <param name="model">The model.</param>
		public static void DeepFreeze(this Model3D model)
		{
			//if a group: drill bottom up
			var modelGroup = model as Model3DGroup;
			if (modelGroup != null)
			{
				// Children are frozen before the parent. Only GeometryModel3D nodes are frozen;
				// groups themselves stay unfrozen.
				modelGroup.Children.ForEach(c => DeepFreeze(c));
			}

			//if a geo: freeze and return
			var geoModel = model as GeometryModel3D;
			if (geoModel != null && geoModel.CanFreeze)
			{
				geoModel.Freeze();
				return;
			}
		}

		/// <summary>
		/// Runs an action on all GeometryModel3D elements
		/// </summary>
		/// <param name="model">Model to be analyzed</param>
		/// <param name="todoAction">Action to run</param>
		public static void RunOnAllGeometryModels(this Model3D model, Action<GeometryModel3D> todoAction)
		{
			Model3DGroup group;
			GeometryModel3D geo;

			if ((group = model as Model3DGroup) != null)
			{
				// Only geometry leaves reach the action. Lights and other model types are ignored.
				group.Children.ForEach(c => c.RunOnAllGeometryModels(todoAction));
				return;
			}

			if ((geo = model as GeometryModel3D) != null)
			{
				todoAction(geo);
			}
		}

		/// <summary>
		/// Runs a function on all Model3DGroup elements; the children of a group are only visited when the function returns false for it
		/// </summary>
		/// <param name="model">Model to be analyzed</param>
		/// <param name="todoAction">Action to run</param>
		public static void RunOnAllModel3DGroups(this Model3D model, Func<Model3DGroup, bool> todoAction)
		{
			Model3DGroup group;

			group = model as Model3DGroup;
			if (group != null)
			{
				// Returning true stops the walk into this group's children.
				bool handled = todoAction(group);
				if (!handled)
				{
					group.Children.ForEach(c => c.RunOnAllModel3DGroups(todoAction));
				}
			}
		}

		/// <summary>
		/// Sets a custom material to the geometry of this visual
		/// </summary>
		/// <param name="model">The visual.</param>
		/// <param name="material">The material.</param>
		public static void SetMaterial(this Model3D model, Material material)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			if (model as Model3DGroup != null)
			{
				//go deeper
				{
					foreach (var visual in (model as Model3DGroup).Children)
						SetMaterial(visual, material);
					return;
				}
			}

			var geoModel = model as GeometryModel3D;

			// Only geometry that already has a material gets the new one. The same Material
			// instance is shared by every geometry it is set on.
			if (geoModel != null && geoModel.Material != null)
				geoModel.Material = material;
		}

		/// <summary>
		/// Deletes all <see cref="Model3D"/>s smaller than the given area.
		/// </summary>
		/// <param name="model">The model to clean up</param>
		/// <param name="area">The area</param>
		public static void DeleteAllAreasSmallerThan(this Model3D model, double area = 0.001)
		{
			var group = model as Model3DGroup;
			if (group != null)
			{
				//go from children down to self
				foreach (var child in group.Children.ToArray())
				{
					//remove childs that are small too
					if (child.Bounds.Size.X * child.Bounds.Size.Y <= area && child.Bounds.Size.Y * child.Bounds.Size.Z <= area && child.Bounds.Size.Z * child.Bounds.Size.X <= area)
						group.Children.Remove(child);
					else
						group.Children.ForEach(c => DeleteAllAreasSmallerThan(c, area));
				}
			}
		}
		#endregion
	}
}
