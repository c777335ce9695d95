// Stand-in for the Android host (Mono.Android's Android.Content): the members CymeVel uses; not the real runtime.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content
{
	/// <summary>What an app component reaches the host through.</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";
		public const string WifiService = "wifi";
		public const string NotificationService = "notification";

		public virtual Context ApplicationContext => Android.App.Application.Context;

		public virtual Resources Resources => Host.Resources;

		public virtual PackageManager PackageManager => Host.PackageManager;

		public virtual string PackageName => Host.PackageManager.PackageName;

		public virtual Java.Lang.Object GetSystemService(string name) => Host.GetSystemService(name);

		public virtual void StartActivity(Intent intent) => Host.StartActivity(intent);

		public virtual ComponentName StartService(Intent service) => Host.StartService(service);

		public virtual bool StopService(Intent name) => Host.StopService(name);

		public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

		/// <summary>
		/// Only values written on the view reach the TypedArray; Android also fills attributes from
		/// styles and the theme.
		/// </summary>
		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(Resources, set, attrs);
	}

	public class ContextWrapper : Context
	{
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Type type)
		{
			ClassName = type.FullName;
		}

		public string ClassName { get; }
	}

	/// <summary>A request to start a component, or an action for one.</summary>
	public class Intent : Java.Lang.Object
	{
		public Intent(string action)
		{
			Action = action;
		}

		public Intent(Context packageContext, Type type)
		{
			// Only the component type is kept; the context is not used.
			Component = type;
		}

		public string Action { get; private set; }

		public Type Component { get; }

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}
	}

	public class ClipData : Java.Lang.Object
	{
		private ClipData(string label, string text)
		{
			Label = label;
			Text = text;
		}

		public string Label { get; }

		public string Text { get; }

		public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
	}
}
