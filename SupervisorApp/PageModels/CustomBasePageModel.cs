using System.Globalization;
using Acr.UserDialogs;
using FreshMvvm;
using SupervisorApp.Localization;
using SupervisorApp.Models;
using SupervisorApp.Resx;
using SupervisorApp.Services;
using Behaviors;
namespace SupervisorApp.PageModels
{
	[Preserve(AllMembers = true)]
	public class CustomBasePageModel : FreshBasePageModel
	{
		public LocalizedResources AppResources { get; }
		public CustomBasePageModel()
		{
			CultureInfo customCulture = new CultureInfo("en");

			User staff = Helpers.Settings.CurrentHouseKeepingStaff;

			if (staff != null)
			{
				customCulture = staff.PreferredCultureInfo ?? new CultureInfo("en");
			}

			AppResources = new LocalizedResources(typeof(AppResources), customCulture);
		}

		/// <summary>
		/// Stops the app-wide unread poll and shows the login screen again; the stored staff stays,
		/// so the login screen can pre-fill its user name.
		/// </summary>
		protected void Logout()
		{
			App.GetMessagesTimer.Stop();
			CoreMethods.SwitchOutRootNavigation(Constants.DefaultNavigationServiceName);
		}
	}
}
