using SupervisorApp.Attributes;

namespace SupervisorApp.Types
{
	/// <summary>
	/// Each state's colour in the room-state legend and on the room cards.
	/// </summary>
	public enum RoomStatusType
	{
		[StringValue("#4CAF50")]
		Vacant,
		[StringValue("#2196F3")]
		DueIn,
		[StringValue("#F44336")]
		Occupied,
		[StringValue("#FF9800")]
		DueOut,
		[StringValue("#9E9E9E")]
		Unavailable
	}
}
