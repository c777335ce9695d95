/*
 * Shows a splash-themed launch screen in portrait, then opens the main activity from OnResume.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;

namespace CymeVel.Droid
{
    [Activity(Label = "CymeVel", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/Theme.Splash", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]

    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
            // NoHistory drops the splash once it is left, so Back never returns to it.
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
