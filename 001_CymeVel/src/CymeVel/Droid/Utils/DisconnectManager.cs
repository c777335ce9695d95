/*
 * Schedules a one-shot disconnect 600000 ms (ten minutes) after StartTimer. When the Java timer
 * fires, DisconnectTask saves the active user for reconnect and then disconnects the connection
 * manager. StopTimer cancels the timer and drops it, and it can be called when no timer was
 * started.
 */
using Android.Content;
using Java.Util;
using Serilog;
using Serilog.MMS;
using CymeVel.Common.Managers;
using CymeVel.MMS.Interfaces;

namespace CymeVel.Droid.Utils
{
	public class DisconnectManager
	{
		private readonly ILogger _logger;

		private readonly IMMSConnectionManager _mmsConnectionManager;

		private readonly IUsersManager _usersManager;

		private Timer _timer;

		private const long ConnectionClosingDelayInMiliseconds = 600000;

		public DisconnectManager(IMMSConnectionManager mmsConnectionManager, IUsersManager usersManager, ILogger logger)
		{
			_logger = logger;
			_mmsConnectionManager = mmsConnectionManager;
			_usersManager = usersManager;
		}

		/// <summary>
		/// Each call makes a new timer and schedules one run of the task after the delay.
		/// </summary>
		public void StartTimer()
		{
			_timer = new Timer();
			_timer.Schedule(new DisconnectTask(_mmsConnectionManager, _usersManager, _logger), ConnectionClosingDelayInMiliseconds);
			_logger.InContext().Information("Disconnect timer started");
		}

		public void StopTimer()
		{
			// Cancel stops the pending run; Purge removes cancelled tasks from the timer's queue.
			_timer?.Cancel();
			_timer?.Purge();
			_timer = null;
			_logger.InContext().Information("Disconnect timer stoped");
		}

		private class DisconnectTask : TimerTask
		{
			private readonly IMMSConnectionManager _mmsConnectionManager;

			private readonly IUsersManager _usersManager;

			private readonly ILogger _logger;

			public DisconnectTask(IMMSConnectionManager mmsConnectionManager, IUsersManager usersManager, ILogger logger)
			{
				_mmsConnectionManager = mmsConnectionManager;
				_usersManager = usersManager;
				_logger = logger;
			}

			public override void Run()
			{
				_logger.InContext().Information("Time's up - disconnecting");
				// The user is saved first, while the connection is still open.
				_usersManager.SaveActiveUserForReconnect();
				_mmsConnectionManager.Disconnect();
			}
		}
	}
}
