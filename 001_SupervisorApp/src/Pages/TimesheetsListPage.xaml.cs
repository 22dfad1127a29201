using SupervisorApp.Models;
using SupervisorApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetsListPage : BaseContentPage
    {
        /// <summary>
        /// Layout and named elements come from the compiled XAML; base page supplies shared
        /// behaviour.
        /// </summary>
        public TimesheetsListPage()
        {
            // Must run before any access to XAML-named elements, which stay null until then.
            InitializeComponent();
        }
    }
}
