// Replacement of the Xam.Plugins.Settings library (not served here): the members CymeVel calls.
namespace Plugin.Settings.Abstractions
{
	/// <summary>The app's persisted key/value settings.</summary>
	public interface ISettings
	{
		string GetValueOrDefault(string key, string defaultValue);

		bool AddOrUpdateValue(string key, string value);
	}
}
