/*
 * Extension helpers for formatting strings, dates and colours, reading enum string attributes,
 * bulk removal from observable collections and rounding times up to an interval.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using SupervisorApp.Attributes;
using SupervisorApp.Helpers;
using Xamarin.Forms;

namespace SupervisorApp.Extensions
{
	public static class Extensions
	{
        public static string CompactWhitespacesAndNewLines(this string s)
        {
            // Trims the ends, then collapses every run of whitespace, newlines and tabs included,
            // into one space; e.g. "  a \n\t b " becomes "a b".
            return Regex.Replace(s.Trim(), @"\s+", " ");
        }

        public static string DateTimeForMessage(this DateTime dateTime)
        {
            // Counts whole days back from today's midnight, so future times also take the weekday
            // form; e.g. with today the 10th, the 3rd at 10:00 is 6 days 14 hours back, Days is 6,
            // and the weekday form is used.
            if ((DateTime.Today - dateTime).Days < 7)
            {
                //DAY OF WEEK AT TIME
                return $"{dateTime.DayOfWeek} at {dateTime:h:mm tt}";
            }

            //DAY MONTH YEAR AT TIME
            return $"{dateTime.Day} {(Settings.CurrentHouseKeepingStaff.PreferredCultureInfo ?? new System.Globalization.CultureInfo("en")).DateTimeFormat.GetAbbreviatedMonthName(dateTime.Month)} {dateTime.Year} at {dateTime:h:mm tt}";
        }

        public static string GetHexString(this Color color)
        {
            // Each channel is a 0–1 double scaled to 0–255 and truncated, so 0.5 gives 127 (7F).
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);
            var alpha = (int)(color.A * 255);

            // Alpha comes first, giving the #AARRGGBB form.
            var hex = $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";

            return hex;
        }

        public static string GetStringValue(this Enum value)
        {
            // Finds the enum member's field by its name and reads its StringValueAttribute; a
            // member without one yields an empty string.
            var attributes = value.GetType()
                .GetRuntimeField(value.ToString())
                .GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

            return attributes != null && attributes.Any() ? attributes[0].Value : string.Empty;
        }

        public static int RemoveAll<T>(this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            // Matches are copied to a list first because removing while enumerating the collection
            // would throw; each removal raises its own change notification.
            var itemsToRemove = coll.Where(condition).ToList();

            foreach (var itemToRemove in itemsToRemove)
            {
                coll.Remove(itemToRemove);
            }

            return itemsToRemove.Count;
        }

        public static DateTime RoundUp(this DateTime dateTime, TimeSpan timeSpan)
        {
            // Adding one tick less than the interval before integer division keeps exact multiples
            // in place: with 15 minutes, 10:07 becomes 10:15 and 10:15 stays 10:15; Kind is kept.
            return new DateTime((dateTime.Ticks + timeSpan.Ticks - 1) / timeSpan.Ticks * timeSpan.Ticks, dateTime.Kind);
        }
    }
}
