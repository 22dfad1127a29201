namespace SupervisorApp.Pages {
    
    
    /// <summary>
    /// TimesheetsListPage
    /// </summary>
    public partial class TimesheetsListPage : BaseContentPage {
        
        private sealed partial class @be {
            
            /// <summary>
            /// Builds one timesheet row: a 2*:8* grid whose narrow left column holds status and
            /// name, and whose wide right column holds the horizontal strip of rooms. Each call
            /// returns a new element tree, so the template can be inflated once per row.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Grid @__root = new global::Xamarin.Forms.Grid();
                @__root.Padding = new global::Xamarin.Forms.Thickness(20);
                @__root.BackgroundColor = (global::Xamarin.Forms.Color)FindResource("BrametoBlackThemeMonoChromaticColor");
                @__root.HeightRequest = 80D;
                @__root.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                global::Xamarin.Forms.ColumnDefinition @__Column0 = new global::Xamarin.Forms.ColumnDefinition();
                // With star sizing, this column takes 2 of 10 shares of the row width after
                // padding. On a 360-wide row that is 320 usable, of which 64 go to status and name
                // and 256 go to the rooms.
                @__Column0.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2*")));
                @__root.ColumnDefinitions.Add(@__Column0);
                global::Xamarin.Forms.ColumnDefinition @__Column1 = new global::Xamarin.Forms.ColumnDefinition();
                @__Column1.Width = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("8*")));
                @__root.ColumnDefinitions.Add(@__Column1);
                global::Xamarin.Forms.RowDefinition @__Row0 = new global::Xamarin.Forms.RowDefinition();
                @__Row0.Height = ((global::Xamarin.Forms.GridLength)(new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")));
                @__root.RowDefinitions.Add(@__Row0);
                global::Xamarin.Forms.Grid @__Grid = new global::Xamarin.Forms.Grid();
                // This inner grid stacks the status label in row 0 above the name label in row 1.
                // Both rows are Auto, so each is only as tall as its text.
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
                // Background colour and text are both bound to ShiftStatus, each through its own
                // converter. The two converters must agree on which statuses they handle.
                @__Label0.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Binding("ShiftStatus", converter: (global::Xamarin.Forms.IValueConverter)FindResource("shiftStatusToColorConverter")));
                @__Label0.FontFamily = (string)FindResource("BoldFont");
                @__Label0.FontSize = (double)FindResource("SubHeader");
                @__Label0.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ShiftStatus", converter: (global::Xamarin.Forms.IValueConverter)FindResource("shiftStatusToTextConverter")));
                // Text is white on the status colour. Converter colours need enough contrast with
                // white for the status to stay readable.
                @__Label0.TextColor = global::Xamarin.Forms.Color.White;
                @__Label0.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                @__Label0.VerticalTextAlignment = ((global::Xamarin.Forms.TextAlignment)(new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center")));
                @__Grid.Children.Add(@__Label0);
                global::Xamarin.Forms.Label @__Label1 = new global::Xamarin.Forms.Label();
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
                global::Xamarin.Forms.CollectionView @__CollectionView = new global::Xamarin.Forms.CollectionView();
                @__CollectionView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                @__CollectionView.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                // This matches the row's 80 height request so the room strip fills the row. The 20
                // padding on the row means the strip can be clipped if the row keeps to 80.
                @__CollectionView.HeightRequest = 80D;
                @__CollectionView.SetBinding(global::Xamarin.Forms.ItemsView.ItemsSourceProperty, new global::Xamarin.Forms.Binding("RoomViewModels"));
                @__CollectionView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                global::Xamarin.Forms.LinearItemsLayout @__LinearItemsLayout = new global::Xamarin.Forms.LinearItemsLayout(global::Xamarin.Forms.ItemsLayoutOrientation.Horizontal);
                // Sets 10 units of horizontal spacing between adjacent room items.
                @__LinearItemsLayout.ItemSpacing = 10D;
                @__CollectionView.ItemsLayout = @__LinearItemsLayout;
                // The room item template gets the same root as this loader, so its resource
                // lookups resolve against the same page.
                bf @__ItemTemplateLoader = new bf();
                @__ItemTemplateLoader.root = root;
                global::Xamarin.Forms.DataTemplate @__DataTemplate0 = new global::Xamarin.Forms.DataTemplate(@__ItemTemplateLoader.LoadDataTemplate);
                @__CollectionView.SetValue(global::Xamarin.Forms.ItemsView.ItemTemplateProperty, @__DataTemplate0);
                @__root.Children.Add(@__CollectionView);
                return @__root;
            }
            
            private object FindResource(string key) {
                object value;
                // Resources on root are tried first so that keys defined on the page can override
                // application-wide ones of the same key. A null Resources dictionary on root falls
                // through to the application lookup.
                if (root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                // The application indexer throws KeyNotFoundException when the key is absent.
                // Every key used in this template must therefore exist either on root or at
                // application level.
                return global::Xamarin.Forms.Application.Current.Resources[key];
            }
        }
    }
}
