using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// A set of extension methods for <see cref="Material"/>
	/// </summary>
	/// <see cref="Material"/>
	/// <see cref="MaterialGroup"/>
	/// <see cref="DiffuseMaterial"/>
	/// <see cref="SpecularMaterial"/>
	/// <see cref="GeometryModel3D"/>
	/// <seealso cref="Model3DExtensions"/>
	public static class MaterialExtensions
	{
		public static void Colorize(this Material material, Color color)
		{
			if (material == null)
				throw new ArgumentNullException("material");

			// Groups are recursed into and every nested DiffuseMaterial and SpecularMaterial gets
			// the colour; EmissiveMaterial and other types are left unchanged.
			if (material as MaterialGroup != null)
			{
				//go deeper
				{
					// Throws if the group is frozen, because its children cannot be changed.
					foreach (var mat in (material as MaterialGroup).Children)
						Colorize(mat, color);
					return;
				}
			}

			//apply change
			var diffuseMaterial = material as DiffuseMaterial;
			if (diffuseMaterial != null)
				diffuseMaterial.Color = color;

			var specularMaterial = material as SpecularMaterial;
			if (specularMaterial != null)
				specularMaterial.Color = color;
		}
	}
}
