/*
 * Data record for a housekeeping service whose colour is stored as a hex string and exposed
 * through a parsed Xamarin.Forms Color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class HouseKeepingService
	{
		public bool IsImageTip { get; set; }

		public Color ServiceColorParsed
		{
			get
			{
				// An empty or null colour string yields Transparent instead of being parsed.
				if (!string.IsNullOrEmpty(ServiceColor))
				{
					return Color.FromHex(ServiceColor);
				}

				return Color.Transparent;
			}
		}

		public int ServiceId { get; set; }

		public string Description { get; set; } = string.Empty;
		public string HotelId { get; set; } = string.Empty;
		public string ServiceColor { get; set; } = string.Empty;
	}
}
