using System;
using System.Collections.Generic;

namespace SupervisorApp.Models
{
	/// <summary>
	/// One result of the app-wide unread poll: the total and the counts it adds up.
	/// </summary>
	public class PollTotalMessagesCountTimerElapsedEventArgs : EventArgs
	{
		public int UnreadChatMessagesSum { get; set; }
		public List<StaffUnreadMessageCount> StaffUnreadMessageCounts { get; set; }
	}
}
