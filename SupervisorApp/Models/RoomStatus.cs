/*
 * Pairs a resource key for a status label with its room status type, with property change
 * notifications added automatically.
 */
using PropertyChanged;
using SupervisorApp.Types;

namespace SupervisorApp.Models
{
	[AddINotifyPropertyChangedInterface]
	public class RoomStatus
	{
		public string NameKey { get; set; } = string.Empty;
		public RoomStatusType RoomStatusType { get; set; }
	}
}
