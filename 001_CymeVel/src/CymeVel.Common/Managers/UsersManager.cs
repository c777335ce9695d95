/*
 * Copies the connection's ActiveUser instance property into app settings under ReconnectUser,
 * where it persists past the connection.
 */
using CymeVel.MMS.Interfaces;
using Plugin.Settings.Abstractions;

namespace CymeVel.Common.Managers
{
	/// <summary>
	/// The media server's users.
	/// </summary>
	public class UsersManager : IUsersManager
	{
		public const string ActiveUserKey = "ActiveUser";
		public const string ReconnectUserKey = "ReconnectUser";

		private readonly IMMSConnection _connection;
		private readonly ISettings _settings;

		public UsersManager(IMMSConnection connection, ISettings settings)
		{
			_connection = connection;
			_settings = settings;
		}

		public void SaveActiveUserForReconnect()
		{
			// Overwrites any value saved earlier under ReconnectUserKey, so only the latest call
			// counts.
			_settings.AddOrUpdateValue(ReconnectUserKey, _connection.GetInstanceProperty<string>(ActiveUserKey));
		}
	}
}
