using Android.Media;
using Android.Media.Session;
using CymeVel.MMS;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;

namespace CymeVel.Droid.SystemAudioControls
{
	/// <summary>
	/// Sends the transport controls and media buttons that the session advertises to the server,
	/// as the matching notification actions do.
	/// </summary>
	public class MediaSessionCallback : MediaSession.Callback
	{
		private readonly IRESTConnection _connection = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRESTConnection>();

		public override void OnPlay()
		{
			_connection.Send(MMSCommand.Play);
		}

		public override void OnPause()
		{
			_connection.Send(MMSCommand.Pause);
		}

		public override void OnStop()
		{
			_connection.Send(MMSCommand.Stop);
		}

		public override void OnSkipToNext()
		{
			_connection.Send(MMSCommand.SkipNext);
		}

		public override void OnSkipToPrevious()
		{
			_connection.Send(MMSCommand.SkipPrevious);
		}
	}
}
