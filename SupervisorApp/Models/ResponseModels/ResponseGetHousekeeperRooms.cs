/*
 * Housekeeper-rooms response; the list is a public field that starts empty.
 */
using System.Collections.Generic;

namespace SupervisorApp.Models.ResponseModels
{
    public class ResponseGetHousekeeperRooms : ResponseBaseModel
    {
        public List<HousekeeperRooms> HousekeepersRooms = new List<HousekeeperRooms>();
	}
}
