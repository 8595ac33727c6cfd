/*
 * Describes an animation stepped by rendering time: it can be scheduled with a start time and
 * offset, advanced per frame, aborted, jumped to its final fill state, and disposed.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Talsara.Animations.Animations;

namespace Talsara.Animations.Animations
{
	public interface ICompositionTargetRenderingAnimation : IDisposable
	{
		DateTime? StartAt { get; set; }

		TimeSpan StartOffset { get; set; }

		bool IsRunning { get; set; }

		TimeSpan Duration { get; }

		bool IsEnded { get; }

		void Abort();

		void PerformNextOnTarget(DateTime oRenderingTime);

		void SkipToFill();
	}
}
