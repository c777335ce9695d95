/*
 * Tests how the app finds media servers and checks them before connecting. The cloud service
 * returns the last connected device or all devices. mDNS finds the server when only the media
 * server process runs. No devices come back while the network link is down. GetDeviceInfo judges a
 * server's description by its version and required fields, using copies of the server's data file
 * with one text changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using Xunit;

namespace CymeVel.Tests.Network
{
	public class DiscoveryTests
	{
		/// <summary>
		/// The GUID the discovered server must carry; StandIn.Connect also builds its device from
		/// this GUID and from Client.
		/// </summary>
		internal static readonly Guid ServerGuid = new Guid("3f2a6c1e-8b47-4d2e-9a51-7c0e5b9d4f10");
		/// <summary>
		/// One client with a new GUID per test run, shared by every network test; the cloud
		/// requests must carry this GUID.
		/// </summary>
		internal static readonly MMSClient Client = new MMSClient { Guid = Guid.NewGuid(), Name = "Test Phone", Type = "Android" };

		[Fact]
		public async Task DealerZoneListsTheLastConnectedDevicesOrAll()
		{
			using (var cloud = StandIn.Cloud(Path.GetTempPath()))
			{
				var manager = StandIn.App<IMMSConnectionManager>();

				// false asks for the last connected devices only, and the result must say it came
				// from that list.
				var found = await manager.GetDevices(Client, false);
				Assert.True(found.IsLastConnectedFromDealerzone);
				var device = Assert.Single(found.Devices);
				Assert.Equal((ServerGuid, "10.77.0.2", 5004), (device.Guid, device.IpAddress, device.Port));
				Assert.True(cloud.Saw($"\"ClientGuid\":\"{Client.Guid}\""));

				var all = await manager.GetDevices(Client, true);
				Assert.False(all.IsLastConnectedFromDealerzone);
				Assert.Equal(2, all.Devices.Count);
				Assert.True(cloud.Saw("\"IncludeAll\":true"));
			}
		}

		[Fact]
		public async Task MdnsFindsTheServerWhenTheCloudIsDown()
		{
			using (StandIn.MediaServer())
			{
				var found = await StandIn.App<IMMSConnectionManager>().GetDevices(Client, false);

				Assert.False(found.HasError, found.ErrorMessage);
				var device = Assert.Single(found.Devices);
				Assert.Equal((ServerGuid, "Stand-in Media Server", DiscoveryType.mDNS), (device.Guid, device.Description, device.ReasonCode));
				Assert.Equal(("10.77.0.2", 5004), (device.IpAddress, device.Port));
			}

			// A host of another brand is listed with its own name and id.
			using (StandIn.MediaServer(StandIn.MediaServerData("\"Brand\": \"Mirage\"", "\"Brand\": \"Other\"")))
			{
				var host = Assert.Single(await StandIn.App<IMDnsService>().DiscoverDevices(3000));
				Assert.Equal(("Stand-in Media Server", "10.77.0.2"), (host.Name, host.Id));
			}
		}

		[Fact]
		public async Task NoDevicesWithoutANetwork()
		{
			using (StandIn.Cloud(Path.GetTempPath()))
			{
				// Taking lan0 down leaves discovery without a network. The finally block brings it
				// up again and re-adds the multicast route, which the link going down removes, so
				// that later tests can use mDNS.
				StandIn.Run("ip link set lan0 down");
				try
				{
					var found = await StandIn.App<IMMSConnectionManager>().GetDevices(Client, true);
					Assert.Empty(found.Devices);
				}
				finally
				{
					StandIn.Run("ip link set lan0 up && ip route add 224.0.0.0/4 dev lan0");
				}
			}
		}

		[Theory]
		[InlineData(null, null, ConnectedFailReason.NotFailed)]
		[InlineData("6.1.20180316.0", "6.0.20170101.0", ConnectedFailReason.MinimumVersionNotMet)]
		[InlineData("\"Name\": \"Stand-in Media Server\"", "\"Name\": \"\"", ConnectedFailReason.MissingData)]
		public async Task DeviceDescriptionIsChecked(string text, string replacement, ConnectedFailReason expected)
		{
			// null keeps the server's data file unchanged; otherwise a copy with one text replaced
			// is used, either an older version or an empty name. Only a description that passes
			// yields a Device; the others leave Device null.
			using (StandIn.MediaServer(text == null ? null : StandIn.MediaServerData(text, replacement)))
			{
				var found = await StandIn.App<IMMSConnectionManager>().GetDeviceInfo("10.77.0.2", 5004, Client.Guid);

				Assert.Equal(expected, found.FailReason);
				Assert.Equal(expected == ConnectedFailReason.NotFailed ? ServerGuid : (Guid?)null, found.Device?.Guid);
			}
		}
	}
}
