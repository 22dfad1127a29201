// Stand-in of the supervisor API server for local runs and tests: same paths, verbs and JSON
// shapes as the tablet app's ApiService expects, with seed data from seed.json (copied beside
// the built assembly). Messages and auth codes live in memory and start afresh on each Create.
// Listens on http://127.0.0.1:9100 and on each demo country's PortNo; one data set serves all.

using System.Text.Json;
using System.Text.Json.Serialization;

namespace SupervisorApi;

public static class SupervisorApiServer
{
	public const int MainPort = 9100;
	const string AuthHeader = "housekeepstaffauthcode";
	const string CallerKey = "caller";

	public static void Main(string[] args) => Create(args).Run();

	public static WebApplication Create(string[] args = null)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions
		{
			Args = args ?? [],
			ContentRootPath = AppContext.BaseDirectory
		});
		builder.Services.ConfigureHttpJsonOptions(options => Configure(options.SerializerOptions));

		var json = Configure(new JsonSerializerOptions());
		var store = new Store(JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), json));

		var app = builder.Build();
		app.Urls.Clear();
		foreach (int port in store.Seed.Countries.Select(c => c.PortNo).Prepend(MainPort).Distinct())
		{
			app.Urls.Add($"http://127.0.0.1:{port}");
		}

		// A base URL typed with a trailing slash gives paths like "//login/..."; fold them.
		app.Use((context, next) =>
		{
			string path = context.Request.Path.Value ?? "";
			while (path.Contains("//"))
			{
				path = path.Replace("//", "/");
			}
			context.Request.Path = path;
			return next(context);
		});
		app.UseRouting();

		// Open endpoints. Routes match with or without the trailing slash.
		// Both logins work alike: the account whose user name and password match gets a new auth code.
		IResult login(LoginRequest request, Func<LoginRequest, (Party party, object staff)?> find)
		{
			if (string.IsNullOrEmpty(request?.Username) || string.IsNullOrEmpty(request.Password))
			{
				return Results.Json(Failure("User name and password are required"));
			}
			var found = find(request);
			if (found == null)
			{
				return Results.Json(Failure("Incorrect user name or password"));
			}
			return Results.Json(new { Status = "SUCCESS", Message = "", Value = store.Issue(found.Value.party), Staff = found.Value.staff });
		}

		static bool matches(string appLogin, string password, LoginRequest request) =>
			string.Equals(appLogin, request.Username, StringComparison.OrdinalIgnoreCase) && password == request.Password;

		app.MapPost("login/housekeepstafflogin/", async Task<IResult> (HttpContext context) => login(await ReadBody<LoginRequest>(context, json), request =>
		{
			var account = store.Seed.HouseKeepStaff.FirstOrDefault(a => matches(a.AppLogin, a.Password, request));
			return account == null ? null : (new Party(false, account.HouseKeepStaffId), new { account.BranchNo, account.HouseKeepStaffId, account.IsExpert, account.AppLogin, account.Name });
		}));

		app.MapPost("login/stafflogin/", async Task<IResult> (HttpContext context) => login(await ReadBody<LoginRequest>(context, json), request =>
		{
			var account = store.Seed.Staff.FirstOrDefault(a => matches(a.AppLogin, a.Password, request));
			return account == null ? null : (new Party(true, account.StaffId), new { account.BranchNo, account.StaffId, account.AppLogin, account.Name, account.JobTitle });
		}));

		app.MapGet("account/getdemocountries/", () => Results.Json(new { Status = "SUCCESS", Message = "", CountriesList = store.Seed.Countries }));

		// Everything else needs a code issued by a login.
		var api = app.MapGroup("").AddEndpointFilter(async (filterContext, next) =>
		{
			var http = filterContext.HttpContext;
			var caller = Guid.TryParse(http.Request.Headers[AuthHeader].ToString(), out Guid code) ? store.CallerOf(code) : null;
			if (caller == null)
			{
				return Results.Unauthorized();
			}
			http.Items[CallerKey] = caller;
			return await next(filterContext);
		});

		api.MapGet("laundry/getservices/", (int hotelId) => Results.Json(new
		{
			Status = "SUCCESS",
			Message = "",
			HouseKeepingServices = store.Seed.Services.Where(s => s.HotelId == hotelId.ToString()).ToList()
		}));

		api.MapGet("supervisor/gethousekeeperrooms/", (int hotelId) => Results.Json(new
		{
			Status = "SUCCESS",
			Message = "",
			HousekeepersRooms = store.Seed.HouseKeepStaff
				.Where(h => h.ShiftStatus != null && h.BranchNo == hotelId)
				.Select(h => new
				{
					h.HouseKeepStaffId,
					h.Name,
					h.ShiftStatus,
					Rooms = store.Seed.Rooms.Where(r => r.HotelId == hotelId && r.HouseKeeping_StaffNo == h.HouseKeepStaffId).ToList()
				})
				.ToList()
		}));

		api.MapGet("timesheet/currenttimesheet/", (int hotelId) => Results.Json(new
		{
			Status = "SUCCESS",
			Message = "",
			Timesheets = store.Seed.Rooms.Where(r => r.HotelId == hotelId).ToList()
		}));

		api.MapGet("staffmessages/getmessagerecipients/", (HttpContext context, string staff, string housekeepStaff) =>
		{
			var caller = (Party)context.Items[CallerKey];
			var contacts = new List<object>();
			if (IsTrue(staff))
			{
				contacts.AddRange(store.Seed.Staff
					.Where(s => caller != new Party(true, s.StaffId))
					.Select(s => new { s.StaffId, s.Name, s.JobTitle, NotificationCount = store.UnreadCount(new Party(true, s.StaffId), caller) }));
			}
			if (IsTrue(housekeepStaff))
			{
				contacts.AddRange(store.Seed.HouseKeepStaff
					.Where(h => caller != new Party(false, h.HouseKeepStaffId))
					.Select(h => new { HousekeepStaffId = h.HouseKeepStaffId, h.Name, h.JobTitle, NotificationCount = store.UnreadCount(new Party(false, h.HouseKeepStaffId), caller) }));
			}
			return Results.Json(contacts);
		});

		api.MapGet("staffmessages/getmessages/", (HttpContext context, int? maxMessageCount, string status, string includeOwn, int? fromStaffId, int? fromHousekeepStaffId) =>
		{
			var caller = (Party)context.Items[CallerKey];
			Party contact = fromStaffId != null ? new Party(true, fromStaffId.Value)
				: fromHousekeepStaffId != null ? new Party(false, fromHousekeepStaffId.Value)
				: null;
			bool onlyUnread = TryParseEnum(status, out StaffMessageStatus parsed) && parsed == StaffMessageStatus.Unread;
			return Results.Json(store.Conversation(caller, contact, onlyUnread, !onlyUnread && IsTrue(includeOwn), maxMessageCount ?? 0));
		});

		api.MapPost("staffmessages/postmessage/", async (HttpContext context) =>
		{
			var caller = (Party)context.Items[CallerKey];
			var message = await ReadBody<StaffMessage>(context, json);
			if (message == null)
			{
				return Results.Json(Failure("The message could not be read"));
			}
			if (string.IsNullOrWhiteSpace(message.Text))
			{
				return Results.Json(Failure("The message text is empty"));
			}
			Party recipient = message.ToStaffId != null ? new Party(true, message.ToStaffId.Value)
				: message.ToHouseKeepStaffId != null ? new Party(false, message.ToHouseKeepStaffId.Value)
				: null;
			if (recipient == null || store.NameOf(recipient) == null)
			{
				return Results.Json(Failure("Unknown recipient"));
			}
			int id = store.Post(caller, recipient, message);
			return Results.Json(new { Status = "SUCCESS", Message = "", MessageId = id });
		});

		api.MapGet("staffmessages/updatestatus/", (int messageId, string status) =>
		{
			if (!TryParseEnum(status, out StaffMessageStatus parsed))
			{
				return Results.Json(Failure("Unknown status"));
			}
			return store.SetStatus(messageId, parsed)
				? Results.Json(new { Status = "SUCCESS", Message = "" })
				: Results.Json(Failure("Unknown message"));
		});

		api.MapGet("staffmessages/getunreadmessagecount/", (HttpContext context) => Results.Json(store.UnreadCounts((Party)context.Items[CallerKey])));

		return app;
	}

	static JsonSerializerOptions Configure(JsonSerializerOptions options)
	{
		options.PropertyNamingPolicy = null;
		options.PropertyNameCaseInsensitive = true;
		options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
		options.Converters.Add(new JsonStringEnumConverter());
		return options;
	}

	// RestSharp may send the JSON as text/plain or with no type at all, so read the raw text.
	static async Task<T> ReadBody<T>(HttpContext context, JsonSerializerOptions json) where T : class
	{
		using var reader = new StreamReader(context.Request.Body);
		string text = await reader.ReadToEndAsync();
		try
		{
			return string.IsNullOrWhiteSpace(text) ? null : JsonSerializer.Deserialize<T>(text, json);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Failure(string message) => new { Status = "FAILURE", Message = message };

	static bool IsTrue(string value) => bool.TryParse(value, out bool result) && result;

	static bool TryParseEnum<T>(string value, out T result) where T : struct, Enum
		=> Enum.TryParse(value, true, out result) && Enum.IsDefined(result);
}

// Sender or recipient: a staff member (StaffId) or a housekeeping staff member (HouseKeepStaffId).
record Party(bool IsStaff, int Id)
{
	public static Party From(StaffMessage m) => m.FromStaffId != null ? new Party(true, m.FromStaffId.Value) : new Party(false, m.FromHouseKeepStaffId ?? 0);
	public static Party To(StaffMessage m) => m.ToStaffId != null ? new Party(true, m.ToStaffId.Value) : new Party(false, m.ToHouseKeepStaffId ?? 0);
}

class Store
{
	readonly object _gate = new();
	readonly Dictionary<Guid, Party> _sessions = [];
	readonly List<StaffMessage> _messages;
	int _lastId;

	public Seed Seed { get; }

	public Store(Seed seed)
	{
		Seed = seed;
		_messages = [.. seed.Messages];
		foreach (var message in _messages)
		{
			message.FromStaffName ??= NameOf(Party.From(message));
			message.ToStaffName ??= NameOf(Party.To(message));
			message.Subject ??= "";
			message.ToComputerName ??= "";
		}
		_lastId = _messages.Select(m => m.MessageId).DefaultIfEmpty().Max();
		foreach (var filler in seed.FillerConversations)
		{
			var staff = new Party(true, filler.StaffId);
			var housekeep = new Party(false, filler.HouseKeepStaffId);
			for (int i = 0; i < filler.Count; i++)
			{
				// Even lines come from the staff member, odd lines are the replies.
				var (from, to) = i % 2 == 0 ? (staff, housekeep) : (housekeep, staff);
				_messages.Add(NewMessage(++_lastId, from, to, filler.Texts[i % filler.Texts.Count], StaffMessagePriority.Normal,
					StaffMessageStatus.Read, filler.Start.AddMinutes(i * filler.StepMinutes)));
			}
		}
	}

	public Guid Issue(Party party)
	{
		lock (_gate)
		{
			var code = Guid.NewGuid();
			_sessions[code] = party;
			return code;
		}
	}

	public Party CallerOf(Guid code)
	{
		lock (_gate)
		{
			return _sessions.GetValueOrDefault(code);
		}
	}

	public string NameOf(Party party) => party.IsStaff
		? Seed.Staff.FirstOrDefault(s => s.StaffId == party.Id)?.Name
		: Seed.HouseKeepStaff.FirstOrDefault(h => h.HouseKeepStaffId == party.Id)?.Name;

	public int UnreadCount(Party from, Party to)
	{
		lock (_gate)
		{
			return _messages.Count(m => Party.From(m) == from && Party.To(m) == to && m.MessageStatus == StaffMessageStatus.Unread);
		}
	}

	public List<object> UnreadCounts(Party caller)
	{
		lock (_gate)
		{
			return _messages
				.Where(m => Party.To(m) == caller && m.MessageStatus == StaffMessageStatus.Unread)
				.GroupBy(m => (m.FromStaffId, m.FromHouseKeepStaffId, m.MessagePriority))
				.Select(g => (object)new
				{
					g.Key.FromStaffId,
					g.Key.FromHouseKeepStaffId,
					g.First().FromStaffName,
					g.Key.MessagePriority,
					UnreadCount = g.Count()
				})
				.ToList();
		}
	}

	// Incoming messages from the contact (any contact when null), plus the caller's own to it;
	// the newest maxCount of them (all when maxCount is 0 or less).
	public List<StaffMessage> Conversation(Party caller, Party contact, bool onlyUnread, bool includeOwn, int maxCount)
	{
		lock (_gate)
		{
			var found = _messages.Where(m =>
				(Party.To(m) == caller && (contact == null || Party.From(m) == contact)
					&& (!onlyUnread || m.MessageStatus == StaffMessageStatus.Unread))
				|| (includeOwn && Party.From(m) == caller && (contact == null || Party.To(m) == contact)))
				.OrderByDescending(m => m.MessageDate)
				.ThenByDescending(m => m.MessageId);
			return [.. maxCount > 0 ? found.Take(maxCount) : found];
		}
	}

	public int Post(Party from, Party to, StaffMessage posted)
	{
		var now = DateTime.Now;
		var date = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Unspecified);
		lock (_gate)
		{
			var message = NewMessage(++_lastId, from, to, posted.Text, posted.MessagePriority ?? StaffMessagePriority.Normal, StaffMessageStatus.Unread, date);
			message.Subject = posted.Subject ?? "";
			_messages.Add(message);
			return message.MessageId;
		}
	}

	public bool SetStatus(int messageId, StaffMessageStatus status)
	{
		lock (_gate)
		{
			var message = _messages.FirstOrDefault(m => m.MessageId == messageId);
			if (message == null)
			{
				return false;
			}
			message.MessageStatus = status;
			return true;
		}
	}

	StaffMessage NewMessage(int id, Party from, Party to, string text, StaffMessagePriority priority, StaffMessageStatus status, DateTime date) => new()
	{
		MessageId = id,
		FromStaffId = from.IsStaff ? from.Id : null,
		FromHouseKeepStaffId = from.IsStaff ? null : from.Id,
		ToStaffId = to.IsStaff ? to.Id : null,
		ToHouseKeepStaffId = to.IsStaff ? null : to.Id,
		FromStaffName = NameOf(from),
		ToStaffName = NameOf(to),
		Text = text,
		Subject = "",
		ToComputerName = "",
		MessagePriority = priority,
		MessageStatus = status,
		MessageDate = date
	};
}

// Enums: same member order as the app's, which sends them as numbers.
enum RoomStatusType { Vacant, DueIn, Occupied, DueOut, Unavailable }
enum HousekeepingHistoryStatus { New, InProgress, OnHold, Complete }
enum StaffMessagePriority { Trivial, Low, Normal, High, Urgent }
enum StaffMessageStatus { Unread, Read, Archived }
enum StaffShiftStatus { StartDay, TakingABreak, EndDay }

class LoginRequest
{
	public string Username { get; set; }
	public string Password { get; set; }
}

class Seed
{
	public List<HouseKeepStaffAccount> HouseKeepStaff { get; set; } = [];
	public List<StaffAccount> Staff { get; set; } = [];
	public List<Country> Countries { get; set; } = [];
	public List<HouseKeepingService> Services { get; set; } = [];
	public List<Room> Rooms { get; set; } = [];
	public List<StaffMessage> Messages { get; set; } = [];
	public List<FillerConversation> FillerConversations { get; set; } = [];
}

class HouseKeepStaffAccount
{
	public int HouseKeepStaffId { get; set; }
	public string AppLogin { get; set; }
	public string Password { get; set; }
	public string Name { get; set; }
	public string JobTitle { get; set; }
	public int BranchNo { get; set; }
	public bool IsExpert { get; set; }
	public StaffShiftStatus? ShiftStatus { get; set; } // set for housekeepers only
}

class StaffAccount
{
	public int StaffId { get; set; }
	public string AppLogin { get; set; }
	public string Password { get; set; }
	public string Name { get; set; }
	public string JobTitle { get; set; }
	public int BranchNo { get; set; }
}

// Count messages between one staff member and one housekeeping staff member, alternating
// sender (staff first), Start and then every StepMinutes, cycling through Texts; all read.
class FillerConversation
{
	public int StaffId { get; set; }
	public int HouseKeepStaffId { get; set; }
	public int Count { get; set; }
	public DateTime Start { get; set; }
	public int StepMinutes { get; set; }
	public List<string> Texts { get; set; } = [];
}

class Country
{
	public string Name { get; set; }
	public int PortNo { get; set; }
}

class HouseKeepingService
{
	public int ServiceId { get; set; }
	public string Description { get; set; }
	public string HotelId { get; set; }
	public string ServiceColor { get; set; }
	public bool IsImageTip { get; set; }
}

class Room
{
	public int Id { get; set; }
	public int MaxAdults { get; set; }
	public string RoomNo { get; set; }
	public string RoomName { get; set; }
	public int HotelId { get; set; }
	public int RoomType { get; set; }
	public string RoomTypeName { get; set; }
	public RoomStatusType RoomStatus { get; set; }
	public List<int> Attributes { get; set; } = [];
	public bool CountRequired { get; set; }
	public bool ExpiryRequired { get; set; }
	public int? HouseKeeping_StaffNo { get; set; }
	public int Status { get; set; }
	public HousekeepingHistoryStatus? HouseKeepingStatus { get; set; }
	public TimeSpan? CleaningTime { get; set; }
	public int? HouseKeepingServiceId { get; set; }
}

class StaffMessage
{
	public int MessageId { get; set; }
	public int? FromStaffId { get; set; }
	public int? FromHouseKeepStaffId { get; set; }
	public int? ToStaffId { get; set; }
	public int? ToHouseKeepStaffId { get; set; }
	public string FromStaffName { get; set; }
	public string ToStaffName { get; set; }
	public string ToComputerName { get; set; }
	public string Subject { get; set; }
	public string Text { get; set; }
	public DateTime MessageDate { get; set; }
	public StaffMessagePriority? MessagePriority { get; set; }
	public StaffMessageStatus? MessageStatus { get; set; }
}
