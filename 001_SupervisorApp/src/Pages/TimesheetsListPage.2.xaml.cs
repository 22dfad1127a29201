using FreshMvvm;
using SupervisorApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetsListPage : BaseContentPage
    {
        /// <summary>
        /// Code-behind only loads the XAML; commands, lists and refresh flags come from the bound
        /// view model.
        /// </summary>
        public TimesheetsListPage()
        {
            InitializeComponent ();
        }
    }
}
