/*
 * Converts between four time units, wraps Stopwatch as Timer, and builds IntervalAction on a
 * Timer. The action receives how many whole intervals passed whenever Update is polled.
 */
using System;
using System.Diagnostics;

namespace SyneDor.Engine {
	public enum TimeUnit {
		Second,
		Millisecond,
		Microsecond,
		Nanosecond,
	}

	public static class Time {
		public static float Convert(TimeUnit source, TimeUnit target) {
			return Convert(1f, source, target);
		}
		/// <summary>
		/// Goes through the long overload and truncates the result back to int.
		/// </summary>
		public static int Convert(int value, TimeUnit source, TimeUnit target) {
			return (int)Convert((long)value, source, target);
		}
		public static long Convert(long value, TimeUnit source, TimeUnit target) {
			var factor = Convert(source, target);
			// Factors of 1 or more multiply; smaller ones divide by their rounded reciprocal, so
			// 2500 ms to seconds uses factor 0.001, divides by 1000 and truncates to 2.
			return factor >= 1 ? value * (long)factor : value / (long)Math.Round(1 / factor);
		}
		public static float Convert(float value, TimeUnit source, TimeUnit target) {
			switch(source) {
				case TimeUnit.Second:
					switch (target)
					{
						case TimeUnit.Second: return value;
						case TimeUnit.Nanosecond: return value * 1e+9f;
						case TimeUnit.Microsecond: return value * 1e+6f;
						case TimeUnit.Millisecond: return value * 1000f;
					}
					break;
				case TimeUnit.Millisecond:
					switch (target)
					{
						case TimeUnit.Second: return value * 0.001f;
						case TimeUnit.Nanosecond: return value * 1e+6f;
						case TimeUnit.Microsecond: return value * 1000f;
						case TimeUnit.Millisecond: return value;
					}
					break;
				case TimeUnit.Microsecond:
					switch (target)
					{
						case TimeUnit.Second: return value * 1e-6f;
						case TimeUnit.Nanosecond: return value * 1000f;
						case TimeUnit.Microsecond: return value;
						case TimeUnit.Millisecond: return value * 0.001f;
					}
					break;
				case TimeUnit.Nanosecond:
					switch (target)
					{
						case TimeUnit.Second: return value * 1e-9f;
						case TimeUnit.Nanosecond: return value;
						case TimeUnit.Microsecond: return value * 0.001f;
						case TimeUnit.Millisecond: return value * 1e-6f;
					}
					break;
			}
			// Reached only for enum values outside the four declared units.
			throw new FormatException("Unable to convert ( " + value + " ) " + source + " to " + target);
		}
	}

	public class Timer {
		internal Stopwatch watch;
		/// <summary>
		/// Converts raw ticks using the Stopwatch tick rate, which gives finer resolution than
		/// milliseconds.
		/// </summary>
		public long Nanoseconds { get { return (long) ((watch.ElapsedTicks * 1e+9) / Stopwatch.Frequency); } }
		public long Microseconds { get { return (long) ((watch.ElapsedTicks * 1e+6) / Stopwatch.Frequency); } }
		public long Miliseconds { get { return watch.ElapsedMilliseconds; } }
		/// <summary>
		/// Built from whole milliseconds, so it moves in 0.001 steps.
		/// </summary>
		public float Seconds { get { return watch.ElapsedMilliseconds * 0.001f; } }
		public bool IsActive { get { return watch.IsRunning; } }

		public Timer() {
			watch = new Stopwatch();
		}

		public static Timer StartNew() {
			var timer = new Timer();
			timer.Start();
			return timer;
		}

		public void Stop() {
			watch.Stop();
		}

		public void Start() {
			watch.Start();
		}

		public void Restart() {
			watch.Restart();
		}

		public void Reset() {
			watch.Reset();
		}
	}

	/// <summary>
	/// Runs an action once per interval of real time, handing it how many whole intervals passed.
	/// </summary>
	public class IntervalAction {
		/// <summary>
		/// In nanoseconds.
		/// </summary>
		public long Interval { get; private set; }
		private Action<int> action;
		/// <summary>
		/// The timer starts when the object is created, so the first interval is counted from then.
		/// </summary>
		private Timer timer = Timer.StartNew();
		private long done = 0;

		public IntervalAction(float interval, TimeUnit unit, Action<int> action) {
			Interval = (long)Time.Convert(interval, unit, TimeUnit.Nanosecond);
			this.action = action;
		}

		public IntervalAction(float milliseconds, Action<int> action) : this(milliseconds, TimeUnit.Millisecond, action) {
		}

		public void Update() {
			// Leftover time carries over: with a 33 ms interval, 100 ms elapsed and nothing done
			// yet, count is 3, done becomes 99 ms and 1 ms remains.
			var count = (int)((timer.Nanoseconds - done) / Interval);
			if (count > 0) {
				done += count * Interval;
				action(count);
			}
		}
	}
}
