/*
 * View model for one housekeeper's row in the timesheets list. It keeps the source record and
 * exposes name, shift status, room view models and a status colour derived from the housekeeping
 * history status, with property change notifications added automatically.
 */
using System.Collections.ObjectModel;
using PropertyChanged;
using SupervisorApp.Types;
using Xamarin.Forms;

namespace SupervisorApp.Models.ViewModels
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	[AddINotifyPropertyChangedInterface]
	public class HousekeeperRoomsViewModel
	{
		public HousekeeperRoomsViewModel(HousekeeperRooms housekeeperRooms)
		{
			HousekeeperRooms = housekeeperRooms;
		}

		/// <summary>
		/// The unchanged server record, kept alongside the display properties copied from it.
		/// </summary>
		public readonly HousekeeperRooms HousekeeperRooms;

		public string Name { get; set; } = string.Empty;

		public StaffShiftStatus ShiftStatus { get; set; }
		public ObservableCollection<RoomViewModel> RoomViewModels { get; set; } = new ObservableCollection<RoomViewModel>();

		public HousekeepingHistoryStatus HouseKeepingHistoryStatus { get; set; }

		/// <summary>
		/// Complete and New both map to lime green, InProgress and OnHold to orange, and any other
		/// value to Transparent.
		/// </summary>
		public Color HousekeepingHistoryStatusColor
		{
			get
			{
				switch (HouseKeepingHistoryStatus)
				{
					case HousekeepingHistoryStatus.Complete:
						return Color.LimeGreen;
					case HousekeepingHistoryStatus.InProgress:
						return Color.Orange;
					case HousekeepingHistoryStatus.New:
						return Color.LimeGreen;
					case HousekeepingHistoryStatus.OnHold:
						return Color.Orange;
					default:
						return Color.Transparent;
				}
			}
		}
	}
}
