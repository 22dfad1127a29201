// Stand-in for the platform part of the app's Android head: the Xamarin.Forms platform services
// on one main thread (a loop that posted work, timers and await continuations run on), the device
// info of a tablet, and the page lifecycle a platform drives. The console host and the tests both
// start the app through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsoleHost
{
	/// <summary>
	/// The app's main thread: runs what is posted to it, one item at a time, in order.
	/// </summary>
	public sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback callback, object state)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
		int _pending;
		long _lastWorkTicks = DateTime.UtcNow.Ticks;

		public Thread Thread { get; private set; }

		public bool IsIdle(TimeSpan quiet) =>
			Volatile.Read(ref _pending) == 0 && DateTime.UtcNow.Ticks - Interlocked.Read(ref _lastWorkTicks) >= quiet.Ticks;

		public override void Post(SendOrPostCallback callback, object state)
		{
			Interlocked.Increment(ref _pending);
			_queue.Add((callback, state));
		}

		public override void Send(SendOrPostCallback callback, object state)
		{
			if (Thread.CurrentThread == Thread)
			{
				callback(state);
				return;
			}
			InvokeAsync(() => callback(state)).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Runs the loop on the calling thread until the process ends.
		/// </summary>
		public void Run()
		{
			Thread = Thread.CurrentThread;
			SetSynchronizationContext(this);
			foreach (var (callback, state) in _queue.GetConsumingEnumerable())
			{
				try
				{
					callback(state);
				}
				catch (Exception exception)
				{
					// An app on a device would crash here; the host reports it and goes on.
					Console.Error.WriteLine($"[unhandled] {exception}");
				}
				finally
				{
					Interlocked.Exchange(ref _lastWorkTicks, DateTime.UtcNow.Ticks);
					Interlocked.Decrement(ref _pending);
				}
			}
		}

		/// <summary>
		/// Starts the loop on a thread of its own, for callers whose own thread is busy (tests).
		/// </summary>
		public void RunInBackground()
		{
			var started = new ManualResetEventSlim();
			new Thread(() =>
			{
				Thread = Thread.CurrentThread;
				started.Set();
				Run();
			}) { IsBackground = true, Name = "main" }.Start();
			started.Wait();
		}

		public Task<T> InvokeAsync<T>(Func<T> function)
		{
			var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			Post(_ =>
			{
				try
				{
					result.SetResult(function());
				}
				catch (Exception exception)
				{
					result.SetException(exception);
				}
			}, null);
			return result.Task;
		}

		public Task InvokeAsync(Action action) => InvokeAsync(() =>
		{
			action();
			return true;
		});
	}

	public static class ConsolePlatform
	{
		public static MainLoop MainLoop { get; } = new MainLoop();

		/// <summary>
		/// What Forms.Init and Xamarin.Essentials' Platform.Init do on a device.
		/// </summary>
		public static void Init()
		{
			Device.PlatformServices = new PlatformServices();
			Device.Info = new TabletInfo();
			Device.SetIdiom(TargetIdiom.Tablet);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Xamarin.Essentials.Platform.Init(MainLoop);
		}

		/// <summary>
		/// What LoadApplication does on a device: the app starts and its pages appear and disappear
		/// as the root changes and as its navigation pushes and pops. Runs on the main loop.
		/// </summary>
		public static void LoadApplication(Application application)
		{
			application.PropertyChanging += (sender, e) =>
			{
				if (e.PropertyName == nameof(Application.MainPage))
				{
					application.MainPage?.SendDisappearing();
				}
			};
			application.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(Application.MainPage))
				{
					show(application.MainPage);
				}
			};
			application.SendStart();
			show(application.MainPage);
		}

		/// <summary>
		/// A page a platform shows has a renderer, which lets it ask for action sheets and alerts.
		/// </summary>
		static void show(Page page)
		{
			if (page == null)
			{
				return;
			}
			page.IsPlatformEnabled = true;
			watch(page);
			page.SendAppearing();
		}

		static readonly HashSet<NavigationPage> _watched = new HashSet<NavigationPage>();

		static void watch(Page page)
		{
			if (page is NavigationPage navigationPage && _watched.Add(navigationPage))
			{
				navigationPage.Pushed += (sender, e) =>
				{
					var stack = navigationPage.Navigation.NavigationStack;
					if (stack.Count > 1)
					{
						stack[stack.Count - 2].SendDisappearing();
					}
					show(e.Page);
				};
				navigationPage.Popped += (sender, e) =>
				{
					e.Page.SendDisappearing();
					navigationPage.CurrentPage.SendAppearing();
				};
			}
		}

		class TabletInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(1280, 800);
			public override Size ScaledScreenSize => PixelScreenSize;
			public override double ScalingFactor => 1;
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		class PlatformServices : IPlatformServices
		{
			static readonly HttpClient _httpClient = new HttpClient();

			public bool IsInvokeRequired => Thread.CurrentThread != MainLoop.Thread;

			public string RuntimePlatform => "Console";

			public OSAppTheme RequestedTheme => OSAppTheme.Dark;

			public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(_ => action(), null);

			public Ticker CreateTicker() => new LoopTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input) =>
				string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
			{
				NamedSize.Micro => 10,
				NamedSize.Small => 12,
				NamedSize.Large => 20,
				NamedSize.Title => 24,
				NamedSize.Header => 32,
				_ => 16
			};

			public Color GetNamedColor(string name) => Color.Default;

			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _httpClient.GetStreamAsync(uri, cancellationToken);

			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

			public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => MainLoop.Post(__ =>
				{
					if (!callback())
					{
						timer.Dispose();
					}
				}, null), null, interval, interval);
			}

			public void QuitApplication() => Environment.Exit(0);

			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
		}

		class LoopTicker : Ticker
		{
			Timer _timer;

			protected override void EnableTimer() =>
				_timer = new Timer(_ => MainLoop.Post(__ => SendSignals(), null), null, 16, 16);

			protected override void DisableTimer() => _timer?.Dispose();
		}
	}
}
