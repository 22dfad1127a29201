using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ConsoleHost;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SupervisorApp;
using SupervisorApp.Helpers;
using SupervisorApp.Models;
using SupervisorApp.PageModels;
using SupervisorApp.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SupervisorApp.Tests
{
	/// <summary>
	/// Every class marked [Collection("app")] shares one AppFixture; with parallel runs turned off
	/// for the assembly, its static state is touched by one test at a time.
	/// </summary>
	[CollectionDefinition("app")]
	public class AppCollection : ICollectionFixture<AppFixture>
	{
	}

	/// <summary>
	/// One platform, main loop and stand-in server for the whole run; settings go to a folder of
	/// the run's own.
	/// </summary>
	public sealed class AppFixture : IDisposable
	{
		public static readonly string Home = Path.Combine(Path.GetTempPath(), "supervisorapp-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly StringBuilder Printed = new StringBuilder();
		readonly WebApplication _server;

		public AppFixture()
		{
			// Set before the platform starts and before any App is made, so files kept under the
			// user's config and data folders on Linux, such as settings.json and the secure
			// storage file, land under Home.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
			// Recorder passes everything on to the real console, so output still shows while
			// Printed collects it.
			Console.SetOut(new Recorder(Console.Out));
			_server = SupervisorApi.SupervisorApiServer.Create();
			_server.StartAsync().GetAwaiter().GetResult();
			ConsolePlatform.Init();
			ConsolePlatform.MainLoop.RunInBackground();
		}

		public void Dispose()
		{
			_server.StopAsync().GetAwaiter().GetResult();
			if (Directory.Exists(Home))
			{
				Directory.Delete(Home, true);
			}
		}

		/// <summary>
		/// Keeps what the app writes to the console (toasts, logged failures) for the tests to read.
		/// </summary>
		class Recorder : StringWriter
		{
			readonly TextWriter _console;

			public Recorder(TextWriter console) => _console = console;

			public override void Write(char value)
			{
				lock (Printed)
				{
					Printed.Append(value);
				}
				_console.Write(value);
			}

			public override void Write(string value)
			{
				lock (Printed)
				{
					Printed.Append(value);
				}
				_console.Write(value);
			}
		}
	}

	/// <summary>
	/// Each test starts a new App from clean settings, as the console host starts it.
	/// </summary>
	[Collection("app")]
	public abstract class AppTest : IAsyncLifetime
	{
		protected const string ServerUrl = "http://127.0.0.1:9100";
		static readonly HttpClient _http = new HttpClient();

		protected App App { get; private set; }

		public virtual async Task InitializeAsync()
		{
			// Deleting Home drops stored settings and secure storage, so each App starts as on a
			// first run.
			if (Directory.Exists(AppFixture.Home))
			{
				Directory.Delete(AppFixture.Home, true);
			}
			lock (AppFixture.Printed)
			{
				AppFixture.Printed.Clear();
			}
			await StartAppAsync();
		}

		public async Task DisposeAsync()
		{
			await Ui(() =>
			{
				// Pops each open popup so that the next test's Top starts from the navigation
				// page; stopping GetMessagesTimer keeps this App from polling during later tests.
				while (PopupNavigation.Instance.PopupStack.Any())
				{
					PopupNavigation.Instance.PopAsync();
				}
				App.MainPage.SendDisappearing();
				App.GetMessagesTimer.Stop();
			});
		}

		protected async Task StartAppAsync()
		{
			await Ui(() =>
			{
				App = new App();
				ConsolePlatform.LoadApplication(App);
			});
			// The login model having its countries marks the App as started; Settled then lets
			// queued work on the loop finish.
			await Until(() => LoginModel.Countries.Any());
			await Settled();
		}

		protected static Task<T> Ui<T>(Func<T> function) => ConsolePlatform.MainLoop.InvokeAsync(function);

		protected static Task Ui(Action action) => ConsolePlatform.MainLoop.InvokeAsync(action);

		/// <summary>
		/// Checks the condition on the main loop every 50 ms until it holds or time runs out; with
		/// the default 20 s that is at most about 400 checks before the TimeoutException.
		/// </summary>
		protected static async Task Until(Func<bool> condition, int seconds = 20)
		{
			for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; await Task.Delay(50))
			{
				if (await Ui(condition))
				{
					return;
				}
			}
			throw new TimeoutException("the app never got there");
		}

		protected static async Task Settled()
		{
			// This has no deadline: it returns only once the loop reports 300 ms with no work, so
			// a loop that stays busy holds the test here.
			while (!ConsolePlatform.MainLoop.IsIdle(TimeSpan.FromMilliseconds(300)))
			{
				await Task.Delay(50);
			}
		}

		protected static string Printed
		{
			get
			{
				lock (AppFixture.Printed)
				{
					return AppFixture.Printed.ToString();
				}
			}
		}

		/// <summary>
		/// Gives the newest popup if one is open, else the page on top of the navigation stack; the
		/// cast throws if MainPage is not a NavigationPage.
		/// </summary>
		protected Page Top => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? ((NavigationPage)App.MainPage).CurrentPage;

		protected LoginPageModel LoginModel => (LoginPageModel)((NavigationPage)App.MainPage).RootPage.BindingContext;

		/// <summary>
		/// Tests call this before StartAppAsync so that the new App finds a server URL and starts
		/// out of demo mode.
		/// </summary>
		protected static void ConfigureServer() => Settings.GlobalSettings = new GlobalSettings { Url = ServerUrl };

		/// <summary>
		/// The supervisor logs in from the login screen, on the configured server.
		/// </summary>
		protected async Task<TimesheetsListPageModel> LogInAsync(string userName = "supervisor", string password = "supervisor")
		{
			await Ui(() =>
			{
				LoginModel.UserName = userName;
				LoginModel.Password = password;
				((LoginPage)Top).LoginButton.SendClicked();
			});
			// Finishes only once the timesheets page is on top and its model has loaded rooms.
			await Until(() => Top is TimesheetsListPage page && ((TimesheetsListPageModel)page.BindingContext).HousekeeperRooms.Any());
			return await Ui(() => (TimesheetsListPageModel)Top.BindingContext);
		}

		/// <summary>
		/// Answers the next action sheet a page asks for with the given choice.
		/// </summary>
		protected static void AnswerActionSheet(string choice)
		{
			// A fresh subscriber that unsubscribes on its first signal answers only the next
			// sheet, so call this before the step that shows the sheet.
			var subscriber = new object();
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, arguments) =>
			{
				MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
				arguments.SetResult(choice);
			});
		}

		/// <summary>
		/// A staff member writes to the supervisor from outside the app, as the README's curl does.
		/// </summary>
		protected static async Task<int> PostAsReceptionAsync(string text)
		{
			// Logs in as reception to get an auth code from the answer's Value, then posts a
			// high-priority message to staff id 1 with that code in the header, and returns the
			// new MessageId.
			var login = await _http.PostAsync($"{ServerUrl}/login/stafflogin", new StringContent("{\"Username\":\"reception\",\"Password\":\"reception\"}"));
			var code = JObject.Parse(await login.Content.ReadAsStringAsync())["Value"].ToString();
			var request = new HttpRequestMessage(HttpMethod.Post, $"{ServerUrl}/staffmessages/postmessage/")
			{
				Content = new StringContent($"{{\"ToHouseKeepStaffId\":1,\"Text\":\"{text}\",\"MessagePriority\":\"High\"}}")
			};
			request.Headers.Add("housekeepstaffauthcode", code);
			var posted = await _http.SendAsync(request);
			return (int)JObject.Parse(await posted.Content.ReadAsStringAsync())["MessageId"];
		}
	}
}
