using SupervisorApp.Utils.Controls;
using Xamarin.Forms;

namespace SupervisorApp.Pages {
    public partial class ChatPage : BaseContentPage {
        private DataTemplate CreateStaffMessageStatusTemplate () {
            // The factory runs once per realized item, so each message gets its own label bound to
            // that item's StaffMessageStatus.
            return new DataTemplate (() => {
                var label = new Label {
                    Padding = new Thickness(15,0),
                    FontFamily = (string) GetResource ("RegularFont"),
                    FontSize = (double) GetResource ("Body"),
                    TextColor = Color.Gray,
                };
                // The casts require the resource values to be exactly string, double and
                // IValueConverter.
                label.SetBinding (Label.TextProperty, new Binding ("StaffMessageStatus",
                    converter: (IValueConverter) GetResource ("StaffMessageStatusToTextConverter")));

                return label;
            });
        }

        private object GetResource (string key) {
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value;

            // Falls back to the application-wide dictionary when the page's own resources lack the
            // key; the indexer there throws if the key is missing everywhere.
            return Application.Current.Resources[key];
        }
    }
}
