// Stand-in for Xam.Plugins.Settings: string values by key, kept in a JSON file under the user's
// application data folder (one folder per program), so they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		string GetValueOrDefault(string key, string defaultValue);

		bool AddOrUpdateValue(string key, string value);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		public static ISettings Current { get; } = new FileSettings(Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
			Assembly.GetEntryAssembly()?.GetName().Name ?? "app",
			"settings.json"));
	}

	class FileSettings : ISettings
	{
		readonly string _path;
		readonly object _gate = new object();

		public FileSettings(string path) => _path = path;

		public string GetValueOrDefault(string key, string defaultValue)
		{
			lock (_gate)
			{
				return read().TryGetValue(key, out var value) ? value : defaultValue;
			}
		}

		public bool AddOrUpdateValue(string key, string value)
		{
			lock (_gate)
			{
				var values = read();
				values[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				File.WriteAllText(_path, JsonConvert.SerializeObject(values));
				return true;
			}
		}

		// Read on every call, so a value written by another run is seen at once.
		Dictionary<string, string> read() =>
			File.Exists(_path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) : new Dictionary<string, string>();
	}
}
