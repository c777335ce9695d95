using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CymeVel.Common.Models;
using Xamarin.Forms;

namespace CymeVel.Common.Controls
{
	/// <summary>
	/// A search box that suggests music items while the user types.
	/// </summary>
	public class DroidAutoCompleteTextBox : View
	{
		public static readonly BindableProperty GetHintsFuncProperty =
			BindableProperty.Create(nameof(GetHintsFunc), typeof(Func<string, Task<IEnumerable<MusicItem>>>), typeof(DroidAutoCompleteTextBox));

		public static readonly BindableProperty SearchCommandProperty =
			BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(DroidAutoCompleteTextBox));

		public static readonly BindableProperty IsOverlayVisibleProperty =
			BindableProperty.Create(nameof(IsOverlayVisible), typeof(bool), typeof(DroidAutoCompleteTextBox), false, BindingMode.TwoWay);

		public event EventHandler ClearRequested;

		/// <summary>
		/// Gives the suggestions for a phrase.
		/// </summary>
		public Func<string, Task<IEnumerable<MusicItem>>> GetHintsFunc
		{
			get => (Func<string, Task<IEnumerable<MusicItem>>>)GetValue(GetHintsFuncProperty);
			set => SetValue(GetHintsFuncProperty, value);
		}

		/// <summary>
		/// Runs with the text when the user searches.
		/// </summary>
		public ICommand SearchCommand
		{
			get => (ICommand)GetValue(SearchCommandProperty);
			set => SetValue(SearchCommandProperty, value);
		}

		public bool IsOverlayVisible
		{
			get => (bool)GetValue(IsOverlayVisibleProperty);
			set => SetValue(IsOverlayVisibleProperty, value);
		}

		/// <summary>
		/// Empties the box.
		/// </summary>
		public void Clear()
		{
			ClearRequested?.Invoke(this, EventArgs.Empty);
		}
	}
}
