/*
 * Exposes resource strings by key for one culture and swaps that culture when a "CultureChanged"
 * message arrives, then raises a change for the indexer so bindings re-read every string.
 * SupportedCultures probes each culture the platform knows for its own resource set.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using SupervisorApp.Resx;
using Xamarin.Forms;

namespace SupervisorApp.Localization
{
    public class LocalizedResources : INotifyPropertyChanged
    {
        readonly ResourceManager _resourceManager;

        CultureInfo _currentCultureInfo;

        public LocalizedResources(Type resource, CultureInfo cultureInfo)
        {
            _currentCultureInfo = cultureInfo;
            _resourceManager = new ResourceManager(resource);
            // The subscription is keyed to this instance, so every instance created listens on its
            // own.
            MessagingCenter.Subscribe<object, CultureChangedMessage>(this, "CultureChanged", onCultureChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null or empty key returns an empty string without reaching the resource manager.
        /// </summary>
        public string this[string key] =>
            String.IsNullOrEmpty(key) ? string.Empty : _resourceManager.GetString(key, _currentCultureInfo);

        public void onCultureChanged(object s, CultureChangedMessage ccm)
        {
            _currentCultureInfo = ccm.NewCultureInfo;
            // "Item" is the name under which an indexer change is reported, so bindings to
            // this[...] refresh all at once.
            OnPropertyChanged(new PropertyChangedEventArgs("Item"));
        }

        public List<CultureInfo> SupportedCultures()
        {
            var validCultures = new List<CultureInfo>();
            foreach (var candidateCultureInfo in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                try
                {
                    // createIfNotExists true lets the set load; tryParents false stops a culture
                    // from counting as supported through its parent's resources alone.
                    var resourceSet = _resourceManager.GetResourceSet(candidateCultureInfo, true, false);
                    if (resourceSet != null)
                    {
                        validCultures.Add(candidateCultureInfo);
                    }
                }
                catch (CultureNotFoundException)
                {
                    Console.WriteLine(candidateCultureInfo + " is not available on the machine or is an invalid culture identifier.");
                }

            }
            return validCultures;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
