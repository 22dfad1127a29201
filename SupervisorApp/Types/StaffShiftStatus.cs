namespace SupervisorApp.Types
{
	/// <summary>
	/// Each member's text is the resource named after it, e.g. StartDayText.
	/// </summary>
	public enum StaffShiftStatus
	{
		StartDay,
		TakingABreak,
		EndDay
	}
}
