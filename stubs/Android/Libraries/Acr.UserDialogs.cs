// Replacement of the Acr.UserDialogs library (not served here): the members CymeVel calls.
using System;

namespace Acr.UserDialogs
{
	/// <summary>The dialogs service; CymeVel only registers it.</summary>
	public interface IUserDialogs
	{
	}

	public static class UserDialogs
	{
		private static IUserDialogs _instance;

		/// <summary>Binds the dialogs to the activity that shows them.</summary>
		public static void Init(Android.App.Activity activity) => _instance = new ActivityDialogs(activity);

		public static IUserDialogs Instance => _instance ?? throw new ArgumentException("UserDialogs.Init was not called");

		private class ActivityDialogs : IUserDialogs
		{
			public ActivityDialogs(Android.App.Activity activity)
			{
				Activity = activity;
			}

			public Android.App.Activity Activity { get; }
		}
	}
}
