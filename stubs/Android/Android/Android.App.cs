// Stand-in for the Android host (Mono.Android's Android.App): the members CymeVel uses; not the real runtime.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media.Session;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
	}

	/// <summary>The application object; its Context is the one every component shares.</summary>
	public class Application : ContextWrapper
	{
		public static Context Context { get; } = new Application();
	}

	/// <summary>A screen; the host drives its lifecycle.</summary>
	public class Activity : ContextWrapper
	{
		public ScreenOrientation RequestedOrientation { get; set; }

		public View CurrentFocus { get; internal set; }

		public bool IsFinishing { get; internal set; }

		/// <summary>
		/// The lifecycle methods do nothing here, so an override that skips the base call passes,
		/// unlike Android, which throws SuperNotCalledException.
		/// </summary>
		protected internal virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected internal virtual void OnStart()
		{
		}

		protected internal virtual void OnResume()
		{
		}

		protected internal virtual void OnNewIntent(Intent intent)
		{
		}

		protected internal virtual void OnPause()
		{
		}

		protected internal virtual void OnStop()
		{
		}

		protected internal virtual void OnDestroy()
		{
		}

		public virtual void OnBackPressed() => Finish();

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		public void Finish() => Host.Finish(this);
	}

	public enum StartCommandResult
	{
		NotSticky = 2,
		Sticky = 1
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2
	}

	/// <summary>A background component; the host drives its lifecycle.</summary>
	public abstract class Service : ContextWrapper
	{
		public virtual void OnCreate()
		{
		}

		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

		public virtual void OnDestroy()
		{
		}

		public abstract IBinder OnBind(Intent intent);

		public void StopSelf() => Host.StopService(this);
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 0x8000000
	}

	public class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Intent intent)
		{
			Intent = intent;
		}

		public Intent Intent { get; }

		/// <summary>
		/// The request code and flags are ignored, so each call gives a new PendingIntent, while
		/// Android hands back the existing one for a matching intent and request code.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

		/// <summary>Delivers the intent as the system would when the user taps what holds it.</summary>
		public void Send()
		{
			// Whether an activity or a service starts follows the intent's component type here,
			// not, as on Android, whether GetActivity or GetService made it.
			if (Intent.Component != null && typeof(Activity).IsAssignableFrom(Intent.Component))
				Host.StartActivity(Intent);
			else
				Host.StartService(Intent);
		}
	}

	public enum NotificationVisibility
	{
		Private = 0,
		Public = 1
	}

	/// <summary>A built notification, as the shade would show it.</summary>
	public class Notification : Java.Lang.Object
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public string SubText { get; internal set; }
		public Bitmap LargeIcon { get; internal set; }
		public int SmallIcon { get; internal set; }
		public bool UsesChronometer { get; internal set; }
		public bool ShowWhen { get; internal set; }
		public long When { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public PendingIntent DeleteIntent { get; internal set; }
		public NotificationVisibility Visibility { get; internal set; }
		public MediaStyle Style { get; internal set; }
		public IList<Action> Actions { get; set; }

		public class Action : Java.Lang.Object
		{
			public int Icon { get; private set; }
			public string Title { get; private set; }
			public PendingIntent ActionIntent { get; private set; }

			public class Builder
			{
				private readonly Action _action;

				public Builder(int icon, string title, PendingIntent intent)
				{
					_action = new Action { Icon = icon, Title = title, ActionIntent = intent };
				}

				public Action Build() => _action;
			}
		}

		public class MediaStyle : Java.Lang.Object
		{
			public MediaSession.Token Session { get; private set; }
			public int[] CompactActions { get; private set; }

			public MediaStyle SetMediaSession(MediaSession.Token token)
			{
				Session = token;
				return this;
			}

			public MediaStyle SetShowActionsInCompactView(params int[] actions)
			{
				CompactActions = actions;
				return this;
			}
		}

		public class Builder : Java.Lang.Object
		{
			private readonly List<Action> _actions = new List<Action>();
			private string _title, _text, _subText;
			private Bitmap _largeIcon;
			private int _smallIcon;
			private bool _usesChronometer, _showWhen = true;
			private long _when;
			private PendingIntent _contentIntent, _deleteIntent;
			private NotificationVisibility _visibility;
			private MediaStyle _style;

			public Builder(Context context)
			{
			}

			public Builder SetStyle(MediaStyle style) { _style = style; return this; }
			public Builder SetSmallIcon(int icon) { _smallIcon = icon; return this; }
			public Builder SetLargeIcon(Bitmap icon) { _largeIcon = icon; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _contentIntent = intent; return this; }
			public Builder SetDeleteIntent(PendingIntent intent) { _deleteIntent = intent; return this; }
			public Builder SetShowWhen(bool show) { _showWhen = show; return this; }
			public Builder SetWhen(long when) { _when = when; return this; }
			public Builder SetUsesChronometer(bool uses) { _usesChronometer = uses; return this; }
			public Builder SetVisibility(NotificationVisibility visibility) { _visibility = visibility; return this; }
			public Builder SetContentTitle(string title) { _title = title; return this; }
			public Builder SetContentText(string text) { _text = text; return this; }
			public Builder SetSubText(string text) { _subText = text; return this; }
			public Builder AddAction(Action action) { _actions.Add(action); return this; }

			public Notification Build() => new Notification
			{
				Title = _title,
				Text = _text,
				SubText = _subText,
				LargeIcon = _largeIcon,
				SmallIcon = _smallIcon,
				UsesChronometer = _usesChronometer,
				ShowWhen = _showWhen,
				When = _when,
				ContentIntent = _contentIntent,
				DeleteIntent = _deleteIntent,
				Visibility = _visibility,
				Style = _style,
				Actions = new List<Action>(_actions)
			};
		}
	}

	/// <summary>Keeps what is notified until it is cancelled.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		private readonly Dictionary<int, Notification> _active = new Dictionary<int, Notification>();

		public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

		public void Notify(int id, Notification notification)
		{
			lock (_active)
				_active[id] = notification;
		}

		public void Cancel(int id)
		{
			lock (_active)
				_active.Remove(id);
		}

		/// <summary>The notification shown under the id, or null.</summary>
		public Notification Get(int id)
		{
			lock (_active)
				return _active.TryGetValue(id, out var notification) ? notification : null;
		}
	}

	/// <summary>The platform time dialog; the host answers it through OnTimeSet.</summary>
	public class TimePickerDialog : Java.Lang.Object
	{
		private readonly IOnTimeSetListener _listener;

		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
		{
			_listener = listener;
			Hour = hourOfDay;
			Minute = minute;
			Is24HourView = is24HourView;
		}

		public int Hour { get; }
		public int Minute { get; }
		public bool Is24HourView { get; }

		public static TimePickerDialog Shown { get; private set; }

		/// <summary>
		/// Show only records the dialog in Shown and nothing is displayed; Set answers as the user
		/// would, passing null where Android passes the TimePicker view.
		/// </summary>
		public void Show() => Shown = this;

		/// <summary>The user picks a time and confirms.</summary>
		public void Set(int hourOfDay, int minute) => _listener.OnTimeSet(null, hourOfDay, minute);

		public interface IOnTimeSetListener
		{
			void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute);
		}
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
		}
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
	}
}

namespace Android.Support.V4.App
{
	/// <summary>Permission requests, answered by the host with the grants a run sets.</summary>
	public static class ActivityCompat
	{
		/// <summary>
		/// Always false here, whereas Android returns true after the user has denied the permission
		/// once without asking not to be asked again.
		/// </summary>
		public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;

		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
			=> Host.RequestPermissions(activity, permissions, requestCode);

		public interface IOnRequestPermissionsResultCallback
		{
			void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults);
		}
	}
}
