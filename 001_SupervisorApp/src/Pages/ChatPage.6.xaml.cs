#pragma warning disable CS0105
using Acr.UserDialogs;
using FreshMvvm;
using Plugin.LocalNotification;
using SupervisorApp.Models.Chat;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.PageModels;
using SupervisorApp.Services;
using SupervisorApp.Services.Chat;
using SupervisorApp.Services.SignalR;
using SupervisorApp.Services.Storage;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
#pragma warning restore CS0105
namespace SupervisorApp.Pages
{
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\ChatPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ChatPage : BaseContentPage
    {
        
    }
}
