using CymeVel.Droid.Utils;
using CymeVel.MMS.Utils;
using Xamarin.Forms;

namespace CymeVel
{
	/// <summary>
	/// Registrations that must exist before the container is built.
	/// </summary>
	public static class Infrastructure
	{
		/// <summary>
		/// MMSConnectionManager's static initializer reads IAppDetails from DependencyService.
		/// </summary>
		public static void Init()
		{
			DependencyService.Register<IAppDetails, AppDetails>();
		}
	}
}
