using System;

namespace CymeVel.Common.Models
{
	/// <summary>
	/// A change of the soft keyboard.
	/// </summary>
	public class KeyboardServiceEventArgs : EventArgs
	{
	}
}
