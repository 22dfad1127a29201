/*
 * InitializeComponent loads the tablet styles defined in XAML, and SharedInstance holds one
 * instance created when the type initializes.
 */
namespace SupervisorApp.ResourceDictionaries
{
    public partial class TabletDeviceStyles : Xamarin.Forms.ResourceDictionary
    {
        public static TabletDeviceStyles SharedInstance { get; } = new TabletDeviceStyles();

        public TabletDeviceStyles()
        {
            InitializeComponent();
        }
    }
}
