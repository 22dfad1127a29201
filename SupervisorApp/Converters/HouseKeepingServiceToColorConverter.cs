using System;
using System.Globalization;
using System.Linq;
using SupervisorApp.Helpers;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class HouseKeepingServiceToColorConverter : IValueConverter
	{
		/// <summary>
		/// A room's service id shows in that service's colour; a room with no known service stays white.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			Settings.HouseKeepingServices?.FirstOrDefault(service => service.ServiceId == value as int?)?.ServiceColorParsed ?? Color.White;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
