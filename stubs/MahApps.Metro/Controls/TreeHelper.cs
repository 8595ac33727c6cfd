// Stand-in for MahApps.Metro's TreeHelper: finds an element's nearest ancestor of a given type.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// Walks up from the element's parent (the element itself is not tested), through the visual tree and, where an
        /// element has no visual parent, through the logical tree. Returns null when no ancestor is a T.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParentObject(child);
            while (parent != null)
            {
                var found = parent as T;
                if (found != null)
                {
                    return found;
                }
                parent = GetParentObject(parent);
            }
            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }

            var contentElement = child as ContentElement;
            if (contentElement != null)
            {
                return ContentOperations.GetParent(contentElement) ?? (contentElement as FrameworkContentElement)?.Parent;
            }

            var visualParent = child is Visual || child is Visual3D ? VisualTreeHelper.GetParent(child) : null;
            return visualParent ?? LogicalTreeHelper.GetParent(child);
        }
    }
}
