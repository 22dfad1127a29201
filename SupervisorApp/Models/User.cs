/*
 * Logged-in user profile that extends the base response model with branch, housekeeper ID, expert
 * flag, login name and preferred culture.
 */
using System.Globalization;
using SupervisorApp.Models.ResponseModels;
using Xamarin.Forms.Internals;

namespace SupervisorApp.Models
{
	[Preserve(AllMembers = true)]
	public class User : ResponseBaseModel
	{
		public int BranchNo { get; set; }
		public int HouseKeepStaffId { get; set; }
		public bool IsExpert { get; set; }

		public string AppLogin { get; set; } = string.Empty;

		/// <summary>
		/// Starts as the neutral English culture until assigned.
		/// </summary>
		public CultureInfo PreferredCultureInfo { get; set; } = new CultureInfo("en");
	}
}
