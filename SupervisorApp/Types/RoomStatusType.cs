using SupervisorApp.Attributes;

namespace SupervisorApp.Types
{
	/// <summary>
	/// Each state's colour in the room-state legend and on the room cards.
	/// </summary>
	public enum RoomStatusType
	{
		[StringValue("#2E7D32")]
		Vacant,
		[StringValue("#1565C0")]
		DueIn,
		[StringValue("#C62828")]
		Occupied,
		[StringValue("#EF6C00")]
		DueOut,
		[StringValue("#616161")]
		Unavailable
	}
}
