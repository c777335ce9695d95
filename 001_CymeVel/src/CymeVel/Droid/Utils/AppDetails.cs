/*
 * Reads the app's package info once, at construction, and returns its version name on request.
 */
using Android.App;
using Android.Content.PM;
using CymeVel.MMS.Utils;

namespace CymeVel.Droid.Utils
{
    public class AppDetails : IAppDetails
    {
        private PackageInfo _appInfo;

        public AppDetails()
        {
            var context = Application.Context;
            _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }
    }
}
