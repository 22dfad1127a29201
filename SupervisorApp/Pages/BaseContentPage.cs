/*
 * Base content page that sets the look for each platform when it is built and holds two settings
 * for a custom back button: an action to run and a bindable flag that turns the override on. On
 * Android it uses Material visuals, and on iOS it uses safe-area layout. Both properties only
 * store their values and raise change notifications, so any back-button behaviour depends on
 * whatever reads them.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SupervisorApp.Pages
{
    /// <summary>
    /// Tells the Xamarin linker to keep every member of this class, even members that no code
    /// references directly.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BaseContentPage : FreshMvvm.FreshBaseContentPage
    {



        public BaseContentPage()
        {


            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                Visual = VisualMarker.Material;
            }


            // On iOS this pads the content so it stays clear of the notch and the home indicator.
            // Other platforms ignore this setting.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);


        }
        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create(
            nameof(EnableBackButtonOverride),
            typeof(bool),
            typeof(ContentPage),
            default(bool),
            BindingMode.OneWay);


        /// <summary>
        /// Action a custom back button should perform
        /// </summary>
        public Action CustomBackButtonAction
        {
            get => m_CustomBackButtonAction;
            set
            {
                if (object.Equals(m_CustomBackButtonAction, value))
                    return;
                m_CustomBackButtonAction = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enable or Disable Backbutton override for Xamarin.Forms
        /// default = false
        /// </summary>
        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set
            {
                if (EnableBackButtonOverride == value)
                    return;
                SetValue(EnableBackButtonOverrideProperty, value);
                OnPropertyChanged();
            }
        }

        private Action m_CustomBackButtonAction;
    }
}
