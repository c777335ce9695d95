// Stand-in for the Android host (Mono.Android's Android.OS): the members CymeVel uses; not the real runtime.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
	/// <summary>
	/// The host's main message loop: queued work runs in order of its due time on the host clock
	/// (SystemClock), on whichever thread runs the loop.
	/// </summary>
	public sealed class Looper
	{
		private readonly object _sync = new object();
		private readonly List<(long Due, long Order, Action Work)> _queue = new List<(long, long, Action)>();
		private long _order;
		private bool _quit;
		private Thread _thread;

		public static Looper MainLooper { get; } = new Looper();

		/// <summary>The loop of the calling thread: the main looper while it runs there.</summary>
		public static Looper MyLooper() => MainLooper._thread == Thread.CurrentThread ? MainLooper : null;

		internal bool IsCurrentThread => _thread == null || _thread == Thread.CurrentThread;

		internal void Post(Action work, long delayMillis = 0)
		{
			lock (_sync)
			{
				_queue.Add((SystemClock.UptimeMillis() + Math.Max(0, delayMillis), _order++, work));
				Monitor.PulseAll(_sync);
			}
		}

		/// <summary>Runs the main loop on the calling thread until Quit.</summary>
		public static void Loop()
		{
			var looper = MainLooper;
			looper._thread = Thread.CurrentThread;
			while (true)
			{
				Action work;
				lock (looper._sync)
				{
					if (looper._quit)
						return;
					work = looper.TakeDue();
					if (work == null)
					{
						var wait = looper.MillisToNext();
						Monitor.Wait(looper._sync, wait < 0 ? 50 : (int)Math.Min(wait, 50));
						continue;
					}
				}
				work();
			}
		}

		public void Quit()
		{
			lock (_sync)
			{
				_quit = true;
				Monitor.PulseAll(_sync);
			}
		}

		/// <summary>Milliseconds until the next queued item is due; -1 when none is queued.</summary>
		internal long NextDueIn()
		{
			lock (_sync)
				return MillisToNext();
		}

		/// <summary>Runs every queued item that is due now, including what they queue; returns how many ran.</summary>
		internal int RunDue()
		{
			var count = 0;
			while (true)
			{
				Action work;
				lock (_sync)
					work = TakeDue();
				if (work == null)
					return count;
				work();
				count++;
			}
		}

		private Action TakeDue()
		{
			if (_queue.Count == 0)
				return null;
			var now = SystemClock.UptimeMillis();
			var next = 0;
			for (var i = 1; i < _queue.Count; i++)
			{
				if (_queue[i].Due < _queue[next].Due || (_queue[i].Due == _queue[next].Due && _queue[i].Order < _queue[next].Order))
					next = i;
			}
			if (_queue[next].Due > now)
				return null;
			var work = _queue[next].Work;
			_queue.RemoveAt(next);
			return work;
		}

		private long MillisToNext()
		{
			if (_queue.Count == 0)
				return -1;
			var due = long.MaxValue;
			foreach (var item in _queue)
				due = Math.Min(due, item.Due);
			return Math.Max(0, due - SystemClock.UptimeMillis());
		}
	}

	public class Handler : Java.Lang.Object
	{
		private readonly Looper _looper;

		public Handler(Looper looper)
		{
			_looper = looper;
		}

		public bool Post(Action action)
		{
			_looper.Post(action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			_looper.Post(action, delayMillis);
			return true;
		}
	}

	/// <summary>The host clock: real time since start, plus what a test has advanced it by.</summary>
	public static class SystemClock
	{
		private static readonly Stopwatch _stopwatch = Stopwatch.StartNew();
		private static long _advanced;

		public static long ElapsedRealtime() => UptimeMillis();

		public static long UptimeMillis() => _stopwatch.ElapsedMilliseconds + Interlocked.Read(ref _advanced);

		internal static void Advance(long millis) => Interlocked.Add(ref _advanced, millis);
	}

	public class Bundle : Java.Lang.Object
	{
	}

	public interface IBinder
	{
	}

	public enum BuildVersionCodes
	{
		N = 24,
		P = 28
	}

	public static class Build
	{
		public static string Manufacturer { get; set; } = "Host";
		public static string Model { get; set; } = "Stand-in";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
			public static string Release { get; set; } = "9";
		}
	}

	public static class Process
	{
		public static int MyPid() => Environment.ProcessId;

		/// <summary>Killing this process ends it, as on a device.</summary>
		public static void KillProcess(int pid)
		{
			if (pid == MyPid())
				Android.Host.Exit();
		}
	}
}
