using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Talsara.Wpf.Extensions
{
	/// <summary>
	/// Walks the visual tree around an element.
	/// </summary>
	public static class DependencyObjectExtensions
	{
		/// <summary>
		/// All visual descendants of type T, depth first.
		/// </summary>
		public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
		{
			return GetDescendants(element).OfType<T>();
		}

		/// <summary>
		/// The first element of type T above the element (Ascending, nearest ancestor first) or below
		/// it (Descending, depth first); null when there is none.
		/// </summary>
		public static T GetFirst<T>(this DependencyObject element, ListSortDirection direction) where T : class
		{
			var candidates = direction == ListSortDirection.Ascending ? GetParentPathAsChain(element) : GetDescendants(element);
			return candidates.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// The visual (or, outside the visual tree, logical) parents of the element, nearest first,
		/// up to the root.
		/// </summary>
		public static IEnumerable<DependencyObject> GetParentPathAsChain(this DependencyObject element)
		{
			var parent = GetParent(element);
			while (parent != null)
			{
				yield return parent;
				parent = GetParent(parent);
			}
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			return element is Visual || element is System.Windows.Media.Media3D.Visual3D
				? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element)
				: LogicalTreeHelper.GetParent(element);
		}

		private static IEnumerable<DependencyObject> GetDescendants(DependencyObject element)
		{
			var count = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
			for (var i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(element, i);
				yield return child;
				foreach (var descendant in GetDescendants(child))
					yield return descendant;
			}
		}
	}
}
