using System;
using System.Globalization;
using SupervisorApp.Extensions;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class StatusColorConverter : IValueConverter
	{
		/// <summary>
		/// A room status shows in the colour its StringValue names.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is RoomStatusType roomStatusType ? Color.FromHex(roomStatusType.GetStringValue()) : Color.Transparent;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
