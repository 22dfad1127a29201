/*
 * Carries the newly chosen culture in the "CultureChanged" message that LocalizedResources and
 * RoomStateViewModel subscribe to.
 */
using System.Globalization;

namespace SupervisorApp.Localization
{
    public class CultureChangedMessage
    {
        public CultureChangedMessage(CultureInfo newCultureInfo)
        {
            NewCultureInfo = newCultureInfo;
        }

        public CultureInfo NewCultureInfo { get; }
    }
}
