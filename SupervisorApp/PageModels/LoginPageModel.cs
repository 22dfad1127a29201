using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Polly;
using SupervisorApp.Helpers;
using SupervisorApp.Models;
using SupervisorApp.Models.RequestModels;
using SupervisorApp.Models.ResponseModels;
using SupervisorApp.Pages;
using SupervisorApp.Services;
using SupervisorApp.Types;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Command = Xamarin.Forms.Command;

namespace SupervisorApp.PageModels
{
	[Preserve(AllMembers = true)]
	public class LoginPageModel : CustomBasePageModel
	{
		private string password = string.Empty;

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				if (string.Equals(password, value, StringComparison.Ordinal))
				{
					return;
				}
				password = value;
				RaisePropertyChanged(nameof(Password));
			}
		}

		private string userName = string.Empty;

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				if (string.Equals(userName, value, StringComparison.Ordinal))
				{
					return;
				}
				userName = value;
				RaisePropertyChanged(nameof(UserName));
			}
		}

		private bool usingDemo;
		public bool UsingDemo
		{
			get
			{
				return usingDemo;
			}
			set
			{
				if (usingDemo == value)
				{
					return;
				}
				usingDemo = value;
				RaisePropertyChanged(nameof(UsingDemo));
			}
		}

		private List<Country> countries = new List<Country>();
		public List<Country> Countries
		{
			get
			{
				return countries;
			}
			set
			{
				if (Equals(countries, value))
				{
					return;
				}
				countries = value;
				RaisePropertyChanged(nameof(Countries));
			}
		}

		private readonly IApiService _apiService;
		private readonly IUserDialogs _userDialogs;
		private readonly ISecureStorage _secureStorage;
		private readonly IConnectivity _connectivity;
		private readonly IMainThread _mainThread;

		public void ClearInputs()
		{
			UserName = string.Empty;
			Password = string.Empty;
		}

		public LoginPageModel(
			IApiService apiService,
			IUserDialogs userDialogs,
			ISecureStorage secureStorage,
			IConnectivity connectivity,
			IMainThread mainThread
		)
		{
			_apiService = apiService;
			_userDialogs = userDialogs;
			_secureStorage = secureStorage;
			_connectivity = connectivity;
			_mainThread = mainThread;
		}

		public async Task<bool> GetCountriesTaskAsync()
		{
			if (_connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				ResponseGetCountries getCountriesResponse = await Policy<ResponseGetCountries>
					.Handle<Exception>()
					.FallbackAsync(async _ =>
					{
						return null;
					}, async (result) =>
					{
						ConsoleHelper.WriteLine(result.Exception, ConsoleColor.Red);
						_userDialogs.Toast(result.Exception.Message);
					})
					.ExecuteAsync(async () =>
					{
						return await _apiService.GetCountriesRequestAsync().ConfigureAwait(false);
					}).ConfigureAwait(true);

				if (getCountriesResponse != null)
				{
					Countries = getCountriesResponse.CountriesList;
					return true;
				}
			}
			else
			{
				_userDialogs.Toast(AppResources[nameof(Resx.AppResources.ConnectionFailedMessage)]);
			}
			return false;
		}

		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			await GetCountriesTaskAsync().ConfigureAwait(true);
			GlobalSettings globalSettings = Settings.GlobalSettings;

			if ((globalSettings != null) && (globalSettings.UsingDemo == false) && (string.IsNullOrEmpty(globalSettings.Url) == false))
			{
				UsingDemo = false;

				User staff = Settings.CurrentHouseKeepingStaff;

				if (staff != null && !string.IsNullOrEmpty(staff.AppLogin))
				{
					UserName = globalSettings.UsingDemo ? string.Empty : staff.AppLogin;
					string password = await SecureStorage.GetAsync("password").ConfigureAwait(true);
					Password = password;
				}
				else
				{
					ClearInputs();
				}
			}
			else
			{
				UsingDemo = true;
				Settings.GlobalSettings = null;
				Settings.CurrentHouseKeepingStaff = null;
			}

			(CurrentPage as LoginPage).LoginButton.Text = UsingDemo ? AppResources[nameof(Resx.AppResources.LoginDemoText)] : AppResources[nameof(Resx.AppResources.LoginText)];

			(CurrentPage as LoginPage).LoginText.Text = UsingDemo ? AppResources[nameof(Resx.AppResources.DemoOnSwitch)] : AppResources[nameof(Resx.AppResources.DemoOffSwitch)];
		}


		public Command LoginClickedCommand => new Command(async () =>
		{
			if (string.Equals(UserName, Application.Current.Resources["AdminUserName"].ToString(), StringComparison.OrdinalIgnoreCase))
			{
				if (Password == Application.Current.Resources["AdminPassword"].ToString())
				{
					await CoreMethods.PushPopupPageModel<ConfigureUrlPopupPageModel>(this).ConfigureAwait(false);
					return;
				}
				else
				{
					_userDialogs.Toast(AppResources[nameof(Resx.AppResources.IncorrectAdminPasswordToast)]);
				}
			}

			else if (_connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				if (UsingDemo == true)
				{
					if (Countries.Any())
					{
						string countrySelected = await _userDialogs.ActionSheetAsync(AppResources[nameof(Resx.AppResources.DemoCountryText)], string.Empty, AppResources[nameof(Resx.AppResources.CancelText)], null, Countries.Select(country => country.Name).ToArray()).ConfigureAwait(true);
						if (countrySelected != AppResources[nameof(Resx.AppResources.CancelText)])
						{
							using (_userDialogs.Loading(AppResources[nameof(Resx.AppResources.LoggingInText)]))
							{
								await DemoLoginAsync(countrySelected).ConfigureAwait(true);
							}
						}
					}
					else
					{
						bool countriesResponse = await GetCountriesTaskAsync().ConfigureAwait(false);
						if (countriesResponse == true && Countries.Any())
						{
							LoginClickedCommand.Execute(null);
						}
						else
						{
							_userDialogs.Toast(AppResources[nameof(Resx.AppResources.EmptyDemoCountriesMessage)]);
						}
					}
				}

				else
				{
					if (Settings.GlobalSettings == null || Settings.GlobalSettings != null && string.IsNullOrEmpty(Settings.GlobalSettings.Url))
					{
						_userDialogs.Toast(AppResources[nameof(Resx.AppResources.BaseUrlRequiredMessage)]);
					}
					else if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(UserName))
					{
						_userDialogs.Toast(AppResources[nameof(Resx.AppResources.EmptyLoginInputsMessage)]);
					}
					else
					{
						using (_userDialogs.Loading(AppResources[nameof(Resx.AppResources.LoggingInLoadingMessage)]))
						{
							ResponseLoginHouseKeepStaff loginResponse = await Policy<ResponseLoginHouseKeepStaff>
								.Handle<Exception>()
								.FallbackAsync(async cancellationToken =>
								{
									return null;
								}, async (e) =>
								{
									ConsoleHelper.WriteLine(e.Exception, ConsoleColor.Red);
								})
								.ExecuteAsync(async () =>
								{
									return await _apiService
										.LoginRequestAsync(new RequestLoginStaff { Username = UserName, Password = Password }, Settings.GlobalSettings.Url, AppResources)
										.ConfigureAwait(false);
								}).ConfigureAwait(true);

							if (loginResponse?.Success == true)
							{
								User resultStaff = loginResponse.Staff;

								User user = Settings.CurrentHouseKeepingStaff;
								if (user != null && (user.AppLogin == UserName || UsingDemo))
								{
									resultStaff.PreferredCultureInfo = user.PreferredCultureInfo ?? new CultureInfo("en");
								}

								resultStaff.AppLogin = UserName;
								Settings.CurrentHouseKeepingStaff = resultStaff;

								bool successGetContactsAndServices = await getContactsAndServicesAsync(resultStaff).ConfigureAwait(true);

								if (successGetContactsAndServices)
								{
									if (!string.IsNullOrEmpty(Password) && Xamarin.Essentials.DeviceInfo.DeviceType == DeviceType.Physical)
									{
										MainThread.BeginInvokeOnMainThread(async () =>
										{
											await SecureStorage.SetAsync("password", Password).ConfigureAwait(true);
										});

										MainThread.BeginInvokeOnMainThread(async () =>
										{
											await SecureStorage.SetAsync("username", UserName).ConfigureAwait(true);
										});
									}

									CoreMethods.SwitchOutRootNavigation("MainAppStack");
								}
							}
							else
							{
								if (loginResponse != null)
								{
									_userDialogs.Toast(loginResponse?.Message);
								}
							}
						}
					}
				}
			}
			else
			{
				_userDialogs.Toast(AppResources[nameof(Resx.AppResources.ConnectionFailedMessage)]);
			}
		});

		private async Task<bool> getContactsAndServicesAsync(User userStaff)
		{
			Task<List<Contact>> getContactsTask = Policy<List<Contact>>
				.Handle<Exception>()
				.FallbackAsync(async cancellationToken =>
				{
					return null;
				}, async (exception) =>
				{
					ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
				})
				.ExecuteAsync(async () =>
				{
					return await _apiService
						.GetContactsRequestAsync(true, false)
						.ConfigureAwait(false);
				});

			Task<ResponseGetHouseKeepingService> getServicesTask = Policy<ResponseGetHouseKeepingService>
				.Handle<Exception>()
				.FallbackAsync(async cancellationToken =>
				{
					return null;
				}, async (exception) =>
				{
					ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
				})
				.ExecuteAsync(async () =>
				{
					return await _apiService
						.GetServicesRequestAsync(userStaff.BranchNo, userStaff.Value)
						.ConfigureAwait(false);
				});

			await Task.WhenAll(getContactsTask, getServicesTask).ConfigureAwait(false);

			List<Contact> getContactsResponse = await getContactsTask.ConfigureAwait(false);
			ResponseGetHouseKeepingService getServicesResponse = await getServicesTask.ConfigureAwait(false);

			if (getContactsResponse != null && getServicesResponse?.Success == true)
			{
				Settings.Contacts = getContactsResponse;
				Settings.HouseKeepingServices = getServicesResponse.HouseKeepingServices;

				Settings.RoomStates = new List<RoomStatus>
				{
					new RoomStatus{ NameKey = nameof(Resx.AppResources.VacantText), RoomStatusType = RoomStatusType.Vacant },
					new RoomStatus{ NameKey = nameof(Resx.AppResources.DueInText), RoomStatusType = RoomStatusType.DueIn },
					new RoomStatus{ NameKey = nameof(Resx.AppResources.OccupiedText), RoomStatusType = RoomStatusType.Occupied },
					new RoomStatus{ NameKey = nameof(Resx.AppResources.DueOutText), RoomStatusType = RoomStatusType.DueOut },
					new RoomStatus{ NameKey = nameof(Resx.AppResources.UnavailableText), RoomStatusType = RoomStatusType.Unavailable },
				};

				return true;

			}
			else
			{
				if (getServicesResponse != null)
				{
					_userDialogs.Toast(getServicesResponse?.Message);
				}
			}
			return false;
		}

		internal async Task DemoLoginAsync(string countrySelected)
		{
			Country country = Countries.Find(element => element.Name == countrySelected);

			ResponseLoginHouseKeepStaff loginResponse = await Policy<ResponseLoginHouseKeepStaff>
				.Handle<Exception>()
				.FallbackAsync(async cancellationToken =>
				{
					return null;
				}, async (result) =>
				{
					ConsoleHelper.WriteLine(result.Exception, ConsoleColor.Red);
				})
				.ExecuteAsync(async () =>
				{
					return await _apiService
						.LoginRequestAsync(new RequestLoginStaff
						{
							Password = Application.Current.Resources["DemoPassword"].ToString(),
							Username = Application.Current.Resources["DemoUserName"].ToString()
						}, $"http://demo-server.example:{country.PortNo}", AppResources)
						.ConfigureAwait(false);

				}).ConfigureAwait(true);

			if (loginResponse?.Success == true)
			{
				UserName = string.Empty;
				Password = string.Empty;

				GlobalSettings globalSettings = Settings.GlobalSettings ?? new GlobalSettings();
				globalSettings.Url = $"http://demo-server.example:{country.PortNo}";
				globalSettings.UsingDemo = true;
				Settings.GlobalSettings = globalSettings;


				User resultStaff = loginResponse.Staff;
				resultStaff.AppLogin = UserName;
				Settings.CurrentHouseKeepingStaff = resultStaff;

				if (!await getContactsAndServicesAsync(resultStaff).ConfigureAwait(true))
				{
					return;
				}

				if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Unknown)
				{
					CurrentNavigationServiceName = "MainAppStack";
				}
				else
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						CoreMethods.SwitchOutRootNavigation("MainAppStack");
					});
				}

			}
		}
	}
}
