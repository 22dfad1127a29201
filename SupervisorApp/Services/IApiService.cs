/*
 * Declares the server calls the app makes, each an awaitable method returning a task of its
 * response model, list or flag; BaseUrlAddress is the only member that is not a call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SupervisorApp.Localization;
using SupervisorApp.Models;
using SupervisorApp.Models.RequestModels;
using SupervisorApp.Models.ResponseModels;
using SupervisorApp.Types;

namespace SupervisorApp.Services
{
	public interface IApiService
	{
		string BaseUrlAddress { get; }

		Task<List<StaffUnreadMessageCount>> GetUnreadMessageCountRequestAsync();

		Task<ResponseGetHousekeeperRooms> GetHousekeeperRoomsRequestAsync(int hotelId);

		Task<List<Contact>> GetContactsRequestAsync(bool getStaff, bool getHousekeepStaff);

		Task<ResponseGetHouseKeepingService> GetServicesRequestAsync(int hotelId, Guid housekeepstaffauthcode);

		Task<ResponseBaseModel> ChangeMessageStatusRequestAsync(int messageId, StaffMessageStatus status);

		Task<ResponseSendMessageModel> SendMessageRequestAsync(StaffMessage staffMessage);

		/// <summary>
		/// A caller may pass null for FromStaffId or FromHousekeepStaffId, as both are nullable.
		/// </summary>
		Task<List<StaffMessage>> GetStaffMessagesAsync(int maxMessageCount, StaffMessageStatus status, bool IncludeOwn, int? FromStaffId, int? FromHousekeepStaffId);

		Task<ResponseLoginHouseKeepStaff> LoginRequestAsync(RequestLoginStaff requestLoginStaff, string url, LocalizedResources AppResources = default);

		/// <summary>
		/// When the caller leaves logInAgain out, it is true.
		/// </summary>
		Task<ResponseTimesheets> GetTimesheetsRequestAsync(int HotelID, LocalizedResources appResources, bool logInAgain = true);

		Task<ResponseGetCountries> GetCountriesRequestAsync();

		Task<bool> VerifyEndpointExistsRequestAsync(string endpoint);
	}
}
