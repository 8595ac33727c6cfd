using System;
using System.Threading;
using System.Timers;

namespace Talsara.Tools {
	/// <summary>
	///   Zeitgeber, der eine Aktion Tagesaktuell ausführt
	/// </summary>
	public class TimeOfDayTimer : IDisposable {
		private readonly int hour;
		private readonly int interval;
		private readonly int minute;
		private readonly int secound;

		private Action elapsedAction;

		private bool isRunning;
		private System.Timers.Timer timer;

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(Action oElapsedAction)
			: this(0, 0, 0, 24, oElapsedAction) {
		}

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="iHour">Die Stunde als int</param>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(int iHour, Action oElapsedAction)
			: this(iHour, 0, 0, 24, oElapsedAction) {
		}

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="iHour">Die Stunde als int</param>
		/// <param name="iMinute">Die Minute als int</param>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(int iHour, int iMinute, Action oElapsedAction)
			: this(iHour, iMinute, 0, 24, oElapsedAction) {
		}

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="iHour">Die Stunde als int</param>
		/// <param name="iMinute">Die Minute als int</param>
		/// <param name="iSecound">Die Sekunde als int</param>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(int iHour, int iMinute, int iSecound, Action oElapsedAction)
			: this(iHour, iMinute, iSecound, 24, oElapsedAction) {
		}

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="strTime">Die Uhrzeit im Format hh:mm:ss</param>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(string strTime, Action oElapsedAction)
			: this(strTime, 24, oElapsedAction) {
		}

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="strTime">Die Uhrzeit im Format hh:mm:ss</param>
		/// <param name="iInterval">Das Intervall in Stunden, in dem die Action Tagesaktuell aufgerufen werden soll</param>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(string strTime, int iInterval, Action oElapsedAction) {
			DateTime oTime;
			// Only the time of day is kept, and any date in the string is ignored. Text that
			// cannot be parsed throws ArgumentException.
			if (DateTime.TryParse(strTime, out oTime)) {
				hour = oTime.Hour;
				minute = oTime.Minute;
				secound = oTime.Second;

				interval = iInterval;
				elapsedAction = oElapsedAction;

				timer = new System.Timers.Timer();
				timer.Elapsed += OnTimerElapsed;
			} else {
				throw new ArgumentException("Der Parameter 'strTime' ist ungültig. Bitte ein String im Format hh:mm:ss angeben.");
			}
		}

		/// <summary>
		///   Erzeugt eine Instanz der Klasse TimeOfDayTimer
		/// </summary>
		/// <param name="iHour">Die Stunde als int</param>
		/// <param name="iMinute">Die Minute als int</param>
		/// <param name="iSecound">Die Sekunde als int</param>
		/// <param name="iInterval">Das Intervall in Stunden, in dem die Action Tagesaktuell aufgerufen werden soll</param>
		/// <param name="oElapsedAction">Die Action, die zur angebenen Zeit ausgeführt werden soll</param>
		public TimeOfDayTimer(int iHour, int iMinute, int iSecound, int iInterval, Action oElapsedAction) {
			hour = iHour;
			minute = iMinute;
			secound = iSecound;

			interval = iInterval;
			elapsedAction = oElapsedAction;

			timer = new System.Timers.Timer();
			timer.Elapsed += OnTimerElapsed;
		}

		/// <summary>
		///   Den TimeOfDayTimer neu starten
		/// </summary>
		/// <param name="bFireDirectly">Wenn true, wird die Methode direkt aufgerufen, sonst false</param>
		public void Restart(bool bFireDirectly) {
			Stop();
			Start(bFireDirectly);
		}

		/// <summary>
		///   TimeOfDayTimer starten. Wartet solange, bis die angegebene Zeit erreicht ist, um dann die angegebene
		///   Methode auszuführen. Danach wird ein Intervall im Angegebenen Intervall im Stundentakt aufgerufen.
		/// </summary>
		/// <param name="fireDirectly">Wenn true, wird die Methode direkt aufgerufen, sonst false</param>
		public void Start(bool fireDirectly) {
			// While running, the call returns here, so fireDirectly has no effect. Restart clears
			// the flag through Stop first.
			if (isRunning)
				return;

			if (timer != null) {
				DateTime oNow = DateTime.Now;

				// hour, minute and secound must fit a DateTime (hour 0 to 23, minute and second 0
				// to 59). Otherwise this throws ArgumentOutOfRangeException here in Start, not in
				// the constructor.
				var startTime = new DateTime(oNow.Year, oNow.Month, oNow.Day, hour, minute, secound);
				TimeSpan oTime;
				// A target equal to or before now moves to the next day. For example, now 14:00
				// and target 09:30 gives 19.5 hours.
				if (startTime > oNow)
					oTime = startTime.Subtract(oNow);
				else
					oTime = startTime.AddDays(1).Subtract(oNow);

				this.timer.Interval = oTime.TotalMilliseconds;
				// Only the first run is one-shot; OnTimerElapsed switches to the repeating
				// interval.
				this.timer.AutoReset = false;
				this.isRunning = true;

				timer.Start();
				Console.WriteLine("Zeit bis zum Aufruf der Methode '{0}': {1} Minuten", this.elapsedAction.Method.Name, oTime.TotalMinutes);
			}

			// Runs at once on its own thread, in addition to the scheduled run.
			if (fireDirectly && elapsedAction != null) {
				var oThread = new Thread(this.elapsedAction.Invoke);
				oThread.Start();
			}
		}

		/// <summary>
		///   Den TimeOfDayTimer anhalten
		/// </summary>
		public void Stop() {
			if (timer != null) {
				timer.Stop();
			}
			this.isRunning = false;
		}

		// OnTimerElapsed wird aufgerufen, wenn das Timer-Intervall erreicht worde.
		private void OnTimerElapsed(Object sender, ElapsedEventArgs e) {
			// Runs only after the first one-shot delay. From then on the timer repeats every
			// interval hours, counted from this run.
			if (!timer.AutoReset) {
				timer.Stop();
				// Computed in int. For example, 24 hours gives 86,400,000 ms, and the product
				// stays within int up to 596 hours.
				timer.Interval = (interval * 60 * 60 * 1000);
				this.timer.AutoReset = true;
				timer.Start();
			}

			Console.WriteLine("Zeit bis zum Aufruf der Methode: {0} Minuten", this.timer.Interval / 1000 / 60);
			if (elapsedAction != null) {
				// Each run gets a new thread, so a slow action can overlap the next run. Stop does
				// not end runs already started.
				var oThread = new Thread(elapsedAction.Invoke);
				oThread.Start();
			}
		}

		#region Dispose

		~TimeOfDayTimer() {
			this.Dispose(false);
		}

		protected bool Disposed { get { return disposed; } }
		private bool disposed = false;

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposeManaged) {
			// Repeated Dispose calls do nothing.
			if (this.disposed) {
				return;
			}
			// The finalizer skips this block, so the timer is only released through Dispose.
			if (disposeManaged) {
				if (this.timer != null) {
					// Unhooked first, so an Elapsed raised after this line no longer reaches
					// OnTimerElapsed, which reads the timer field cleared below.
					this.timer.Elapsed -= this.OnTimerElapsed;
					this.timer.Stop();
					this.timer.Dispose();
					this.timer = null;
				}

				this.elapsedAction = null;
			}

			this.disposed = true;
		}

		#endregion
	}
}
