using System;
using System.Collections.Generic;
using System.Linq;
using CymeVel.MMS;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;

namespace CymeVel.Common.Services.REST
{
	/// <summary>
	/// The volume of the active zone, over the REST session: commands go out through the
	/// connection, and the server's Volume property comes back as VolumeChanged.
	/// </summary>
	public class VolumeService : IVolumeService
	{
		private readonly IRESTConnection _connection;

		public VolumeService(IRESTConnection connection)
		{
			_connection = connection;
			_connection.PropertiesChanged += PropertiesChanged;
		}

		public event EventHandler<int> VolumeChanged;

		/// <summary>
		/// Not raised: the server's volume always runs from 0 to 100.
		/// </summary>
		public event EventHandler<int> MaxVolumeChanged;

		public int MaxVolume => 100;

		public void VolumeUp() => _connection.Send(MMSCommand.VolumeUp);

		public void VolumeDown() => _connection.Send(MMSCommand.VolumeDown);

		public void Mute() => _connection.Send(MMSCommand.Mute, true);

		public void SetVolume(int volume) => _connection.Send(MMSCommand.SetVolume, volume);

		private void PropertiesChanged(object sender, IList<MMSPropertyChanged> e)
		{
			var volume = e.LastOrDefault(p => p.Property == RestConsts.VolumeKey);
			if (volume != null && int.TryParse(volume.Value, out var value))
			{
				VolumeChanged?.Invoke(this, value);
			}
		}
	}
}
