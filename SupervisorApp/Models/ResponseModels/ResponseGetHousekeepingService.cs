/*
 * Housekeeping service response; unlike its siblings, the list has no initializer and stays null
 * until set.
 */
using System.Collections.Generic;

using Xamarin.Forms.Internals;

namespace SupervisorApp.Models.ResponseModels
{
    [Preserve(AllMembers = true)]
    public class ResponseGetHouseKeepingService : ResponseBaseModel
    {
		public List<HouseKeepingService> HouseKeepingServices { get; set; }
    }
}
