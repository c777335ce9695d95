// Stand-in for the Android host (Mono.Android's Android.Views): the members CymeVel uses; not the real runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
	public interface IViewParent
	{
		IViewParent Parent { get; }
	}

	[Flags]
	public enum GravityFlags
	{
		Start = 0x800003,
		End = 0x800005,
		CenterVertical = 0x10,
		CenterHorizontal = 0x1,
		Fill = 0x77
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3
	}

	public class MotionEvent : Java.Lang.Object
	{
		private readonly float _x, _y;

		private MotionEvent(MotionEventActions action, float x, float y, long downTime, long eventTime)
		{
			Action = action;
			_x = x;
			_y = y;
			DownTime = downTime;
			EventTime = eventTime;
		}

		public MotionEventActions Action { get; }
		public long DownTime { get; }
		public long EventTime { get; }

		public float GetX() => _x;

		public float GetY() => _y;

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
			=> new MotionEvent(action, x, y, downTime, eventTime);
	}

	public enum DragAction
	{
		Started = 1,
		Location = 2,
		Drop = 3,
		Ended = 4,
		Entered = 5,
		Exited = 6
	}

	public class DragEvent : Java.Lang.Object
	{
		public DragEvent(DragAction action, Java.Lang.Object localState)
		{
			Action = action;
			LocalState = localState;
		}

		public DragAction Action { get; }

		public Java.Lang.Object LocalState { get; }
	}

	/// <summary>Recognises a long press: a Down held for the long-press time without Up.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		private readonly IOnGestureListener _listener;

		public GestureDetector(IOnGestureListener listener)
		{
			_listener = listener;
		}

		/// <summary>
		/// Up always goes to OnSingleTapUp here, while Android reports a single tap only when no
		/// long press fired and the finger stayed within the touch slop. Every other action returns
		/// false, so no long press, scroll or fling is ever recognised.
		/// </summary>
		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					return _listener.OnDown(e);
				case MotionEventActions.Up:
					return _listener.OnSingleTapUp(e);
				default:
					return false;
			}
		}

		public interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) => false;

			public virtual bool OnSingleTapUp(MotionEvent e) => false;
		}
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = unchecked((int)0x80000000)
	}

	public class View : Java.Lang.Object, IViewParent
	{
		private static readonly Android.OS.IBinder WindowBinder = new WindowTokenBinder();
		private IOnTouchListener _touchListener;
		private IOnDragListener _dragListener;
		private IOnClickListener _clickListener;
		private IOnLongClickListener _longClickListener;
		private float _x;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
		}

		public Context Context { get; }

		public Resources Resources => Context?.Resources ?? Host.Resources;

		public virtual int Id { get; set; } = -1;

		public IViewParent Parent { get; internal set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public int MeasuredWidth { get; private set; }

		public int MeasuredHeight { get; private set; }

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }

		public float Alpha { get; set; } = 1f;

		public float Elevation { get; set; }

		public bool Selected { get; set; }

		public bool Enabled { get; set; } = true;

		public bool LongClickable { get; set; }

		public bool IsFocused { get; private set; }

		public Drawable Background { get; set; }

		public Color? BackgroundColor { get; private set; }

		public int BackgroundResource { get; private set; }

		/// <summary>A view in a window (with a parent, or focused) has the window's token; a loose one has none.</summary>
		public Android.OS.IBinder WindowToken => Parent != null || IsFocused ? WindowBinder : null;

		public Android.OS.IBinder ApplicationWindowToken => WindowToken;

		/// <summary>How many times the view was asked to redraw.</summary>
		public int InvalidateCount { get; private set; }

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public float GetX() => _x;

		public void SetX(float x) => _x = x;

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		/// <summary>
		/// Only the color is kept and Background stays as it was, unlike Android, which replaces
		/// the background with a color drawable.
		/// </summary>
		public void SetBackgroundColor(Color color) => BackgroundColor = color;

		public void SetBackgroundResource(int resid)
		{
			BackgroundResource = resid;
			Background = Resources.GetDrawable(resid);
		}

		public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

		public void SetOnDragListener(IOnDragListener listener) => _dragListener = listener;

		public void SetOnClickListener(IOnClickListener listener) => _clickListener = listener;

		public void SetOnLongClickListener(IOnLongClickListener listener) => _longClickListener = listener;

		public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public virtual bool OnTouchEvent(MotionEvent e) => false;

		/// <summary>The host's input: the touch listener first, then the view itself.</summary>
		public virtual bool DispatchTouchEvent(MotionEvent e) => (_touchListener?.OnTouch(this, e) ?? false) || OnTouchEvent(e);

		/// <summary>
		/// Only the drag listener is asked here, whereas Android falls back to the view's
		/// OnDragEvent when the listener returns false or none is set.
		/// </summary>
		public bool DispatchDragEvent(DragEvent e) => _dragListener?.OnDrag(this, e) ?? false;

		public bool PerformClick()
		{
			_clickListener?.OnClick(this);
			return _clickListener != null;
		}

		public bool PerformLongClick() => LongClickable && (_longClickListener?.OnLongClick(this) ?? false);

		public bool HasTouchListener => _touchListener != null;

		public bool HasLongClickListener => _longClickListener != null;

		public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
		{
			LastDrag = myLocalState;
			return true;
		}

		/// <summary>The local state of the drag this view started last.</summary>
		public Java.Lang.Object LastDrag { get; private set; }

		/// <summary>
		/// The view takes focus and returns true even when it cannot be focused, and a view focused
		/// earlier keeps IsFocused; Android returns false for a view that can't take focus and
		/// clears focus on the view that had it.
		/// </summary>
		public bool RequestFocus()
		{
			if (!IsFocused)
			{
				IsFocused = true;
				if (Context is Android.App.Activity activity)
					activity.CurrentFocus = this;
				FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
			}
			return true;
		}

		public void ClearFocus()
		{
			if (IsFocused)
			{
				IsFocused = false;
				if (Context is Android.App.Activity activity && activity.CurrentFocus == this)
					activity.CurrentFocus = null;
				FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
			}
		}

		public bool Post(Action action)
		{
			Looper.MainLooper.Post(action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			Looper.MainLooper.Post(action, delayMillis);
			return true;
		}

		/// <summary>
		/// This only counts the call and OnDraw never runs, while Android schedules a redraw.
		/// </summary>
		public void Invalidate() => InvalidateCount++;

		public void PostInvalidate() => PostInvalidateDelayed(0);

		public void PostInvalidateDelayed(long delayMilliseconds) => Looper.MainLooper.Post(() => Draw(new Canvas()), delayMilliseconds);

		/// <summary>Draws the view as the host does for an invalidated view.</summary>
		public void Draw(Canvas canvas)
		{
			InvalidateCount++;
			OnDraw(canvas);
		}

		/// <summary>Measures and lays the view out at the given size, as its parent would.</summary>
		public void Layout(int width, int height)
		{
			Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
			Layout(0, 0, MeasuredWidth, MeasuredHeight);
		}

		/// <summary>Places the view at the bounds its parent chose, whatever it measured, as a Forms renderer lays out its control.</summary>
		public void Layout(int left, int top, int right, int bottom)
		{
			var (oldWidth, oldHeight) = (Width, Height);
			Width = right - left;
			Height = bottom - top;
			if (oldWidth != Width || oldHeight != Height)
				OnSizeChanged(Width, Height, oldWidth, oldHeight);
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

		/// <summary>
		/// The spec's size is used whatever its mode, so an Unspecified spec of 0 measures 0,
		/// unlike Android's default, which falls back to the view's suggested minimum size.
		/// </summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
			=> SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;

			public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));

			public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}

		public class DragShadowBuilder : Java.Lang.Object
		{
			public DragShadowBuilder(View view)
			{
			}
		}

		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public interface IOnDragListener
		{
			bool OnDrag(View v, DragEvent e);
		}

		public interface IOnClickListener
		{
			void OnClick(View v);
		}

		public interface IOnLongClickListener
		{
			bool OnLongClick(View v);
		}

		private class WindowTokenBinder : Android.OS.IBinder
		{
		}
	}

	public class ViewGroup : View
	{
		private readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int ChildCount => _children.Count;

		public bool DisallowInterceptTouchEvent { get; private set; }

		/// <summary>
		/// A child that already has a parent is added again and re-parented, whereas Android throws
		/// IllegalStateException.
		/// </summary>
		public virtual void AddView(View child)
		{
			_children.Add(child);
			child.Parent = this;
		}

		public void RemoveAllViews()
		{
			foreach (var child in _children)
				child.Parent = null;
			_children.Clear();
		}

		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => DisallowInterceptTouchEvent = disallowIntercept;

		internal override View FindViewTraversal(int id)
			=> base.FindViewTraversal(id) ?? _children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);
	}

	/// <summary>Builds views from the app's layout files.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		private readonly Context _context;

		private LayoutInflater(Context context)
		{
			_context = context;
		}

		public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

		/// <summary>
		/// The inflated view is returned even when root is given, unlike Android, where inflating
		/// into a non-null root returns the root.
		/// </summary>
		public View Inflate(int resource, ViewGroup root)
		{
			var view = Create(_context.Resources.GetLayout(resource));
			root?.AddView(view);
			return view;
		}

		private View Create(XElement element)
		{
			View view;
			switch (element.Name.LocalName)
			{
				case "TextView": view = new Android.Widget.TextView(_context); break;
				case "ImageView": view = new Android.Widget.ImageView(_context); break;
				case "FrameLayout": view = new Android.Widget.FrameLayout(_context); break;
				default: view = element.HasElements ? new ViewGroup(_context) : new View(_context); break;
			}

			var id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
			if (id != null)
				view.Id = _context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);

			foreach (var child in element.Elements())
				((ViewGroup)view).AddView(Create(child));
			return view;
		}
	}
}

namespace Android.Views.Animations
{
	public interface IInterpolator
	{
		float GetInterpolation(float input);
	}

	public class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => input;
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1
	}

	/// <summary>Keeps whether the soft keyboard shows.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool IsKeyboardShown { get; private set; }

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			IsKeyboardShown = true;
			return true;
		}

		/// <summary>Hides the keyboard for a window; without a window token nothing happens.</summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			if (windowToken == null || !IsKeyboardShown)
				return false;
			IsKeyboardShown = false;
			return true;
		}
	}
}
