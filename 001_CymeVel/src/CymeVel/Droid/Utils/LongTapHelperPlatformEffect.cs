/*
 * Android side of the long-tap effect. On attach it finds the single LongTapHelperEffect on the
 * element and hooks a helper to the native view, or its container when there is none, as both
 * touch and long-click listener. A long click runs the recognizer's command with its parameter. On
 * detach both listeners are removed and long clicks are disabled. The assembly attributes register
 * the class under the effect's group and name.
 */
using Android.Views;
using System.Linq;
using System.Windows.Input;
using CymeVel.Common.Utils;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName(LongTapHelperEffect.GroupName)]
[assembly: Xamarin.Forms.ExportEffect(typeof(CymeVel.Droid.Utils.LongTapHelperPlatformEffect), LongTapHelperEffect.EffectName)]
namespace CymeVel.Droid.Utils
{
	public class LongTapHelperPlatformEffect : PlatformEffect
	{
		protected override void OnAttached()
		{
			var control = Control ?? Container;
			if (control != null)
			{
				// Single throws unless exactly one LongTapHelperEffect is attached.
				var recognizer = Element.Effects.OfType<LongTapHelperEffect>().Single().Recognizer;
				var longTapHelper = new LongTapHelper(recognizer);

				control.SetOnTouchListener(longTapHelper);
				control.SetOnLongClickListener(longTapHelper);
				control.LongClickable = true;
			}
		}

		protected override void OnDetached()
		{
			var control = Control ?? Container;
			if (control != null)
			{
				control.SetOnLongClickListener(null);
				control.SetOnTouchListener(null);
				control.LongClickable = false;
			}
		}

		private class LongTapHelper : Java.Lang.Object, View.IOnLongClickListener, View.IOnTouchListener
		{
			private readonly LongTapGestureRecognizer _recognizer;
			private readonly GestureDetector _detector = new GestureDetector(new GestureDetector.SimpleOnGestureListener());

			public LongTapHelper(LongTapGestureRecognizer recognizer)
			{
				_recognizer = recognizer;
			}

			public bool OnLongClick(View v)
			{
				ICommand command = _recognizer.Command;
				if (command != null)
				{
					command.ExecuteIfPossible(_recognizer.CommandParameter);
				}
				// Returning true consumes the long click, whether or not a command ran.
				return true;
			}

			public bool OnTouch(View v, MotionEvent e)
			{
				// Touches go to a gesture detector with the default listener, and its result is
				// returned.
				return _detector.OnTouchEvent(e);
			}
		}
	}
}
