// Stand-in for the Android host (Mono.Android's Java.Util): the members CymeVel uses; not the real runtime.
using System.Collections.Generic;
using Android.OS;

namespace Java.Util
{
	/// <summary>A task that a Timer runs once.</summary>
	public abstract class TimerTask : Java.Lang.Object
	{
		internal bool Cancelled { get; set; }

		public abstract void Run();
	}

	/// <summary>Runs its tasks when the host clock reaches their time (on the host's main looper).</summary>
	public class Timer : Java.Lang.Object
	{
		private readonly List<TimerTask> _tasks = new List<TimerTask>();

		public void Schedule(TimerTask task, long delay)
		{
			_tasks.Add(task);
			Looper.MainLooper.Post(() =>
			{
				if (!task.Cancelled)
					task.Run();
			}, delay);
		}

		public void Cancel()
		{
			foreach (var task in _tasks)
				task.Cancelled = true;
		}

		public int Purge()
		{
			var count = _tasks.RemoveAll(t => t.Cancelled);
			return count;
		}
	}
}
