using FreshMvvm;
using Rg.Plugins.Popup.Services;
using SupervisorApp.Models;
using SupervisorApp.Models.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : BaseContentPage
    {
        private View CreateStaffMessageStatusView()
        {
            object LookupResource(string key)
            {
                // Page resources are checked before application resources, so a page-level entry
                // with the same key overrides the app-wide one.
                if (Resources != null && Resources.TryGetValue(key, out var pageValue))
                    return pageValue;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }

            var root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var statusLabel = new Label
            {
                Padding = new Thickness(15d, 0d),
                TextColor = Color.Gray
            };
            // The type patterns skip resources that are missing or of the wrong type, leaving the
            // label's default font family and size.
            if (LookupResource("RegularFont") is string fontFamily)
                statusLabel.FontFamily = fontFamily;
            if (LookupResource("Body") is double fontSize)
                statusLabel.FontSize = fontSize;
            // A missing converter resource yields a null converter, so the binding then shows the
            // raw StaffMessageStatus value's text instead of readable text.
            statusLabel.SetBinding(Label.TextProperty, new Binding("StaffMessageStatus",
                converter: LookupResource("StaffMessageStatusToTextConverter") as IValueConverter));

            // End alignment inside the full-width star column pushes the status to the right edge.
            var container = new ContentView
            {
                HorizontalOptions = LayoutOptions.End,
                Content = statusLabel
            };
            Grid.SetRow(container, 0);
            Grid.SetColumn(container, 0);
            root.Children.Add(container);
            return root;
        }
    }
}
