// Stand-in of the media server: the contents of its data file, and the state it keeps.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CymeVel.Stubs.MmsServer
{
	public class ServerData
	{
		public string Name { get; set; }
		public Guid Guid { get; set; }
		public string Model { get; set; }
		public string Address { get; set; }
		public string Brand { get; set; }
		public string Sku { get; set; }
		public AmplifierData Amplifier { get; set; }
		public List<InstanceData> Instances { get; set; }
		public List<string> Users { get; set; }
		public List<TitleData> Titles { get; set; }
	}

	/// <summary>The multi-room audio (MRAD) server, which has zones and one active zone.</summary>
	public class AmplifierData
	{
		public string Name { get; set; }
		public List<string> Zones { get; set; }
		public string ActiveZone { get; set; }
	}

	/// <summary>A player instance; Host names another server that runs it, else it runs here.</summary>
	public class InstanceData
	{
		public string Name { get; set; }
		public string Host { get; set; }
		public string MRADServer { get; set; }
		public List<string> Zones { get; set; }

		[JsonIgnore] public int Volume { get; set; } = 40;
		[JsonIgnore] public bool Mute { get; set; }
		[JsonIgnore] public int PlayState { get; set; } = MediaServer.Stopped;
		[JsonIgnore] public int Index { get; set; }
	}

	public class TitleData
	{
		public Guid Guid { get; set; }
		public string Title { get; set; }
		public string Artist { get; set; }
		public string Album { get; set; }
		public int Duration { get; set; }
	}
}
