using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Timers;
using Acr.UserDialogs;
using FreshMvvm;
using Polly;
using SupervisorApp.Helpers;
using SupervisorApp.Localization;
using SupervisorApp.Models;
using SupervisorApp.PageModels;
using SupervisorApp.ResourceDictionaries;
using SupervisorApp.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SupervisorApp
{
	public partial class App : Application
	{
		/// <summary>
		/// The app-wide unread poll: started when the timesheets screen shows, stopped on logout.
		/// </summary>
		public static Timer GetMessagesTimer { get; } = new Timer(TimeSpan.FromSeconds(90).TotalMilliseconds);

		/// <summary>
		/// Each poll result, raised on the main thread; the chat page model takes it while its page
		/// is shown.
		/// </summary>
		public static event EventHandler<PollTotalMessagesCountTimerElapsedEventArgs> PollTotalMessagesCountTimerElapsed;

		static App()
		{
			GetMessagesTimer.Elapsed += (sender, e) => CheckGlobalMessages();
		}

		public App()
		{
			// The named sizes come first, since the styles below and every page look them up.
			Resources.MergedDictionaries.Add(Device.Idiom == TargetIdiom.Phone ? (ResourceDictionary)PhoneDeviceStyles.SharedInstance : TabletDeviceStyles.SharedInstance);
			InitializeComponent();

			FreshIOC.Container.Register<IApiService, ApiService>();
			FreshIOC.Container.Register(UserDialogs.Instance);
			FreshIOC.Container.Register<ISecureStorage, SecureStorageImplementation>();
			FreshIOC.Container.Register<IConnectivity, ConnectivityImplementation>();
			FreshIOC.Container.Register<IMainThread, MainThreadImplementation>();

			new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<TimesheetsListPageModel>(), "MainAppStack");
			MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginPageModel>());
		}

		public static async void CheckGlobalMessages()
		{
			List<StaffUnreadMessageCount> staffUnreadMessageCounts = await Policy<List<StaffUnreadMessageCount>>
				.Handle<Exception>()
				.FallbackAsync(async cancellationToken =>
				{
					return null;
				}, async exception =>
				{
					ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
				})
				.ExecuteAsync(async () =>
				{
					return await FreshIOC.Container.Resolve<IApiService>().GetUnreadMessageCountRequestAsync().ConfigureAwait(false);
				}).ConfigureAwait(false);

			if (staffUnreadMessageCounts != null)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					PollTotalMessagesCountTimerElapsed?.Invoke(Current, new PollTotalMessagesCountTimerElapsedEventArgs
					{
						UnreadChatMessagesSum = staffUnreadMessageCounts.Sum(staffUnreadMessageCount => staffUnreadMessageCount.UnreadCount),
						StaffUnreadMessageCounts = staffUnreadMessageCounts
					});
				});
			}
		}

		public static void SetLanguage(CultureInfo cultureInfo)
		{
			MessagingCenter.Send<object, CultureChangedMessage>(Current, "CultureChanged", new CultureChangedMessage(cultureInfo));
		}
	}
}
