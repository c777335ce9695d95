/*
 * These tests cover MainActivity.RequestLocationPermissionsIfNeeded using the Host's granted
 * permissions. By default the Host answers a prompt as soon as RunPending runs. With
 * AnswerPermissionsAtOnce false, the test answers the prompt itself later. Each such test restores
 * the flag in finally so later tests get immediate answers again.
 */
using System.Threading.Tasks;
using Android;
using CymeVel.Droid;
using Xunit;

namespace CymeVel.Tests.App
{
	public class PermissionTests
	{
		private static readonly string Fine = Manifest.Permission.AccessFineLocation;
		private static readonly string Coarse = Manifest.Permission.AccessCoarseLocation;

		[Fact]
		public async Task EitherLocationPermissionGrantedCountsAsAccepted()
		{
			var activity = new MainActivity();
			Host.GrantedPermissions.Clear();
			// Granting only the coarse permission is enough for the request to answer true.
			Host.GrantedPermissions.Add(Coarse);

			var request = activity.RequestLocationPermissionsIfNeeded();
			// The request is pending until RunPending delivers the prompt's answer.
			Host.RunPending();

			Assert.True(await request);
		}

		[Fact]
		public async Task DeniedOrInterruptedPromptsAnswerFalse()
		{
			var activity = new MainActivity();
			Host.GrantedPermissions.Clear();
			var denied = activity.RequestLocationPermissionsIfNeeded();
			Host.RunPending();
			Assert.False(await denied);

			Host.AnswerPermissionsAtOnce = false;
			try
			{
				var interrupted = activity.RequestLocationPermissionsIfNeeded();
				// A prompt that is interrupted before an answer completes the request with false.
				Host.AnswerPermissions(interrupted: true);
				Assert.False(await interrupted);
			}
			finally
			{
				Host.AnswerPermissionsAtOnce = true;
			}
		}

		[Fact]
		public async Task TwoCallersShareOnePrompt()
		{
			var activity = new MainActivity();
			Host.GrantedPermissions.Clear();
			Host.GrantedPermissions.Add(Fine);
			Host.AnswerPermissionsAtOnce = false;
			try
			{
				var first = activity.RequestLocationPermissionsIfNeeded();
				// The second request starts while the first is still pending, and one answer
				// completes both.
				var second = activity.RequestLocationPermissionsIfNeeded();
				Host.AnswerPermissions();
				Assert.True(await first);
				Assert.True(await second);
			}
			finally
			{
				Host.AnswerPermissionsAtOnce = true;
			}
		}
	}
}
