using Polly;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using SupervisorApp.Localization;
using SupervisorApp.Models.RequestModels;
using SupervisorApp.Models.ResponseModels;
using SupervisorApp.Types;
using SupervisorApp.Models;
using Rg.Plugins.Popup.Pages;
using SupervisorApp.Helpers;
using Settings = SupervisorApp.Helpers.Settings;
using System;
using RestSharp;
using Newtonsoft.Json;

namespace SupervisorApp.Services
{
	public class ApiService : IApiService
    {
		readonly ISecureStorage _secureStorage;
		readonly IUserDialogs _userDialogs;
		RestClient RestClient { get; } = new RestClient();

		public ApiService(IUserDialogs userDialogs, ISecureStorage secureStorage)
		{
			_userDialogs = userDialogs;
			_secureStorage = secureStorage;
		}

		public async Task<List<StaffUnreadMessageCount>> GetUnreadMessageCountRequestAsync()
		{
			var parameterDictionary = new Dictionary<string, string>();
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await Policy.Handle<Exception>().WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)), (exception, timeSpan) => { }).ExecuteAsync(async () => await executeRestRequestAsync<object>(CurrentUrl, "staffmessages/getunreadmessagecount/", Method.Get, (int)TimeSpan.FromSeconds(15).TotalMilliseconds, parameterDictionary, headerDictionary, default).ConfigureAwait(false)).ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<List<StaffUnreadMessageCount>>(response.Content);
			}
			throw response.ErrorException;
		}

		public async Task<ResponseGetHousekeeperRooms> GetHousekeeperRoomsRequestAsync(int hotelId)
		{
			var parameterDictionary = new Dictionary<string, string>
			{
				{"hotelId", hotelId.ToString() }
			};
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await Policy.Handle<Exception>().WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)), (exception, timeSpan) => { }).ExecuteAsync(async () => await executeRestRequestAsync<object>(CurrentUrl, "supervisor/gethousekeeperrooms/", Method.Get, (int)TimeSpan.FromSeconds(30).TotalMilliseconds, parameterDictionary, headerDictionary, default).ConfigureAwait(false)).ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<ResponseGetHousekeeperRooms>(response.Content);
			}
			throw response.ErrorException;
		}

		public async Task<List<Contact>> GetContactsRequestAsync(bool getStaff, bool getHousekeepStaff)
		{
			var parameterDictionary = new Dictionary<string, string>
			{
				{"Staff", getStaff.ToString() },
				{"HousekeepStaff", getHousekeepStaff.ToString() }
			};
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(500), (exception, timeSpan) => { })
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						CurrentUrl,
						"staffmessages/getmessagerecipients/",
						Method.Get,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						default(object/*not required*/))
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<List<Contact>>(response.Content);
			}
			_userDialogs.Toast(response.StatusDescription ?? response.ErrorMessage);
			throw response.ErrorException;
		}

		public string BaseUrlAddress => "http://supervisor-api.example:9100";

		public async Task<ResponseGetHouseKeepingService> GetServicesRequestAsync(int hotelId, Guid housekeepstaffauthcode)
		{
			var parameterDictionary = new Dictionary<string, string>
			{
				{"hotelId", hotelId.ToString() }
			};
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", housekeepstaffauthcode.ToString() }
			};
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(500), (exception, timeSpan) => { })
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						CurrentUrl,
						"laundry/getservices/",
						Method.Get,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						default(object/*not required*/))
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<ResponseGetHouseKeepingService>(response.Content);
			}
			_userDialogs.Toast(response.StatusDescription ?? response.ErrorMessage);
			throw response.ErrorException;
		}

		string CurrentUrl => Settings.GlobalSettings.Url;

		public async Task<ResponseBaseModel> ChangeMessageStatusRequestAsync(int messageId, StaffMessageStatus status)
		{
			var parameterDictionary = new Dictionary<string, string>
			{
				{"MessageId", messageId.ToString() },
				{"Status", status.ToString() }
			};
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(500), (exception, timeSpan) => { })
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						CurrentUrl,
						"staffmessages/updatestatus/",
						Method.Get,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						default(object/*not required*/))
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<ResponseBaseModel>(response.Content);
			}
			_userDialogs.Toast(response.StatusDescription ?? response.ErrorMessage);
			throw response.ErrorException;
		}

		public async Task<ResponseSendMessageModel> SendMessageRequestAsync(StaffMessage staffMessage)
		{
			var parameterDictionary = new Dictionary<string, string>();
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(500), (exception, timeSpan) => { })
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						CurrentUrl,
						"staffmessages/postmessage/",
						Method.Post,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						staffMessage)
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<ResponseSendMessageModel>(response.Content);
			}
			_userDialogs.Toast(response.StatusDescription ?? response.ErrorMessage);
			throw response.ErrorException;
		}

		public async Task<List<StaffMessage>> GetStaffMessagesAsync(int maxMessageCount, StaffMessageStatus status, bool IncludeOwn, int? FromStaffId, int? FromHousekeepStaffId)
		{
			var parameterDictionary = new Dictionary<string, string>
			{
				{"MaxMessageCount", maxMessageCount.ToString() },
				{"Status", status.ToString() },
				{"IncludeOwn", IncludeOwn.ToString() }
			};
			if (FromStaffId != null)
				parameterDictionary.Add("FromStaffId", FromStaffId.Value.ToString());
			if (FromHousekeepStaffId != null)
				parameterDictionary.Add("FromHousekeepStaffId", FromHousekeepStaffId.Value.ToString());

			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(500), (exception, timeSpan) => { })
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						CurrentUrl,
						"staffmessages/getmessages/",
						Method.Get,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						default(object/*not required*/))
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<List<StaffMessage>>(response.Content);
			}
			throw response.ErrorException;
		}

		public async Task<ResponseLoginHouseKeepStaff> LoginRequestAsync(RequestLoginStaff requestLoginStaff, string url, LocalizedResources AppResources = default)
		{
			var parameterDictionary = new Dictionary<string, string>();
			var headerDictionary = new Dictionary<string, string>();
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(3, _ => TimeSpan.FromMilliseconds(500), (exception, timeSpan) => { })
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						url,
						"login/housekeepstafflogin/",
						Method.Post,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						requestLoginStaff)
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				var loginResponse = JsonConvert.DeserializeObject<ResponseLoginHouseKeepStaff>(response.Content);
				if (loginResponse.Success)
				{
					loginResponse.Staff.Value = loginResponse.Value;
				}
				return loginResponse;
			}
			if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
			{
				_userDialogs.Toast(AppResources?["ServerNotExistMessage"]);
			}
			else
			{
				_userDialogs.Toast(response.StatusDescription ?? response.ErrorMessage);
			}
			throw response.ErrorException;
		}

		public async Task<ResponseTimesheets> GetTimesheetsRequestAsync(int HotelID, LocalizedResources appResources, bool logInAgain = true)
		{
			var parameterDictionary = new Dictionary<string, string>
			{
				{ "HotelID", HotelID.ToString()}
			};
			var headerDictionary = new Dictionary<string, string>
			{
				{"housekeepstaffauthcode", Settings.CurrentHouseKeepingStaff.Value.ToString() }
			};
			var response = await executeRestRequestAsync(
						CurrentUrl,
						"timesheet/currenttimesheet/",
						Method.Get,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						default(object)).ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<ResponseTimesheets>(response.Content);
			}
			else if (response.StatusCode == HttpStatusCode.Unauthorized && logInAgain)
			{
				var password = await _secureStorage.GetAsync("password").ConfigureAwait(false);
				var username = await _secureStorage.GetAsync("username").ConfigureAwait(false);
				var responseLoginHouseKeepStaff = await Policy<ResponseLoginHouseKeepStaff>.Handle<Exception>()
					.FallbackAsync(
						fallbackAction: async cancellationToken => default,
						onFallbackAsync: async result =>
						{
							ConsoleHelper.WriteLine(result.Exception, ConsoleColor.Red);
						})
					.ExecuteAsync(async () =>
						await LoginRequestAsync(new RequestLoginStaff
						{
							Password = password,
							Username = username
						}, CurrentUrl).ConfigureAwait(false)).ConfigureAwait(false);
				if (responseLoginHouseKeepStaff?.Success == true)
				{
					Settings.CurrentHouseKeepingStaff = responseLoginHouseKeepStaff.Staff;
					return await GetTimesheetsRequestAsync(HotelID, appResources, false).ConfigureAwait(false);
				}
			}
			else if (response.ResponseStatus == ResponseStatus.None)
			{
				_userDialogs.Toast(appResources["ConnectionFailedMessage"]);
			}
			throw response.ErrorException;
		}


		public async Task<ResponseGetCountries> GetCountriesRequestAsync()
		{
			var parameterDictionary = new Dictionary<string, string>();
			var headerDictionary = new Dictionary<string, string>();
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(2, _ => TimeSpan.FromSeconds(3))
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						BaseUrlAddress,
						"account/getdemocountries/",
						Method.Get,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						default(object/*not required*/))
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			if (response.IsSuccessful)
			{
				return JsonConvert.DeserializeObject<ResponseGetCountries>(response.Content);
			}
			_userDialogs.Toast(response.StatusDescription);
			throw response.ErrorException;
		}

		public async Task<bool> VerifyEndpointExistsRequestAsync(string endpoint)
		{
			var parameterDictionary = new Dictionary<string, string>();
			var headerDictionary = new Dictionary<string, string>();
			var response = await Policy.Handle<Exception>()
				.WaitAndRetryAsync(2, _ => TimeSpan.FromSeconds(3))
				.ExecuteAsync(async () =>
					await executeRestRequestAsync(
						endpoint,
						"login/stafflogin",
						Method.Post,
						(int)TimeSpan.FromSeconds(15).TotalMilliseconds,
						parameterDictionary,
						headerDictionary,
						new RequestLoginStaff
						{
							Password = string.Empty,
							Username = string.Empty
						})
						.ConfigureAwait(false))
						.ConfigureAwait(false);
			return response.IsSuccessful;
		}

		Task<RestResponse> executeRestRequestAsync<T>(string baseUrl, string apiEndpoint, Method methodType, int timeout, Dictionary<string, string> parameterDictionary, Dictionary<string, string> headerDictionary, T content)
		{
			var request = new RestRequest($"{baseUrl}/{apiEndpoint}", methodType)
			{
				Timeout = timeout
			};
			request.AddHeader("Accept", "application/json");
			foreach (var header in headerDictionary)
			{
				request.AddHeader(header.Key, header.Value);
			}
			foreach (var parameter in parameterDictionary)
			{
				request.AddParameter(parameter.Key, parameter.Value);
			}
			if (!Equals(content, default(T)))
				request.AddParameter("application/json", JsonConvert.SerializeObject(content), ParameterType.RequestBody);
			return RestClient.ExecuteAsync(request);
		}
	}
}
