/*
 * Groups the rooms assigned to one housekeeper with that housekeeper's name and shift status.
 */
using System.Collections.Generic;
using SupervisorApp.Types;

namespace SupervisorApp.Models
{
	public class HousekeeperRooms
	{
		public List<Room> Rooms = new List<Room>();
		public int HouseKeepStaffId { get; set; }
		public string Name { get; set; }
		public StaffShiftStatus ShiftStatus { get; set; }
	}
}
