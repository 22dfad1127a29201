// Stand-in for Xamarin.Essentials (with the Xamarin.Essentials.Interfaces types) on a machine with
// no device: network state read from this machine, the app's main thread as the host sets it,
// secure storage in a file only this user can read, and the version of the program that runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
	public enum NetworkAccess
	{
		Unknown,
		None,
		Local,
		ConstrainedInternet,
		Internet
	}

	public enum DeviceType
	{
		Unknown,
		Physical,
		Virtual
	}

	public readonly struct DevicePlatform : IEquatable<DevicePlatform>
	{
		readonly string _name;

		DevicePlatform(string name) => _name = name;

		public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

		public static DevicePlatform Create(string name) => new DevicePlatform(name);

		public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

		public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

		public override int GetHashCode() => _name?.GetHashCode() ?? 0;

		public override string ToString() => _name ?? string.Empty;

		public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

		public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
	}

	public static class Platform
	{
		internal static SynchronizationContext MainThreadContext { get; private set; }

		/// <summary>
		/// The host hands in its main thread, where MainThread.BeginInvokeOnMainThread runs work.
		/// </summary>
		public static void Init(SynchronizationContext mainThreadContext) => MainThreadContext = mainThreadContext;
	}

	public static class MainThread
	{
		public static void BeginInvokeOnMainThread(Action action)
		{
			var context = Platform.MainThreadContext;
			// With no context set, the action runs at once on the caller's thread, whereas
			// Xamarin.Essentials always runs it on the main thread.
			if (context == null || SynchronizationContext.Current == context)
			{
				action();
			}
			else
			{
				context.Post(_ => action(), null);
			}
		}
	}

	public static class Connectivity
	{
		public static NetworkAccess NetworkAccess
		{
			get
			{
				var up = NetworkInterface.GetAllNetworkInterfaces().Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up).ToList();
				// Any interface other than loopback that is up gives Internet, with no check that
				// the internet answers; Unknown and ConstrainedInternet never come back from this
				// stub.
				if (up.Any(networkInterface => networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback))
				{
					return NetworkAccess.Internet;
				}
				return up.Any() ? NetworkAccess.Local : NetworkAccess.None;
			}
		}
	}

	public static class DeviceInfo
	{
		/// <summary>
		/// Always Physical in this stub, whereas Xamarin.Essentials reports Virtual on an emulator.
		/// </summary>
		public static DeviceType DeviceType => DeviceType.Physical;

		public static DevicePlatform Platform { get; } = DevicePlatform.Create(RuntimeInformation.OSDescription);
	}

	public static class AppInfo
	{
		public static string VersionString { get; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";
	}

	public static class SecureStorage
	{
		static readonly object _gate = new object();

		static readonly string _path = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
			Assembly.GetEntryAssembly()?.GetName().Name ?? "app",
			"securestorage.json");

		public static Task<string> GetAsync(string key)
		{
			lock (_gate)
			{
				return Task.FromResult(read().TryGetValue(key, out var value) ? value : null);
			}
		}

		public static Task SetAsync(string key, string value)
		{
			lock (_gate)
			{
				var values = read();
				values[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(_path));
				if (!File.Exists(_path))
				{
					File.WriteAllText(_path, string.Empty);
					if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					{
						chmod(_path, Convert.ToUInt32("600", 8));
					}
				}
				// The values go to the file as plain JSON, not through an encrypted platform key
				// store as in Xamarin.Essentials.
				File.WriteAllText(_path, JsonConvert.SerializeObject(values));
				return Task.CompletedTask;
			}
		}

		static Dictionary<string, string> read() =>
			(File.Exists(_path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) : null) ?? new Dictionary<string, string>();

		[DllImport("libc", SetLastError = true)]
		static extern int chmod(string path, uint mode);
	}
}

namespace Xamarin.Essentials.Interfaces
{
	public interface IConnectivity
	{
		NetworkAccess NetworkAccess { get; }
	}

	public interface IMainThread
	{
		void BeginInvokeOnMainThread(Action action);
	}

	public interface ISecureStorage
	{
		Task<string> GetAsync(string key);

		Task SetAsync(string key, string value);
	}
}

namespace Xamarin.Essentials.Implementation
{
	using Xamarin.Essentials.Interfaces;

	public class ConnectivityImplementation : IConnectivity
	{
		public NetworkAccess NetworkAccess => Connectivity.NetworkAccess;
	}

	public class MainThreadImplementation : IMainThread
	{
		public void BeginInvokeOnMainThread(Action action) => MainThread.BeginInvokeOnMainThread(action);
	}

	public class SecureStorageImplementation : ISecureStorage
	{
		public Task<string> GetAsync(string key) => SecureStorage.GetAsync(key);

		public Task SetAsync(string key, string value) => SecureStorage.SetAsync(key, value);
	}
}
