/*
 * Gives three list views on the timesheets page their item layouts, built in code instead of
 * markup. Services and room states show as rounded badges. Each housekeeper row shows a shift
 * status and a name beside a horizontal strip of room cards, and the card layout comes from a
 * second nested loader. Every style value is looked up by key, first in the page's resources and
 * then in the application's, so those keys must exist before any item is drawn. Each loader keeps
 * a reference to the page for that lookup.
 */
using SupervisorApp.Extensions;
using SupervisorApp.Models;
using SupervisorApp.PageModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SupervisorApp.Pages
{
    /// <summary>
    /// TimesheetsListPage
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetsListPage : BaseContentPage
    {
        /// <summary>
        /// Sets the item templates once. The template delegates then run lazily, once for each item
        /// a view realizes, so resources are resolved at item-creation time rather than here.
        /// </summary>
        public TimesheetsListPage()
        {
            // Must come first: the three named collection views are only assigned by this call,
            // and touching them earlier would dereference null.
            InitializeComponent();
            ServicesCollectionView.ItemTemplate = CreateServiceTemplate();
            RoomStatesCollectionView.ItemTemplate = CreateColorTemplate();
            // One loader instance serves every housekeeper row; it needs the page assigned as root
            // before any row is built, because its resource lookups go through that field.
            HousekeepersCollectionView.ItemTemplate = new DataTemplate(new HousekeeperRowTemplateLoader { root = this }.LoadDataTemplate);
        }

        /// <summary>
        /// Each item becomes a label centred inside a pill-shaped badge; the label gets horizontal
        /// padding of 10 on each side and none vertically.
        /// </summary>
        private DataTemplate CreateServiceTemplate()
        {
            return new DataTemplate(() =>
            {
                // Both casts fail with InvalidCastException if the resource under the key is not a
                // string or a double respectively.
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
                // Resolved against each service item's binding context, so the item must expose a
                // Description property.
                label.SetBinding(Label.TextProperty, "Description");

                var badge = new Xamarin.Forms.PancakeView.PancakeView
                {
                    CornerRadius = new CornerRadius(15),
                    VerticalOptions = LayoutOptions.Center,
                    Content = label
                };
                // Bound without a converter, so ServiceColorParsed must already yield a Color; any
                // other type leaves the background unset.
                badge.SetBinding(VisualElement.BackgroundColorProperty, "ServiceColorParsed");

                return badge;
            });
        }

        /// <summary>
        /// Same badge shape as the service template, but here the padding sits on the badge instead
        /// of the label, and the colour arrives as text.
        /// </summary>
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
                // Name is read from each room-state item.
                label.SetBinding(Label.TextProperty, "Name");

                var badge = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Padding = new Thickness(10, 0),
                    CornerRadius = new CornerRadius(15),
                    VerticalOptions = LayoutOptions.Center,
                    Content = label
                };
                // The item's Hex string goes through the converter registered under
                // hexToColorConverter, so that key must resolve to an IValueConverter or the cast
                // throws.
                badge.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Hex", converter: (IValueConverter)FindStaticResource("hexToColorConverter")));

                return badge;
            });
        }

        /// <summary>
        /// Consults only two dictionaries: the page's own, when it exists and holds the key, and
        /// otherwise the application's. A page entry therefore overrides an application entry with
        /// the same key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // When neither dictionary has the key, this indexer throws KeyNotFoundException. A
            // missing style key therefore surfaces when the first item is rendered, not when the
            // page is created.
            return Application.Current.Resources[key];
        }
    

        
        private sealed partial class HousekeeperRowTemplateLoader {
            
            /// <summary>
            /// Must be set before LoadDataTemplate runs; FindResource dereferences it on every
            /// lookup.
            /// </summary>
            internal TimesheetsListPage root;
            
            /// <summary>
            /// Called once per realized housekeeper item, returning a fresh control tree. Bindings
            /// below resolve against that housekeeper item: ShiftStatus, Name and RoomViewModels.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Grid @__root = new global::Xamarin.Forms.Grid();
                // Padding of 20 on all four sides is taken out of the 80-unit requested row height
                // before the columns lay out.
                @__root.Padding = new global::Xamarin.Forms.Thickness(20);
                @__root.BackgroundColor = (global::Xamarin.Forms.Color)FindResource("BrametoBlackThemeMonoChromaticColor");
                @__root.HeightRequest = 80D;
                @__root.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                global::Xamarin.Forms.ColumnDefinition @__Column0 = new global::Xamarin.Forms.ColumnDefinition();
                // Star widths split what remains after padding in a 2:8 ratio. For example, a
                // 400-wide row minus 40 of padding leaves 360, so the status column gets 72 and
                // the room strip 288.
                @__Column0.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2*")));
                @__root.ColumnDefinitions.Add(@__Column0);
                global::Xamarin.Forms.ColumnDefinition @__Column1 = new global::Xamarin.Forms.ColumnDefinition();
                @__Column1.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("8*")));
                @__root.ColumnDefinitions.Add(@__Column1);
                global::Xamarin.Forms.RowDefinition @__Row0 = new global::Xamarin.Forms.RowDefinition();
                // Auto height lets the single row size to its tallest child.
                @__Row0.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                @__root.RowDefinitions.Add(@__Row0);
                // This inner grid stacks status over name in the narrow first column; its own row
                // and column indices are nested inside it, not inside the outer grid.
                global::Xamarin.Forms.Grid @__Grid = new global::Xamarin.Forms.Grid();
                @__Grid.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                @__Grid.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                @__Grid.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                global::Xamarin.Forms.RowDefinition @__Row1 = new global::Xamarin.Forms.RowDefinition();
                @__Row1.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                @__Grid.RowDefinitions.Add(@__Row1);
                global::Xamarin.Forms.RowDefinition @__Row2 = new global::Xamarin.Forms.RowDefinition();
                @__Row2.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                @__Grid.RowDefinitions.Add(@__Row2);
                global::Xamarin.Forms.ColumnDefinition @__Column2 = new global::Xamarin.Forms.ColumnDefinition();
                @__Column2.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")));
                @__Grid.ColumnDefinitions.Add(@__Column2);
                global::Xamarin.Forms.Label @__Label0 = new global::Xamarin.Forms.Label();
                @__Label0.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                @__Label0.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                // One ShiftStatus value drives two converters: this one picks the label's
                // background colour and the next binding picks its text, so both converter keys
                // must be present.
                @__Label0.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Binding("ShiftStatus", converter: (global::Xamarin.Forms.IValueConverter)FindResource("shiftStatusToColorConverter")));
                @__Label0.FontFamily = (string)FindResource("BoldFont");
                @__Label0.FontSize = (double)FindResource("SubHeader");
                @__Label0.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ShiftStatus", converter: (global::Xamarin.Forms.IValueConverter)FindResource("shiftStatusToTextConverter")));
                @__Label0.TextColor = global::Xamarin.Forms.Color.White;
                @__Label0.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                @__Label0.VerticalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center")));
                @__Grid.Children.Add(@__Label0);
                global::Xamarin.Forms.Label @__Label1 = new global::Xamarin.Forms.Label();
                // Row 1 of the inner grid, directly under the status label.
                @__Label1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                @__Label1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                @__Label1.FontFamily = (string)FindResource("BoldFont");
                @__Label1.FontSize = (double)FindResource("SubHeader");
                @__Label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Name"));
                @__Label1.TextColor = global::Xamarin.Forms.Color.White;
                @__Label1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                @__Label1.VerticalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center")));
                @__Grid.Children.Add(@__Label1);
                @__root.Children.Add(@__Grid);
                // Placed in the outer grid's wide second column; its items are the elements of the
                // housekeeper's RoomViewModels collection.
                global::Xamarin.Forms.CollectionView @__CollectionView = new global::Xamarin.Forms.CollectionView();
                @__CollectionView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                @__CollectionView.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                @__CollectionView.HeightRequest = 80D;
                @__CollectionView.SetBinding(global::Xamarin.Forms.ItemsView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("RoomViewModels"));
                @__CollectionView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                // Horizontal layout makes rooms scroll sideways, with 10 units between cards.
                global::Xamarin.Forms.LinearItemsLayout @__LinearItemsLayout = new global::Xamarin.Forms.LinearItemsLayout(global::Xamarin.Forms.ItemsLayoutOrientation.Horizontal);
                @__LinearItemsLayout.ItemSpacing = 10D;
                @__CollectionView.ItemsLayout = @__LinearItemsLayout;
                // A separate room loader is created for each housekeeper row. It shares the same
                // page reference, so room cards resolve resources the same way the rows do.
                RoomCardTemplateLoader @__ItemTemplateLoader = new RoomCardTemplateLoader();
                @__ItemTemplateLoader.root = root;
                // The template keeps the delegate, not a finished view, so each room card gets its
                // own controls built by the loader.
                global::Xamarin.Forms.DataTemplate @__DataTemplate0 = new global::Xamarin.Forms.DataTemplate(@__ItemTemplateLoader.LoadDataTemplate);
                @__CollectionView.SetValue(global::Xamarin.Forms.ItemsView.ItemTemplateProperty, @__DataTemplate0);
                @__root.Children.Add(@__CollectionView);
                return @__root;
            }
            
            /// <summary>
            /// Same two-step lookup as the page's own helper, reached through root, which is why
            /// root must be assigned first.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                return global::Xamarin.Forms.Application.Current.Resources[key];
            }
        }
    

        private sealed partial class RoomCardTemplateLoader {
            
            /// <summary>
            /// Copied from the row loader's root just before this loader's template is handed to
            /// the room strip.
            /// </summary>
            internal TimesheetsListPage root;
            
            /// <summary>
            /// Builds one room card: the room number on its room status colour, in its service's
            /// colour, beside the cleaning time, on a card coloured by housekeeping status.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.PancakeView.PancakeView @__PancakeView = new global::Xamarin.Forms.PancakeView.PancakeView();
                @__PancakeView.CornerRadius = 20;
                // Card background follows HouseKeepingStatus through progressToColorConverter; a
                // border of 5 in black frames it whatever that colour is.
                @__PancakeView.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Binding("HouseKeepingStatus", converter: (global::Xamarin.Forms.IValueConverter)FindResource("progressToColorConverter")));
                global::Xamarin.Forms.PancakeView.Border @__Border = new global::Xamarin.Forms.PancakeView.Border();
                @__Border.Thickness = 5;
                @__Border.Color = global::Xamarin.Forms.Color.Black;
                @__PancakeView.Border = @__Border;
                global::Xamarin.Forms.Grid @__Grid = new global::Xamarin.Forms.Grid();
                // Both columns size to their content, so a card is as wide as the room number and
                // cleaning time together, plus their padding.
                global::Xamarin.Forms.ColumnDefinition @__Column0 = new global::Xamarin.Forms.ColumnDefinition();
                @__Column0.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                @__Grid.ColumnDefinitions.Add(@__Column0);
                global::Xamarin.Forms.ColumnDefinition @__Column1 = new global::Xamarin.Forms.ColumnDefinition();
                @__Column1.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                @__Grid.ColumnDefinitions.Add(@__Column1);
                global::Xamarin.Forms.RowDefinition @__Row0 = new global::Xamarin.Forms.RowDefinition();
                // A single star row fills the card's height.
                @__Row0.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")));
                @__Grid.RowDefinitions.Add(@__Row0);
                global::Xamarin.Forms.Label @__Label0 = new global::Xamarin.Forms.Label();
                @__Label0.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                @__Label0.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                // The room-number label carries two independent colour bindings. RoomStatus sets
                // its background here, and HouseKeepingServiceId sets its text colour below, so
                // status and service can be read together on one label.
                @__Label0.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Binding("RoomStatus", converter: (global::Xamarin.Forms.IValueConverter)FindResource("statusColorConverter")));
                @__Label0.FontFamily = (string)FindResource("BoldFont");
                @__Label0.FontSize = (double)FindResource("Header");
                @__Label0.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                @__Label0.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                @__Label0.Padding = new global::Xamarin.Forms.Thickness(10);
                // Bound to each room item; DisplayedRoomNumber, RoomStatus, HouseKeepingServiceId,
                // HouseKeepingStatus and HumanizedCleaningTime must all exist on it.
                @__Label0.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("DisplayedRoomNumber"));
                @__Label0.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Binding("HouseKeepingServiceId", converter: (global::Xamarin.Forms.IValueConverter)FindResource("houseKeepingServiceToColorConverter")));
                @__Label0.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                @__Grid.Children.Add(@__Label0);
                // The second label uses the regular font and Body size instead of the bold Header
                // size, keeping the time visually below the room number.
                global::Xamarin.Forms.Label @__Label1 = new global::Xamarin.Forms.Label();
                @__Label1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                @__Label1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                @__Label1.FontFamily = (string)FindResource("RegularFont");
                @__Label1.FontSize = (double)FindResource("Body");
                @__Label1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                @__Label1.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                @__Label1.Padding = new global::Xamarin.Forms.Thickness(10);
                // Displayed as given. Any formatting of the cleaning time happens in the item's
                // HumanizedCleaningTime property, not in a converter here.
                @__Label1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("HumanizedCleaningTime"));
                @__Label1.TextColor = global::Xamarin.Forms.Color.White;
                @__Label1.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                @__Grid.Children.Add(@__Label1);
                // The grid becomes the card's only content; the returned card is what the room
                // strip displays for one item.
                @__PancakeView.Content = @__Grid;
                return @__PancakeView;
            }
            
            /// <summary>
            /// Same lookup order as the row loader's helper, through the same page reference.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                return global::Xamarin.Forms.Application.Current.Resources[key];
            }
        }
    }
}
