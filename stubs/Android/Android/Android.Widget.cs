// Stand-in for the Android host (Mono.Android's Android.Widget): the members CymeVel uses; not the real runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public Drawable Drawable { get; private set; }

		public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

		public void SetImageBitmap(Bitmap bitmap) => Drawable = new BitmapDrawable(bitmap);
	}

	public class TextView : View
	{
		private Java.Lang.ICharSequence _text = new Java.Lang.String(string.Empty);

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public string Text
		{
			get => _text.ToString();
			set => SetText(new Java.Lang.String(value ?? string.Empty), BufferType.Normal);
		}

		/// <summary>The text with its spans, as last set.</summary>
		public Java.Lang.ICharSequence TextFormatted => _text;

		public string Hint { get; set; }

		public int HintResource { get; private set; }

		public TextUtils.TruncateAt Ellipsize { get; set; }

		public int MarqueeRepeatLimit { get; private set; }

		public bool SingleLine { get; private set; }

		public int Lines { get; private set; }

		public InputTypes InputType { get; set; }

		public ImeAction ImeOptions { get; set; }

		public GravityFlags Gravity { get; set; }

		public Color TextColor { get; private set; }

		public Color HintTextColor { get; private set; }

		public Typeface Typeface { get; private set; }

		public int CompoundDrawableLeft { get; private set; }

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public event EventHandler<EditorActionEventArgs> EditorAction;

		public void SetText(Java.Lang.ICharSequence text, BufferType type)
		{
			_text = text;
			TextChanged?.Invoke(this, new TextChangedEventArgs(text.ToString()));
		}

		public void SetText(string text, BufferType type) => SetText(new Java.Lang.String(text ?? string.Empty), type);

		public void SetHint(int resid)
		{
			HintResource = resid;
			Hint = Resources.GetString(resid);
		}

		public void SetMarqueeRepeatLimit(int marqueeLimit) => MarqueeRepeatLimit = marqueeLimit;

		public void SetSingleLine() => SingleLine = true;

		public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

		public void SetLines(int lines) => Lines = lines;

		public void SetTextColor(Color color) => TextColor = color;

		public void SetHintTextColor(Color color) => HintTextColor = color;

		/// <summary>
		/// The style argument is ignored here; Android derives a bold or italic face from the
		/// typeface when the style asks for one.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

		/// <summary>
		/// Only the left resource id is kept; Android sets all four drawables, sized to their
		/// intrinsic bounds.
		/// </summary>
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) => CompoundDrawableLeft = left;

		/// <summary>The host's input: the IME action key is pressed.</summary>
		public void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));

		public enum BufferType
		{
			Normal,
			Spannable,
			Editable
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId)
			{
				ActionId = actionId;
			}

			public ImeAction ActionId { get; }

			public bool Handled { get; set; } = true;
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}
	}

	public class SeekBar : View
	{
		public SeekBar(Context context) : base(context)
		{
		}

		public Drawable Thumb { get; private set; }

		public void SetThumb(Drawable thumb) => Thumb = thumb;
	}

	public class TimePicker : View
	{
		public TimePicker(Context context) : base(context)
		{
		}
	}

	public abstract class BaseAdapter : Java.Lang.Object
	{
		public event EventHandler DataSetChanged;

		public event EventHandler DataSetInvalidated;

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public virtual int GetItemViewType(int position) => 0;

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);

		public void NotifyDataSetInvalidated() => DataSetInvalidated?.Invoke(this, EventArgs.Empty);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public interface IFilterable
	{
		Filter Filter { get; }
	}

	/// <summary>Filters off the main thread and publishes the results on it.</summary>
	public abstract class Filter : Java.Lang.Object
	{
		protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

		protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

		public void InvokeFilter(Java.Lang.ICharSequence constraint)
		{
			// A worker thread of its own for each request, as filtering may block for a while.
			new System.Threading.Thread(() =>
			{
				// With a thread per request, a slow earlier request can publish after a later one;
				// Android's Filter runs requests on one worker and drops those not yet started.
				var results = PerformFiltering(constraint);
				Looper.MainLooper.Post(() => PublishResults(constraint, results ?? new FilterResults()));
			}) { IsBackground = true }.Start();
		}

		public class FilterResults : Java.Lang.Object
		{
			public int Count { get; set; }

			public Java.Lang.Object Values { get; set; }
		}
	}

	public class AutoCompleteTextView : EditText
	{
		private BaseAdapter _adapter;

		public AutoCompleteTextView(Context context) : base(context)
		{
			TextChanged += (s, e) =>
			{
				if (e.Text.Count() >= Threshold && _adapter is IFilterable filterable)
					filterable.Filter.InvokeFilter(new Java.Lang.String(e.Text.ToString()));
			};
		}

		/// <summary>
		/// Any value is kept as set; Android raises a threshold of zero or less to 1.
		/// </summary>
		public int Threshold { get; set; } = 2;

		public int DropDownVerticalOffset { get; set; }

		public int DropDownBackgroundResource { get; private set; }

		public bool IsPopupShowing { get; private set; }

		public BaseAdapter Adapter
		{
			get => _adapter;
			set
			{
				_adapter = value;
				// A null adapter throws here, whereas Android accepts null.
				_adapter.DataSetChanged += (s, e) => IsPopupShowing = _adapter.Count > 0;
				_adapter.DataSetInvalidated += (s, e) => IsPopupShowing = false;
			}
		}

		public void SetDropDownBackgroundResource(int id) => DropDownBackgroundResource = id;
	}

	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context)
		{
		}

		public IOnItemLongClickListener OnItemLongClickListener { get; set; }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>The host's input: a tap on the row at the position.</summary>
		public void PerformItemClick(int position)
		{
			// A single-choice list, as Forms makes it, checks the row before telling the listener.
			(this as AbsListView)?.SetItemChecked(position, true);
			// The id passed equals the position, whereas Android takes the id from the adapter's
			// GetItemId.
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, GetChildAt(position), position, position));
		}

		/// <summary>The host's input: a long press on the row at the position.</summary>
		public bool PerformItemLongClick(int position)
			=> OnItemLongClickListener?.OnItemLongClick(this, GetChildAt(position), position, position) ?? false;

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public interface IOnItemLongClickListener
		{
			bool OnItemLongClick(AdapterView parent, View view, int position, long id);
		}
	}

	public abstract class AbsListView : AdapterView
	{
		protected AbsListView(Context context) : base(context)
		{
		}

		public int FirstVisiblePosition { get; private set; }

		public int LastVisiblePosition { get; private set; }

		public ISet<int> CheckedPositions { get; } = new HashSet<int>();

		public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

		public event EventHandler<ScrollEventArgs> Scroll;

		public void SetItemChecked(int position, bool value)
		{
			if (value)
				CheckedPositions.Add(position);
			else
				CheckedPositions.Remove(position);
		}

		/// <summary>The host's input: the list scrolls so the rows first..last show, in the given state.</summary>
		public void ScrollTo(int first, int last, ScrollState state)
		{
			FirstVisiblePosition = first;
			LastVisiblePosition = last;
			ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, state));
			// The total count here is the number of child views; Android passes the adapter's item
			// count.
			Scroll?.Invoke(this, new ScrollEventArgs(this, first, last - first + 1, ChildCount));
		}

		public class ScrollStateChangedEventArgs : EventArgs
		{
			public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
			{
				View = view;
				ScrollState = scrollState;
			}

			public AbsListView View { get; }
			public ScrollState ScrollState { get; }
		}

		public class ScrollEventArgs : EventArgs
		{
			public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
			{
				View = view;
				FirstVisibleItem = firstVisibleItem;
				VisibleItemCount = visibleItemCount;
				TotalItemCount = totalItemCount;
			}

			public AbsListView View { get; }
			public int FirstVisibleItem { get; }
			public int VisibleItemCount { get; }
			public int TotalItemCount { get; }
		}
	}

	/// <summary>A list whose rows are its children, in order (a header row first, as Forms makes them).</summary>
	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context)
		{
		}

		/// <summary>The row position of a view in the list, or -1.</summary>
		public int GetPositionForView(View view)
		{
			// The position is the child index alone; Android adds the first visible position to
			// it.
			for (var i = 0; i < ChildCount; i++)
			{
				for (var v = view; v != null; v = v.Parent as View)
				{
					if (v == GetChildAt(i))
						return i;
				}
			}
			return -1;
		}
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		ClassText = 1,
		ClassNumber = 2,
		TextVariationPassword = 0x80,
		TextFlagNoSuggestions = 0x80000
	}

	public enum SpanTypes
	{
		ExclusiveExclusive = 33
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text)
		{
			Text = text;
		}

		public IEnumerable<char> Text { get; }
	}

	public static class TextUtils
	{
		public sealed class TruncateAt : Java.Lang.Object
		{
			private TruncateAt()
			{
			}

			public static TruncateAt End { get; } = new TruncateAt();
			public static TruncateAt Marquee { get; } = new TruncateAt();
		}
	}

	public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
	{
		private readonly string _text;

		public SpannableString(string source)
		{
			_text = source ?? string.Empty;
		}

		public List<(object What, int Start, int End)> Spans { get; } = new List<(object, int, int)>();

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));

		public int Length() => _text.Length;

		public override string ToString() => _text;
	}
}

namespace Android.Text.Style
{
	public class ForegroundColorSpan : Java.Lang.Object
	{
		public ForegroundColorSpan(Android.Graphics.Color color)
		{
			ForegroundColor = color;
		}

		public Android.Graphics.Color ForegroundColor { get; }
	}
}

namespace Android.Text.Format
{
	public static class DateFormat
	{
		/// <summary>The device's 12/24-hour setting; a run may change it.</summary>
		public static bool Use24HourFormat { get; set; } = true;

		/// <summary>
		/// The context is ignored; the answer comes from Use24HourFormat, not from the device
		/// settings as on Android.
		/// </summary>
		public static bool Is24HourFormat(Android.Content.Context context) => Use24HourFormat;
	}
}
