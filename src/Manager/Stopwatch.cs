/*
 * Measures elapsed time with a System.Timers.Timer: Start resets both timestamps, and each tick
 * (100 ms by default) moves currentTime forward and raises TimerElapsed. Value therefore lags by
 * up to one interval and stays fixed after Stop.
 */
namespace Obbetec.Manager
{

	public class Stopwatch
	{
		private const double defaultInterval = 100.0;

		private System.Timers.Timer timer;

		private System.DateTime startTime;
		private System.DateTime currentTime;

		public Stopwatch ()
		{
			timer = new System.Timers.Timer (defaultInterval);
			timer.Enabled = false;
			timer.Elapsed +=new System.Timers.ElapsedEventHandler (timer_Elapsed);

			Reset ();
		}

		public Stopwatch (double updateInterval): this ()
		{
			timer.Interval = updateInterval;
		}

		~Stopwatch()
		{
			Stop();
		}

		public System.TimeSpan Value 
		{ 
			get 
			{ 
				return currentTime.Subtract(startTime); 
			} 
		}
		
		public string StringValue
		{
			get
			{
				System.TimeSpan time;
				time = Value;
				// Days are dropped: 1 day 2 h 3 min 4.005 s formats as "02:03:04.005".
				return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", time.Hours, time.Minutes, time.Seconds,time.Milliseconds);
			}
		}

		public bool Running  
		{
			get
			{
				return timer.Enabled;
			}
		}

		public void Start()
		{
			Reset();
			timer.Enabled = true;
		}
 
		public void Stop() 
		{
			timer.Enabled = false;
		}

		public void Reset()
		{
			startTime = System.DateTime.Now;
			currentTime = startTime;
		}

		public event TimerElapsedEventHandler TimerElapsed;

		protected virtual void OnTimerElapsed (System.Timers.ElapsedEventArgs e) 
		{ 
			if (TimerElapsed != null) 
				TimerElapsed (this, e);
		}

		/// <summary>
		/// With no SynchronizingObject set, Elapsed fires on a thread-pool thread, so TimerElapsed
		/// handlers run there too.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			currentTime = System.DateTime.Now;
			OnTimerElapsed(e);
		}
	}
}
