/*
 * Three message states; Unread is 0 and so the default value.
 */
namespace SupervisorApp.Types
{
	public enum StaffMessageStatus
	{
		Unread,
		Read,
		Archived
	}
}
