using System;
using System.Globalization;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class ShiftStatusToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value as StaffShiftStatus?)
			{
				case StaffShiftStatus.StartDay:
					return Color.LimeGreen;
				case StaffShiftStatus.TakingABreak:
					return Color.Orange;
				default:
					return Color.Gray;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
