using Android.Media;
using Android.Media.Session;
using CymeVel.MMS;
using CymeVel.MMS.Models;

namespace CymeVel.Droid.SystemAudioControls
{
	/// <summary>
	/// Empty callback: transport and media-button events reach the session but trigger no action
	/// here.
	/// </summary>
	public class MediaSessionCallback : MediaSession.Callback
	{
	}
}
