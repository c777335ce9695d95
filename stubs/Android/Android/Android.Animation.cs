// Stand-in for the Android host (Mono.Android's Android.Animation): animations run on the main looper
// for their duration, on the host clock; not the real runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Views.Animations;

namespace Android.Animation
{
	public abstract class Animator : Java.Lang.Object
	{
		private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();

		protected IEnumerable<IAnimatorListener> Listeners => _listeners.ToList();

		public void AddListener(IAnimatorListener listener) => _listeners.Add(listener);

		public abstract void Start();

		public abstract void Cancel();

		public interface IAnimatorListener
		{
			void OnAnimationCancel(Animator animation);
			void OnAnimationEnd(Animator animation);
			void OnAnimationRepeat(Animator animation);
			void OnAnimationStart(Animator animation);
		}
	}

	public class PropertyValuesHolder : Java.Lang.Object
	{
		private PropertyValuesHolder(string propertyName, float[] values)
		{
			PropertyName = propertyName;
			Values = values;
		}

		public string PropertyName { get; }

		internal float[] Values { get; }

		public static PropertyValuesHolder OfFloat(string propertyName, params float[] values) => new PropertyValuesHolder(propertyName, values);
	}

	/// <summary>Sets a view's property from its first to its last value over the duration.</summary>
	public class ObjectAnimator : Animator
	{
		private PropertyValuesHolder[] _values;
		private long _duration = 300;
		/// <summary>
		/// Linear by default here, unlike Android, whose animators default to
		/// AccelerateDecelerateInterpolator.
		/// </summary>
		private IInterpolator _interpolator = new LinearInterpolator();
		private int _run;

		public Java.Lang.Object Target { get; private set; }

		public bool IsRunning { get; private set; }

		public static ObjectAnimator OfPropertyValuesHolder(Java.Lang.Object target, params PropertyValuesHolder[] values)
			=> new ObjectAnimator { Target = target, _values = values };

		public void SetInterpolator(IInterpolator value) => _interpolator = value;

		public ObjectAnimator SetDuration(long duration)
		{
			_duration = duration;
			return this;
		}

		public override void Start()
		{
			var run = ++_run;
			IsRunning = true;
			foreach (var listener in Listeners)
				listener.OnAnimationStart(this);
			// Only the first value is set at start and the last after the duration; Android also
			// sets the frames in between.
			Apply(0f);
			Looper.MainLooper.Post(() =>
			{
				if (run != _run || !IsRunning)
					return;
				Apply(1f);
				IsRunning = false;
				foreach (var listener in Listeners)
					listener.OnAnimationEnd(this);
			}, _duration);
		}

		/// <summary>Stops where it is; the listeners hear of the cancel and of the end.</summary>
		public override void Cancel()
		{
			if (!IsRunning)
				return;
			IsRunning = false;
			_run++;
			foreach (var listener in Listeners)
				listener.OnAnimationCancel(this);
			foreach (var listener in Listeners)
				listener.OnAnimationEnd(this);
		}

		private void Apply(float fraction)
		{
			var view = Target as View;
			foreach (var holder in _values)
			{
				var from = holder.Values.First();
				var to = holder.Values.Last();
				var value = from + (to - from) * _interpolator.GetInterpolation(fraction);
				// Only "x" and "alpha" are applied; any other property name is ignored here, where
				// Android would call its setter.
				if (holder.PropertyName == "x")
					view?.SetX(value);
				else if (holder.PropertyName == "alpha" && view != null)
					view.Alpha = value;
			}
		}
	}
}
