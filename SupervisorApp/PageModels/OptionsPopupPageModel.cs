/*
 * Backs the options popup by showing the server address, the signed-in user name and the chosen
 * language, plus the list of languages to pick from. Init reads the global settings and the stored
 * staff member to fill these, and keeps the calling page model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using FreshMvvm;
using SupervisorApp.Helpers;
using SupervisorApp.Models;
using SupervisorApp.Pages;
using SupervisorApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SupervisorApp.PageModels
{
	public class CustomCultureInfo : CultureInfo
	{
		public CustomCultureInfo(int culture) : base(culture)
		{
		}

		/// <summary>
		/// Returns the display name, so a picker bound to SupportedLanguages shows a readable
		/// language name instead of the culture code.
		/// </summary>
		public override string ToString()
		{
			return DisplayName;
		}
	}

	public class OptionsPopupPageModel : CustomBasePageModel
	{
		/// <summary>
		/// A new Command is built on each read; closing only pops this popup.
		/// </summary>
		public Command CloseCommand => new Command(async () =>
		{
			await CoreMethods.PopPopupPageModel().ConfigureAwait(true);

		});

		private string currentUrl = string.Empty;

		public string CurrentUrl
		{
			get
			{
				return currentUrl;
			}
			set
			{
				// Ordinal comparison means setting the same text again raises no PropertyChanged.
				if (string.Equals(currentUrl, value, StringComparison.Ordinal))
				{
					return;
				}
				currentUrl = value;
				RaisePropertyChanged(nameof(CurrentUrl));
			}
		}
		private string currentUserName = string.Empty;

		public string CurrentUserName
		{
			get
			{
				return currentUserName;
			}
			set
			{
				if (string.Equals(currentUserName, value, StringComparison.Ordinal))
				{
					return;
				}
				currentUserName = value;
				RaisePropertyChanged(nameof(CurrentUserName));
			}
		}

		private object selectedLanguage;
		public object SelectedLanguage
		{
			get
			{
				return selectedLanguage;
			}
			set
			{
				if (Equals(selectedLanguage, value))
				{
					return;
				}
				selectedLanguage = value;
				RaisePropertyChanged(nameof(SelectedLanguage));
			}
		}

		public List<CustomCultureInfo> SupportedLanguages
		{
			get
			{
				// Each read rebuilds the list, rewrapping every supported culture by its LCID so
				// items use the display-name ToString.
				return AppResources.SupportedCultures().Select(culture => new CustomCultureInfo(culture.LCID)).ToList();
			}
		}

		private TimesheetsListPageModel timesheetsListPageModel;
		public TimesheetsListPageModel TimesheetsListPageModel
		{
			get
			{
				return timesheetsListPageModel;
			}
			set
			{
				if (Equals(timesheetsListPageModel, value))
				{
					return;
				}
				timesheetsListPageModel = value;
				RaisePropertyChanged(nameof(TimesheetsListPageModel));
			}
		}

		public override void Init(object initData)
		{
			base.Init(initData);

			if (initData is TimesheetsListPageModel timesheetsListPageModel)
			{
				TimesheetsListPageModel = timesheetsListPageModel;
			}

			// initData must be a FreshBasePageModel or null; any other type makes this cast throw.
			PreviousPageModel = (FreshBasePageModel)initData;

			GlobalSettings globalSettings = Settings.GlobalSettings;
			// With no global settings or no stored staff, the address, user name and language keep
			// their empty or null defaults.
			if (globalSettings != null)
			{
				User userStaff = Settings.CurrentHouseKeepingStaff;
				if (userStaff != null)
				{
					// In demo mode both the address and the user name show the demo text instead
					// of the real values.
					CurrentUrl = globalSettings.UsingDemo ? AppResources[nameof(Resx.AppResources.DemoText)] : globalSettings.Url;
					CurrentUserName = globalSettings.UsingDemo ? AppResources[nameof(Resx.AppResources.DemoText)] : userStaff.AppLogin;
					// A staff member with no preferred culture falls back to English, as the base
					// constructor does.
					SelectedLanguage = new CustomCultureInfo((userStaff.PreferredCultureInfo ?? new CultureInfo("en")).LCID);
				}
			}
		}
	}
}
