/*
 * Five message priorities, from Trivial at 0 up to Urgent at 4.
 */
namespace SupervisorApp.Types
{
	public enum StaffMessagePriority
	{
		Trivial,
		Low,
		Normal,
		High,
		Urgent
	}
}
