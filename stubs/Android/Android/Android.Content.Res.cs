// Stand-in for the Android host (Mono.Android's Android.Content.Res): resources read from the app's
// Resources/ folder through its Resource class; not the real runtime.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
	[Flags]
	public enum ScreenLayout
	{
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 15
	}

	public class Configuration : Java.Lang.Object
	{
		public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
	}

	public class Resources : Java.Lang.Object
	{
		private readonly string _directory;
		private Dictionary<int, (string Type, string Name)> _names;
		private Dictionary<(string Type, string Name), string> _values;

		public Resources(string appDirectory)
		{
			_directory = Path.Combine(appDirectory, "Resources");
		}

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		public Configuration Configuration { get; } = new Configuration();

		/// <summary>The text of a value resource (string, color, dimen...) by its id.</summary>
		public string GetString(int id)
		{
			var (type, name) = NameOf(id);
			Load();
			if (_values.TryGetValue((type, name), out var value))
				return value;
			throw new NotFoundException($"Resource ID #0x{id:x} ({type}/{name})");
		}

		public Drawable GetDrawable(int id)
		{
			var (type, name) = NameOf(id);
			if (!Directory.Exists(Path.Combine(_directory, type)) || !Directory.EnumerateFiles(Path.Combine(_directory, type), name + ".*").Any())
				throw new NotFoundException($"Resource ID #0x{id:x} ({type}/{name})");
			// Returns a plain Drawable holding only the name, where Android decodes the file into
			// a BitmapDrawable or another subclass.
			return new Drawable { ResourceName = name };
		}

		/// <summary>The id of a resource by name and type, or 0.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			Load();
			// defPackage is ignored here, while Android searches that package; a name not found
			// gives 0, as on Android.
			return _names.FirstOrDefault(n => n.Value.Type == defType && n.Value.Name == name).Key;
		}

		/// <summary>The root element of a layout file, by its id.</summary>
		internal XElement GetLayout(int id)
		{
			var (type, name) = NameOf(id);
			return XElement.Load(Path.Combine(_directory, type, name + ".xml"));
		}

		internal (string Type, string Name) NameOf(int id)
		{
			Load();
			if (_names.TryGetValue(id, out var name))
				return name;
			throw new NotFoundException($"Resource ID #0x{id:x}");
		}

		private void Load()
		{
			if (_names != null)
				return;

			var names = new Dictionary<int, (string, string)>();
			var designer = AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>() is Android.Runtime.ResourceDesignerAttribute r ? a.GetType(r.FullName) : null)
				.FirstOrDefault(t => t != null);
			foreach (var nested in designer?.GetNestedTypes() ?? new Type[0])
			{
				var type = nested.Name.ToLowerInvariant();
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
				{
					if (type != "styleable")
						names[(int)field.GetValue(null)] = (type == "layout" ? "layout" : type, field.Name);
				}
			}

			var values = new Dictionary<(string, string), string>();
			// Only the unqualified values folder is read, so locale or size variants such as
			// values-de are never chosen, unlike Android.
			var valuesDirectory = Path.Combine(_directory, "values");
			if (Directory.Exists(valuesDirectory))
			{
				foreach (var file in Directory.EnumerateFiles(valuesDirectory, "*.xml"))
				{
					foreach (var element in XElement.Load(file).Elements().Where(e => e.Attribute("name") != null))
						values[(element.Name.LocalName, (string)element.Attribute("name"))] = element.Value;
				}
			}

			_values = values;
			_names = names;
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	/// <summary>Styled attribute values; with no attribute set, every read gives its default.</summary>
	public class TypedArray : Java.Lang.Object
	{
		private readonly IDictionary<int, string> _values;

		internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
		{
			_values = set?.Values ?? new Dictionary<int, string>();
		}

		public bool Recycled { get; private set; }

		public bool HasValue(int index) => _values.ContainsKey(index);

		/// <summary>
		/// The unit is dropped, so "16dp" gives 16, where Android would give 16 times the density
		/// in pixels.
		/// </summary>
		public float GetDimension(int index, float defValue) => HasValue(index) ? float.Parse(new string(_values[index].TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), System.Globalization.CultureInfo.InvariantCulture) : defValue;

		public int GetInteger(int index, int defValue) => HasValue(index) ? int.Parse(_values[index]) : defValue;

		public string GetString(int index) => HasValue(index) ? _values[index] : null;

		public Android.Graphics.Color GetColor(int index, Android.Graphics.Color defValue) => HasValue(index) ? Android.Graphics.Color.ParseColor(_values[index]) : defValue;

		public void Recycle() => Recycled = true;
	}
}

namespace Android.Runtime
{
	/// <summary>Names the app's generated Resource class.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName)
		{
			FullName = fullName;
		}

		public string FullName { get; }

		public bool IsApplication { get; set; }
	}
}

namespace Android.Util
{
	/// <summary>The attributes of a view in a layout, by their index in the styleable.</summary>
	public interface IAttributeSet
	{
		IDictionary<int, string> Values { get; }
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// Fixed at 2 unless set; a device reports its own density.
		/// </summary>
		public float Density { get; set; } = 2f;
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1
	}

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
			=> unit == ComplexUnitType.Dip ? value * metrics.Density : value;
	}
}
