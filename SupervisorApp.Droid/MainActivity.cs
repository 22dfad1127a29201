using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using SupervisorApp.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SupervisorApp.Droid
{
    [Activity(Label = "Supervisor", Theme = "@style/MainTheme", MainLauncher = true, Exported = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            UserDialogs.Init(this);
            Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }

        public override void OnBackPressed()
        {
            // An open popup takes the back press first. No handler is passed: SendBackPressed would
            // run it itself whenever no popup is open.
            if (Rg.Plugins.Popup.Popup.SendBackPressed())
                return;

            var currentPage = Xamarin.Forms.Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault();
            if (currentPage is BaseContentPage page && page.EnableBackButtonOverride)
                page.CustomBackButtonAction?.Invoke();
            else
                base.OnBackPressed();
        }
    }
}
