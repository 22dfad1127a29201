/*
 * Code-behind for a popup page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigureUrlPopupPage : BasePopupPage
    {
        public ConfigureUrlPopupPage()
        {
            // Builds the controls defined in XAML; without this call the page has none of them.
            InitializeComponent();
        }
    }
}
