using System;

namespace CymeVel.Common.Utils
{
	/// <summary>
	/// Runs an action once after a delay, on the main thread.
	/// </summary>
	public interface ITimer
	{
		void StartTimer(TimeSpan interval, Action action);
		void Cancel();
	}
}
