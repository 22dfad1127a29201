/*
 * Data record for a chat message as displayed: direction, timestamp, priority, status, text and
 * sender label, with all members preserved for the linker.
 */
using System;
using SupervisorApp.Types;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class Message
	{
		public bool IsIncoming { get; set; }
		public DateTime MessageDateTime { get; set; }
		public int MessageId { get; set; }
		public StaffMessagePriority StaffMessagePriority { get; set; }
		public StaffMessageStatus StaffMessageStatus { get; set; }
		public string ContentText { get; set; } = string.Empty;
		public string FromWhoText { get; set; } = string.Empty;
	}
}
