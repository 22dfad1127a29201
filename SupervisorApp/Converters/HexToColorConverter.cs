using System;
using System.Globalization;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class HexToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is string hex && !string.IsNullOrEmpty(hex) ? Color.FromHex(hex) : Color.Transparent;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
