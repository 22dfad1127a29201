/*
 * Wraps a Contact for display, cleaning up its name and job title and choosing one identifier when
 * it is constructed; callers set the remaining properties.
 */
using System;
using Xamarin.Forms;

namespace SupervisorApp.Models.ViewModels
{
	public class ContactViewModel
	{
		public ContactViewModel(Contact contact)
		{
			Contact = contact;

			// An empty job title, or the literal text "null" in any case, leaves Role empty.
			if (!string.IsNullOrEmpty(Contact.JobTitle)
				&& !string.Equals(Contact.JobTitle, "null", StringComparison.OrdinalIgnoreCase))
			{
				Role = Contact.JobTitle;
			}

			// The name follows the same rule but falls back to "NA", so a name of "NULL" displays
			// as NA.
			ContactName = !string.IsNullOrEmpty(contact.Name)
				&& !string.Equals(contact.Name, "null", StringComparison.OrdinalIgnoreCase)
				? contact.Name
				: "NA";

			// StaffId wins: when it is set, the early return leaves HouseKeepStaffId null even if
			// the contact has one.
			if (contact.StaffId.HasValue)
			{
				StaffId = contact.StaffId.Value;
				return;
			}

			if (contact.HousekeepStaffId.HasValue)
			{
				HouseKeepStaffId = contact.HousekeepStaffId.Value;
			}
		}

		public Contact Contact { get; }

		public int? HouseKeepStaffId { get; set; }

		public bool IsSelectedContact { get; set; }

		public int? NotificationCount { get; set; }

		public Command OnContactTappedCommand { get; set; }

		public int? StaffId { get; set; }

		public string ContactName { get; set; } = string.Empty;

		public string ContactUrl { get; set; } = string.Empty;

		public string Role { get; set; } = string.Empty;
	}
}
