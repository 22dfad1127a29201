using System;
using System.Globalization;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class StaffMessageStatusToTextConverter : IValueConverter
	{
		/// <summary>
		/// Each message status reads as the resource named after it, in the current language.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			value is StaffMessageStatus staffMessageStatus ? RoomStateViewModel.AppResources[$"{staffMessageStatus}Text"] : string.Empty;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
