// Stand-in for the Android host's Xamarin.Forms platform part (Xamarin.Forms.Platform.Android, which
// runs only on Android): the members CymeVel uses, with renderers wired to their Forms elements as
// the platform wires them; not the real platform.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AListView = Android.Widget.ListView;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportCellAttribute : HandlerAttribute
	{
		public ExportCellAttribute(Type handler, Type target) : base(handler, target)
		{
		}
	}
}

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static Context Context { get; private set; }

		public static bool IsInitialized { get; private set; }

		/// <summary>Sets up Forms on the host: platform services, system resources and the registrations.</summary>
		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			if (IsInitialized)
				return;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.SetIdiom(activity.Resources.Configuration.ScreenLayout >= global::Android.Content.Res.ScreenLayout.SizeLarge ? TargetIdiom.Tablet : TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
			IsInitialized = true;
		}

		private class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		private class AndroidPlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
			/// <summary>
			/// Always Light here; the platform reads the device's night mode.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.Android;
			public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);
			/// <summary>
			/// No ticker here, unlike the platform, which gives one that drives Forms animations.
			/// </summary>
			public Ticker CreateTicker() => null;
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			public string GetHash(string input) => GetMD5Hash(input);
			public string GetMD5Hash(string input)
			{
				using (var md5 = System.Security.Cryptography.MD5.Create())
					return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
			}
			/// <summary>
			/// Every named size gives 14 here, whatever the size or element type; the platform
			/// gives each named size its own value.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
			public Color GetNamedColor(string name) => Color.Default;
			public System.Threading.Tasks.Task<System.IO.Stream> GetStreamAsync(Uri uri, System.Threading.CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri);
			/// <summary>
			/// Throws here; the platform returns an isolated store for the app.
			/// </summary>
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			/// <summary>
			/// Does nothing here; the platform opens the URI with a view intent.
			/// </summary>
			public void OpenUriAction(Uri uri) { }
			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Looper.MainLooper.Post(() =>
				{
					if (callback())
						StartTimer(interval, callback);
				}, (long)interval.TotalMilliseconds);
			}
			public void QuitApplication() { }
			/// <summary>
			/// Gives back the constraints as the size here; the platform measures the element's
			/// native view.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(widthConstraint, heightConstraint));
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IRegisterable
	{
		VisualElement Element { get; }

		AView View { get; }

		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	/// <summary>The Forms host activity.</summary>
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		public Application Application { get; private set; }

		protected void LoadApplication(Application application)
		{
			// Only the application is recorded; the platform also builds the main page's renderers
			// and shows them in the activity.
			Application.Current = application;
			Application = application;
		}
	}

	public static class Platform
	{
		/// <summary>The renderer registered for the element's type (or its nearest base type), given the element.</summary>
		public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
			renderer.SetElement(element);
			return renderer;
		}

		private class DefaultRenderer : VisualElementRenderer<VisualElement>
		{
			public DefaultRenderer(Context context) : base(context)
			{
			}
		}
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color self)
			=> self.IsDefault ? new global::Android.Graphics.Color(0) : new global::Android.Graphics.Color((byte)(self.R * 255), (byte)(self.G * 255), (byte)(self.B * 255), (byte)(self.A * 255));
	}

	public static class ContextExtensions
	{
		public static float ToPixels(this Context self, double dp) => (float)(dp * self.Resources.DisplayMetrics.Density);
	}

	public static class ResourceManager
	{
		/// <summary>A drawable by its file name (the extension is ignored).</summary>
		public static Drawable GetDrawable(this Resources resource, string name)
		{
			var id = resource.GetIdentifier(System.IO.Path.GetFileNameWithoutExtension(name), "drawable", null);
			return id == 0 ? null : resource.GetDrawable(id);
		}
	}

	/// <summary>The base of every renderer: it follows its element and its element's property changes.</summary>
	public class VisualElementRenderer<TElement> : FrameLayout, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
	{
		public VisualElementRenderer(Context context) : base(context)
		{
		}

		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		AView IVisualElementRenderer.View => this;

		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			if (oldElement != null)
			{
				oldElement.PropertyChanged -= OnElementPropertyChanged;
				oldElement.EffectControlProvider = null;
			}
			Element = (TElement)element;
			if (Element != null)
				Element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
			if (Element != null)
				Element.EffectControlProvider = this;
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		void IEffectControlProvider.RegisterEffect(Effect effect)
		{
			if (effect is PlatformEffect platformEffect)
				OnRegisterEffect(platformEffect);
		}

		protected virtual void OnRegisterEffect(PlatformEffect effect) => effect.Attach(this, null);
	}

	public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
	{
		protected ViewRenderer(Context context) : base(context)
		{
		}

		[Obsolete("Use the constructor that takes a Context")]
		protected ViewRenderer() : base(Forms.Context)
		{
		}

		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			RemoveAllViews();
			Control = control;
			AddView(control);
		}

		protected override void OnRegisterEffect(PlatformEffect effect) => effect.Attach(this, Control);
	}

	public class ImageRenderer : ViewRenderer<Image, ImageView>
	{
		public ImageRenderer(Context context) : base(context)
		{
		}

		[Obsolete]
		public ImageRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			if (Control == null && e.NewElement != null)
				SetNativeControl(new ImageView(Context));
			base.OnElementChanged(e);
		}
	}

	public class LabelRenderer : ViewRenderer<Label, TextView>
	{
		public LabelRenderer(Context context) : base(context)
		{
		}

		[Obsolete]
		public LabelRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			if (Control == null && e.NewElement != null)
				SetNativeControl(new TextView(Context));
			// The text is copied only when an element is set; later changes of the label's Text do
			// not reach the control, unlike the platform's renderer.
			if (e.NewElement != null)
				Control.Text = e.NewElement.Text;
			base.OnElementChanged(e);
		}
	}

	public class EntryRenderer : ViewRenderer<Entry, EditText>
	{
		public EntryRenderer(Context context) : base(context)
		{
		}

		[Obsolete]
		public EntryRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			if (Control == null && e.NewElement != null)
				SetNativeControl(new EditText(Context));
			// The input type comes from the element's keyboard and password mode.
			if (e.NewElement != null)
				Control.InputType = (e.NewElement.Keyboard == Keyboard.Numeric ? global::Android.Text.InputTypes.ClassNumber : global::Android.Text.InputTypes.ClassText)
					| (e.NewElement.IsPassword ? global::Android.Text.InputTypes.TextVariationPassword : 0);
			base.OnElementChanged(e);
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsEnabled is followed; the platform's renderer also carries text, placeholder
			// and other property changes to the control.
			if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
				Control.Enabled = Element.IsEnabled;
			base.OnElementPropertyChanged(sender, e);
		}
	}

	public class SliderRenderer : ViewRenderer<Slider, SeekBar>
	{
		public SliderRenderer(Context context) : base(context)
		{
		}

		[Obsolete]
		public SliderRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
		{
			if (Control == null && e.NewElement != null)
				SetNativeControl(new SeekBar(Context));
			base.OnElementChanged(e);
		}
	}

	public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
	{
		public TimePickerRenderer(Context context) : base(context)
		{
		}

		[Obsolete]
		public TimePickerRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
		{
			if (Control == null && e.NewElement != null)
				SetNativeControl(new EditText(Context));
			base.OnElementChanged(e);
		}
	}

	public class FrameRenderer : VisualElementRenderer<Frame>
	{
		public FrameRenderer(Context context) : base(context)
		{
		}

		protected override void OnDraw(global::Android.Graphics.Canvas canvas)
		{
		}
	}

	/// <summary>Renders a Forms ListView as rows: a header row first, then each item (grouped: each group's header, then its items).</summary>
	public class ListViewRenderer : ViewRenderer<ListView, AListView>
	{
		public ListViewRenderer(Context context) : base(context)
		{
		}

		[Obsolete]
		public ListViewRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			if (Control == null && e.NewElement != null)
				SetNativeControl(new AListView(Context));
			if (e.NewElement != null)
				FillRows();
			base.OnElementChanged(e);
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName)
				FillRows();
			base.OnElementPropertyChanged(sender, e);
		}

		/// <summary>
		/// All rows are built at once as child views, without the platform's adapter and recycling;
		/// changes inside the ItemsSource collection do not rebuild them, only a new ItemsSource
		/// does.
		/// </summary>
		private void FillRows()
		{
			Control.RemoveAllViews();
			AddRow(new AView(Context));
			foreach (var item in Element.ItemsSource ?? new object[0])
			{
				if (Element.IsGroupingEnabled && item is IEnumerable group)
				{
					AddRow(CreateCell(Element.GroupHeaderTemplate, group));
					foreach (var child in group)
						AddRow(CreateCell(Element.ItemTemplate, child));
				}
				else
				{
					AddRow(CreateCell(Element.ItemTemplate, item));
				}
			}
		}

		private void AddRow(AView cellView)
		{
			var row = new FrameLayout(Context);
			row.AddView(cellView);
			Control.AddView(row);
		}

		private AView CreateCell(DataTemplate template, object item)
		{
			var cell = (template?.CreateContent() as Cell) ?? new TextCell { Text = item?.ToString() };
			cell.BindingContext = item;
			cell.Parent = Element;
			var renderer = Registrar.Registered.GetHandlerForObject<CellRenderer>(cell) ?? new CellRenderer();
			return renderer.GetCell(cell, null, Control, Context);
		}
	}

	public class CellRenderer : IRegisterable
	{
		public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

		protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
		{
			var view = new TextView(context);
			if (item is TextCell textCell)
				view.Text = textCell.Text;
			return view;
		}
	}

	/// <summary>A view cell's row: a container holding the renderer of the cell's view.</summary>
	public class ViewCellRenderer : CellRenderer
	{
		protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
		{
			var container = new FrameLayout(context);
			if (item is ViewCell viewCell && viewCell.View != null)
				container.AddView(Platform.CreateRendererWithContext(viewCell.View, context).View);
			return container;
		}
	}

	/// <summary>An effect attached to a renderer: its container and the native control.</summary>
	public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
	{
		internal void Attach(ViewGroup container, AView control)
		{
			var type = typeof(PlatformEffect<ViewGroup, AView>);
			type.GetMethod("SetContainer", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, new object[] { container });
			type.GetMethod("SetControl", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, new object[] { control });
		}
	}
}

namespace Xamarin.Essentials
{
	/// <summary>Xamarin.Essentials' Android start-up hook.</summary>
	public static class Platform
	{
		/// <summary>
		/// Empty here; Xamarin.Essentials keeps the activity and tracks its lifecycle from this
		/// call.
		/// </summary>
		public static void Init(global::Android.App.Activity activity, Bundle bundle)
		{
		}
	}
}
