using SupervisorApp.Extensions;
using SupervisorApp.Models;
using SupervisorApp.PageModels;
using SupervisorApp.Utils;


using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetsListPage : BaseContentPage
    {
        /// <summary>
        /// Compiled XAML is checked at build time; the bindings resolve against the page's
        /// BindingContext, which is set elsewhere.
        /// </summary>
        public TimesheetsListPage()
        {
            // Must run first; it builds the card and its converters, which a constructor before
            // this call would not find.
            InitializeComponent();
        }
    }
}
