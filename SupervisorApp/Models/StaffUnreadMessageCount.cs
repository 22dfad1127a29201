/*
 * Unread message total for one sender and priority, with the sender identified by either a staff
 * ID or a housekeeper ID.
 */
using SupervisorApp.Types;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class StaffUnreadMessageCount
	{
		public int? FromHouseKeepStaffId { get; set; }
		public int? FromStaffId { get; set; }
		public StaffMessagePriority MessagePriority { get; set; }
		public int UnreadCount { get; set; }

		public string FromStaffName { get; set; } = string.Empty;
	}
}
