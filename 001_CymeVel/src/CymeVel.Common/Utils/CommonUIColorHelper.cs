using Xamarin.Forms;

namespace CymeVel.Common.Utils
{
	public static class CommonUIColorHelper
	{
		/// <summary>
		/// Black text when enabled, gray when disabled.
		/// </summary>
		public static Color GetDisabledEnabledTextColor(bool enabled)
		{
			return enabled ? Color.Black : Color.Gray;
		}
	}
}
