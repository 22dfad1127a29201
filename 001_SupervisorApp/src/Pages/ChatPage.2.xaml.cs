using Essential.Interfaces.Services;
using Newtonsoft.Json;
using SupervisorApp.ClientInterfaces;
using SupervisorApp.Models.MetaModels;
using SupervisorApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : BaseContentPage {}
}
