// Replacement of the Xam.Plugins.Settings library (not served here): settings kept in a JSON file in the
// app's storage folder, as the plugin keeps them in the app's preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		private static readonly Lazy<ISettings> _current = new Lazy<ISettings>(() => new FileSettings(
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json")));

		public static ISettings Current => _current.Value;

		private class FileSettings : ISettings
		{
			private readonly string _path;
			private readonly object _sync = new object();

			public FileSettings(string path)
			{
				_path = path;
			}

			public string GetValueOrDefault(string key, string defaultValue)
			{
				lock (_sync)
					return Read().TryGetValue(key, out var value) ? value : defaultValue;
			}

			public bool AddOrUpdateValue(string key, string value)
			{
				lock (_sync)
				{
					var values = Read();
					if (values.TryGetValue(key, out var old) && old == value)
						return false;
					values[key] = value;
					Directory.CreateDirectory(Path.GetDirectoryName(_path));
					File.WriteAllText(_path, JsonSerializer.Serialize(values));
					return true;
				}
			}

			private Dictionary<string, string> Read()
				=> File.Exists(_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) : new Dictionary<string, string>();
		}
	}
}
