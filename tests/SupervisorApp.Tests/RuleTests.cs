using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using Rg.Plugins.Popup.Services;
using SupervisorApp.Converters;
using SupervisorApp.Extensions;
using SupervisorApp.Helpers;
using SupervisorApp.Localization;
using SupervisorApp.Models;
using SupervisorApp.Models.RequestModels;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.PageModels;
using SupervisorApp.Pages;
using SupervisorApp.Services;
using SupervisorApp.Types;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xunit;

namespace SupervisorApp.Tests
{
	/// <summary>
	/// The rules, branches and error paths the features rest on.
	/// </summary>
	public class RuleTests : AppTest
	{
		[Fact]
		public async Task Login_branches_each_toast_their_message_and_a_cancelled_demo_sheet_logs_in_nowhere()
		{
			// Cancelling the country sheet leaves the login page up and stores no server settings.
			AnswerActionSheet("Cancel");
			await Ui(() => ((LoginPage)Top).LoginButton.SendClicked());
			await Settled();
			Assert.IsType<LoginPage>(await Ui(() => Top));
			Assert.Null(Settings.GlobalSettings);

			// Without settings, a normal login asks for the server URL, and the name Admin with a
			// wrong password is expected to take the admin branch.
			await tapLogin(false, "supervisor", "supervisor");
			await Until(() => Printed.Contains("[toast] Please configure the server URL first"));
			await tapLogin(false, "Admin", "wrong");
			await Until(() => Printed.Contains("[toast] Incorrect admin password"));

			// Set while the same App runs, so the later clicks are expected to read the URL from
			// Settings at the moment they happen.
			ConfigureServer();
			await tapLogin(false, "supervisor", string.Empty);
			await Until(() => Printed.Contains("[toast] Please enter your username and password"));
			await tapLogin(false, "supervisor", "wrong");
			await Until(() => Printed.Contains("[toast] Incorrect user name or password"));
			Assert.IsType<LoginPage>(await Ui(() => Top));
			Assert.Null(Settings.CurrentHouseKeepingStaff);
		}

		[Fact]
		public async Task Demo_login_asks_once_for_an_empty_country_list_and_stays_on_the_login_screen_without_contacts()
		{
			// DispatchProxy.Create needs a proxy type with a public parameterless constructor. The
			// page model is resolved after the registration, so that it is built with the proxy.
			var api = DispatchProxy.Create<IApiService, AnsweringApi>();
			var model = await Ui(() =>
			{
				FreshIOC.Container.Register(api);
				return (LoginPageModel)FreshPageModelResolver.ResolvePageModel<LoginPageModel>().BindingContext;
			});
			await Ui(() => model.UsingDemo = true);

			AnsweringApi.NoCountries = true;
			await Ui(() => model.LoginClickedCommand.Execute(null));
			await Until(() => Printed.Contains("[toast] No demo countries available"));
			// The empty list is requested once and ends in a toast.
			Assert.Equal(1, AnsweringApi.CountryRequests);

			AnsweringApi.NoCountries = false;
			AnswerActionSheet("Australia");
			await Ui(() => model.LoginClickedCommand.Execute(null));
			// With countries back, the failing contacts request is logged. The delay and Settled
			// give any late navigation time to happen, and the login page must still be on top.
			await Until(() => Printed.Contains("HttpRequestException: The server did not answer"));
			await Task.Delay(500);
			await Settled();
			Assert.IsType<LoginPage>(await Ui(() => Top));
		}

		/// <summary>
		/// The app's ApiService, but the server answers an empty demo country list while NoCountries
		/// is set, and the contacts request fails.
		/// </summary>
		public class AnsweringApi : DispatchProxy
		{
			/// <summary>
			/// These are static because DispatchProxy makes the instance. They are never reset, so
			/// CountryRequests counts every empty answer in the run.
			/// </summary>
			public static bool NoCountries;
			public static int CountryRequests;
			readonly IApiService _server = new ApiService(UserDialogs.Instance, new SecureStorageImplementation());

			protected override object Invoke(MethodInfo method, object[] args)
			{
				// Chosen by method name: GetCountriesRequestAsync answers success with no
				// countries only while NoCountries is set, GetContactsRequestAsync always fails,
				// and every other call is passed by reflection to the real service.
				switch (method.Name)
				{
					case nameof(IApiService.GetCountriesRequestAsync) when NoCountries:
						CountryRequests++;
						return Task.Run(() => new ResponseGetCountries { Status = "SUCCESS" });
					case nameof(IApiService.GetContactsRequestAsync):
						return Task.FromException<List<Contact>>(new HttpRequestException("The server did not answer"));
					default:
						return method.Invoke(_server, args);
				}
			}
		}

		[Fact]
		public async Task The_url_popup_refuses_a_malformed_url_and_a_silent_server_and_close_clears_the_login()
		{
			await tapLogin(false, "admin", "admin");
			await Until(() => Top is ConfigureUrlPopupPage);
			var popup = await Ui(() => (ConfigureUrlPopupPageModel)Top.BindingContext);

			await Ui(() =>
			{
				// A malformed URL fails the format check at once. An address with no server is
				// expected to fail only after a connection attempt, so its wait is 30 s.
				popup.Url = "not a url";
				popup.ConfirmUrlCommand.Execute(null);
			});
			await Until(() => popup.ErrorMessage == "Invalid URL format" && popup.ErrorMessageVisible);
			await Ui(() =>
			{
				popup.Url = "http://127.0.0.1:9";
				popup.ConfirmUrlCommand.Execute(null);
			});
			await Until(() => popup.ErrorMessage == "Server not found or unavailable", 30);
			Assert.Null(Settings.GlobalSettings);
			Assert.IsType<ConfigureUrlPopupPage>(await Ui(() => Top));

			// Closing the popup empties the login fields, as saving does.
			await Ui(() => popup.CloseCommand.Execute(null));
			await Until(() => !PopupNavigation.Instance.PopupStack.Any());
			Assert.Equal(string.Empty, await Ui(() => LoginModel.UserName + LoginModel.Password));
		}

		[Fact]
		public async Task Chat_search_moves_matching_names_up_and_unread_counts_reorder_contacts_unless_searching()
		{
			var chat = await openChatAsync();
			await Until(() => chat.ChatSumCounter != null);

			// counts((3, 50), (2, 40)) gives a sum of 90, and the two contacts with unread
			// messages, Priya Shah and Daniel Price, move to the top in that order.
			await Ui(() => chat.messageTimerElapsed(null, counts((3, 50), (2, 40))));
			Assert.Equal(new[] { "Priya Shah", "Daniel Price" }, await Ui(() => chat.Contacts.Take(2).Select(contact => contact.ContactName).ToArray()));
			Assert.Equal(90, chat.ChatSumCounter);

			await Ui(() =>
			{
				// Searching for na moves NA to the top, and Priya Shah, first before, comes
				// second; the list's selection is cleared.
				chat.SearchQueryText = "na";
				chat.TextChangedCommand.Execute(new TextChangedEventArgs(string.Empty, "na"));
			});
			await Until(() => chat.Contacts.First().ContactName == "NA");
			Assert.Equal(string.Empty, chat.ContactsSelectedItem);
			Assert.Equal("Priya Shah", chat.Contacts[1].ContactName);

			// While a search is set, new counts update the badge of staff 1 to 9 but leave the
			// order alone.
			await Ui(() => chat.messageTimerElapsed(null, counts((1, 9))));
			Assert.Equal("NA", await Ui(() => chat.Contacts.First().ContactName));
			Assert.Equal(9, chat.Contacts.Single(contact => contact.StaffId == 1).NotificationCount);
		}

		[Fact]
		public async Task A_send_the_server_refuses_or_that_fails_is_taken_back_and_sending_to_nobody_asks_for_a_contact()
		{
			var chat = await openChatAsync();
			// No contact is selected yet, so the send only asks for one.
			await Ui(() => chat.SendMessageCommand.Execute(null));
			await Until(() => Printed.Contains("[toast] Select a contact"));

			var sophie = await Ui(() => chat.Contacts.First());
			await Ui(() => sophie.OnContactTappedCommand.Execute(sophie));
			await Until(() => chat.Messages.Count == 40);
			await Ui(() =>
			{
				// A text of only whitespace is refused with a toast, and no message is added, not
				// even a pending one with id 0.
				chat.OutGoingText = "  \n ";
				chat.SendMessageCommand.Execute(null);
			});
			await Until(() => Printed.Contains("[toast] The message text is empty"));
			Assert.Equal(40, chat.Messages.Count);
			Assert.DoesNotContain(chat.Messages, message => !message.IsIncoming && message.MessageId == 0);

			// The server no longer knows the auth code: the request fails rather than answering.
			var staff = Settings.CurrentHouseKeepingStaff;
			staff.Value = Guid.NewGuid();
			// Assigned back so that the new code goes to the settings the app reads. The server
			// does not know this code, so the send fails and the message is taken back out.
			Settings.CurrentHouseKeepingStaff = staff;
			await Ui(() =>
			{
				chat.OutGoingText = "Back in five";
				chat.SendMessageCommand.Execute(null);
			});
			await Until(() => Printed.Contains("[toast] Something went wrong. Please try again."));
			Assert.DoesNotContain(chat.Messages, message => message.ContentText == "Back in five");
		}

		[Fact]
		public void Converters_turn_statuses_ids_and_dates_into_what_the_pages_show()
		{
			// The service colour converter looks the id up in Settings.HouseKeepingServices, so
			// that list is set first; a null id gives white.
			Settings.HouseKeepingServices = new List<HouseKeepingService> { new HouseKeepingService { ServiceId = 2, ServiceColor = "#80DEEA" } };

			Assert.Equal(Color.FromHex("#C62828"), convert(new StatusColorConverter(), RoomStatusType.Occupied));
			Assert.Equal(Color.FromHex("#FF0000"), convert(new HexToColorConverter(), "#FF0000"));
			Assert.Equal(Color.Transparent, convert(new HexToColorConverter(), string.Empty));
			Assert.Equal(Color.FromHex("#80DEEA"), convert(new HouseKeepingServiceToColorConverter(), 2));
			Assert.Equal(Color.White, convert(new HouseKeepingServiceToColorConverter(), null));
			Assert.Equal(Color.LimeGreen, convert(new ProgressToColorConverter(), HousekeepingHistoryStatus.Complete));
			Assert.Equal(Color.Orange, convert(new ProgressToColorConverter(), HousekeepingHistoryStatus.InProgress));
			Assert.Equal(Color.FromHex("#B97A56"), convert(new ProgressToColorConverter(), HousekeepingHistoryStatus.OnHold));
			Assert.Equal(Color.Transparent, convert(new ProgressToColorConverter(), null));
			Assert.Equal(Color.Orange, convert(new ShiftStatusToColorConverter(), StaffShiftStatus.TakingABreak));
			Assert.Equal(Color.Gray, convert(new ShiftStatusToColorConverter(), StaffShiftStatus.EndDay));
			Assert.Equal("On a break", convert(new ShiftStatusToTextConverter(), StaffShiftStatus.TakingABreak));
			Assert.Equal("Unread", convert(new StaffMessageStatusToTextConverter(), StaffMessageStatus.Unread));
			Assert.Equal(string.Empty, convert(new PriorityIconConverter(), StaffMessagePriority.Normal));
			Assert.Equal("\uF026", convert(new PriorityIconConverter(), StaffMessagePriority.Urgent));
			var yesterday = DateTime.Today.AddDays(-1).AddHours(9);
			// The date converter gives the same text as DateTimeForMessage.
			Assert.Equal(yesterday.DateTimeForMessage(), convert(new DateTimeToStringConverter(), yesterday));
		}

		[Fact]
		public void Extensions_compact_text_format_dates_and_colours_read_enum_values_and_round()
		{
			// Fixes the current culture and sets the staff's preferred culture to en, so the date
			// texts compare the same on any machine.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Settings.CurrentHouseKeepingStaff = new User { PreferredCultureInfo = new CultureInfo("en") };

			Assert.Equal("a b", " a \n\t b ".CompactWhitespacesAndNewLines());
			var yesterday = DateTime.Today.AddDays(-1).AddHours(9);
			// Yesterday reads as weekday and time, while a date in 2020 reads with day, month and
			// year.
			Assert.Equal($"{yesterday.DayOfWeek} at 9:00 AM", yesterday.DateTimeForMessage());
			Assert.Equal("15 Jan 2020 at 9:05 PM", new DateTime(2020, 1, 15, 21, 5, 0).DateTimeForMessage());
			Assert.Equal("#FFFF0000", Color.Red.GetHexString());
			Assert.Equal("#1565C0", RoomStatusType.DueIn.GetStringValue());
			var numbers = new ObservableCollection<int> { 1, 2, 3, 4 };
			Assert.Equal(2, numbers.RemoveAll(number => number % 2 == 0));
			Assert.Equal(new[] { 1, 3 }, numbers);
			// RoundUp to 15 minutes: 10:07 goes to 10:15, and 10:15, already on the step, stays.
			Assert.Equal(new DateTime(2020, 1, 1, 10, 15, 0), new DateTime(2020, 1, 1, 10, 7, 0).RoundUp(TimeSpan.FromMinutes(15)));
			Assert.Equal(new DateTime(2020, 1, 1, 10, 15, 0), new DateTime(2020, 1, 1, 10, 15, 0).RoundUp(TimeSpan.FromMinutes(15)));
		}

		[Fact]
		public void Contacts_named_null_show_as_NA_and_a_staff_id_wins_over_a_housekeeping_id()
		{
			// The texts NULL and null count as no value, so the name shows NA and the role is
			// empty. With a staff id set, the housekeeping id is dropped.
			var nameless = new ContactViewModel(new Contact { Name = "NULL", JobTitle = "null", StaffId = 4, HousekeepStaffId = 7 });
			Assert.Equal("NA", nameless.ContactName);
			Assert.Equal(string.Empty, nameless.Role);
			Assert.Equal(4, nameless.StaffId);
			Assert.Null(nameless.HouseKeepStaffId);

			var housekeeper = new ContactViewModel(new Contact { Name = "Ana", JobTitle = "Room Attendant", HousekeepStaffId = 7 });
			Assert.Equal("Ana", housekeeper.ContactName);
			Assert.Equal("Room Attendant", housekeeper.Role);
			Assert.Equal(7, housekeeper.HouseKeepStaffId);
			Assert.Null(housekeeper.StaffId);
		}

		[Fact]
		public void Room_cards_cut_long_room_numbers_and_show_unstarted_cleaning()
		{
			var room = new RoomViewModel(new Room());
			var changed = new List<string>();
			room.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

			// Room numbers are cut to 6 characters, so 1010-SUITE shows as 1010-S. A negative
			// cleaning time shows Not started, and both derived properties raise PropertyChanged.
			room.RoomNo = "1010-SUITE";
			room.CleaningTime = TimeSpan.FromSeconds(-1);
			Assert.Equal("1010-S", room.DisplayedRoomNumber);
			Assert.Equal("Not started", room.HumanizedCleaningTime);
			Assert.Contains(nameof(RoomViewModel.DisplayedRoomNumber), changed);
			Assert.Contains(nameof(RoomViewModel.HumanizedCleaningTime), changed);

			room.RoomNo = "101";
			room.CleaningTime = TimeSpan.FromMinutes(12.5);
			Assert.Equal("101", room.DisplayedRoomNumber);
			Assert.Equal("0:12:30", room.HumanizedCleaningTime);
		}

		[Fact]
		public async Task Localized_resources_switch_culture_on_the_language_message()
		{
			// The resource type is found by name in the app's assembly.
			var resources = new LocalizedResources(typeof(App).Assembly.GetType("SupervisorApp.Resx.AppResources"), new CultureInfo("en"));
			var changed = new List<string>();
			resources.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
			Assert.Equal("Log out", resources["LogoutLabel"]);
			Assert.Equal(string.Empty, resources[string.Empty]);
			Assert.Contains(resources.SupportedCultures(), culture => culture.Name == "es");

			try
			{
				await Ui(() => App.SetLanguage(new CultureInfo("es")));
				Assert.Equal("Cerrar sesión", resources["LogoutLabel"]);
				// The switch raises exactly one PropertyChanged, named Item, which is the name C#
				// gives an indexer.
				Assert.Equal(new[] { "Item" }, changed);
			}
			finally
			{
				// Puts English back even if an assertion fails.
				await Ui(() => App.SetLanguage(new CultureInfo("en")));
			}
		}

		[Fact]
		public void Settings_are_kept_in_a_file_and_read_back_as_stored()
		{
			Settings.CurrentHouseKeepingStaff = new User { AppLogin = "supervisor", PreferredCultureInfo = new CultureInfo("es") };
			Settings.GlobalSettings = new GlobalSettings { Url = ServerUrl };

			// The settings file sits somewhere under Home, where the XDG folders point; Single
			// fails if there is not exactly one.
			var file = Directory.GetFiles(AppFixture.Home, "settings.json", SearchOption.AllDirectories).Single();
			Assert.Contains("supervisor", File.ReadAllText(file));
			Assert.Equal("es", Settings.CurrentHouseKeepingStaff.PreferredCultureInfo.Name);
			Assert.Equal(ServerUrl, Settings.GlobalSettings.Url);

			// Null is stored and read back as null rather than as a default.
			Settings.GlobalSettings = null;
			Assert.Null(Settings.GlobalSettings);
		}

		async Task tapLogin(bool demo, string userName, string password) => await Ui(() =>
		{
			LoginModel.UsingDemo = demo;
			LoginModel.UserName = userName;
			LoginModel.Password = password;
			((LoginPage)Top).LoginButton.SendClicked();
		});

		async Task<ChatPageModel> openChatAsync()
		{
			ConfigureServer();
			await StartAppAsync();
			var timesheets = await LogInAsync();
			await Ui(() => timesheets.OpenMessagingCommand.Execute(null));
			await Until(() => Top is ChatPage);
			return await Ui(() => (ChatPageModel)Top.BindingContext);
		}

		/// <summary>
		/// Makes one entry per sender plus their sum; for example counts((1, 9)) gives a single
		/// entry with 9 unread and a sum of 9.
		/// </summary>
		static PollTotalMessagesCountTimerElapsedEventArgs counts(params (int staffId, int unread)[] senders) => new PollTotalMessagesCountTimerElapsedEventArgs
		{
			UnreadChatMessagesSum = senders.Sum(sender => sender.unread),
			StaffUnreadMessageCounts = senders.Select(sender => new StaffUnreadMessageCount { FromStaffId = sender.staffId, UnreadCount = sender.unread }).ToList()
		};

		/// <summary>
		/// Converters are called with object as the target type, no parameter and the invariant
		/// culture.
		/// </summary>
		static object convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);
	}
}
