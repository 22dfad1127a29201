using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SupervisorApp.Base;
using SupervisorApp.Models;
using SupervisorApp.CustomViews;
using SupervisorApp.ViewModels;

using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages\\ChatPage.xaml")]
    public partial class ChatPage : BaseContentPage
    {
        /// <summary>
        /// The page's layout and controls are declared in Pages\ChatPage.xaml and compiled with the
        /// page.
        /// </summary>
        public ChatPage()
        {
            // Builds the XAML tree; named controls stay null until this call returns.
            InitializeComponent();
        }
    }
}
