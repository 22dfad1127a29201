using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Polly;
using SupervisorApp.Helpers;
using SupervisorApp.Models;
using SupervisorApp.Pages;
using SupervisorApp.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Command = Xamarin.Forms.Command;

namespace SupervisorApp.PageModels
{
	[Preserve(AllMembers = true)]
	public class ConfigureUrlPopupPageModel : CustomBasePageModel
	{
		private string errorMessage = string.Empty, url = string.Empty, urlPlaceHolder = string.Empty;

		private bool _canClick = true;

		public Command CloseCommand => new Command(async () =>
		{
			LoginPageModel.ClearInputs();
			await CoreMethods.PopPopupPageModel().ConfigureAwait(false);
		});

		public Command ConfirmUrlCommand => new Command(async () =>
		{
			if (_canClick)
			{
				_canClick = false;
				ErrorMessage = string.Empty;
				ErrorMessageVisible = false;
				using (_userDialogs.Loading(AppResources[nameof(Resx.AppResources.SettingUrlText)]))
				{
					GlobalSettings currentGlobalSettings = Settings.GlobalSettings ?? new GlobalSettings();
					if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
					{
						ErrorMessageVisible = true;
						ErrorMessage = AppResources[nameof(Resx.AppResources.UrlIncorrectFormatMessage)];
						_canClick = true;
						return;
					}

					bool serverExists = await Policy<bool>
						.Handle<Exception>()
						.FallbackAsync(async cancellationToken =>
						{
							return false;
						}, async (result) =>
						{
							ConsoleHelper.WriteLine(result.Exception, ConsoleColor.Red);
						})
						.ExecuteAsync(async () =>
						{
							return await _apiService
								.VerifyEndpointExistsRequestAsync(url)
								.ConfigureAwait(false);
						}).ConfigureAwait(true);

					if (!serverExists)
					{
						ErrorMessageVisible = true;
						ErrorMessage = AppResources[nameof(Resx.AppResources.ServerNotExistMessage)];
						_canClick = true;
						return;
					}

					currentGlobalSettings.Url = url;
					currentGlobalSettings.UsingDemo = false;
					Settings.GlobalSettings = currentGlobalSettings;


					if (Xamarin.Essentials.DeviceInfo.Platform != DevicePlatform.Unknown)
					{
						LoginPageModel.ClearInputs();
						_userDialogs.Toast(AppResources[nameof(Resx.AppResources.UrlSavedToast)]);
						await CoreMethods.PopPopupPageModel().ConfigureAwait(true);
					}
				}
			}

			_canClick = true;
		});

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
			set
			{
				if (string.Equals(errorMessage, value, StringComparison.Ordinal))
				{
					return;
				}
				errorMessage = value;
				RaisePropertyChanged(nameof(ErrorMessage));
			}
		}

		private bool errorMessageVisible;
		public bool ErrorMessageVisible
		{
			get
			{
				return errorMessageVisible;
			}
			set
			{
				if (errorMessageVisible == value)
				{
					return;
				}
				errorMessageVisible = value;
				RaisePropertyChanged(nameof(ErrorMessageVisible));
			}
		}


		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				if (string.Equals(url, value, StringComparison.Ordinal))
				{
					return;
				}
				url = value;
				RaisePropertyChanged(nameof(Url));
			}
		}

		public string UrlPlaceHolder
		{
			get
			{
				return urlPlaceHolder;
			}
			set
			{
				if (string.Equals(urlPlaceHolder, value, StringComparison.Ordinal))
				{
					return;
				}
				urlPlaceHolder = value;
				RaisePropertyChanged(nameof(UrlPlaceHolder));
			}
		}

		private readonly IApiService _apiService;
		private readonly IUserDialogs _userDialogs;
		public LoginPageModel LoginPageModel;

		public ConfigureUrlPopupPageModel(IApiService apiService, IUserDialogs userDialogs)
		{
			_apiService = apiService;
			_userDialogs = userDialogs;
		}

		public override void Init(object initData)
		{
			base.Init(initData);
			LoginPageModel = initData as LoginPageModel;
		}

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);

			GlobalSettings globalSettings = Settings.GlobalSettings;

			if (globalSettings != null)
			{
				UrlPlaceHolder = globalSettings.Url;
			}
			else
			{
				UrlPlaceHolder = AppResources[nameof(Resx.AppResources.UrlText)];
			}
		}
	}
}
