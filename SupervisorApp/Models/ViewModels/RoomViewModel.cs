/*
 * Wraps a Room with bindable fields for number, status, service, housekeeping status and cleaning
 * time, each raising a property-changed notification only on a real change. Two display strings
 * are derived, a room number cut to six characters and a cleaning-time text; the setters they
 * depend on also announce them so bindings refresh both. The constructor sets only Room, and the
 * other fields start at their defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SupervisorApp.Types;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models.ViewModels
{
    [Preserve(AllMembers = true)]
    public class RoomViewModel : INotifyPropertyChanged
    {
        const int _maxLength = 6;


        string roomNo = String.Empty;
        Room room;
        int? houseKeepingServiceId;
        RoomStatusType roomStatus;
        HousekeepingHistoryStatus? houseKeepingStatus;
        TimeSpan cleaningTime;

        public event PropertyChangedEventHandler PropertyChanged;

        public Room Room
        {
            get => room;

            set
            {
                // Uses object.Equals, so whether a new value counts as a change follows Room's own
                // equality.
                if (Equals(room, value))
                {
                    return;
                }

                room = value;
                OnPropertyChanged();
            }
        }

        public int? HouseKeepingServiceId
        {
            get => houseKeepingServiceId;

            set
            {
                // Nullable.Equals treats two nulls as equal, so clearing an already empty id
                // raises nothing.
                if (Nullable.Equals(houseKeepingServiceId, value))
                {
                    return;
                }

                houseKeepingServiceId = value;
                OnPropertyChanged();
            }
        }

        public string RoomNo
        {
            get => roomNo;

            set
            {

                if (String.Equals(roomNo, value, StringComparison.Ordinal))
                {
                    return;
                }

                roomNo = value;
                // Announces DisplayedRoomNumber too, since its text is derived from RoomNo.
                OnPropertyChanged(nameof(DisplayedRoomNumber));
                OnPropertyChanged();
            }
        }

        public RoomStatusType RoomStatus
        {
            get => roomStatus;

            set
            {
                if (roomStatus == value)
                {
                    return;
                }

                roomStatus = value;
                OnPropertyChanged();
            }
        }

        public HousekeepingHistoryStatus? HouseKeepingStatus
        {
            get => houseKeepingStatus;

            set
            {
                if (Nullable.Equals(houseKeepingStatus, value))
                {
                    return;
                }

                houseKeepingStatus = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan CleaningTime
        {
            get => cleaningTime;
            set
            {
                if (TimeSpan.Equals(cleaningTime, value))
                {
                    return;
                }

                cleaningTime = value;

                // Announces HumanizedCleaningTime as well, since it is computed from CleaningTime.
                OnPropertyChanged(nameof(HumanizedCleaningTime));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Any negative duration shows "Not started"; zero counts as started, and the "g" format
        /// prints e.g. 25 minutes as 0:25:00.
        /// </summary>
        public string HumanizedCleaningTime => CleaningTime.TotalMinutes < 0 ? "Not started" : CleaningTime.ToString("g");

        /// <summary>
        /// Numbers longer than six characters keep only the first six, e.g. "1234567A" shows
        /// "123456"; shorter ones pass unchanged.
        /// </summary>
        public string DisplayedRoomNumber => RoomNo.Length > _maxLength ? RoomNo.Substring(0, _maxLength) : RoomNo;

        public RoomViewModel(Room room)
        {
            Room = room;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
