/*
 * Java object that pairs a view with its move handler, so both can be passed to Android APIs that
 * take a Java object.
 */
using Android.Views;
using System;

namespace CymeVel.Droid.Utils
{
	public class ItemViewLinkObject : Java.Lang.Object
	{
		public ItemViewLinkObject(View view, IItemMovedHandler moveHandler)
		{
			View = view;
			MoveHandler = moveHandler;
		}

		public View View { get; private set; }

		public IItemMovedHandler MoveHandler { get; private set; }
	}
}
