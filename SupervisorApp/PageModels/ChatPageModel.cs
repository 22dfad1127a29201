/*
 * Drives the chat screen: a contact list built from the saved contacts, and a message thread for
 * whichever contact is selected. Selecting a contact loads its latest 40 messages through the API
 * service. While the page is visible, a 10-second timer appends newly arrived unread messages, and
 * an application-wide poll event refreshes each contact's unread badge. Rows scrolling into view
 * mark incoming unread messages as read, and when the top row appears an older page of history is
 * pulled in. Every API call is wrapped in a Polly fallback that logs the exception and yields
 * null, so each caller treats null as a failed request.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Polly;
using RestSharp;
using SupervisorApp.CustomViews;
using SupervisorApp.Extensions;
using SupervisorApp.Helpers;
using SupervisorApp.Models;
using SupervisorApp.Models.ResponseModels;
using SupervisorApp.Models.ViewModels;
using SupervisorApp.Pages;
using SupervisorApp.Resources;
using SupervisorApp.Services;
using SupervisorApp.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace SupervisorApp.PageModels
{
    /// <summary>
    /// Commands and properties are reached through XAML bindings by name, so this attribute keeps
    /// the linker from removing any of them.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ChatPageModel : CustomBasePageModel
    {
        #region Backing Fields

        /// <summary>
        /// Source of all message traffic here: loading a thread, paging older history, polling
        /// unread messages, sending, and changing a message's status.
        /// </summary>
        private readonly IApiService _apiService;

        /// <summary>
        /// Shows the short toasts used for failed sends, missing contact selection and lost
        /// connection.
        /// </summary>
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Total unread chat messages across all contacts. It stays null until the first
        /// application poll arrives and is decremented locally when a message is confirmed as read.
        /// </summary>
        private int? chatSumCounter = null;

        private ToolbarItem cleanTimeToolbarItem = new ToolbarItem(string.Empty, string.Empty, () => { });

        private string cleanToolbarItem = string.Empty;

        private ObservableCollection<ContactViewModel> contacts = new ObservableCollection<ContactViewModel>();

        private object contactsSelectedItem;

        private string emptyListMessage = string.Empty;

        /// <summary>
        /// Page-local poll: every 10 seconds while the page is visible it fetches new unread
        /// messages for the selected contact. It is started in ViewIsAppearing and stopped in
        /// ViewIsDisappearing.
        /// </summary>
        private Timer getMessagesTimer = new Timer()
        {
            Interval = TimeSpan.FromSeconds(10).TotalMilliseconds
        };

        private bool hasPendingData;

        private int hoursCleanTime;

        private bool isContactChangedRefreshing;

        private bool isMessagesCollectionViewRefreshing;

        private bool isSyncing;

        private bool isSyncLabelVisible;

        private ObservableRangeCollection<Message> messages = new ObservableRangeCollection<Message>();

        /// <summary>
        /// Paging factor for older history: a history request asks for 40 times this value. It is
        /// reset to 2 on each contact change and raised by one each time a page of older messages
        /// actually adds rows.
        /// </summary>
        private int messagesMultiplier = 2;

        private int minsCleanTime;

        private string outGoingText = string.Empty;

        private string searchQueryText = string.Empty;

        private int secsCleanTime;

        /// <summary>
        /// The contact whose thread is in Messages. It is null until a contact is tapped, and the
        /// send, poll and paging paths all need it.
        /// </summary>
        private ContactViewModel selectedContactViewModel;

        private string sendMessageText = string.Empty;

        /// <summary>
        /// Debounce token for the search box; each text change swaps in a new source and cancels
        /// the old one.
        /// </summary>
        private CancellationTokenSource _throttleCts = new CancellationTokenSource();

        private int unreadMessageCount;

        /// <summary>
        /// Set while a mark-as-read request is under way, and cleared once a contact load or poll
        /// recomputes UnreadMessageCount.
        /// </summary>
        private bool willUpdateUnreadMessageCount;
        #endregion Backing Fields

        #region Constructors

        /// <summary>
        /// Dependencies are injected here; loading waits for Init and ViewIsAppearing.
        /// </summary>
        public ChatPageModel(IApiService apiService, IUserDialogs userDialogs)
        {
            _apiService = apiService;
            _userDialogs = userDialogs;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets the chat sum counter
        /// </summary>
        public int? ChatSumCounter
        {
            get => chatSumCounter;
            set
            {
                // Each setter returns early on an unchanged value, so bindings are notified only
                // on real changes; the same pattern repeats in the properties below.
                if (chatSumCounter == value)
                    return;

                chatSumCounter = value;
                RaisePropertyChanged(nameof(ChatSumCounter));
            }
        }
        /// <summary>
        /// Gets or sets the clean time toolbar item.
        /// </summary>
        public ToolbarItem CleanTimeToolbarItem
        {
            get => cleanTimeToolbarItem;
            set
            {
                if (Equals(cleanTimeToolbarItem, value))
                    return;

                cleanTimeToolbarItem = value;
                RaisePropertyChanged(nameof(CleanTimeToolbarItem));
            }
        }
        /// <summary>
        /// Gets or sets the clean toolbar item.
        /// </summary>
        public string CleanToolbarItem
        {
            get => cleanToolbarItem;
            set
            {
                if (string.Equals(cleanToolbarItem, value, StringComparison.Ordinal))
                    return;

                cleanToolbarItem = value;
                RaisePropertyChanged(nameof(CleanToolbarItem));
            }
        }
        /// <summary>
        /// Gets or sets the staff view models source.
        /// </summary>
        public ObservableCollection<ContactViewModel> Contacts
        {
            get => contacts;
            set
            {
                if (Equals(contacts, value))
                    return;

                contacts = value;
                RaisePropertyChanged(nameof(Contacts));
            }
        }
        /// <summary>
        /// Gets or sets the contacts selected item.
        /// </summary>
        public object ContactsSelectedItem
        {
            get => contactsSelectedItem;
            set
            {
                if (Equals(contactsSelectedItem, value))
                    return;

                contactsSelectedItem = value;
                RaisePropertyChanged(nameof(ContactsSelectedItem));
            }
        }
        /// <summary>
        /// Gets the display options popup page command.
        /// </summary>
        public Command DisplayOptionsPopupPageCommand
        {
            // Opens the options popup with this page model as its init data; a new command is
            // built each time the property is read.
            get => new Command(async () => await CoreMethods.PushPopupPageModel<OptionsPopupPageModel>(this, true).ConfigureAwait(true));
        }
        /// <summary>
        /// Gets or sets the empty list message.
        /// </summary>
        public string EmptyListMessage
        {
            get => emptyListMessage;
            set
            {
                if (string.Equals(emptyListMessage, value, StringComparison.Ordinal))
                    return;

                emptyListMessage = value;
                RaisePropertyChanged(nameof(EmptyListMessage));
            }
        }
        /// <summary>
        /// Gets or sets the get message timer.
        /// </summary>
        public Timer GetMessagesTimer
        {
            get => getMessagesTimer;
            set
            {
                if (Equals(getMessagesTimer, value))
                    return;

                getMessagesTimer = value;
                RaisePropertyChanged(nameof(GetMessagesTimer));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance has pending data.
        /// </summary>
        public bool HasPendingData
        {
            get => hasPendingData;
            set
            {
                if (hasPendingData == value)
                    return;

                hasPendingData = value;
                RaisePropertyChanged(nameof(HasPendingData));
            }
        }
        /// <summary>
        /// Gets or sets the hours clean time.
        /// </summary>
        public int HoursCleanTime
        {
            get => hoursCleanTime;
            set
            {
                if (hoursCleanTime == value)
                    return;

                hoursCleanTime = value;
                RaisePropertyChanged(nameof(HoursCleanTime));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether user selected another to message.
        /// </summary>
        public bool IsContactChangedRefreshing
        {
            get => isContactChangedRefreshing;
            set
            {
                if (isContactChangedRefreshing == value)
                    return;

                isContactChangedRefreshing = value;
                RaisePropertyChanged(nameof(IsContactChangedRefreshing));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is messages collection view refreshing.
        /// </summary>
        public bool IsMessagesCollectionViewRefreshing
        {
            get => isMessagesCollectionViewRefreshing;
            set
            {
                if (isMessagesCollectionViewRefreshing == value)
                    return;

                isMessagesCollectionViewRefreshing = value;
                RaisePropertyChanged(nameof(IsMessagesCollectionViewRefreshing));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is synchronizing.
        /// </summary>
        public bool IsSyncing
        {
            get => isSyncing;
            set
            {
                if (isSyncing == value)
                    return;

                isSyncing = value;
                RaisePropertyChanged(nameof(IsSyncing));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is synchronize label visible.
        /// </summary>
        public bool IsSyncLabelVisible
        {
            get => isSyncLabelVisible;
            set
            {
                if (isSyncLabelVisible == value)
                    return;

                isSyncLabelVisible = value;
                RaisePropertyChanged(nameof(IsSyncLabelVisible));
            }
        }
        public Command LogoutCommand
        {
            get => new Command(() =>
            {
                Logout();
            });
        }
        /// <summary>
        ///  Gets or sets the message staff view models.
        /// </summary>

        public ObservableRangeCollection<Message> Messages
        {
            get => messages;
            set
            {
                if (Equals(messages, value))
                    return;

                messages = value;
                // Replacing the collection also re-raises ScrollToRecentMessage, so views bound to
                // that command pick up a fresh instance along with the new list.
                RaisePropertyChanged(nameof(ScrollToRecentMessage));
                RaisePropertyChanged(nameof(Messages));
            }
        }
        /// <summary>
        /// Gets or sets the messages multiplier.
        /// </summary>
        public int MessagesMultiplier
        {
            get => messagesMultiplier;
            set
            {
                if (messagesMultiplier == value)
                    return;

                messagesMultiplier = value;
                RaisePropertyChanged(nameof(MessagesMultiplier));
            }
        }
        public Command<bool> MessagesRefreshView
        {
            // The parameter shadows the field of the same name. Only a false argument acts,
            // turning off the messages refresh indicator; a true argument leaves it unchanged.
            get => new Command<bool>(isContactChangedRefreshing =>
            {
                if (!isContactChangedRefreshing)
                {
                    IsMessagesCollectionViewRefreshing = false;
                }
            });
        }
        /// <summary>
        /// Gets or sets the minutes clean time.
        /// </summary>
        public int MinsCleanTime
        {
            get => minsCleanTime;
            set
            {
                if (minsCleanTime == value)
                    return;

                minsCleanTime = value;
                RaisePropertyChanged(nameof(MinsCleanTime));
            }
        }
        /// <summary>
        /// Gets or sets the out going text.
        /// </summary>
        public string OutGoingText
        {
            get => outGoingText;
            set
            {
                if (string.Equals(outGoingText, value, StringComparison.Ordinal))
                    return;

                outGoingText = value;
                RaisePropertyChanged(nameof(OutGoingText));
            }
        }
        public Command RowItemAppearedCommand
        {
            get => new Command<ItemVisibilityEventArgs>(async (itemVisibilityEventArgs) =>
            {
                // A negative index or no selected contact means there is no thread to act on.
                if (itemVisibilityEventArgs.ItemIndex >= 0 && SelectedContactViewModel != null)
                {
                    Message message = Messages[itemVisibilityEventArgs.ItemIndex];

                    if (message != null)
                    {

                        // A status-change request goes out only for incoming messages that are
                        // still unread and not already confirmed by an earlier row appearance.
                        if (message.IsIncoming &&
                            message.StaffMessageStatus == StaffMessageStatus.Unread &&
                            !MarkedAsRead.Contains(message))
                        {
                            WillUpdateUnreadMessageCount = true;
                            // On any exception the fallback logs it and yields null. Null matches
                            // neither branch below, so nothing changes and no toast appears.
                            ResponseBaseModel responseBaseModel = await Policy<ResponseBaseModel>.Handle<Exception>().FallbackAsync(async cancellationToken =>
                            {
                                return default;
                            }, async exception =>
                            {
                                ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
                            }).ExecuteAsync(async () => await _apiService.ChangeMessageStatusRequestAsync(message.MessageId, StaffMessageStatus.Read).ConfigureAwait(false)).ConfigureAwait(true);

                            // Local state follows only a confirmed change: the message flips to
                            // Read and is recorded in MarkedAsRead, and the contact badge and the
                            // overall sum each drop by one.
                            if (responseBaseModel?.Success == true)
                            {
                                message.StaffMessageStatus = StaffMessageStatus.Read;
                                MarkedAsRead.Add(message);
                                SelectedContactViewModel.NotificationCount -= 1;
                                ChatSumCounter -= 1;
                            }
                            else if (responseBaseModel != null)
                            {
                                // A non-null reply without success shows the server's own message.
                                _userDialogs.Toast(responseBaseModel?.Message);
                            }
                        }

                        // The first row appearing means the user has reached the top of the loaded
                        // history, which triggers loading an older page.
                        if (Messages.FirstOrDefault() == message)
                        {
                            // Asks for 40 × MessagesMultiplier messages, sorts them oldest first
                            // and keeps the first 40, that is, the oldest 40 of the batch. With
                            // the multiplier at 2 and a full reply of 80, the 40 oldest are kept;
                            // a null reply becomes an empty list.
                            IEnumerable<Message> itemsToInsert = ((await Policy<List<StaffMessage>>.Handle<Exception>().FallbackAsync(async cancellationToken =>
                            {
                                return default;
                            }, async e =>
                            {
                                ConsoleHelper.WriteLine(e.Exception, ConsoleColor.Red);
                            }).ExecuteAsync(async () => await _apiService.GetStaffMessagesAsync(40 * MessagesMultiplier, StaffMessageStatus.Read, true, SelectedContactViewModel.StaffId, SelectedContactViewModel.HouseKeepStaffId).ConfigureAwait(false)).ConfigureAwait(true)) ?? new List<StaffMessage>()).OrderBy((staffMessage) => staffMessage.MessageDate).Take(40).Select(oldMessage =>
                             new Message
                             {
                                 ContentText = oldMessage.Text.CompactWhitespacesAndNewLines(),
                                 IsIncoming = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId != oldMessage.FromHouseKeepStaffId,
                                 FromWhoText = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId == oldMessage.FromHouseKeepStaffId ? "Me" : oldMessage.FromStaffName,
                                 MessageDateTime = oldMessage.MessageDate,
                                 MessageId = oldMessage.MessageId,
                                 StaffMessageStatus = oldMessage.MessageStatus.GetValueOrDefault(),
                                 StaffMessagePriority = oldMessage.MessagePriority ?? StaffMessagePriority.Normal
                             });

                            // IDs already on screen are excluded, so overlapping batches do not
                            // create duplicate rows.
                            HashSet<int> excludedIDs = new HashSet<int>(Messages.Select(p => p.MessageId));

                            IEnumerable<Message> newItems = from p in itemsToInsert where !excludedIDs.Contains(p.MessageId) select p;

                            // Only a batch that adds something raises the multiplier, so the next
                            // request reaches further back; an empty or fully overlapping batch
                            // leaves it unchanged.
                            if (newItems.Any())
                            {
                                MessagesMultiplier++;
                                // Inserting at index 0 shifts the view, so it is scrolled back,
                                // without animation, to the row that was last before the insert.
                                // With no rows yet nothing is inserted, even though the multiplier
                                // has grown.
                                if (Messages.Any())
                                {
                                    Message lastMessage = Messages[Messages.Count - 1];
                                    Messages.InsertRange(0, newItems);
                                    (CurrentPage as ChatPage).MessageCollectionView.ScrollTo(lastMessage, null, ScrollToPosition.Start, false);
                                }
                            }

                            // The count is rebuilt from the loaded rows rather than adjusted, so
                            // it reflects any status flip made above.
                            UnreadMessageCount = Messages.Count(visibleMessage => visibleMessage.IsIncoming && visibleMessage.StaffMessageStatus == StaffMessageStatus.Unread);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Gets the scroll to recent message command.
        /// </summary>
        public Command ScrollToRecentMessage
        {
            get => new Command(() =>
            {
                // _canClick is shared with SendMessageCommand, so this command does nothing while
                // a send is in progress.
                if (_canClick && Messages.Any())
                {
                    _canClick = false;
                    // The target row is captured now, while the scroll itself is queued on the
                    // main thread.
                    Message message = Messages[Messages.Count - 1];

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        (CurrentPage as ChatPage).MessageCollectionView.ScrollTo(message, null, ScrollToPosition.Start);
                    });

                    _canClick = true;
                }
            });
        }
        /// <summary>
        /// Gets or sets the search query text.
        /// </summary>
        public string SearchQueryText
        {
            get => searchQueryText;
            set
            {
                if (string.Equals(searchQueryText, value, StringComparison.Ordinal))
                    return;

                searchQueryText = value;
                RaisePropertyChanged(nameof(SearchQueryText));
            }
        }
        /// <summary>
        /// Gets or sets the seconds clean time.
        /// </summary>
        public int SecsCleanTime
        {
            get => secsCleanTime;
            set
            {
                if (secsCleanTime == value)
                    return;

                secsCleanTime = value;
                RaisePropertyChanged(nameof(SecsCleanTime));
            }
        }
        /// <summary>
        ///  Gets or sets the chat recipient selected.
        /// </summary>

        public ContactViewModel SelectedContactViewModel
        {
            get => selectedContactViewModel;
            set
            {
                if (Equals(selectedContactViewModel, value))
                    return;

                selectedContactViewModel = value;
                RaisePropertyChanged(nameof(SelectedContactViewModel));
            }
        }
        /// <summary>
        /// Gets the send message command.
        /// </summary>
        public Command SendMessageCommand
        {
            get => new Command(async () =>
            {
                // Without a selected contact nothing is sent, and a toast asks the user to pick
                // one.
                if (SelectedContactViewModel != null)
                {
                    // _canClick blocks a second send while this one awaits the server, and it is
                    // set back after either outcome.
                    if (_canClick)
                    {
                        _canClick = false;
                        // Sending requires full internet access; any other network state only
                        // shows the connection-failed toast.
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            // Whitespace and newlines are compacted before sending, so the request
                            // and the local row carry the same text.
                            OutGoingText = OutGoingText.CompactWhitespacesAndNewLines();

                            // The request names both recipient IDs of the selected contact and the
                            // current staff member as sender. A thrown exception yields null,
                            // which is handled as a failure below.
                            ResponseSendMessageModel responseSendMessageModel = await Policy<ResponseSendMessageModel>.Handle<Exception>().FallbackAsync(async cancellationToken =>
                            {
                                return default;
                            }, async exception =>
                            {
                                ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
                            }).ExecuteAsync(async () => await _apiService.SendMessageRequestAsync(new StaffMessage
                            {
                                ToStaffId = SelectedContactViewModel.StaffId,
                                ToHouseKeepStaffId = SelectedContactViewModel.HouseKeepStaffId,
                                Text = OutGoingText,
                                MessagePriority = StaffMessagePriority.Normal,
                                FromHouseKeepStaffId = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId
                            }).ConfigureAwait(false)).ConfigureAwait(true);

                            // The local row has no MessageId until the server supplies one on
                            // success.
                            Message outGoingMessage = new Message
                            {
                                ContentText = OutGoingText.CompactWhitespacesAndNewLines(),
                                IsIncoming = false,
                                MessageDateTime = DateTime.Now,
                                FromWhoText = AppResources["MeText"],
                                StaffMessagePriority = StaffMessagePriority.Normal
                            };

                            // The outgoing message is shown before the result is checked, so it
                            // appears immediately. It is removed again if the server replies with
                            // a failure or the request fails.
                            Messages.Add(outGoingMessage);

                            if (responseSendMessageModel?.Success == true)
                            {
                                // Storing the server ID lets the poll and the history paging
                                // recognise this row and skip it as a duplicate.
                                outGoingMessage.MessageId = responseSendMessageModel.MessageId;
                                if (Messages.Count >= 1)
                                {
                                    Message messageToScrollTo = Messages[Messages.Count - 1];
                                    (CurrentPage as ChatPage).MessageCollectionView.ScrollTo(messageToScrollTo, null, ScrollToPosition.Start, false);
                                }
                                else
                                {
                                    EmptyListMessage = AppResources["EmptyMessagesListMessage"];
                                }

                                // The input is cleared only on success, so a failed send keeps the
                                // text for another try.
                                OutGoingText = string.Empty;
                            }
                            else
                            {
                                Messages.Remove(outGoingMessage);
                                // Shows the server's message if there is one; a null reply falls
                                // back to the generic error text.
                                _userDialogs.Toast(responseSendMessageModel?.Message ?? AppResources["GenericErrorMessage"]);
                            }
                        }
                        else
                        {
                            _userDialogs.Toast(AppResources["ConnectionFailedMessage"]);
                        }

                        _canClick = true;
                    }
                }
                else
                {
                    _userDialogs.Toast(AppResources["SelectContactMessage"]);
                }
            });
        }

        /// <summary>
        /// Gets or sets the send message text reloads upon selection.
        /// </summary>

        public string SendMessageText
        {
            get => sendMessageText;
            set
            {
                if (string.Equals(sendMessageText, value, StringComparison.Ordinal))
                    return;

                sendMessageText = value;
                RaisePropertyChanged(nameof(SendMessageText));
            }
        }
        public Command TextChangedCommand
        {
            get => new Command<TextChangedEventArgs>(async (TextChangedEventArgs textChangedEventArgs) =>
            {
                // Exchange installs the new source and returns the previous one, which is then
                // cancelled, ending any earlier delay still waiting.
                Interlocked.Exchange(ref _throttleCts, new CancellationTokenSource()).Cancel();

                // A cancelled delay throws OperationCanceledException, which is caught below and
                // ignored, so superseded keystrokes end quietly.
                try
                {
                    // The search runs only after 1.5 seconds without another change. For example,
                    // typing three letters 0.5 s apart runs one search, 1.5 s after the last
                    // letter.
                    await Task.Delay((int)TimeSpan.FromSeconds(1.5).TotalMilliseconds, _throttleCts.Token).ConfigureAwait(false);

                    searchContactViewModels(textChangedEventArgs.NewTextValue);
                }
                catch (OperationCanceledException)
                {
                }
            });
        }
        /// <summary>
        /// Gets or sets the unread message count.
        /// </summary>
        public int UnreadMessageCount
        {
            get => unreadMessageCount;
            set
            {
                if (unreadMessageCount == value)
                    return;

                unreadMessageCount = value;
                RaisePropertyChanged(nameof(UnreadMessageCount));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance will update unread message count.
        /// </summary>
        public bool WillUpdateUnreadMessageCount
        {
            get => willUpdateUnreadMessageCount;
            set
            {
                if (willUpdateUnreadMessageCount == value)
                    return;

                willUpdateUnreadMessageCount = value;
                RaisePropertyChanged(nameof(WillUpdateUnreadMessageCount));
            }
        }
        #endregion Properties

        #region Fields

        /// <summary>
        /// Default back handling pops this page model off the navigation stack. It is a public
        /// field, so it can be replaced.
        /// </summary>
        public Action<ChatPageModel> BackButtonAction = async (messagingPageModel) =>
        {
            await messagingPageModel.CoreMethods.PopPageModel(false, true).ConfigureAwait(false);
        };

        /// <summary>
        /// Messages already confirmed as read on the server; RowItemAppearedCommand checks this
        /// list before each request so a confirmed message is not sent again.
        /// </summary>
        public List<Message> MarkedAsRead = new List<Message>();

        /// <summary>
        /// Shared re-entry guard for the send and scroll commands.
        /// </summary>
        private bool _canClick = true;
        #endregion Fields

        #region Methods

        /// <summary>
        /// This is async void because it overrides the base Init. Nothing in it awaits, so it runs
        /// to completion at once, leaving an empty thread and the select-a-contact prompt.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            SendMessageText = AppResources["SelectContactMessage"];
            EmptyListMessage = AppResources["SelectContactMessage"];

            Messages = new ObservableRangeCollection<Message>();

            // Only contacts with a StaffId are listed. Each view model gets its own tap command,
            // which routes to selectContactAsync.
            Contacts = new ObservableCollection<ContactViewModel>(Settings.Contacts.Where(staff => staff.StaffId.HasValue).Select(staff => new ContactViewModel(staff)
            {
                OnContactTappedCommand = new Command<ContactViewModel>(async (contactViewModel) =>
                {
                    await selectContactAsync(contactViewModel).ConfigureAwait(true);
                })
            }).ToList());
        }
        /// <summary>
        /// Handler for the application's unread-count poll: it stores the overall sum, then copies
        /// each changed per-staff count onto the matching contact. The lookup returns only a
        /// contact whose count differs, so unchanged counts do not mark an update.
        /// </summary>
        public void messageTimerElapsed(object sender, PollTotalMessagesCountTimerElapsedEventArgs e)
        {
            ChatSumCounter = e.UnreadChatMessagesSum;
            bool update = false;
            if (e.StaffUnreadMessageCounts != null)
            {
                foreach (StaffUnreadMessageCount staffUnreadMessageCount in e.StaffUnreadMessageCounts)
                {
                    ContactViewModel contactViewModel = Contacts.FirstOrDefault(contact => contact.StaffId == staffUnreadMessageCount.FromStaffId && contact.NotificationCount != staffUnreadMessageCount.UnreadCount);

                    if (contactViewModel != null)
                    {
                        contactViewModel.NotificationCount = staffUnreadMessageCount.UnreadCount;
                        update = true;
                    }
                }
                if (update)
                {
                    // Re-sorting rebuilds the collection with the most unread first, but only when
                    // no search text is set, so an active search keeps its name order.
                    if (string.IsNullOrWhiteSpace(SearchQueryText) || string.IsNullOrEmpty(SearchQueryText))
                    {
                        Contacts = new ObservableCollection<ContactViewModel>(Contacts.OrderByDescending(contact => contact.NotificationCount));
                    }
                }
            }
        }
        /// <summary>
        /// Selects a contact from an ID that may be either a housekeeping staff ID or a staff ID.
        /// Both lookups run. If each finds a different contact, the staff-ID match is selected last
        /// and wins; if both find the same contact, it is loaded once, because selectContactAsync
        /// ignores the contact already selected.
        /// </summary>
        public async Task SelectContactAsync(int? contactId)
        {
            if (contactId.HasValue)
            {
                ContactViewModel contactViewModel = Contacts?.FirstOrDefault(vm => vm.HouseKeepStaffId != null && vm.HouseKeepStaffId.Value == contactId.Value);
                if (contactViewModel != null)
                {
                    await selectContactAsync(contactViewModel).ConfigureAwait(true);
                }
                ContactViewModel staffContactViewModel = Contacts?.FirstOrDefault(vm => vm.StaffId != null && vm.StaffId.Value == contactId.Value);
                if (staffContactViewModel != null)
                {
                    await selectContactAsync(staffContactViewModel).ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Sets the application poll interval to 90 seconds, subscribes the page's handlers,
        /// triggers an immediate global check and thread load, then starts the 10-second page
        /// timer.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            UnreadMessageCount = 0;
            App.GetMessagesTimer.Interval = TimeSpan.FromSeconds(90).TotalMilliseconds;
            // Handlers are added here and removed in ViewIsDisappearing as a pair. Without the
            // removal, each return to the page would add another subscription, and the handlers
            // would run once per appearance.
            GetMessagesTimer.Elapsed += timerGetMessages_Elapsed;
            App.PollTotalMessagesCountTimerElapsed += messageTimerElapsed;
            App.CheckGlobalMessages();
            getMessagesforContact();
            GetMessagesTimer.Start();
        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // The application poll interval is set to 90 seconds here as well. The handlers are
            // detached before the page timer is stopped and closed.
            App.GetMessagesTimer.Interval = TimeSpan.FromSeconds(90).TotalMilliseconds;
            GetMessagesTimer.Elapsed -= timerGetMessages_Elapsed;
            App.PollTotalMessagesCountTimerElapsed -= messageTimerElapsed;
            GetMessagesTimer.Stop();
            GetMessagesTimer.Close();
        }
        /// <summary>
        /// Poll step: fetches up to 40 unread messages for the selected contact and appends, oldest
        /// first, those whose MessageId is not already shown, then recounts the unread incoming
        /// rows. Nothing happens without a selected contact; a failed request leaves the list as it
        /// is but still recounts.
        /// </summary>
        private async Task checkGetMessagesForContactAsync()
        {
            if (SelectedContactViewModel != null)
            {
                List<StaffMessage> unreadMessages = await Policy<List<StaffMessage>>.Handle<Exception>().FallbackAsync(async cancellationToken =>
                {
                    return default;
                }, async exception =>
                {
                    ConsoleHelper.WriteLine(exception.Exception, ConsoleColor.Red);
                }).ExecuteAsync(async () => await _apiService.GetStaffMessagesAsync(40, StaffMessageStatus.Unread, false, SelectedContactViewModel.StaffId, SelectedContactViewModel.HouseKeepStaffId).ConfigureAwait(true)).ConfigureAwait(true);

                if (unreadMessages != null && unreadMessages.Any())
                {
                    foreach (StaffMessage unreadMessage in unreadMessages.OrderBy(unreadMsg => unreadMsg.MessageDate))
                    {
                        // The ID check keeps rows already loaded, including sent messages that
                        // received their server ID, from appearing twice.
                        if (!Messages.Any(message => message.MessageId == unreadMessage.MessageId))
                        {
                            Messages.Add(new Message
                            {
                                ContentText = unreadMessage.Text.CompactWhitespacesAndNewLines(),
                                IsIncoming = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId != unreadMessage.FromHouseKeepStaffId,
                                FromWhoText = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId == unreadMessage.FromHouseKeepStaffId ? AppResources["MeText"] : unreadMessage.FromStaffName,
                                MessageDateTime = unreadMessage.MessageDate,
                                MessageId = unreadMessage.MessageId,
                                StaffMessageStatus = unreadMessage.MessageStatus.GetValueOrDefault(),
                                StaffMessagePriority = unreadMessage.MessagePriority ?? StaffMessagePriority.Normal
                            });
                        }
                    }
                }
                UnreadMessageCount = Messages.Count(message => message.IsIncoming && message.StaffMessageStatus == StaffMessageStatus.Unread);
                // The pending mark-as-read flag is cleared because the count above was rebuilt
                // from the rows.
                WillUpdateUnreadMessageCount = false;
            }
        }
        /// <summary>
        /// Advances an hours, minutes and seconds counter by one second, with carry. From 0:59:59 a
        /// tick gives seconds 60, which carries to minutes 60 and seconds 0, which in turn carries
        /// to hours 1 and minutes 0.
        /// </summary>
        private void cleanTime_ToolbarItemExpired(object sender, ElapsedEventArgs e)
        {
            SecsCleanTime++;
            if (SecsCleanTime == 60)
            {
                MinsCleanTime++;
                SecsCleanTime = 0;
            }

            if (MinsCleanTime == 60)
            {
                HoursCleanTime++;
                MinsCleanTime = 0;
            }
        }
        /// <summary>
        /// Fetches new messages unless the device reports no network at all. The work is posted to
        /// the main thread because a System.Timers.Timer raises Elapsed on a thread-pool thread,
        /// and Messages is bound to the view.
        /// </summary>
        private void getMessagesforContact()
        {

            if (Connectivity.NetworkAccess != NetworkAccess.None)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The check runs through a Polly bulkhead with one execution slot and no
                    // queue.
                    await Policy.BulkheadAsync(1, 0).ExecuteAsync(checkGetMessagesForContactAsync).ConfigureAwait(false);
                });
            }
            else
            {
                // Without a network the thread only shows the connection-failed message; the rows
                // already loaded are not cleared.
                EmptyListMessage = AppResources["ConnectionFailedMessage"];
            }
        }
        /// <summary>
        /// Reorders, never filters. With no query, contacts are sorted by unread count, highest
        /// first. With a query, those whose name starts with it, ignoring case, move to the top.
        /// OrderByDescending is stable, so for the query "an" the list Anna, Bob, Andy becomes
        /// Anna, Andy, Bob.
        /// </summary>
        private void searchContactViewModels(string queryText)
        {
            if (string.IsNullOrWhiteSpace(queryText) || string.IsNullOrEmpty(queryText))
            {
                Contacts = new ObservableCollection<ContactViewModel>(Contacts.OrderByDescending(contact => contact.NotificationCount));
            }
            else
            {
                Contacts = new ObservableCollection<ContactViewModel>(Contacts.OrderByDescending(recipient => recipient.ContactName.StartsWith(queryText, StringComparison.InvariantCultureIgnoreCase)));
            }
            // The selected item is replaced by an empty string after each reorder.
            ContactsSelectedItem = string.Empty;
        }
        /// <summary>
        /// Loads the thread for a tapped contact. A null contact or the one already selected is
        /// ignored, so repeated taps do not reload.
        /// </summary>
        private async Task selectContactAsync(ContactViewModel tappedContactViewModel)
        {
            if (tappedContactViewModel != null && !ReferenceEquals(SelectedContactViewModel, tappedContactViewModel))
            {
                EmptyListMessage = string.Empty;
                // Both refresh flags are raised for the load and lowered at the end, whatever the
                // outcome.
                IsMessagesCollectionViewRefreshing = IsContactChangedRefreshing = true;
                // Paging of older history restarts from the base factor for the new contact.
                MessagesMultiplier = 2;

                if (SelectedContactViewModel != null)
                {
                    SelectedContactViewModel.IsSelectedContact = false;
                }

                SelectedContactViewModel = tappedContactViewModel;
                SelectedContactViewModel.IsSelectedContact = true;

                // The old thread is cleared before the await, so the previous contact's rows are
                // not shown while the new ones load.
                Messages.Clear();

                SendMessageText = $"{AppResources["MessageText"]} {SelectedContactViewModel.ContactName}";

                // Requests 40 messages with status Read and flag true, the same request shape the
                // history paging uses with a larger count. Null means the request failed.
                List<StaffMessage> unreadMessages = await Policy<List<StaffMessage>>.Handle<Exception>().FallbackAsync(async cancellationToken =>
                {
                    return default;
                }, async e =>
                {
                    ConsoleHelper.WriteLine(e.Exception, ConsoleColor.Red);
                }).ExecuteAsync(async () => await _apiService.GetStaffMessagesAsync(40, StaffMessageStatus.Read, true, SelectedContactViewModel.StaffId, SelectedContactViewModel.HouseKeepStaffId).ConfigureAwait(false)).ConfigureAwait(true);

                if (unreadMessages != null)
                {
                    IEnumerable<Message> MessageStaffViewModels = unreadMessages.OrderBy((staffMessage) => staffMessage.MessageDate).Select(staffMessage =>
                        new Message
                        {
                            ContentText = staffMessage.Text.CompactWhitespacesAndNewLines(),
                            IsIncoming = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId != staffMessage.FromHouseKeepStaffId,
                            FromWhoText = Settings.CurrentHouseKeepingStaff.HouseKeepStaffId == staffMessage.FromHouseKeepStaffId ? AppResources["MeText"] : staffMessage.FromStaffName,
                            MessageDateTime = staffMessage.MessageDate,
                            MessageId = staffMessage.MessageId,
                            StaffMessageStatus = staffMessage.MessageStatus.GetValueOrDefault(),
                            StaffMessagePriority = staffMessage.MessagePriority ?? StaffMessagePriority.Normal
                        });

                    // A new collection is assigned rather than filled, which raises change
                    // notifications for both Messages and ScrollToRecentMessage.
                    Messages = new ObservableRangeCollection<Message>(MessageStaffViewModels);

                    // Scrolls to the newest row without animation; an empty thread instead shows a
                    // start-messaging prompt naming the contact.
                    if (Messages.Count >= 1)
                    {
                        Message messageToScrollTo = Messages[Messages.Count - 1];
                        (CurrentPage as ChatPage).MessageCollectionView.ScrollTo(messageToScrollTo, null, ScrollToPosition.Start, false);

                    }
                    else
                    {
                        EmptyListMessage = $"{AppResources["StartMessagingText"]} {SelectedContactViewModel.ContactName}";
                    }
                    WillUpdateUnreadMessageCount = false;
                   
                    UnreadMessageCount = Messages.Count(message => message.IsIncoming && message.StaffMessageStatus == StaffMessageStatus.Unread);
                }
                else
                {
                    // A failed request leaves the thread empty and shows an error message instead.
                    EmptyListMessage = AppResources["UnableToGetMessagesText"];
                }

                IsContactChangedRefreshing = IsMessagesCollectionViewRefreshing = false;
            }
        }
        /// <summary>
        /// Runs on each 10-second tick of the page timer.
        /// </summary>
        private void timerGetMessages_Elapsed(object sender, ElapsedEventArgs e)
        {
            getMessagesforContact();
        }
        #endregion Methods
    }
}
