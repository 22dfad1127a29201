/*
 * Builds a chat page whose outgoing messages are drawn by views made in code instead of XAML. The
 * constructor registers a status-label template before the XAML loads, then gives the
 * XAML-declared ChatTemplateSelector an outgoing template. Each outgoing message becomes an
 * Expander: its header is a right-aligned bubble with the text and date, and its content is a
 * status label built when the expander needs it. Resource lookups try the page dictionary first
 * and then the application's resources. When the binding context is a ChatPageModel, the hardware
 * back button is routed to that model.
 */
using System;
using Acr.UserDialogs;
using FreshMvvm;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SupervisorApp.CustomViews;
using SupervisorApp.DataTemplateSelectors;
using SupervisorApp.Models;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.PageModels;
using SupervisorApp.Services;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : BaseContentPage
    {
        public ChatPage()
        {
            // The incoming bubble's expander names this template, so it is in place before the XAML.
            Resources.Add("StaffMessageStatusTemplate", CreateStaffMessageStatusTemplate());
            InitializeComponent();
            ((ChatTemplateSelector)Resources["ChatTemplateSelector"]).OutgoingTemplate = new DataTemplate(CreateSentMessageView);
        }

        /// <summary>
        /// The device's back button runs the model's BackButtonAction.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context type leaves the back-button override settings as they
            // were.
            if (BindingContext is ChatPageModel chatPageModel)
            {
                // The lambda captures this model instance, so a later ChatPageModel context
                // replaces the action with one bound to the new model.
                CustomBackButtonAction = () => chatPageModel.BackButtonAction(chatPageModel);
                EnableBackButtonOverride = true;
            }
        }

        /// <summary>
        /// The label binds StaffMessageStatus through the status converter. The casts throw at
        /// build time if a resource is absent or has another type.
        /// </summary>
        private DataTemplate CreateStaffMessageStatusTemplate () {
            return new DataTemplate (() => {
                var label = new Label {
                    Padding = new Thickness(15,0),
                    FontFamily = (string) GetResource ("RegularFont"),
                    FontSize = (double) GetResource ("Body"),
                    TextColor = Color.Gray,
                };
                label.SetBinding (Label.TextProperty, new Binding ("StaffMessageStatus",
                    converter: (IValueConverter) GetResource ("StaffMessageStatusToTextConverter")));

                return label;
            });
        }

        /// <summary>
        /// The page dictionary wins over the application dictionary. The application indexer throws
        /// when neither dictionary holds the key, so a missing resource fails rather than returning
        /// null.
        /// </summary>
        private object GetResource (string key) {
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value;

            return Application.Current.Resources[key];
        }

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
            // The date passes through DateTimeToStringConverter, so its text format comes from
            // that converter, not from this view.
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
            Grid.SetRow(bubble, 0);
            Grid.SetColumn(bubble, 1);

            var header = new Grid
            {
                Padding = new Thickness(10),
                ColumnSpacing = 0
            };
            // The fixed 90-unit first column stays empty and pushes the bubble right. For example,
            // a 400-wide row minus 10 padding on each side leaves 400 - 20 - 90 = 290 for the
            // bubble's column.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The bubble's row and column were set on it before it was added, so it lands in row
            // 0, column 1.
            header.Children.Add(bubble);

            // The details view comes from a DataTemplate, so it is only built from
            // CreateStaffMessageStatusView when the expander needs it, not for every message up
            // front.
            var expander = new Expander
            {
                ExpandAnimationLength = 125,
                Header = header,
                ContentTemplate = new DataTemplate(CreateStaffMessageStatusView)
            };
            return expander;
        }

        /// <summary>
        /// This matches GetResource: page first, then the application indexer, which throws for an
        /// unknown key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Unlike the other lookups, LookupResource returns null for missing keys, and it tolerates
        /// a null Application.Current. The type checks then leave the label's default font family
        /// and size. A null converter binds the raw StaffMessageStatus value.
        /// </summary>
        private View CreateStaffMessageStatusView()
        {
            object LookupResource(string key)
            {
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
            if (LookupResource("RegularFont") is string fontFamily)
                statusLabel.FontFamily = fontFamily;
            if (LookupResource("Body") is double fontSize)
                statusLabel.FontSize = fontSize;
            statusLabel.SetBinding(Label.TextProperty, new Binding("StaffMessageStatus",
                converter: LookupResource("StaffMessageStatusToTextConverter") as IValueConverter));

            // The ContentView is right-aligned inside the single star column, so the status text
            // sits under the right-aligned bubble.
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
