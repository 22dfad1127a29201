using SupervisorApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetsListPage : BaseContentPage
    {
        private DataTemplate CreateServiceTemplate()
        {
            // The factory runs once per item, so each badge gets its own label and bindings.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Padding = new Thickness(10, 0),
                    FontFamily = (string)FindStaticResource("BoldFont"),
                    FontSize = (double)FindStaticResource("TipsFontSize"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "Description");

                var badge = new Xamarin.Forms.PancakeView.PancakeView
                {
                    CornerRadius = new CornerRadius(15),
                    VerticalOptions = LayoutOptions.Center,
                    Content = label
                };
                // Expects the item to expose an already parsed Color.
                badge.SetBinding(VisualElement.BackgroundColorProperty, "ServiceColorParsed");

                return badge;
            });
        }

        private DataTemplate CreateColorTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontFamily = (string)FindStaticResource("BoldFont"),
                    FontSize = (double)FindStaticResource("TipsFontSize"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "Name");

                // Padding sits on the badge here but on the label in the service template; both
                // give 10 units each side.
                var badge = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Padding = new Thickness(10, 0),
                    CornerRadius = new CornerRadius(15),
                    VerticalOptions = LayoutOptions.Center,
                    Content = label
                };
                // The hex string goes through the shared converter; the cast to IValueConverter
                // fails if the resource under that key is some other type.
                badge.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Hex", converter: (IValueConverter)FindStaticResource("hexToColorConverter")));

                return badge;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application dictionary,
        /// so a page-level key overrides an app-wide one. If neither has the key, the application
        /// indexer throws rather than returning null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
