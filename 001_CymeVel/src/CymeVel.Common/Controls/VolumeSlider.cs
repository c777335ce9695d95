using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// The volume slider.
	/// </summary>
	public class VolumeSlider : Slider
	{
	}
}
