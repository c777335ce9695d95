#pragma warning disable 1591
// Written by hand to match the files under Resources/ (Xamarin keeps the generated file in source).

[assembly: global::Android.Runtime.ResourceDesignerAttribute("CymeVel.Droid.Resource", IsApplication=true)]

namespace CymeVel.Droid
{
	public partial class Resource
	{
		public partial class Attribute
		{
			public const int barColor = 0x7f010000;
			public const int barLength = 0x7f010001;
			public const int barWidth = 0x7f010002;
			public const int circleColor = 0x7f010003;
			public const int contourColor = 0x7f010004;
			public const int contourSize = 0x7f010005;
			public const int delayMillis = 0x7f010006;
			public const int rimColor = 0x7f010007;
			public const int rimWidth = 0x7f010008;
			public const int spinSpeed = 0x7f010009;
			public const int text = 0x7f01000a;
			public const int textColor = 0x7f01000b;
			public const int textSize = 0x7f01000c;
		}

		public partial class Drawable
		{
			public const int edit_text_border = 0x7f020000;
			public const int ic_stat_cymevel_whiteonly_notificationicon = 0x7f020001;
			public const int icon = 0x7f020002;
			public const int no_cover = 0x7f020003;
			public const int searchbox_ic_search = 0x7f020004;
			public const int searchbox_outline = 0x7f020005;
			public const int volume_slider_thumb = 0x7f020006;
		}

		public partial class Layout
		{
			public const int searchbox_item_album = 0x7f030000;
			public const int searchbox_item_artist = 0x7f030001;
			public const int searchbox_item_playlist = 0x7f030002;
		}

		public partial class Color
		{
			public const int black = 0x7f040000;
			public const int blue_semi_transparent = 0x7f040001;
			public const int white = 0x7f040002;
			public const int white_semi_transparent = 0x7f040003;
		}

		public partial class String
		{
			public const int btn_resend = 0x7f050000;
		}

		public partial class Style
		{
			public const int MyTheme = 0x7f060000;
			public const int Theme_Splash = 0x7f060001;
		}

		public partial class Id
		{
			public const int item_details_textView = 0x7f070000;
			public const int item_secondary_name_textView = 0x7f070001;
			public const int item_textView = 0x7f070002;
		}

		public partial class Styleable
		{
			public static int[] ProgressWheel = new int[] {
				0x7f010000, 0x7f010001, 0x7f010002, 0x7f010003, 0x7f010004, 0x7f010005, 0x7f010006, 0x7f010007, 0x7f010008, 0x7f010009, 0x7f01000a, 0x7f01000b, 0x7f01000c };
			public const int ProgressWheel_barColor = 0;
			public const int ProgressWheel_barLength = 1;
			public const int ProgressWheel_barWidth = 2;
			public const int ProgressWheel_circleColor = 3;
			public const int ProgressWheel_contourColor = 4;
			public const int ProgressWheel_contourSize = 5;
			public const int ProgressWheel_delayMillis = 6;
			public const int ProgressWheel_rimColor = 7;
			public const int ProgressWheel_rimWidth = 8;
			public const int ProgressWheel_spinSpeed = 9;
			public const int ProgressWheel_text = 10;
			public const int ProgressWheel_textColor = 11;
			public const int ProgressWheel_textSize = 12;
		}
	}
}
