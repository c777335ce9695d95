// Stand-in for the Android host (Mono.Android's Android.Content.PM): the members CymeVel uses; not the real runtime.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenLayout = 0x100,
		ScreenSize = 0x400
	}

	public enum LaunchMode
	{
		Multiple,
		SingleTop,
		SingleTask,
		SingleInstance
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	/// <summary>Reads the package's identity from the app's AndroidManifest.xml.</summary>
	public class PackageManager : Java.Lang.Object
	{
		private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		private readonly XElement _manifest;

		public PackageManager(string manifestPath)
		{
			// A missing manifest gives a package with no name, which no installed package on a
			// device has.
			_manifest = File.Exists(manifestPath) ? XElement.Load(manifestPath) : new XElement("manifest");
		}

		public string PackageName => (string)_manifest.Attribute("package");

		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != PackageName)
				throw new NameNotFoundException(packageName);

			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = (string)_manifest.Attribute(AndroidNs + "versionName"),
				VersionCode = (int?)_manifest.Attribute(AndroidNs + "versionCode") ?? 0
			};
		}

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name)
			{
			}
		}
	}
}
