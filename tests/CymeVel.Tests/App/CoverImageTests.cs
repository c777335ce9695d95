/*
 * Tests CoverImageHelper.Load. A call without a view must not throw. The "no_cover" placeholder
 * shows while the server is paused, and the downloaded bitmap replaces it after Resume.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Graphics.Drawables;
using CymeVel.Droid.Helpers;
using CymeVel.MMS.Interfaces;
using CymeVel.Tests.Network;
using FFImageLoading.Views;
using Xunit;

namespace CymeVel.Tests.App
{
	public class CoverImageTests
	{
		[Fact]
		public async Task ThePlaceholderShowsUntilTheServersArtArrives()
		{
			using (var server = StandIn.MediaServer())
			{
				await StandIn.Connect();
				var rest = StandIn.App<IRESTConnection>();
				Assert.True(SpinWait.SpinUntil(() => rest.GetProperty<string>("InstanceName") == "Main", 5000));
				var view = new ImageViewAsync(Application.Context);

				CoverImageHelper.Load(null, Guid.Empty);
				// Pausing the server holds back the art, so the placeholder can be observed before
				// anything arrives.
				server.Pause();
				CoverImageHelper.Load(view, new Guid("1c6e3d8b-2f4a-4b7c-9d0e-1f2a3b4c5d6e"));
				Host.RunPending();
				Assert.Equal("no_cover", view.Drawable.ResourceName);
				server.Resume();

				// RunPending runs inside the wait so that the view update posted after the
				// download can happen.
				Assert.True(SpinWait.SpinUntil(() => { Host.RunPending(); return (view.Drawable as BitmapDrawable)?.Bitmap.Width == 4; }, 5000));
				await StandIn.App<IMMSConnectionManager>().Disconnect();
			}
		}
	}
}
