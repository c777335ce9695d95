// Stand-in for the Android host: the system side that starts components, answers permission prompts
// and keeps the system services. Not part of Android's API; the launcher and tests drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android
{
	public static class Host
	{
		private static readonly object _sync = new object();
		private static readonly List<Activity> _activities = new List<Activity>();
		private static readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
		private static readonly Dictionary<string, Java.Lang.Object> _systemServices = new Dictionary<string, Java.Lang.Object>();
		private static int _startId;
		private static bool _inBackground;
		private static Resources _resources;
		private static PackageManager _packageManager;

		/// <summary>The app's private files folder exists from install, as on a device.</summary>
		static Host()
		{
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
		}

		/// <summary>The folder that holds the app's AndroidManifest.xml and Resources/.</summary>
		public static string AppDirectory { get; set; } = AppContext.BaseDirectory;

		/// <summary>What the user answers to permission prompts; a permission not listed is denied.</summary>
		public static ISet<string> GrantedPermissions { get; } = new HashSet<string>();

		/// <summary>When false, a permission prompt is left open until AnswerPermissions is called.</summary>
		public static bool AnswerPermissionsAtOnce { get; set; } = true;

		/// <summary>What ending the process does; a test may replace it.</summary>
		public static Action ExitAction { get; set; } = () => Environment.Exit(0);

		public static Resources Resources => _resources ?? (_resources = new Resources(AppDirectory));

		public static PackageManager PackageManager => _packageManager ?? (_packageManager = new PackageManager(Path.Combine(AppDirectory, "AndroidManifest.xml")));

		public static IReadOnlyList<Activity> Activities
		{
			get { lock (_sync) return _activities.ToList(); }
		}

		public static T GetService<T>() where T : Service
		{
			lock (_sync)
				return _services.TryGetValue(typeof(T), out var service) ? (T)service : null;
		}

		internal static Java.Lang.Object GetSystemService(string name)
		{
			lock (_sync)
			{
				if (!_systemServices.TryGetValue(name, out var service))
				{
					switch (name)
					{
						case Context.InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
						case Context.WifiService: service = new Android.Net.Wifi.WifiManager(); break;
						case Context.NotificationService: service = new NotificationManager(); break;
						default: return null;
					}
					_systemServices[name] = service;
				}
				return service;
			}
		}

		/// <summary>The activity marked MainLauncher in the loaded assemblies.</summary>
		public static Type FindMainLauncher(Assembly assembly)
			=> assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

		/// <summary>
		/// Starts an activity on the main looper: the top one pauses, the new one is created, started and resumed.
		/// A SingleTop activity that is already on top gets the intent through OnNewIntent instead.
		/// </summary>
		internal static void StartActivity(Intent intent)
		{
			Looper.MainLooper.Post(() =>
			{
				var previous = Activities.LastOrDefault();
				if (previous?.GetType() == intent.Component && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop)
				{
					if (_inBackground)
						previous.OnStart();
					else
						previous.OnPause();
					previous.OnNewIntent(intent);
					previous.OnResume();
					_inBackground = false;
					return;
				}
				previous?.OnPause();
				var activity = (Activity)Activator.CreateInstance(intent.Component);
				lock (_sync)
					_activities.Add(activity);
				activity.OnCreate(null);
				activity.OnStart();
				activity.OnResume();
				_inBackground = false;
				if (previous != null)
				{
					previous.OnStop();
					if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
						Destroy(previous);
				}
			});
		}

		/// <summary>The user leaves the app: the top activity pauses and stops.</summary>
		public static void SendToBackground()
		{
			var top = Activities.LastOrDefault();
			top?.OnPause();
			top?.OnStop();
			_inBackground = true;
		}

		/// <summary>The user returns to the app: the top activity starts and resumes.</summary>
		public static void BringToForeground()
		{
			var top = Activities.LastOrDefault();
			top?.OnStart();
			top?.OnResume();
			_inBackground = false;
		}

		internal static void Finish(Activity activity)
		{
			Looper.MainLooper.Post(() =>
			{
				if (!Activities.Contains(activity))
					return;
				activity.OnPause();
				activity.OnStop();
				Destroy(activity);
			});
		}

		/// <summary>Closes every activity, top first, as the system does when the task ends.</summary>
		public static void CloseAll()
		{
			foreach (var activity in Activities.Reverse())
			{
				activity.OnPause();
				activity.OnStop();
				Destroy(activity);
			}
		}

		private static void Destroy(Activity activity)
		{
			activity.IsFinishing = true;
			lock (_sync)
				_activities.Remove(activity);
			activity.OnDestroy();
		}

		/// <summary>Creates the service if it is not running, then hands it the start command.</summary>
		internal static ComponentName StartService(Intent intent)
		{
			var type = intent.Component ?? FindServiceFor(intent.Action);
			if (type == null)
				return null;
			Service service;
			bool created = false;
			lock (_sync)
			{
				if (!_services.TryGetValue(type, out service))
				{
					service = (Service)Activator.CreateInstance(type);
					_services[type] = service;
					created = true;
				}
			}
			if (created)
				service.OnCreate();
			service.OnStartCommand(intent, 0, ++_startId);
			return new ComponentName(type);
		}

		internal static bool StopService(Intent intent)
		{
			Service service;
			lock (_sync)
				_services.TryGetValue(intent.Component ?? FindServiceFor(intent.Action) ?? typeof(void), out service);
			return service != null && StopService(service);
		}

		internal static bool StopService(Service service)
		{
			lock (_sync)
			{
				if (!_services.Remove(service.GetType()))
					return false;
			}
			service.OnDestroy();
			return true;
		}

		private static Type FindServiceFor(string action)
		{
			if (action == null)
				return null;
			lock (_sync)
			{
				return _services.Keys.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
			}
		}

		private static (Activity Activity, string[] Permissions, int RequestCode)? _pendingPermissions;

		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			_pendingPermissions = (activity, permissions, requestCode);
			if (AnswerPermissionsAtOnce)
				Looper.MainLooper.Post(() => AnswerPermissions());
		}

		/// <summary>Answers the open prompt from GrantedPermissions; interrupted, it answers with no permissions.</summary>
		public static void AnswerPermissions(bool interrupted = false)
		{
			var pending = _pendingPermissions;
			if (pending == null)
				return;
			_pendingPermissions = null;
			var (activity, permissions, requestCode) = pending.Value;
			if (interrupted)
			{
				activity.OnRequestPermissionsResult(requestCode, new string[0], new Permission[0]);
				return;
			}
			var results = permissions.Select(p => GrantedPermissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
			activity.OnRequestPermissionsResult(requestCode, permissions, results);
		}

		/// <summary>Runs the main looper's due work on the calling thread.</summary>
		public static int RunPending() => Looper.MainLooper.RunDue();

		/// <summary>Moves the host clock on, running each piece of work when the clock reaches its time, in order.</summary>
		public static void Advance(TimeSpan time)
		{
			var end = SystemClock.UptimeMillis() + (long)time.TotalMilliseconds;
			while (true)
			{
				RunPending();
				var next = Looper.MainLooper.NextDueIn();
				var now = SystemClock.UptimeMillis();
				if (next < 0 || now + next > end)
					break;
				SystemClock.Advance(next);
			}
			SystemClock.Advance(Math.Max(0, end - SystemClock.UptimeMillis()));
			RunPending();
		}

		internal static void Exit() => ExitAction();
	}
}
