/*
 * Login response carrying the signed-in staff member beside the common status fields.
 */
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models.ResponseModels
{
    [Preserve(AllMembers = true)]
    public class ResponseLoginHouseKeepStaff : ResponseBaseModel
    {
        public User Staff { get; set; }
    }
}
