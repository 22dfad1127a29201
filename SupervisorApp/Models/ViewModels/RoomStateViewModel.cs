/*
 * Holds one room state's localisation key, its translated name and a colour hex string for
 * binding. Names come from one static LocalizedResources shared by all instances; on a
 * "CultureChanged" message each instance forwards the new culture to that shared object and then
 * re-reads its own name, so the culture is switched before the lookup.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SupervisorApp.Helpers;
using SupervisorApp.Localization;
using SupervisorApp.Resx;
using Xamarin.Forms;

namespace SupervisorApp.Models.ViewModels
{
    public class RoomStateViewModel : INotifyPropertyChanged
    {
        string hex = string.Empty;
        string name;
        string nameKey;

        public RoomStateViewModel(string nameKey)
        {
            // Every instance forwards the culture to the shared resources, so with many instances
            // it is set repeatedly to the same value; doing it before the lookup makes the name
            // come out in the new culture.
            MessagingCenter.Subscribe<object, CultureChangedMessage>(
                this,
                "CultureChanged",
                (_, cultureChangedMessage) =>
                {
                    AppResources.onCultureChanged(this, cultureChangedMessage);
                    if (!string.IsNullOrEmpty(NameKey))
                    {
                        Name = AppResources[NameKey];
                    }
                });
            NameKey = nameKey;
            // Looking up the name right after the key means a new instance starts translated;
            // Name's setter is private, so only this constructor and the message handler change
            // it.
            Name = AppResources[NameKey];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Built once, with the stored staff member's preferred culture, or "en" when no staff
        /// member is stored.
        /// </summary>
        public static LocalizedResources AppResources { get; set; } = new LocalizedResources(typeof(AppResources), Settings.CurrentHouseKeepingStaff != null ? Settings.CurrentHouseKeepingStaff.PreferredCultureInfo : new System.Globalization.CultureInfo("en"));

        public string Hex
        {
            get => hex;

            set
            {
                // Ordinal comparison, so a change that differs only in case still raises a
                // notification.
                if (String.Equals(hex, value, StringComparison.Ordinal))
                {
                    return;
                }

                hex = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => name;

            private set
            {
                if (String.Equals(name, value, StringComparison.Ordinal))
                {
                    return;
                }

                name = value;
                OnPropertyChanged();
            }
        }

        public string NameKey
        {
            get => nameKey;

            set
            {
                if (String.Equals(nameKey, value, StringComparison.Ordinal))
                {
                    return;
                }

                nameKey = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
