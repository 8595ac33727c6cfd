/*
 * Measures wall-clock time from construction until Dispose and writes the elapsed milliseconds to
 * the console, for wrapping a block in a using statement. Only an explicit Dispose prints; the
 * finalizer path writes nothing.
 */
using System;
using System.Diagnostics;

namespace Talsara.Tools {
	/// <summary>
	///   Ein Using-Objekt, was eine Zeit von der Initialiserung bis dem Diponse misst und ausgibt.
	/// </summary>
	public class MeasureElapsedMilliseconds : IDisposable {
		private readonly string format;
		private readonly int minimumElapsedMilliseconds;
		private readonly Stopwatch watch;

		public MeasureElapsedMilliseconds(string format = null, int minimumElapsedMilliseconds = -1) {
			this.format = format;
			this.minimumElapsedMilliseconds = minimumElapsedMilliseconds;
			this.watch = Stopwatch.StartNew();
		}

		~MeasureElapsedMilliseconds() {
			this.Dispose(false);
		}

		public void Dispose() {
			this.Dispose(true);
		}

		private void Dispose(bool disposedManaged) {
			if (disposedManaged) {
				this.watch.Stop();
				// The comparison is strict: with the default -1 every run prints, even 0 ms, while
				// a threshold of 100 prints only at 101 ms or more.
				if (this.watch.ElapsedMilliseconds > this.minimumElapsedMilliseconds) {
					// A custom format receives the milliseconds as placeholder {0}.
					Console.WriteLine(this.format ?? "Elapsed= {0} ms", this.watch.ElapsedMilliseconds);
				}
			}
		}
	}
}
