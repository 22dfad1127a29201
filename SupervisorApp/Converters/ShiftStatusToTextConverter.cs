using System;
using System.Globalization;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class ShiftStatusToTextConverter : IValueConverter
	{
		/// <summary>
		/// Each shift status reads as the resource named after it, in the current language.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is StaffShiftStatus staffShiftStatus ? RoomStateViewModel.AppResources[$"{staffShiftStatus}Text"] : string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
