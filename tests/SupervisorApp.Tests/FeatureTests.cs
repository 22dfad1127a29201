using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ConsoleHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Rg.Plugins.Popup.Services;
using SupervisorApp.CustomViews;
using SupervisorApp.Helpers;
using SupervisorApp.Localization;
using SupervisorApp.Models;
using SupervisorApp.Models.RequestModels;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.PageModels;
using SupervisorApp.Pages;
using SupervisorApp.Services;
using SupervisorApp.Types;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SupervisorApp.Tests
{
	/// <summary>
	/// One test a feature of the app, each through App as the console host starts it.
	/// </summary>
	public class FeatureTests : AppTest
	{
		[Fact]
		public async Task Start_shows_the_login_screen_in_demo_mode_with_the_demo_countries()
		{
			// A new App with no settings opens the login page in demo mode with the two demo
			// countries. The footer is found as the one label with formatted text, and Single
			// throws if there are more.
			var page = (LoginPage)await Ui(() => Top);

			Assert.Equal(new[] { "United Kingdom", "Australia" }, await Ui(() => LoginModel.Countries.Select(country => country.Name).ToArray()));
			Assert.True(await Ui(() => LoginModel.UsingDemo));
			Assert.Equal("Demo login", await Ui(() => page.LoginButton.Text));
			var footer = await Ui(() => string.Concat(page.Descendants().OfType<Label>().Where(label => label.FormattedText != null).Single().FormattedText.Spans.Select(span => span.Text)));
			Assert.Equal($"Version {AppInfo.VersionString} - Designed for tablets", footer);
		}

		[Fact]
		public async Task Admin_saves_a_server_url_that_answers()
		{
			// Logging in as admin/admin opens the URL popup instead of logging in.
			await Ui(() =>
			{
				LoginModel.UserName = "admin";
				LoginModel.Password = "admin";
				((LoginPage)Top).LoginButton.SendClicked();
			});
			await Until(() => Top is ConfigureUrlPopupPage);
			var popup = await Ui(() => (ConfigureUrlPopupPageModel)Top.BindingContext);

			await Ui(() =>
			{
				popup.Url = ServerUrl;
				popup.ConfirmUrlCommand.Execute(null);
			});
			// The popup closes only once the URL is accepted; the checks below then expect it
			// saved, demo mode off, a toast printed and the login fields emptied.
			await Until(() => !PopupNavigation.Instance.PopupStack.Any());

			Assert.Equal(ServerUrl, Settings.GlobalSettings.Url);
			Assert.False(Settings.GlobalSettings.UsingDemo);
			Assert.Contains("[toast] URL saved", Printed);
			Assert.Equal(string.Empty, await Ui(() => LoginModel.UserName + LoginModel.Password));
		}

		[Fact]
		public async Task Login_stores_the_staff_and_what_they_need_and_shows_the_timesheets()
		{
			ConfigureServer();
			await StartAppAsync();

			await LogInAsync();

			var staff = Settings.CurrentHouseKeepingStaff;
			Assert.Equal("supervisor", staff.AppLogin);
			Assert.Equal(1, staff.HouseKeepStaffId);
			Assert.NotEqual(Guid.Empty, staff.Value);
			Assert.Equal(4, Settings.Contacts.Count);
			Assert.Equal(5, Settings.HouseKeepingServices.Count);
			Assert.Equal(5, Settings.RoomStates.Count);
			// Settled lets the loop finish queued work before secure storage is read for the saved
			// login.
			await Settled();
			Assert.Equal("supervisor", await SecureStorage.GetAsync("username"));
			Assert.Equal("supervisor", await SecureStorage.GetAsync("password"));
		}

		[Fact]
		public async Task Demo_login_logs_in_on_the_picked_country_server()
		{
			// Answered before the click, since the demo login asks for a country with an action
			// sheet; the picked country decides the demo server URL and the staff who is logged
			// in.
			AnswerActionSheet("Australia");
			await Ui(() => ((LoginPage)Top).LoginButton.SendClicked());

			await Until(() => Top is TimesheetsListPage);

			Assert.True(Settings.GlobalSettings.UsingDemo);
			Assert.Equal("http://demo-server.example:9102", Settings.GlobalSettings.Url);
			Assert.Equal(2, Settings.CurrentHouseKeepingStaff.HouseKeepStaffId);
		}

		[Fact]
		public async Task The_login_screen_fills_in_the_stored_user_after_a_restart()
		{
			ConfigureServer();
			await StartAppAsync();
			await LogInAsync();
			await Settled();

			// The old App's page gets Disappearing, as when the host closes it, before a second
			// App loads from the same settings and secure storage and fills in the stored login.
			await Ui(() => App.MainPage.SendDisappearing());
			await StartAppAsync();

			Assert.False(await Ui(() => LoginModel.UsingDemo));
			Assert.Equal("supervisor", await Ui(() => LoginModel.UserName));
			Assert.Equal("supervisor", await Ui(() => LoginModel.Password));
			Assert.Equal("Login", await Ui(() => ((LoginPage)Top).LoginButton.Text));
		}

		[Fact]
		public async Task Timesheets_show_each_housekeeper_with_coloured_room_cards_services_and_legend()
		{
			ConfigureServer();
			await StartAppAsync();
			var model = await LogInAsync();
			var page = (TimesheetsListPage)await Ui(() => Top);

			var row = await Ui(() => render(page, "HousekeepersCollectionView", model.HousekeeperRooms.First()));
			// Descendants lists labels in tree order, so the first two are the housekeeper's
			// status and name.
			Assert.Equal(new[] { "Day started", "Ana Kowalski" }, await Ui(() => row.Descendants().OfType<Label>().Take(2).Select(label => label.Text).ToArray()));
			var rooms = await Ui(() => row.Descendants().OfType<CollectionView>().Single());
			// Each housekeeper row holds its own room list, whose template builds the card;
			// 0:12:30 is 12.5 minutes of cleaning as the card formats it.
			var card = await Ui(() => render(rooms, rooms.ItemsSource.Cast<RoomViewModel>().Single(room => room.RoomNo == "102")));
			var labels = await Ui(() => card.Descendants().OfType<Label>().ToList());
			Assert.Equal("102", labels[0].Text);
			Assert.Equal(Color.FromHex("#EF6C00"), labels[0].BackgroundColor);
			Assert.Equal(Color.FromHex("#80DEEA"), labels[0].TextColor);
			Assert.Equal("0:12:30", labels[1].Text);
			Assert.Equal(Color.Orange, card.BackgroundColor);

			var service = await Ui(() => render(page, "ServicesCollectionView", model.Services.First()));
			Assert.Equal("Departure clean", await Ui(() => service.Descendants().OfType<Label>().Single().Text));
			Assert.Equal(Color.FromHex("#FFEB3B"), service.BackgroundColor);
			var legend = await Ui(() => render(page, "RoomStatesCollectionView", model.RoomStateViewModels.First()));
			Assert.Equal("Vacant", await Ui(() => legend.Descendants().OfType<Label>().Single().Text));
			Assert.Equal(Color.FromHex("#2E7D32"), legend.BackgroundColor);

			// Pull to refresh reloads the rooms; the "no services" label reloads the services.
			var before = model.HousekeeperRooms;
			// Setting IsRefreshing on the RefreshView around the list starts the same refresh as a
			// pull. The wait holds until a new rooms collection replaces the old one and the
			// refreshing flag is cleared.
			await Ui(() => ((RefreshView)page.FindByName<CollectionView>("HousekeepersCollectionView").Parent).IsRefreshing = true);
			await Until(() => model.HousekeeperRooms != before && !model.IsTimesheetsCollectionViewRefreshing);
			await Ui(() => model.Services = Enumerable.Empty<HouseKeepingService>());
			// The empty view is never shown in this test, so it is given the model as binding
			// context by hand before its tap recognizer fires; the wait then holds until five
			// services are back.
			await Ui(() =>
			{
				var empty = (Label)page.FindByName<CollectionView>("ServicesCollectionView").EmptyView;
				empty.BindingContext = model;
				empty.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(empty);
			});
			await Until(() => model.Services.Count() == 5);
		}

		[Fact]
		public async Task Options_show_the_connection_and_a_new_language_switches_the_texts_and_reloads()
		{
			ConfigureServer();
			await StartAppAsync();
			var timesheets = await LogInAsync();

			await Ui(() => timesheets.DisplayOptionsPopupPageCommand.Execute(null));
			await Until(() => Top is OptionsPopupPage);
			var options = await Ui(() => (OptionsPopupPageModel)Top.BindingContext);
			Assert.Equal(ServerUrl, options.CurrentUrl);
			Assert.Equal("supervisor", options.CurrentUserName);

			var before = timesheets.HousekeeperRooms;
			try
			{
				await Ui(() =>
				{
					var picker = Top.Descendants().OfType<Picker>().Single();
					// Choosing a culture in the options picker switches the language: both models'
					// AppResources then give Spanish texts, the staff's culture is stored, and the
					// rooms are reloaded.
					picker.SelectedItem = options.SupportedLanguages.Single(culture => culture.Name == "es");
				});
				Assert.Equal("Cerrar sesión", await Ui(() => timesheets.AppResources["LogoutLabel"]));
				Assert.Equal("Cerrar", await Ui(() => options.AppResources["CloseButton"]));
				Assert.Equal("es", Settings.CurrentHouseKeepingStaff.PreferredCultureInfo.Name);
				await Until(() => timesheets.HousekeeperRooms != before);

				await Ui(() => options.CloseCommand.Execute(null));
				// Checked right after the command, with no wait.
				Assert.Empty(PopupNavigation.Instance.PopupStack);
			}
			finally
			{
				// Runs even when an assertion fails, so the tests after this one find English
				// texts again.
				await Ui(() => App.SetLanguage(new CultureInfo("en")));
			}
		}

		[Fact]
		public async Task Chat_lists_contacts_opens_a_conversation_marks_it_read_and_sends()
		{
			ConfigureServer();
			await StartAppAsync();
			var timesheets = await LogInAsync();
			// Posted before the chat opens, so this message is among those loaded for the
			// conversation and is still unread.
			var unreadId = await PostAsReceptionAsync("Is 301 ready?");

			var chat = await OpenChatAsync(timesheets);
			Assert.Equal(new[] { "Sophie Martin", "Daniel Price", "Priya Shah", "NA" }, await Ui(() => chat.Contacts.Select(contact => contact.ContactName).ToArray()));

			var sophie = await Ui(() => chat.Contacts.First());
			await Ui(() => sophie.OnContactTappedCommand.Execute(sophie));
			// Tapping a contact loads 40 messages of that conversation and sets the send box's
			// placeholder to the contact's name.
			await Until(() => chat.Messages.Count == 40);
			var unread = await Ui(() => chat.Messages.Single(message => message.MessageId == unreadId));
			Assert.True(unread.IsIncoming);
			Assert.Equal("Message Sophie Martin", chat.SendMessageText);

			// The newest message comes into view on the chat page and is marked read.
			var page = (ChatPage)await Ui(() => Top);
			// Raising Appeared for an item's index acts as the list scrolling it into view, which
			// is what marks the message read.
			await Ui(() => page.MessageCollectionView.RaiseAppeared(chat.Messages.IndexOf(unread)));
			await Until(() => unread.StaffMessageStatus == StaffMessageStatus.Read);

			await Ui(() =>
			{
				// The send compacts whitespace, so "On  my\n way" is expected back as "On my way".
				chat.OutGoingText = "On  my\n way";
				chat.SendMessageCommand.Execute(null);
			});
			await Until(() => chat.Messages.Last().MessageId > 0 && chat.Messages.Last().ContentText == "On my way");
			Assert.False(chat.Messages.Last().IsIncoming);
			Assert.Equal(string.Empty, chat.OutGoingText);

			// Each kind of bubble comes from the page's selector; expanded, it shows the status.
			Assert.Superset(new System.Collections.Generic.HashSet<string> { "On my way", "Unread" }, (await Ui(() => bubble(page, chat.Messages.Last()))).ToHashSet());
			Assert.Superset(new System.Collections.Generic.HashSet<string> { "Sophie Martin", "Is 301 ready?", "Read" }, (await Ui(() => bubble(page, unread))).ToHashSet());

			await Ui(() => page.CustomBackButtonAction());
			await Until(() => Top is TimesheetsListPage);
		}

		[Fact]
		public async Task Chat_polls_new_messages_and_unread_counts_loads_older_history_and_scrolls_to_the_newest()
		{
			ConfigureServer();
			await StartAppAsync();
			var chat = await OpenChatAsync(await LogInAsync());
			var page = (ChatPage)await Ui(() => Top);
			// With no conversation open the scroll button has nothing to scroll to.
			await Ui(() => chat.ScrollToRecentMessage.Execute(null));
			var sophie = await Ui(() => chat.Contacts.First());
			await Ui(() => sophie.OnContactTappedCommand.Execute(sophie));
			await Until(() => chat.Messages.Count == 40);

			// Reaching the top loads the older history in one insert.
			await Ui(() => page.MessageCollectionView.RaiseAppeared(0));
			await Until(() => chat.Messages.Count > 40);
			Assert.True(await Ui(() => chat.Messages.Zip(chat.Messages.Skip(1), (older, newer) => older.MessageDateTime <= newer.MessageDateTime).All(ordered => ordered)));

			// A message written meanwhile arrives with the 10 s poll; the app-wide poll counts it.
			var id = await PostAsReceptionAsync("Towels for 204 please");
			// Allows 15 s, which is enough for one round of the chat's 10 s poll.
			await Until(() => chat.Messages.Any(message => message.MessageId == id), 15);
			Assert.True(chat.UnreadMessageCount >= 1);
			// Calls the app-wide unread poll directly instead of waiting for its timer.
			await Ui(() => App.CheckGlobalMessages());
			await Until(() => chat.ChatSumCounter > 0);
			Assert.Equal("Sophie Martin", await Ui(() => chat.Contacts.First().ContactName));

			object scrolledTo = null;
			// The handler records which item the list was asked to scroll to; it must be the
			// newest message.
			await Ui(() => page.MessageCollectionView.ScrollToRequested += (sender, e) => scrolledTo = e.Item);
			await Ui(() => chat.ScrollToRecentMessage.Execute(null));
			await Until(() => scrolledTo != null);
			Assert.Same(chat.Messages.Last(), scrolledTo);
		}

		[Fact]
		public async Task Logout_stops_the_unread_poll_and_returns_to_the_filled_in_login_screen()
		{
			ConfigureServer();
			await StartAppAsync();
			var timesheets = await LogInAsync();
			Assert.True(App.GetMessagesTimer.Enabled);

			await Ui(() => timesheets.LogoutCommand.Execute(null));

			await Until(() => Top is LoginPage);
			// Logout stops the app's unread poll timer, and the login page is filled in again with
			// the stored user name.
			Assert.False(App.GetMessagesTimer.Enabled);
			await Until(() => LoginModel.UserName == "supervisor");
		}

		[Fact]
		public async Task GetTimesheets_logs_in_again_when_the_auth_code_is_refused()
		{
			ConfigureServer();
			// These are stored credentials and an auth code the server never issued.
			// GetTimesheetsRequestAsync is expected to log in again with the credentials and then
			// succeed, so the stored code changes.
			await SecureStorage.SetAsync("username", "supervisor");
			await SecureStorage.SetAsync("password", "supervisor");
			Settings.CurrentHouseKeepingStaff = new User { AppLogin = "supervisor", BranchNo = 1, Value = Guid.NewGuid() };
			var stale = Settings.CurrentHouseKeepingStaff.Value;
			var response = await FreshMvvm.FreshIOC.Container.Resolve<IApiService>().GetTimesheetsRequestAsync(1, LoginModel.AppResources);

			Assert.True(response.Success);
			Assert.Equal(15, response.Timesheets.Count);
			Assert.NotEqual(stale, Settings.CurrentHouseKeepingStaff.Value);

			// A server that takes the login but still refuses the timesheet is asked once more, then
			// the call fails.
			var logins = 0;
			// A second server on its own port accepts every login but answers 401 to the timesheet
			// request; await using stops and disposes it when the test ends.
			await using var refusing = WebApplication.CreateBuilder().Build();
			refusing.Urls.Add("http://127.0.0.1:9190");
			refusing.MapPost("login/housekeepstafflogin/", () =>
			{
				logins++;
				return Results.Json(new { Status = "SUCCESS", Value = Guid.NewGuid(), Staff = new { BranchNo = 1 } });
			});
			refusing.MapGet("timesheet/currenttimesheet/", () => Results.Unauthorized());
			await refusing.StartAsync();
			Settings.GlobalSettings = new GlobalSettings { Url = "http://127.0.0.1:9190" };
			var refused = FreshMvvm.FreshIOC.Container.Resolve<IApiService>().GetTimesheetsRequestAsync(1, LoginModel.AppResources);
			// The 10 s delay caps the wait. A call still running by then is not faulted and fails
			// the test, and so does more than one login.
			await Task.WhenAny(refused, Task.Delay(TimeSpan.FromSeconds(10)));
			Assert.True(refused.IsFaulted);
			Assert.Equal(1, logins);
		}

		[Fact]
		public async Task SelectContactAsync_opens_the_conversation_of_that_id()
		{
			ConfigureServer();
			await StartAppAsync();
			var chat = await OpenChatAsync(await LogInAsync());

			await Ui(() => chat.SelectContactAsync(2));

			await Until(() => chat.Messages.Any());
			Assert.Equal("Daniel Price", chat.SelectedContactViewModel.ContactName);
			Assert.True(chat.SelectedContactViewModel.IsSelectedContact);
		}

		async Task<ChatPageModel> OpenChatAsync(TimesheetsListPageModel timesheets)
		{
			await Ui(() => timesheets.OpenMessagingCommand.Execute(null));
			await Until(() => Top is ChatPage);
			return await Ui(() => (ChatPageModel)Top.BindingContext);
		}

		static string[] bubble(ChatPage page, Message message)
		{
			var expander = (Expander)render(page.MessageCollectionView, message);
			expander.IsExpanded = true;
			return expander.Descendants().OfType<Label>().Select(label => label.Text).ToArray();
		}

		/// <summary>
		/// One item of a page's list, made by that list's own template.
		/// </summary>
		static View render(Page page, string listName, object item) => render(page.FindByName<CollectionView>(listName), item);

		/// <summary>
		/// A DataTemplateSelector is asked for the item's template first. The view is not added to
		/// the list, so it is not laid out or shown, and its bindings resolve against the item
		/// alone.
		/// </summary>
		static View render(ItemsView list, object item)
		{
			var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
			var view = (View)template.CreateContent();
			view.BindingContext = item;
			return view;
		}
	}

	static class ElementExtensions
	{
		/// <summary>
		/// Walks depth first, yielding each child before its own descendants, so the order follows
		/// the logical tree.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<Element> Descendants(this Element element)
		{
			foreach (var child in ((IElementController)element).LogicalChildren)
			{
				yield return child;
				foreach (var descendant in child.Descendants())
				{
					yield return descendant;
				}
			}
		}
	}
}
