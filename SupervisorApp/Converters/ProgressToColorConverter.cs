using System;
using System.Globalization;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class ProgressToColorConverter : IValueConverter
	{
		/// <summary>
		/// The colours of the timesheets page's Clean / In-progress / Onhold legend; a new room has none.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value as HousekeepingHistoryStatus?)
			{
				case HousekeepingHistoryStatus.Complete:
					return Color.LimeGreen;
				case HousekeepingHistoryStatus.InProgress:
					return Color.Orange;
				case HousekeepingHistoryStatus.OnHold:
					return Color.FromHex("#B97A56");
				default:
					return Color.Transparent;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
