using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace CymeVel.Common.Utils
{
	public static class PropertyChangedEventArgsExtensions
	{
		/// <summary>
		/// Whether the change is of one of the properties.
		/// </summary>
		public static bool Is(this PropertyChangedEventArgs e, params BindableProperty[] properties)
		{
			return properties.Any(p => p.PropertyName == e.PropertyName);
		}
	}
}
