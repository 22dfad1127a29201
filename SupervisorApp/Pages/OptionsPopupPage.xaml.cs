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
            if (!(BindingContext is OptionsPopupPageModel viewModel))
                return;

            var picker = sender as Picker;
            if (picker == null)
                return;

            var settings = Settings.CurrentHouseKeepingStaff;
            if (settings == null)
                return;

            // Cast throws unless SupportedLanguages holds CultureInfo items; a cleared picker
            // yields null.
            settings.PreferredCultureInfo = (CultureInfo) picker.SelectedItem;

            // Assigned back so the Settings setter runs; changing the property on the object alone
            // goes through no setter.
            Settings.CurrentHouseKeepingStaff = settings;

            App.SetLanguage(settings.PreferredCultureInfo);

            // Runs after SetLanguage so the reloaded list uses the new language.
            viewModel.TimesheetsListPageModel?.PullToRefreshTimesheetsList.Execute(null);
        }
    }
}
