/*
 * Persists the logged-in staff member, contacts, housekeeping services, global settings and room
 * states as JSON strings in the platform settings store through the Settings plugin, one key per
 * value. Each object getter reads the stored string and deserialises a fresh copy on every access,
 * so changing a returned object does not save it; it must be assigned back through the setter. A
 * missing or empty entry reads as null. GeneralSettings is the only raw string entry, stored and
 * returned unchanged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using SupervisorApp.Models;

namespace SupervisorApp.Helpers
{
    public static class Settings
    {
        const string _globalSettingsKey = "settings_globalsettings";
        const string _userKey = "settings_user";
        const string SettingsKey = "settings_key";
        const string _staffMessageRecipientKey = "settings_staffmessagerecipient";
        /// <summary>
        /// The JSON entries fall back to this empty string, which their getters treat as nothing
        /// stored.
        /// </summary>
        static readonly string _settingsDefault = string.Empty;
        const string _servicesKey = "settings_services";
        static readonly string SettingsDefault = string.Empty;
        const string _roomStatesKey = "settings_roomstates";

        /// <summary>
        /// Resolved through CrossSettings.Current on each use rather than cached.
        /// </summary>
        static ISettings AppSettings => CrossSettings.Current;

        public static User CurrentHouseKeepingStaff
        {
            get
            {
                var json = AppSettings.GetValueOrDefault(_userKey, _settingsDefault);
                // Each read deserialises again, so two reads return two distinct objects.
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<User>(json);
            }

            set
            {
                // Assigning null stores the text "null", which is not empty, so the getter then
                // deserialises it back to null instead of taking the empty branch.
                var jsonString = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(_userKey, jsonString);
            }
        }

        public static List<Contact> Contacts
        {
            get
            {
                var json = AppSettings.GetValueOrDefault(_staffMessageRecipientKey, _settingsDefault);
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<Contact>>(json);
            }

            set
            {
                var jsonString = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(_staffMessageRecipientKey, jsonString);
            }
        }

        public static List<HouseKeepingService> HouseKeepingServices
        {
            get
            {
                var json = AppSettings.GetValueOrDefault(_servicesKey, _settingsDefault);
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<HouseKeepingService>>(json);
            }

            set
            {
                var jsonString = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(_servicesKey, jsonString);
            }
        }

        public static string GeneralSettings
        {
            // No JSON is involved here; an absent key returns the empty default.
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }

        public static GlobalSettings GlobalSettings
        {
            get
            {
                var json = AppSettings.GetValueOrDefault(_globalSettingsKey, _settingsDefault);
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<GlobalSettings>(json);
            }

            set
            {
                var jsonString = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(_globalSettingsKey, jsonString);
            }
        }

        public static List<RoomStatus> RoomStates
        {
            get
            {
                var json = AppSettings.GetValueOrDefault(_roomStatesKey, _settingsDefault);
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<RoomStatus>>(json);
            }

            set
            {
                var jsonString = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(_roomStatesKey, jsonString);
            }
        }
    }
}
