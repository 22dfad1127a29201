/*
 * Data record for a staff message as exchanged with the server. The sender and the recipient are
 * each identified by nullable staff or housekeeper IDs, and priority and status may be absent.
 */
using System;
using SupervisorApp.Types;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class StaffMessage
	{
		public int? FromHouseKeepStaffId { get; set; }
		public int? FromStaffId { get; set; }
		public DateTime MessageDate { get; set; }
		public int MessageId { get; set; }
		public StaffMessagePriority? MessagePriority { get; set; }
		public StaffMessageStatus? MessageStatus { get; set; }
		/// <summary>
		/// Unlike the string properties below, Text has no default and may be null.
		/// </summary>
		public string Text { get; set; }
		public int? ToHouseKeepStaffId { get; set; }
		public int? ToStaffId { get; set; }

		public string FromStaffName { get; set; } = string.Empty;
		public string Subject { get; set; } = string.Empty;
		public string ToComputerName { get; set; } = string.Empty;
		public string ToStaffName { get; set; } = string.Empty;
	}
}
