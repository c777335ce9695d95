// Stand-in of the media server: the state of its instances and amplifier, the commands
// that change it, and the change events that go out to every session. Its sessions run one command
// at a time by locking the server object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CymeVel.Stubs.MmsServer
{
	public class MediaServer
	{
		public const int Stopped = 1;
		public const int Paused = 2;
		public const int Playing = 3;
		public const string ZonePrefix = "Zone_";

		public MediaServer(ServerData data)
		{
			Data = data;
		}

		/// <summary>An instance's property changed: instance, property, value.</summary>
		public event Action<InstanceData, string, string> PropertyChanged;

		/// <summary>The amplifier's property changed: property, value.</summary>
		public event Action<string, string> AmplifierChanged;

		public ServerData Data { get; }

		public string HostOf(InstanceData instance) => instance.Host ?? Data.Address;

		public InstanceData FindInstance(string name) =>
			Data.Instances.FirstOrDefault(i => i.Name == name || FullName(i) == name);

		public InstanceData FirstInstanceAt(string host) =>
			Data.Instances.FirstOrDefault(i => HostOf(i) == host) ?? Data.Instances[0];

		public string ActiveZoneValue => ZonePrefix + Data.Amplifier?.ActiveZone;

		/// <summary>The properties a status reports, in order.</summary>
		public IList<KeyValuePair<string, string>> Properties(InstanceData instance)
		{
			var title = Data.Titles.Count > 0 ? Data.Titles[instance.Index] : null;
			return new Dictionary<string, string>
			{
				["InstanceName"] = instance.Name,
				["InstanceQualifiedOriginalName"] = FullName(instance),
				["IP4List"] = HostOf(instance),
				["MRADServer"] = instance.MRADServer ?? string.Empty,
				["ActiveUser"] = Data.Users.FirstOrDefault() ?? string.Empty,
				["NowPlayingGuid"] = title?.Guid.ToString() ?? string.Empty,
				["MetaData2"] = title?.Artist ?? string.Empty,
				["MetaData3"] = title?.Album ?? string.Empty,
				["MetaData4"] = title?.Title ?? string.Empty,
				["TrackDuration"] = (title?.Duration ?? 0).ToString(),
				["TrackTime"] = "0",
				["PlayState"] = instance.PlayState.ToString(),
				["Volume"] = instance.Volume.ToString(),
				["Mute"] = instance.Mute.ToString(),
				["SkipPrevAvailable"] = (instance.Index > 0).ToString(),
				["SkipNextAvailable"] = (instance.Index < Data.Titles.Count - 1).ToString(),
				["PlayPauseAvailable"] = (title != null).ToString(),
			}.ToList();
		}

		/// <summary>
		/// Runs a command on an instance; false when it is not one that the server knows, or names a
		/// title that the library lacks.
		/// </summary>
		public bool Execute(InstanceData instance, string command, IList<string> args)
		{
			var before = Properties(instance);
			var known = true;
			switch (command)
			{
				case "Play": instance.PlayState = Playing; break;
				case "Pause": instance.PlayState = Paused; break;
				case "PlayPause": instance.PlayState = instance.PlayState == Playing ? Paused : Playing; break;
				case "Stop": instance.PlayState = Stopped; break;
				case "SkipNext": instance.Index = Math.Min(instance.Index + 1, Data.Titles.Count - 1); break;
				case "SkipPrevious": instance.Index = Math.Max(instance.Index - 1, 0); break;
				case "PlayTitle":
					var index = Data.Titles.FindIndex(t => args.Count > 0 && t.Guid.ToString() == args[0]);
					known = index >= 0;
					if (known)
					{
						instance.Index = index;
						instance.PlayState = Playing;
					}
					break;
				case "SetVolume": instance.Volume = Math.Clamp(int.Parse(args[0]), 0, 100); break;
				case "VolumeUp": instance.Volume = Math.Min(instance.Volume + 1, 100); break;
				case "VolumeDown": instance.Volume = Math.Max(instance.Volume - 1, 0); break;
				case "Mute": instance.Mute = args.Count > 0 ? bool.Parse(args[0]) : !instance.Mute; break;
				default: known = false; break;
			}

			if (!known)
			{
				return false;
			}

			foreach (var change in Properties(instance).Except(before))
			{
				PropertyChanged?.Invoke(instance, change.Key, change.Value);
			}

			return true;
		}

		public void SetZone(string zone)
		{
			if (Data.Amplifier == null || !Data.Amplifier.Zones.Contains(zone) || Data.Amplifier.ActiveZone == zone)
			{
				return;
			}

			Data.Amplifier.ActiveZone = zone;

			AmplifierChanged?.Invoke("ActiveZone", ActiveZoneValue);
		}

		/// <summary>The XML list that answers a Browse request, or null for one the server lacks.</summary>
		public string Browse(string request, InstanceData instance, bool mrad)
		{
			switch (request)
			{
				case "BrowseInstances":
					return List("Instances", Data.Instances.Select(i => new XElement("Instance", new XAttribute("name", i.Name), new XAttribute("friendlyName", i.Name), new XAttribute("fqn", FullName(i)))));
				case "BrowseZones":
					var zones = mrad ? Data.Amplifier?.Zones : instance.Zones;
					return List("Zones", (zones ?? new List<string>()).Select((z, i) => new XElement("Zone", new XAttribute("name", z), new XAttribute("id", i + 1))));
				case "BrowseUsers":
					return List("Users", Data.Users.Select(u => new XElement("PickItem", new XAttribute("name", u))));
				case "BrowseTitles":
					return List("Titles", Data.Titles.Select(t => new XElement("Title", new XAttribute("guid", t.Guid), new XAttribute("name", t.Title))));
				default:
					return null;
			}
		}

		private string FullName(InstanceData instance) => $"{instance.Name}@{HostOf(instance)}";

		private static string List(string name, IEnumerable<XElement> items)
		{
			var list = items.ToList();
			return new XElement(name, new XAttribute("total", list.Count), new XAttribute("start", 0), list).ToString(SaveOptions.DisableFormatting);
		}
	}
}
