/*
 * Maps a Forms view's horizontal alignment to Android gravity flags for a native text control;
 * unknown values fall back to Start.
 */
using Android.Views;
using Xamarin.Forms;

namespace CymeVel.Droid.Utils
{
	public static class RendererTextAlignmentHelper
	{
		public static GravityFlags SetAlignmentFromHorizontalOptions(Xamarin.Forms.View element)
		{
			switch (element.HorizontalOptions.Alignment)
			{
				case LayoutAlignment.Start:
					return GravityFlags.Start;

				case LayoutAlignment.Center:
					// Center also centers vertically.
					return GravityFlags.CenterVertical | GravityFlags.CenterHorizontal;

				case LayoutAlignment.End:
					return GravityFlags.End;

				case LayoutAlignment.Fill:
					return GravityFlags.Fill;

				default:
					return GravityFlags.Start;
			}
		}
	}
}
