using System;
using CommonServiceLocator;
using CymeVel.MMS;
using CymeVel.MMS.Interfaces;

namespace CymeVel.Common.Utils
{
	public static class CoverImageHelper
	{
		/// <summary>
		/// The address of a song's cover on the connected media server, for its active instance.
		/// </summary>
		public static string GetUri(Guid guid)
		{
			var connection = ServiceLocator.Current.GetInstance<IRESTConnection>();
			var host = connection.GetProperty<string>(RestConsts.IP4ListKey);
			var instance = connection.GetProperty<string>(RestConsts.InstanceNameKey);
			return $"http://{host}/getart?instance={Uri.EscapeDataString(instance ?? string.Empty)}&guid={guid}";
		}
	}
}
