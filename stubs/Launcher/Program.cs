// Stand-in for the Android host's launcher: starts the app's MainLauncher activity, runs the main
// loop, and when standard input ends lets the system close the activities (OnPause, OnStop, OnDestroy).
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.OS;

namespace CymeVel.Launcher
{
	public static class Program
	{
		public static void Main()
		{
			var mainLauncher = Host.FindMainLauncher(typeof(CymeVel.Droid.MainActivity).Assembly);
			Application.Context.StartActivity(new Intent(Application.Context, mainLauncher));

			Task.Run(() =>
			{
				while (Console.In.ReadLine() != null)
				{
				}
				new Handler(Looper.MainLooper).Post(Host.CloseAll);
			});

			Looper.Loop();
		}
	}
}
