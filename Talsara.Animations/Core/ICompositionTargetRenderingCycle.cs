/*
 * Receives each rendering frame's local and UTC times and reports whether it was disposed.
 */
using System;

namespace Talsara.Animations.Core
{
	public interface ICompositionTargetRenderingCycle : IDisposable
	{
		bool Disposed { get; }

		void OnCompositionTargetRendering(DateTime renderingTimeLocal, DateTime renderingTimeUtc);
	}
}
