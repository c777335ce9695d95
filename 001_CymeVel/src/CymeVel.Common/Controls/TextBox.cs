using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// An entry with a chosen return key.
	/// </summary>
	public class TextBox : Entry
	{
		public static readonly BindableProperty ReturnTypeProperty =
			BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(TextBox), Controls.ReturnType.Default);

		public new ReturnType ReturnType
		{
			get => (ReturnType)GetValue(ReturnTypeProperty);
			set => SetValue(ReturnTypeProperty, value);
		}

		/// <summary>
		/// Raises Completed, as the return key does.
		/// </summary>
		public void InvokeCompleted()
		{
			SendCompleted();
		}
	}
}
