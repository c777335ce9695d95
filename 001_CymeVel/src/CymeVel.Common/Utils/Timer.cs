using System;
using Xamarin.Forms;

namespace CymeVel.Common.Utils
{
	/// <summary>
	/// Runs an action once after a delay, on the main thread. Starting again or cancelling drops the
	/// action that is still waiting.
	/// </summary>
	public class Timer : ITimer
	{
		private int _generation;

		public void StartTimer(TimeSpan interval, Action action)
		{
			var generation = ++_generation;
			Device.StartTimer(interval, () =>
			{
				if (generation == _generation)
				{
					action();
				}
				return false;
			});
		}

		public void Cancel()
		{
			_generation++;
		}
	}
}
