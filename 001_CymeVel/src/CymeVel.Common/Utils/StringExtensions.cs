using System.Linq;

namespace CymeVel.Common.Utils
{
	public static class StringExtensions
	{
		/// <summary>
		/// Whether the text can go to the media server as a quoted argument of a command line: it
		/// holds no quote and no control character such as a line break. Empty text is valid.
		/// </summary>
		public static bool IsStringValid(this string text)
		{
			return text != null && !text.Any(c => c == '"' || char.IsControl(c));
		}
	}
}
