/*
 * Checks the MMS helpers' string handling: composing commands and requests, reading a song GUID
 * from an art URL, mapping play-context words, and which MMSDevice fields decide equality under
 * Distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeVel.MMS.Enums;
using CymeVel.MMS.Models;
using CymeVel.MMS.Utils;
using Xunit;

namespace CymeVel.Tests.MMS
{
	public class MMSUtilsTests
	{
		[Fact]
		public void CommandsAndRequestsQuoteTheirArguments()
		{
			// Every argument, number or text, is written in double quotes after the name, so "a b"
			// stays one argument; with no arguments only the name is left.
			Assert.Equal("SetVolume \"30\"", MMSUtils.ComposeCommand(MMSCommand.SetVolume, 30));
			Assert.Equal("Play", MMSUtils.ComposeCommand(MMSCommand.Play));
			Assert.Equal("BrowseZones \"a b\" \"2\"", MMSUtils.ComposeRequest(MMSRequest.BrowseZones, "a b", 2));
		}

		[Fact]
		public void SongGuidIsReadFromTheArtUri()
		{
			var guid = Guid.NewGuid();
			// The GUID is written in braces (format B). A URL without a GUID parameter, text that
			// is not a URI and null all give Guid.Empty and do not throw.
			Assert.Equal(guid, MMSUtils.GetSongGuidFromArtUri($"http://10.0.0.2/getart?instance=Main&GUID={guid:B}"));
			Assert.Equal(Guid.Empty, MMSUtils.GetSongGuidFromArtUri("http://10.0.0.2/getart?instance=Main"));
			Assert.Equal(Guid.Empty, MMSUtils.GetSongGuidFromArtUri("not a uri"));
			Assert.Equal(Guid.Empty, MMSUtils.GetSongGuidFromArtUri(null));
		}

		[Fact]
		public void PlayContextsParseAndAlwaysPlayNow()
		{
			Assert.Equal(MMSPlayContext.AddToPlaylist, MMSPlayContextHelper.Parse("addtoplaylist"));
			Assert.Equal(MMSPlayContext.ReplaceQueue, MMSPlayContextHelper.Parse("replace"));
			Assert.Equal(MMSPlayContext.PlayNow, MMSPlayContextHelper.Parse("Next"));
			Assert.Equal(MMSPlayContext.PlayNow, MMSPlayContextHelper.Parse(null));
			Assert.Equal(MMSPlayContextCommand.Now, MMSPlayContextHelper.GetNextContext("next"));
		}

		[Fact]
		public void DuplicateDevicesDropByGuidReasonAndDescription()
		{
			var guid = Guid.NewGuid();
			var devices = new List<MMSDevice>
			{
				new MMSDevice(DiscoveryType.mDNS, guid, Guid.Empty, "Den", "10.0.0.2", 5004),
				new MMSDevice(DiscoveryType.mDNS, guid, Guid.Empty, "Den", "10.0.0.9", 5005),
				new MMSDevice(DiscoveryType.mDNS, guid, Guid.Empty, "Kitchen", "10.0.0.2", 5004),
			};

			// All three devices share a GUID and discovery type. The second differs only in
			// address and port and is dropped. The third has another description and is kept, so
			// address and port play no part in equality.
			Assert.Equal(new[] { "Den", "Kitchen" }, devices.Distinct().Select(d => d.Description));
		}
	}
}
