using System;
using CymeVel.Common.Models;

namespace CymeVel.Common.Services
{
	/// <summary>
	/// The soft keyboard.
	/// </summary>
	public interface IKeyboardService
	{
		event EventHandler<KeyboardServiceEventArgs> KeyboardChanged;
		void HideKeyboard();
	}
}
