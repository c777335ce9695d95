using Xamarin.Forms;

namespace CymeVel.Common.Utils
{
	/// <summary>
	/// Attaches a long-tap recognizer to a view through the platform's long-tap effect.
	/// </summary>
	public class LongTapHelperEffect : RoutingEffect
	{
		public const string GroupName = "CymeVel";
		public const string EffectName = "LongTapHelperPlatformEffect";

		public LongTapHelperEffect() : base(GroupName + "." + EffectName)
		{
		}

		public LongTapGestureRecognizer Recognizer { get; set; }
	}
}
