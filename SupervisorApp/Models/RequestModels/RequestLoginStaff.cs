/*
 * Carries login credentials; both fields start as empty strings rather than null.
 */
using Behaviors;

namespace SupervisorApp.Models.RequestModels
{
    [Preserve(AllMembers = true)]
    public class RequestLoginStaff
    {
        public string Password { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
    }
}
