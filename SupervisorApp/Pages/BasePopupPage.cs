/*
 * Popup version of the content page base. When built, it uses Material visuals on Android and
 * safe-area layout on iOS. It holds a custom back-button action and a bindable override flag, and
 * it raises change notifications when either one changes. Nothing in this class acts on these
 * values itself.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SupervisorApp.Pages
{
    [Preserve(AllMembers = true)]
    public class BasePopupPage : PopupPage
    {
        public BasePopupPage()
        {


            // Compares against the literal platform name, which is the same value as the
            // Device.Android constant.
            if (Device.RuntimePlatform == "Android")
            {
                Visual = VisualMarker.Material;
            }


            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

        }
        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create(
            nameof(EnableBackButtonOverride),
            typeof(bool),
            typeof(PopupPage),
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
                // Delegates count as equal when their target and method match, so assigning the
                // same handler again raises no notification.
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
                // Skips both the store and the notification when the flag already holds the
                // requested value.
                if (EnableBackButtonOverride == value)
                    return;
                SetValue(EnableBackButtonOverrideProperty, value);
                OnPropertyChanged();
            }
        }

        private Action m_CustomBackButtonAction;
    }
}
