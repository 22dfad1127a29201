/*
 * Login page code-behind where toggling a switch swaps the login button and label between demo and
 * normal wording from the page model's resources.
 */
using SupervisorApp.PageModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : BaseContentPage
	{
		public LoginPage ()
		{
			InitializeComponent ();
        }

        /// <summary>
        /// Needs BindingContext to be a LoginPageModel; e.Value true selects the demo strings.
        /// </summary>
        void Switch_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            LoginButton.Text = e.Value ? (BindingContext as LoginPageModel).AppResources["LoginDemoText"] : (BindingContext as LoginPageModel).AppResources["LoginText"];
            LoginText.Text = e.Value ? (BindingContext as LoginPageModel).AppResources["DemoOnSwitch"] : (BindingContext as LoginPageModel).AppResources["DemoOffSwitch"];
        }
    }
}
