/*
 * Adapts a C# Action to an Android click listener; a null action makes clicks do nothing.
 */
using Android.Views;
using System;
using CymeVel.Common.Utils;

namespace CymeVel.Droid.Utils
{
	public class ClickWrapper : Java.Lang.Object, View.IOnClickListener
	{
		private readonly Action _onClick;

		public ClickWrapper(Action onClick)
		{
			_onClick = onClick;
		}

		public void OnClick(View v)
		{
			_onClick?.Invoke();
		}
	}
}
