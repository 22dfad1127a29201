/*
 * Plain data record for a messaging contact: name, job title, notification count and two nullable
 * staff identifiers.
 */
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class Contact
	{
		public int? HousekeepStaffId { get; set; }
		public int? NotificationCount { get; set; }

		public string JobTitle { get; set; } = string.Empty;

		public string Name { get; set; } = string.Empty;

		public int? StaffId { get; set; }
	}
}
