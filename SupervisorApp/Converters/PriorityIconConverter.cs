using System;
using System.Globalization;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Converters
{
	public class PriorityIconConverter : IValueConverter
	{
		/// <summary>
		/// A glyph of the MaterialFontFamily for each priority; a normal message has none.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value as StaffMessagePriority?)
			{
				case StaffMessagePriority.Trivial:
					return "\uF045";
				case StaffMessagePriority.Low:
					return "\uF140";
				case StaffMessagePriority.High:
					return "\uF143";
				case StaffMessagePriority.Urgent:
					return "\uF026";
				default:
					return string.Empty;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
