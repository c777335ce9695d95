using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A progress wheel whose arc shows ProgressValue, in degrees.
	/// </summary>
	public class ProgressBar : BusyIndicator
	{
		public static readonly BindableProperty ProgressValueProperty =
			BindableProperty.Create(nameof(ProgressValue), typeof(int), typeof(ProgressBar), 0);

		public int ProgressValue
		{
			get => (int)GetValue(ProgressValueProperty);
			set => SetValue(ProgressValueProperty, value);
		}
	}
}
