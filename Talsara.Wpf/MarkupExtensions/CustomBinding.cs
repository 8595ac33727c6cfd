/*
 * Abstract base for markup extensions that track the elements they feed through weak links held in
 * DependentElements, keyed by integer. Each instance registers itself on construction.
 * ShouldBeDisposed and Dispose both prune expired links, and ShouldBeDisposed answers true once no
 * live link remains. Changing Mode between OneTime and OneWay/TwoWay stops or starts DataContext
 * watching on every current link, and UpdateAllDependentElements refreshes only live links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Talsara.LeakPrevention;

namespace Talsara.Wpf.MarkupExtensions
{
    public abstract class CustomBinding : MarkupExtension, IWeakObject, IDisposable
    {
        protected readonly Dictionary<int, WeakElementLink> DependentElements = new Dictionary<int, WeakElementLink>();
        private BindingMode mode;
        private bool disposed;

        protected CustomBinding()
        {
            SupportingGarbageCollector.Register(this);
        }

        public virtual bool ShouldBeDisposed
        {
            get
            {
                CheckForDeadLinks();
                // Pruning runs first, so only links still alive are counted; an empty dictionary
                // yields true.
                return ActiveLinks < 1;
            }
        }

        [DefaultValue(null)]
        public IValueConverter Converter { get; set; }

        [DefaultValue(BindingMode.OneWay)]
        public BindingMode Mode
        {
            get { return mode; }
            set
            {
                // Returning on an unchanged value keeps links from being told to start or stop
                // watching twice.
                if (mode == value) return;

                switch (value)
                {
                    case BindingMode.OneTime:
                        if (mode == BindingMode.OneWay || mode == BindingMode.TwoWay)
                            foreach (var link in DependentElements.Values)
                                link.StopWatchingForDataContextChangedEvents();
                        break;
                    case BindingMode.OneWay:
                    case BindingMode.TwoWay:
                        // OneWay and TwoWay both watch, so moving between them leaves links
                        // untouched; only leaving OneTime starts watching.
                        if (mode == BindingMode.OneTime)
                            foreach (var link in DependentElements.Values)
                                link.StartWatchingForDataContextChangedEvents();
                        break;
                    default:
                        // Throwing before the assignment leaves the previous mode in place, so
                        // modes such as OneWayToSource are rejected without side effects.
                        throw new NotSupportedException($"The BindingMode '{value}' is not supported!");
                }

                mode = value;
            }
        }

        public PropertyPath Path { get; set; }

        private int ActiveLinks { get { return DependentElements.Count(e => !e.Value.IsExpired); } }

        protected virtual void Dispose(bool disposeManaged)
        {
            // A repeated Dispose call does nothing.
            if (disposed) return;

            if (disposeManaged)
                CheckForDeadLinks();

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void CheckForDeadLinks()
        {
            // Iterating a snapshot lets Remove run inside the loop without invalidating the
            // enumerator.
            foreach (var element in DependentElements.ToArray())
            {
                if (element.Value.IsExpired)
                {
                    element.Value.Dispose();
                    DependentElements.Remove(element.Key);
                }
            }
        }

        protected void UpdateAllDependentElements()
        {
            foreach (var link in DependentElements.ToArray())
                if (!link.Value.IsExpired) link.Value.UpdateValue();
        }
    }
}
