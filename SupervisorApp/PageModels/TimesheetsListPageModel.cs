/*
 * Page model for the supervisor's timesheets list, showing each housekeeper's rooms together with
 * the housekeeping services and a room-state legend, and offering chat, options and logout
 * commands. When the page appears it loads services and room states from the cached Settings, sets
 * the title from the login name, marks the timesheets list as refreshing and starts the app's
 * message timer. RefreshTimesheetsListAsync fetches the current branch's housekeeper rooms into
 * nested view models. RefreshServicesCommand reloads the services and writes them back to
 * Settings. Both server calls run through a Polly fallback that logs any exception and yields
 * null, so a failed call leaves the current data in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Polly;
using RestSharp;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using SupervisorApp.Extensions;
using SupervisorApp.Helpers;
using SupervisorApp.Models;
using SupervisorApp.Models.ResponseModels;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.Pages;
using SupervisorApp.Services;
using SupervisorApp.Types;
using Settings = SupervisorApp.Helpers.Settings;

namespace SupervisorApp.PageModels
{
	[Behaviors.Preserve(AllMembers = true)]
	public class TimesheetsListPageModel : CustomBasePageModel
	{
		readonly IApiService _apiService;
		readonly IUserDialogs _userDialogs;

		/// <summary>
		/// Nothing loads here; data arrives only when the page appears or a refresh runs.
		/// </summary>
		public TimesheetsListPageModel(IApiService apiService, IUserDialogs userDialogs)
		{
			_apiService = apiService;
			_userDialogs = userDialogs;
		}

		/// <summary>
		/// Each read builds a new Command. It opens chat only if the top page is not already a
		/// ChatPage and some network access exists; with no access it shows a connection-failed
		/// toast.
		/// </summary>
		public Command OpenMessagingCommand
			=> new Command(async () =>
			{
				var navigationStack = CurrentPage.Navigation.NavigationStack;

				if (navigationStack[navigationStack.Count - 1].GetType() != typeof(ChatPage))
				{
					var networkAccess = Connectivity.NetworkAccess;
					if (networkAccess != NetworkAccess.None)
					{
						await CoreMethods.PushPageModel<ChatPageModel>().ConfigureAwait(false);
					}
					else
					{
						_userDialogs.Toast(AppResources["ConnectionFailedMessage"]);
					}
				}
			});

		/// <summary>
		/// Starts as an empty list, so bindings have a value before anything is cached or fetched.
		/// </summary>
		IEnumerable<HouseKeepingService> _services = new List<HouseKeepingService>();
		public IEnumerable<HouseKeepingService> Services
		{
			get => _services;
			set
			{
				// Assigning the same instance again raises no change notification.
				if (Equals(_services, value))
				{
					return;
				}
				_services = value;
				RaisePropertyChanged();
			}
		}

		bool _isServicesCollectionViewRefreshing;
		public bool IsServicesCollectionViewRefreshing
		{
			get => _isServicesCollectionViewRefreshing;
			set
			{
				if (_isServicesCollectionViewRefreshing == value)
				{
					return;
				}
				_isServicesCollectionViewRefreshing = value;
				RaisePropertyChanged();
			}
		}

		ObservableCollection<RoomStateViewModel> _roomStateViewModels = new ObservableCollection<RoomStateViewModel>();
		public ObservableCollection<RoomStateViewModel> RoomStateViewModels
		{
			get => _roomStateViewModels;
			set
			{
				if (Equals(_roomStateViewModels, value))
				{
					return;
				}
				_roomStateViewModels = value;
				RaisePropertyChanged();
			}
		}

		public Command LogoutCommand => new Command(Logout);

		/// <summary>
		/// Opens the options popup, passing this page model, only while no popup is open, so
		/// repeated taps cannot stack popups.
		/// </summary>
		public Command DisplayOptionsPopupPageCommand
			=> new Command(async () =>
			{
				if (!PopupNavigation.Instance.PopupStack.Any())
				{
					await CoreMethods.PushPopupPageModel<OptionsPopupPageModel>(this).ConfigureAwait(true);
				}
			});

		public Command RefreshServicesCommand
			=> new Command(async () =>
			{
				// The spinner flag is raised even when no staff is stored, and it is cleared at
				// the end on that path too.
				IsServicesCollectionViewRefreshing = true;

				var userHouseKeep = Settings.CurrentHouseKeepingStaff;
				if (userHouseKeep != null)
				{
					// The fallback logs any exception in red and returns null, so the checks below
					// see null rather than a thrown error.
					var response = await Policy<ResponseGetHouseKeepingService>
						.Handle<Exception>()
						.FallbackAsync(async cancellationToken =>
							{
								return null;
							},
							async exception =>
							{
								ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
							}
						)
						.ExecuteAsync(async () =>
						{
							return await _apiService.GetServicesRequestAsync(
								userHouseKeep.BranchNo,
								userHouseKeep.Value)
							.ConfigureAwait(false);
						})
						.ConfigureAwait(true);

					// Only success replaces the services and updates the Settings cache that
					// ViewIsAppearing reads. An unsuccessful response shows its message as a
					// toast; a failed call shows nothing.
					if (response?.Success == true)
					{
						var services = response.HouseKeepingServices;

						Settings.HouseKeepingServices = services;
						Services = services;
					}
					else if (response != null)
					{
						_userDialogs.Toast(response.Message);
					}
				}

				IsServicesCollectionViewRefreshing = false;
			});

		ObservableCollection<HousekeeperRoomsViewModel> _housekeeperRooms = new ObservableCollection<HousekeeperRoomsViewModel>();
		public ObservableCollection<HousekeeperRoomsViewModel> HousekeeperRooms
		{
			get => _housekeeperRooms;
			set
			{
				if (Equals(_housekeeperRooms, value))
				{
					return;
				}
				_housekeeperRooms = value;
				RaisePropertyChanged();
			}
		}

		bool _isTimesheetsCollectionViewRefreshing;
		public bool IsTimesheetsCollectionViewRefreshing
		{
			get => _isTimesheetsCollectionViewRefreshing;
			set
			{
				if (_isTimesheetsCollectionViewRefreshing == value)
				{
					return;
				}
				_isTimesheetsCollectionViewRefreshing = value;
				RaisePropertyChanged();
			}
		}

		string _pageTitle = string.Empty;
		public string PageTitle
		{
			get => _pageTitle;
			set
			{
				// The comparison is ordinal, so a title that differs only in case still counts as
				// a change.
				if (string.Equals(_pageTitle, value, StringComparison.Ordinal))
				{
					return;
				}
				_pageTitle = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Runs on every appearance. With no stored housekeeping staff it changes nothing and does
		/// not start the timer.
		/// </summary>
		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);

			var userHouseKeep = Settings.CurrentHouseKeepingStaff;
			if (userHouseKeep != null)
			{
				// Upper-cased with the current culture, so "supervisor1" becomes "SUPERVISOR1".
				PageTitle = userHouseKeep.AppLogin.ToUpper();

				if (Settings.HouseKeepingServices != null)
				{
					Services = Settings.HouseKeepingServices;
				}

				if (Settings.RoomStates != null)
				{
					// Each cached room state becomes a legend entry keyed by its name key, with
					// Hex set from GetStringValue on its status type.
					RoomStateViewModels = new ObservableCollection<RoomStateViewModel>(
						Settings.RoomStates.Select(roomState =>
						{
							return new RoomStateViewModel(roomState.NameKey)
							{
								Hex = roomState.RoomStatusType.GetStringValue()
							};
						}));
				}

				// Only RefreshTimesheetsListAsync sets this back to false.
				IsTimesheetsCollectionViewRefreshing = true;
				App.GetMessagesTimer.Start();
			}
		}

		public Command PullToRefreshTimesheetsList
			=> new Command(async () =>
			{
				await RefreshTimesheetsListAsync().ConfigureAwait(true);
			});

		string _emptyListMessage = string.Empty;
		public string EmptyListMessage
		{
			get => _emptyListMessage;
			set
			{
				if (string.Equals(_emptyListMessage, value, StringComparison.Ordinal))
				{
					return;
				}
				_emptyListMessage = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Replaces HousekeeperRooms only when the response succeeds; otherwise the previous list
		/// stays and no message is shown.
		/// </summary>
		internal async Task RefreshTimesheetsListAsync()
		{
			// Shown while the refresh runs and cleared when it ends, whether it succeeds or fails.
			EmptyListMessage = AppResources["RefreshingRoomsListMessage"];

			var response = await Policy<ResponseGetHousekeeperRooms>
				.Handle<Exception>()
				.FallbackAsync(async cancellationToken =>
					{
						return null;
					},
					async exception =>
					{
						ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
					}
				)
				.ExecuteAsync(async () =>
				{
					// If no current staff is stored, this property access throws inside the policy
					// and is absorbed by the fallback like any other failure.
					return await _apiService.GetHousekeeperRoomsRequestAsync(
						Settings.CurrentHouseKeepingStaff.BranchNo)
						.ConfigureAwait(false);
				})
				.ConfigureAwait(true);

			if (response?.Success == true)
			{
				// Each housekeeper record becomes a view model holding the record, its name and
				// shift status, and one RoomViewModel per room.
				HousekeeperRooms = new ObservableCollection<HousekeeperRoomsViewModel>(
					response.HousekeepersRooms.Select(housekeeperRooms =>
					{
						return new HousekeeperRoomsViewModel(housekeeperRooms)
						{
							RoomViewModels = new ObservableCollection<RoomViewModel>(
								housekeeperRooms.Rooms.Select(room =>
								{
									return new RoomViewModel(room)
									{
										RoomNo = room.RoomNo,
										CleaningTime = room.CleaningTime.GetValueOrDefault(),
										HouseKeepingServiceId = room.HouseKeepingServiceId,
										HouseKeepingStatus = room.HouseKeepingStatus,
										RoomStatus = room.RoomStatus
									};
								})),
							Name = housekeeperRooms.Name,
							ShiftStatus = housekeeperRooms.ShiftStatus
						};
					}));
			}

			// Cleared whether or not the list was replaced, which ends the refresh started in
			// ViewIsAppearing.
			EmptyListMessage = string.Empty;
			IsTimesheetsCollectionViewRefreshing = false;
		}
	}
}
