/*
 * A markup extension base that keeps one link per target object. It creates a TLink the first time
 * a target asks for a value, reuses that link afterwards, and returns the link's converted value.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Talsara.Wpf.MarkupExtensions
{
    public abstract class CustomBinding<TLink> : CustomBinding where TLink : WeakElementLink
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var provideValueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            if (provideValueTarget == null)
            {
                return null;
            }

            // Inside a template or style setter the target is WPF's internal SharedDp. Returning
            // the extension itself defers evaluation until it is applied to a real element.
            if (provideValueTarget.TargetObject?.GetType().FullName == "System.Windows.SharedDp")
            {
                return this;
            }

            if (provideValueTarget.TargetObject == null)
            {
                return "<null>";
            }

            WeakElementLink link;
            // Links are keyed by the target's hash code, so the target type's GetHashCode decides
            // which link gets reused.
            var targetObjectHashCode = provideValueTarget.TargetObject.GetHashCode();
            if (!DependentElements.ContainsKey(targetObjectHashCode))
            {
                // TLink needs a public constructor taking the target object and the target
                // property, because Activator passes exactly these two arguments.
                link = (WeakElementLink)Activator.CreateInstance(typeof(TLink), provideValueTarget.TargetObject, provideValueTarget.TargetProperty);
                link.Parent = this;
                DependentElements.Add(targetObjectHashCode, link);
            }
            else
            {
                link = DependentElements[targetObjectHashCode];
            }

            return link.ProvideConvertedValue();
        }
    }
}
