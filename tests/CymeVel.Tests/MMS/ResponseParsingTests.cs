/*
 * Feeds raw server text to MMSResponseParser and MMSResponse. Event lines split into type, MRAD
 * flag, id, property and value. Confirmation and XML replies yield a command key. XML bodies
 * become response models, and malformed or empty XML gives null.
 */
using System.Linq;
using CymeVel.MMS;
using CymeVel.MMS.Enums;
using CymeVel.MMS.Models;
using Serilog;
using Xunit;

namespace CymeVel.Tests.MMS
{
	public class ResponseParsingTests
	{
		[Fact]
		public void ServerLinesBecomeEvents()
		{
			// The value keeps everything after the equals sign, spaces included, so "42 dB" stays
			// whole.
			var changed = MMSResponseParser.ParseEvent("StateChanged Main Volume=42 dB");
			Assert.Equal(MMSEventType.StateChanged, changed.Type);
			Assert.False(changed.MRAD);
			Assert.Equal(("Main", "Volume", "42 dB"), (changed.Id, changed.Property, changed.Value));

			// An "mrad." prefix in either case sets MRAD and is stripped before the type is looked
			// up; the trailing CRLF does not end up in the value.
			var mrad = MMSResponseParser.ParseEvent("mrad.ReportState Zone1 Source=Radio\r\n");
			Assert.Equal(MMSEventType.ReportState, mrad.Type);
			Assert.True(mrad.MRAD);
			Assert.Equal("Radio", mrad.Value);
			Assert.True(MMSResponseParser.ParseEvent("MRAD.StateChanged Z Mute=True").MRAD);

			// With no id, the quoted argument becomes the value without its quotes, and Id is the
			// empty string, not null.
			var bare = MMSResponseParser.ParseEvent("SourceName \"Tuner\"");
			Assert.Equal(MMSEventType.SourceName, bare.Type);
			Assert.Equal("Tuner", bare.Value);
			Assert.Equal(string.Empty, bare.Id);

			Assert.Null(MMSResponseParser.ParseEvent("<Zones/>"));
			Assert.Null(MMSResponseParser.ParseEvent("Unknown Main Volume=1"));
		}

		[Fact]
		public void ReplyKeysComeFromConfirmationsAndXml()
		{
			Assert.Equal("SetVolume", MMSResponseParser.GetCommandKeyFromConfirmation("SetVolume 50"));
			Assert.Equal("Exit", MMSResponseParser.GetCommandKeyFromConfirmation("Exit"));
			// The key is the root element's name, with or without attributes or a closing tag.
			Assert.Equal("Zones", MMSResponseParser.GetCommandKeyFromXML("<Zones total=\"2\"><Zone/></Zones>"));
			Assert.Equal("PickList", MMSResponseParser.GetCommandKeyFromXML("<PickList>"));
			Assert.Null(MMSResponseParser.GetCommandKeyFromXML("no xml here"));
		}

		[Fact]
		public void XmlRepliesConvertIntoModels()
		{
			var logger = new LoggerConfiguration().CreateLogger();
			var zones = Reply(logger, "<Zones><Zone name=\"Kitchen\" id=\"1\"/><Zone name=\"Den\" id=\"2\"/></Zones>").ConvertTo<ZonesResponse>();
			Assert.Equal(2, zones.Zones.Count);

			var picks = Reply(logger, "<PickList total=\"3\" clearOnSelect=\"1\"><PickItem/></PickList>").ConvertTo<PickListResponse>();
			Assert.Equal(3, picks.Total);
			Assert.Single(picks.Items);

			// The two zones share a name but not an id, so AreEqual must not compare by name
			// alone.
			var groups = Reply(logger, "<ZoneGroups><ZoneGroup name=\"Downstairs\"><vol><zone name=\"Kitchen\" id=\"1\" on=\"1\" /><zone name=\"Kitchen\" id=\"2\" on=\"0\" /></vol></ZoneGroup></ZoneGroups>").ConvertTo<ZoneGroupsResponse>();
			var kitchens = groups.ZoneGroups[0].VolumeGroup;
			Assert.Equal(("1", "2"), (kitchens[0].Id, kitchens[1].Id));
			Assert.False(MMSZoneGroupZone.AreEqual(kitchens[0], kitchens[1]));

			// Truncated XML and an empty body both convert to null and do not throw.
			Assert.Null(Reply(logger, "<Zones><Zone").ConvertTo<ZonesResponse>());
			Assert.Null(Reply(logger, "").ConvertTo<ZonesResponse>());
		}

		private static MMSResponse Reply(ILogger logger, string xml) => new MMSResponse(logger) { Response = xml };
	}
}
