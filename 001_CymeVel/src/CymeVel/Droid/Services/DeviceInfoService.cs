/*
 * Supplies device and app details: the id is read from settings and, when missing or empty, a new
 * GUID is created and saved so later runs reuse it. Version and screen density are read once in
 * the constructor, while the name, culture, device type and OS version are recomputed on each
 * read.
 */
using System;
using System.Globalization;
using Android.App;
using Android.OS;
using CymeVel.Common.Services;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace CymeVel.Droid.Services
{
	/// <summary>
	/// The device from the host's build information, the app from its package; the id is made once
	/// and kept in the settings.
	/// </summary>
	public class DeviceInfoService : IDeviceInfoService
	{
		private const string DeviceIdKey = "DeviceId";

		public DeviceInfoService(ISettings settings)
		{
			Id = settings.GetValueOrDefault(DeviceIdKey, null);
			if (string.IsNullOrEmpty(Id))
			{
				Id = Guid.NewGuid().ToString();
				settings.AddOrUpdateValue(DeviceIdKey, Id);
			}

			var context = Android.App.Application.Context;
			var package = context.PackageManager.GetPackageInfo(context.PackageName, 0);
			AppVersion = package.VersionName;
			// The invariant culture keeps the build number's text independent of the device's
			// culture.
			AppBuildVersion = package.VersionCode.ToString(CultureInfo.InvariantCulture);
			ScreenScale = context.Resources.DisplayMetrics.Density;
		}

		public string Id { get; }
		public string Name => $"{Build.Manufacturer} {Build.Model}";
		public CultureInfo Culture => CultureInfo.CurrentCulture;
		public string AppVersion { get; }
		public string AppBuildVersion { get; }
		public string DeviceType => Device.Idiom.ToString();
		public string OSVersion => $"Android {Build.VERSION.Release}";
		public float ScreenScale { get; }
	}
}
