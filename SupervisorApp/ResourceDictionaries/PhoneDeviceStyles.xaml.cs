/*
 * Resource dictionary of phone styles loaded from its XAML, with one static instance that can be
 * shared and reused.
 */
namespace SupervisorApp.ResourceDictionaries
{
    public partial class PhoneDeviceStyles : Xamarin.Forms.ResourceDictionary
    {
        public static PhoneDeviceStyles SharedInstance { get; } = new PhoneDeviceStyles();

        public PhoneDeviceStyles()
        {
            InitializeComponent();
        }
    }
}
