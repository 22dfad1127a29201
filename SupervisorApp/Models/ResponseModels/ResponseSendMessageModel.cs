/*
 * Send-message response adding the integer message id to the common status fields.
 */
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models.ResponseModels
{
    [Preserve(AllMembers = true)]
    public class ResponseSendMessageModel : ResponseBaseModel
    {
        public int MessageId { get; set; }
    }
}
