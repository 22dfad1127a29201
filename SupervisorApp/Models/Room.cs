/*
 * Data record for a hotel room in a housekeeper's assignment, combining room identity and capacity
 * with housekeeping state.
 */
using System;
using System.Collections.Generic;
using SupervisorApp.Types;

namespace SupervisorApp.Models
{
	public class Room
	{
		public int Id { get; set; }
		public int MaxAdults { get; set; }
		public string RoomNo { get; set; }
		public string RoomName { get; set; }
		public int HotelId { get; set; }
		public int RoomType { get; set; }
		public string RoomTypeName { get; set; }
		public RoomStatusType RoomStatus { get; set; }

		public List<int> Attributes { get; set; } = new List<int>();

		public bool CountRequired { get; set; }
		public bool ExpiryRequired { get; set; }
		/// <summary>
		/// The housekeeping fields are nullable, so a room may have no assigned staff, status,
		/// cleaning time or service.
		/// </summary>
		public int? HouseKeeping_StaffNo { get; set; }
		public int Status { get; set; }
		public HousekeepingHistoryStatus? HouseKeepingStatus { get; set; }
		/// <summary>
		/// The timesheets page turns a null here into TimeSpan.Zero through GetValueOrDefault.
		/// </summary>
		public TimeSpan? CleaningTime { get; set; }
		public int? HouseKeepingServiceId { get; set; }
	}
}
