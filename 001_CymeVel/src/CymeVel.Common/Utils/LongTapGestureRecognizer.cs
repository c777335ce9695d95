/*
 * Holds the command and parameter for a long press as bindable properties, so both can be bound in
 * XAML. LongTapHelperEffect carries the recognizer to the platform effect that detects the press.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace CymeVel.Common.Utils
{
	/// <summary>
	/// A long press on the view runs Command with CommandParameter.
	/// </summary>
	public class LongTapGestureRecognizer : GestureRecognizer
	{
		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(LongTapGestureRecognizer));

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(LongTapGestureRecognizer));

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			// Typed as object, so any value, including null, passes through uncast.
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}
	}
}
