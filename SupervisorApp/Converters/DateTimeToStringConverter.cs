using System;
using System.Globalization;
using SupervisorApp.Extensions;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class DateTimeToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is DateTime dateTime ? dateTime.DateTimeForMessage() : string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
