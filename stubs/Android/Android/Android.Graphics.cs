// Stand-in for the Android host (Mono.Android's Android.Graphics): the members CymeVel uses; not the real runtime.
// Canvas records what is drawn instead of rasterising it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		public Color(int argb)
		{
			A = (byte)(argb >> 24);
			R = (byte)(argb >> 16);
			G = (byte)(argb >> 8);
			B = (byte)argb;
		}

		public Color(byte r, byte g, byte b, byte a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }

		public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

		/// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
		public static Color ParseColor(string colorString)
		{
			// Color names such as "red", which Android's parseColor accepts, throw here.
			if (colorString == null || colorString.Length < 7 || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
				throw new ArgumentException("Unknown color");
			var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
			return new Color((int)(colorString.Length == 7 ? value | 0xFF000000 : value));
		}

		public bool Equals(Color other) => ToArgb() == other.ToArgb();
		public override bool Equals(object obj) => obj is Color c && Equals(c);
		public override int GetHashCode() => ToArgb();
		public static bool operator ==(Color a, Color b) => a.Equals(b);
		public static bool operator !=(Color a, Color b) => !a.Equals(b);
		public override string ToString() => $"#{ToArgb():X8}";
	}

	public class Shader : Java.Lang.Object
	{
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1
	}

	public class Typeface : Java.Lang.Object
	{
		private Typeface(string family, TypefaceStyle style)
		{
			Family = family;
			Style = style;
		}

		public string Family { get; }
		public TypefaceStyle Style { get; }

		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
	}

	public class Paint : Java.Lang.Object
	{
		public Color Color { get; set; }
		public float StrokeWidth { get; set; }
		public float TextSize { get; set; } = 12f;
		public bool AntiAlias { get; set; }
		public Shader Shader { get; private set; }
		public Style PaintStyle { get; private set; } = Style.Fill;

		public Shader SetShader(Shader shader) => Shader = shader;

		public void SetStyle(Style style) => PaintStyle = style;

		/// <summary>
		/// Ascent, descent and width are fixed fractions of TextSize here, so "abcd" at size 12
		/// measures 4 × 12 × 0.5 = 24, where Android measures the typeface's glyphs.
		/// </summary>
		public float Ascent() => -0.8f * TextSize;

		public float Descent() => 0.2f * TextSize;

		public float MeasureText(string text) => text.Length * TextSize * 0.5f;

		public sealed class Style : Java.Lang.Object
		{
			private readonly string _name;

			private Style(string name)
			{
				_name = name;
			}

			public static Style Fill { get; } = new Style("FILL");
			public static Style Stroke { get; } = new Style("STROKE");

			public override string ToString() => _name;
		}
	}

	public class RectF : Java.Lang.Object
	{
		public RectF()
		{
		}

		public RectF(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
	}

	public class Path : Java.Lang.Object
	{
		public List<(RectF Rect, float Rx, float Ry)> RoundRects { get; } = new List<(RectF, float, float)>();

		public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
			=> RoundRects.Add((new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom), rx, ry));

		public sealed class Direction : Java.Lang.Object
		{
			public static Direction Cw => new Direction();
			public static Direction Ccw => new Direction();
		}
	}

	/// <summary>Records each drawing call as a line of text, e.g. "DrawArc 9,9,91,91 -90 180".</summary>
	public class Canvas : Java.Lang.Object
	{
		public List<string> Calls { get; } = new List<string>();

		public Path Clip { get; private set; }

		public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
			=> Calls.Add(FormattableString.Invariant($"DrawArc {oval.Left},{oval.Top},{oval.Right},{oval.Bottom} {startAngle} {sweepAngle} {paint.Color}"));

		public void DrawText(string text, float x, float y, Paint paint)
			=> Calls.Add(FormattableString.Invariant($"DrawText {text} {x} {y}"));

		public void DrawPath(Path path, Paint paint) => Calls.Add($"DrawPath {paint.Color}");

		public void DrawCircle(float cx, float cy, float radius, Paint paint)
			=> Calls.Add(FormattableString.Invariant($"DrawCircle {cx},{cy} {radius} {paint.Color}"));

		public void DrawRect(RectF rect, Paint paint)
			=> Calls.Add(FormattableString.Invariant($"DrawRect {rect.Left},{rect.Top},{rect.Right},{rect.Bottom} {paint.Color}"));

		/// <summary>
		/// Always true here; Android returns false when the resulting clip is empty.
		/// </summary>
		public bool ClipPath(Path path)
		{
			Clip = path;
			Calls.Add("ClipPath");
			return true;
		}
	}

	/// <summary>A decoded image: its size and the bytes it came from.</summary>
	public class Bitmap : Java.Lang.Object
	{
		internal Bitmap(int width, int height, byte[] data)
		{
			Width = width;
			Height = height;
			Data = data;
		}

		public int Width { get; }
		public int Height { get; }
		public byte[] Data { get; }
	}

	public static class BitmapFactory
	{
		/// <summary>Decodes the size of a PNG or JPEG; other data gives null, as on a device.</summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			var bytes = new byte[length];
			Array.Copy(data, offset, bytes, 0, length);
			// Only PNG and JPEG are recognised, so GIF, WebP or BMP data gives null here though
			// Android decodes them.
			if (length > 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
				return new Bitmap(BigEndian(bytes, 16), BigEndian(bytes, 20), bytes);
			if (length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
			{
				for (var i = 2; i + 9 < length;)
				{
					if (bytes[i] != 0xFF)
						return null;
					var marker = bytes[i + 1];
					var size = (bytes[i + 2] << 8) | bytes[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
						return new Bitmap((bytes[i + 7] << 8) | bytes[i + 8], (bytes[i + 5] << 8) | bytes[i + 6], bytes);
					i += 2 + size;
				}
			}
			return null;
		}

		private static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>The resource or file it was loaded from.</summary>
		public string ResourceName { get; set; }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}

	/// <summary>Frames shown one after another; Start marks it running.</summary>
	public class AnimationDrawable : Drawable
	{
		private readonly List<(Drawable Frame, int Duration)> _frames = new List<(Drawable, int)>();

		public int NumberOfFrames => _frames.Count;

		public bool IsRunning { get; private set; }

		public void AddFrame(Drawable frame, int duration) => _frames.Add((frame, duration));

		public Drawable GetFrame(int index) => _frames[index].Frame;

		public int GetDuration(int index) => _frames[index].Duration;

		public void Start() => IsRunning = true;
	}
}
