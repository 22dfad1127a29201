using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;


namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : BaseContentPage
    {
        /// <summary>
        /// Builds the expandable view for one sent message, bound to a message's ContentText and
        /// MessageDateTime.
        /// </summary>
        private object CreateSentMessageView()
        {
            var messageLabel = new Label
            {
                FontFamily = (string)FindStaticResource("RegularFont"),
                FontSize = (double)FindStaticResource("Header"),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black
            };
            messageLabel.SetBinding(Label.TextProperty, "ContentText");

            var dateLabel = new Label
            {
                FontFamily = (string)FindStaticResource("RegularFont"),
                FontSize = (double)FindStaticResource("Body"),
                HorizontalTextAlignment = TextAlignment.End
            };
            // The raw MessageDateTime value is formatted by the shared DateTimeToStringConverter
            // resource.
            dateLabel.SetBinding(Label.TextProperty, new Binding("MessageDateTime", converter: (IValueConverter)FindStaticResource("DateTimeToStringConverter")));
            dateLabel.TextColor = Color.Black;
            dateLabel.VerticalOptions = LayoutOptions.FillAndExpand;

            var messageStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            messageStack.Children.Add(messageLabel);
            messageStack.Children.Add(dateLabel);

            var bubble = new PancakeView
            {
                Padding = new Thickness(15),
                BackgroundColor = Color.White,
                CornerRadius = 15,
                HorizontalOptions = LayoutOptions.End,
                Content = messageStack
            };
            // These attached properties place the bubble in the star column; without them it would
            // land in column 0, the 90-unit gutter.
            Grid.SetRow(bubble, 0);
            Grid.SetColumn(bubble, 1);

            var header = new Grid
            {
                Padding = new Thickness(10),
                ColumnSpacing = 0
            };
            // The fixed 90-unit first column stays empty, so a sent bubble never spans the full
            // width and keeps a left margin.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            header.Children.Add(bubble);

            // The details view comes from a DataTemplate, so it is only built from
            // CreateSentMessageDetailsView when the expander needs it, not for every message up
            // front.
            var expander = new Expander
            {
                ExpandAnimationLength = 125,
                Header = header,
                ContentTemplate = new DataTemplate(CreateSentMessageDetailsView)
            };
            return expander;
        }

        /// <summary>
        /// Looks up the key in this page's resources first, then falls back to the application's
        /// resources. The fallback indexer throws if the key is in neither, so every key used here
        /// must be defined in one of them.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
