/*
 * Reads and writes an element's Tag as a TransformInfo, and reads the element's size, from any
 * thread. When the calling thread owns the element it acts directly; otherwise it sends each read
 * or write through the element's Dispatcher with a blocking Invoke. Tag reads return a clone, so
 * callers can change the result without touching the stored object.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Talsara.Animations.Animations;
using Talsara.Animations.Core;

namespace Talsara.Animations.Tools
{
	internal static class ThreadSafety
	{
		internal static TransformInfo ThreadSafeTagGet(FrameworkElement element)
		{
			if(null == element)
				return null;

			if(element.CheckAccess())
			{
				TransformInfo _Info = element.Tag as TransformInfo;
				if(null != _Info)
					return _Info.Clone();
				return null;
			}

			try
			{
				// Background priority queues this read behind higher-priority dispatcher work. Any
				// exception from Invoke yields null, the same result as a missing or
				// non-TransformInfo Tag.
				object _Value = element.Dispatcher.Invoke(
					DispatcherPriority.Background,
					(DispatcherOperationCallback) (param0 => element.GetValue(FrameworkElement.TagProperty)),
					FrameworkElement.TagProperty);
				TransformInfo _Info = _Value as TransformInfo;

				return null != _Info ? _Info.Clone() : null;
			}
			catch(Exception)
			{
				return null;
			}
		}

		internal static void ThreadSafeTagSet(FrameworkElement element, TransformInfo info)
		{
			if(null == element)
				throw new ArgumentNullException("element");

			if(element.CheckAccess())
			{
				// Unlike the getter, this stores the caller's object itself rather than a clone.
				element.Tag = info;
				return;
			}

			element.Dispatcher.Invoke(() =>
			{
				element.Tag = info;
				return info;
			});
		}

		internal static Vector ThreadSafeOriginalSizeGet(FrameworkElement element)
		{
			if(null == element)
				return new Vector();

			// On the owning thread each axis falls back on its own: an ActualWidth within
			// NEGLIGIBLE of zero with Width 120 gives 120. An unset Width is NaN in WPF.
			if(element.CheckAccess())
				return new Vector(
					Math.Abs(element.ActualWidth) > AnimationInterface.NEGLIGIBLE ? element.ActualWidth : element.Width,
					Math.Abs(element.ActualHeight) > AnimationInterface.NEGLIGIBLE ? element.ActualHeight : element.Height);

			double _ActualWidth = (double)element.Dispatcher.Invoke(
			(DispatcherOperationCallback)(param0 => element.GetValue(FrameworkElement.ActualWidthProperty)),
				FrameworkElement.ActualWidthProperty);
			double _ActualHeight = (double)element.Dispatcher.Invoke(
				(DispatcherOperationCallback)(param0 => element.GetValue(FrameworkElement.ActualHeightProperty)),
				FrameworkElement.ActualHeightProperty);

			// Off the owning thread the fallback covers both axes at once: if either actual
			// dimension exceeds NEGLIGIBLE, both actual values are returned, so (0, 80) stays (0,
			// 80).
			if(_ActualWidth > AnimationInterface.NEGLIGIBLE || _ActualHeight > AnimationInterface.NEGLIGIBLE)
				return new Vector(_ActualWidth, _ActualHeight);

			double _Width = (double)element.Dispatcher.Invoke(
				(DispatcherOperationCallback)(param0 => element.GetValue(FrameworkElement.WidthProperty)),
				FrameworkElement.WidthProperty);
			double _Height = (double)element.Dispatcher.Invoke(
				(DispatcherOperationCallback)(param0 => element.GetValue(FrameworkElement.HeightProperty)),
				FrameworkElement.HeightProperty);

			return new Vector(_Width, _Height);
		}
	}
}
