/*
 * Plain settings record holding a display name, a URL and a demo-mode flag.
 */
using Behaviors;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class GlobalSettings
	{
		public bool UsingDemo { get; set; }

		public string Name { get; set; } = string.Empty;
		public string Url { get; set; } = string.Empty;
	}
}
