namespace CymeVel.Common.Managers
{
	/// <summary>
	/// The media server's users.
	/// </summary>
	public interface IUsersManager
	{
		/// <summary>
		/// Keeps the active user so that a later reconnect can restore it.
		/// </summary>
		void SaveActiveUserForReconnect();
	}
}
