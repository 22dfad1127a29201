/*
 * Code-behind for a popup whose picker stores the chosen culture on the current staff record,
 * applies it to the app and refreshes the timesheet list.
 */
using System.Globalization;
using SupervisorApp.Helpers;
using SupervisorApp.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsPopupPage : BasePopupPage
    {
        public OptionsPopupPage()
        {
            InitializeComponent();
        }

        private void Picker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Each guard returns silently, so a change with no page model, picker or signed-in
            // staff is ignored.
            if (!(BindingContext is OptionsPopupPageModel viewModel))
                return;

            var picker = sender as Picker;
            if (picker == null)
                return;

            var staff = Settings.CurrentHouseKeepingStaff;
            if (staff == null)
                return;

            // The cast requires every picker item to be a CultureInfo.
            staff.PreferredCultureInfo = (CultureInfo) picker.SelectedItem;

            // Assigning back passes the edited record through the Settings setter.
            Settings.CurrentHouseKeepingStaff = staff;

            App.SetLanguage(staff.PreferredCultureInfo);

            // The refresh runs after the language is set, and is skipped when no timesheet list
            // model is attached.
            viewModel.TimesheetsListPageModel?.PullToRefreshTimesheetsList.Execute(null);
        }
    }
}
