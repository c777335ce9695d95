using System;

namespace CymeVel.Common.Services.REST
{
	/// <summary>
	/// The volume of the active zone, over the REST session.
	/// </summary>
	public interface IVolumeService
	{
		event EventHandler<int> VolumeChanged;
		event EventHandler<int> MaxVolumeChanged;
		int MaxVolume { get; }
		void VolumeUp();
		void VolumeDown();
		void Mute();
		void SetVolume(int volume);
	}
}
