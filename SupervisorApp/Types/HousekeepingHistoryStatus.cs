/*
 * Four housekeeping states; New is 0 and so the default value.
 */
namespace SupervisorApp.Types
{
	public enum HousekeepingHistoryStatus
	{
		New,
		InProgress,
		OnHold,
		Complete
	}
}
