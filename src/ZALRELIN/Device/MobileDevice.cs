/*
 * Defines the device layer's shared vocabulary: immutable event-argument classes for app
 * notifications, data item commits and changes, battery reports, incoming calls, paged sync reads
 * and SMS, plus the delegates that carry several of them. It also defines value and flag enums for
 * capabilities, item states and record kinds, and the resource interfaces. Most resource
 * interfaces repeat one shape: an item interface, a list over ICollection with Add, Find, Remove
 * and an indexer plus the sync interfaces, and a manager that exposes that list. Many enums give
 * several names to one value, so Enum.ToString or parsing may produce any of the aliases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace ZALRELIN.Device
{
	#region Event Defines
	/// <summary>
	/// Carries one app notification. The constructor copies every argument and the setters are
	/// private, so the values cannot change after construction. The constructor's textlines
	/// argument is what MultiText returns.
	/// </summary>
	public class AppMessageNotifyEventArgs : EventArgs
	{
		/// <summary>
		/// The parameter order differs from the property order. The four text arguments are all
		/// strings, so swapping two of them still compiles; check argument positions at each call
		/// site.
		/// </summary>
		public AppMessageNotifyEventArgs(string packageName, string title, string text, string tickerText, string summaryText, string textlines, DateTime time)
		{
			PackageName = packageName;
			Title = title;
			Text = text;
			TickerText = tickerText;
			SummaryText = summaryText;
			MultiText = textlines;
			Time = time;
		}
		public string TickerText { get; private set; }
		public string Title { get; private set; }
		public string Text { get; private set; }
		public string PackageName { get; private set; }
		public DateTime Time { get; private set; }
		public string SummaryText { get; private set; }
		public string MultiText { get; private set; }
	}
	/// <summary>
	/// Pairs an item with the state it was committed in. DataItemState is a Flags enum, so
	/// ItemState may hold one state or a bitwise combination.
	/// </summary>
	public class DataItemCommitEventArgs : EventArgs
	{
		private IDataItem item;
		private DataItemState state;
		/// <summary>
		/// Stores both references as given, with no null check, so DataItem can be null if a caller
		/// passes null.
		/// </summary>
		public DataItemCommitEventArgs(IDataItem item, DataItemState state)
		{
			this.item = item;
			this.state = state;
		}
		public IDataItem DataItem { get { return item; } }
		public DataItemState ItemState { get { return state; } }
	}
	/// <summary>
	/// Reports an action on an item. The constructor takes the item first and the action second.
	/// </summary>
	public class DataItemChangeEventArgs : EventArgs
	{
		private DataItemAction action;
		private IDataItem row;
		/// <summary>
		/// The action is a Flags value. For example, Change | Commit is 0x02 | 0x08 = 0x0A, so
		/// handlers should test bits rather than compare for equality.
		/// </summary>
		public DataItemChangeEventArgs(IDataItem row, DataItemAction action)
		{
			this.row = row;
			this.action = action;
		}
		public DataItemAction Action { get { return action; } }
		public IDataItem DataItem { get { return row; } }
	}
	/// <summary>
	/// Bundles the kind of battery notification with the charge status and level at that moment.
	/// BatteryLevel is stored exactly as passed, with no range check.
	/// </summary>
	public class BatteryNotifyEventArgs : EventArgs
	{
		private BatteryNotifyType notifyType;
		private BatteryStatus batteryStatus;
		private int batteryLevel;
		public BatteryNotifyEventArgs(BatteryNotifyType notifyType, BatteryStatus batteryStatus, int batteryLevel)
		{
			this.notifyType = notifyType;
			this.batteryStatus = batteryStatus;
			this.batteryLevel = batteryLevel;
		}
		public BatteryNotifyType NotifyType { get { return notifyType; } }
		public BatteryStatus BatteryStatus { get { return batteryStatus; } }
		public int BatteryLevel { get { return batteryLevel; } }
	}
	/// <summary>
	/// Describes an incoming-call event by number, display name and action.
	/// </summary>
	public class CallInEventArgs : EventArgs
	{
		private string number;
		private string name;
		private CallAction callAction;
		/// <summary>
		/// callAction arrives as an int and is cast to CallAction without validation: 0 becomes
		/// CallIn, 1 Hangup and 2 Answering. Any other number becomes an unnamed enum value rather
		/// than an exception.
		/// </summary>
		public CallInEventArgs(string number, string name, int callAction)
		{
			this.number = number;
			this.name = name;
			this.callAction = (CallAction)callAction;
		}
		public string Number { get { return number; } }
		public string Name { get { return name; } }
		public CallAction CallAction { get { return callAction; } }
	}
	/// <summary>
	/// Reports one page of a paged read. All counts come from the caller, and nothing here checks
	/// that total, pageSize and pageCount agree.
	/// </summary>
	public class SyncPageReadEventArgs : EventArgs
	{
		private int pageIndex;
		private int pageCount;
		private int pageSize;
		private int total;
		/// <summary>
		/// Untyped collection whose element type depends on which list produced the page. Handlers
		/// must cast each element.
		/// </summary>
		private ICollection items;

		/// <summary>
		/// Page indexes are zero-based. For example, with total 45 and pageSize 20 the caller
		/// passes pageCount 3. Page 0 is the first page, and index 2 satisfies pageIndex &gt;=
		/// pageCount - 1, so it is the last. When pageCount is 0, page 0 counts as both first and
		/// last.
		/// </summary>
		public SyncPageReadEventArgs(int pageIndex, int pageCount, int pageSize, int total, ICollection items)
		{
			this.pageIndex = pageIndex;
			this.pageCount = pageCount;
			this.pageSize = pageSize;
			this.total = total;
			this.items = items;
		}
		/// <summary>
		/// 数据项所占的总页数
		/// </summary>
		public int PageCount { get { return pageCount; } }
		/// <summary>
		/// 当前索引页
		/// </summary>
		public int PageIndex { get { return pageIndex; } }
		/// <summary>
		/// 每页数据项个数
		/// </summary>
		public int PageSize { get { return pageSize; } }
		/// <summary>
		/// 数据项的总个数
		/// </summary>
		public int Total { get { return total; } }
		/// <summary>
		/// 是否为第一页
		/// </summary>
		public bool IsFirstPage { get { return pageIndex == 0; } }
		/// <summary>
		/// 是否为最后一页
		/// </summary>
		public bool IsLastPage { get { return pageCount == 0 || pageIndex >= (pageCount - 1); } }

		/// <summary>
		/// 同步读取返回的数据项
		/// </summary>
		public ICollection Items { get { return items; } }
	}
	/// <summary>
	/// Carries an SMS notification: the thread and the message item, plus number, name and text as
	/// plain strings, so handlers can read them without touching the item objects.
	/// </summary>
	public class SmsNotificationEventArgs : EventArgs
	{
		private ISmsThread thread;
		private ISmsItem smsItem;
		private string number;
		private string name;
		private string message;
		/// <summary>
		/// Records which way the message went, exposed as Direction.
		/// </summary>
		private SmsDirection dir;
		public SmsNotificationEventArgs(ISmsThread thread, ISmsItem smsItem, string number, string name, string message, SmsDirection dir)
		{
			this.thread = thread;
			this.smsItem = smsItem;
			this.number = number;
			this.name = name;
			this.message = message;
			this.dir = dir;
		}
		public ISmsThread Thread { get { return thread; } }
		public ISmsItem SmsItem { get { return smsItem; } }
		public string Number { get { return number; } }
		public string Name { get { return name; } }
		public string Message { get { return message; } }
		public SmsDirection Direction { get { return dir; } }
	}
	#endregion
	#region Event Delegates
	/// <summary>
	/// These handlers follow the (sender, e) pattern. IAndroidAppManager.AppMessageNotify below is
	/// declared with the first one.
	/// </summary>
	public delegate void AppMessageNotifyEventHandler(object sender, AppMessageNotifyEventArgs e);
	public delegate void DataItemCommitEventHandler(object sender, DataItemCommitEventArgs e);
	public delegate void DataItemChangeEventHandler(object sender, DataItemChangeEventArgs e);
	public delegate void BatteryNotifyEventHandler(object sender, BatteryNotifyEventArgs e);
	public delegate void CallInEventHandler(object sender, CallInEventArgs e);
	#endregion
	#region Enumerates
	/// <summary>
	/// Members take implicit values 0 to 4 in declaration order, so inserting or reordering members
	/// changes any numbers already stored.
	/// </summary>
	[Obfuscation(Exclude = false, ApplyToMembers = true)]
	public enum AccountKind
	{
		[Obfuscation]
		Unknown,
		[Obfuscation]
		Local,
		[Obfuscation]
		Cloud,
		[Obfuscation]
		SIM,
		[Obfuscation]
		iTunes,
	}
	/// <summary>
	/// Gives one bit to each weekday, from Sunday = 1 up to Saturday = 64, so any set of days fits
	/// in seven bits. Weekdays is 2+4+8+16+32 = 62 and Weekends is 1+64 = 65.
	/// </summary>
	[Flags]
	public enum AlarmRepeats
	{
		/// <summary>
		/// Nerver is 0 and means no repeat. Because it has no bits, (value &amp; Nerver) is always
		/// 0 and HasFlag(Nerver) is always true; test value == Nerver instead.
		/// </summary>
		Nerver = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
		/// <summary>
		/// 0x7F is 127, the sum of all seven day bits, so Weekdays | Weekends equals Everyday.
		/// </summary>
		Everyday = 0x7F,
		Weekdays = Monday | Tuesday | Wednesday | Thursday | Friday,
		Weekends = Sunday | Saturday,
		/// <summary>
		/// Default is Nerver (0), as Default is 0 in the other option flags here
		/// (AppInstallOptions, AppUninstallOptions); loaded alarms carry no repeat days.
		/// </summary>
		Default = Nerver,
	};
	/// <summary>
	/// Attribute bits run from 0x02 to 0x100, and 0x01 has no name. An app with no attributes set
	/// is None (0).
	/// </summary>
	[Flags]
	public enum AppAttributes
	{
		[Obfuscation]
		None = 0x00,
		[Obfuscation]
		IsSystem = 0x02,
		[Obfuscation]
		IsDaemon = 0x04,
		[Obfuscation]
		IsRunning = 0x08,
		[Obfuscation]
		CanntMove = 0x10,
		[Obfuscation]
		IsBoot = 0x20,
		[Obfuscation]
		IsUser = 0x40,
		[Obfuscation]
		IsIllegal = 0x80,
		[Obfuscation]
		Encrypt = 0x100,
	}
	/// <summary>
	/// A plain value rather than flags. Unknown is -1, so default(AppInstallMedia) is Auto (0), not
	/// Unknown. IAndroidDeviceAppItem.MovePlace takes a member of this enum as its destination.
	/// </summary>
	public enum AppInstallMedia
	{
		Unknown = -1,
		Auto = 0,
		Memory = 1,
		SD = 2,
	}
	/// <summary>
	/// 应用安装选项
	/// </summary>
	[Flags]
	public enum AppInstallOptions
	{
		/// <summary>
		/// 无选项
		/// </summary>
		None = 0,
		/// <summary>
		/// 默认装载选项
		/// </summary>
		Default = 0,
		/// <summary>
		/// 可覆盖已安装的应用程序
		/// </summary>
		Overwrite = 0x01,
		/// <summary>
		/// 允许降级
		/// </summary>
		AllowDowngrade = 0x02,
		/// <summary>
		/// 同意所有应答
		/// </summary>
		GrandAllPermissions = 0x04,
		/// <summary>
		/// 强制覆盖
		/// </summary>
		ForceOverwrite = Overwrite | AllowDowngrade,
	}
	/// <summary>
	/// None and Default are both 0, so Default means KeepData is not set. KeepData is the only bit.
	/// </summary>
	[Flags]
	public enum AppUninstallOptions
	{
		None = 0,
		Default = 0,
		KeepData = 0x01,
	}
	/// <summary>
	/// Lower-case members with implicit values low = 0, normal = 1 and ok = 2.
	/// BatteryNotifyEventArgs.NotifyType is of this type.
	/// </summary>
	[Obfuscation(Exclude = false)]
	public enum BatteryNotifyType
	{
		low,
		normal,
		ok,
	}
	/// <summary>
	/// Values are explicit from 0 to 4, so their numbers stay fixed if members are reordered.
	/// default(BatteryStatus) is Unknown.
	/// </summary>
	[Obfuscation(Exclude = false)]
	public enum BatteryStatus
	{
		[Obfuscation]
		Unknown = 0,
		[Obfuscation]
		Charging = 1,
		[Obfuscation]
		DisCharging = 2,
		[Obfuscation]
		NotCharging = 3,
		[Obfuscation]
		Full = 4,
	}
	/// <summary>
	/// Folder and Favorites sit beside the normal kind. None and Bookmark share Normal's value 0,
	/// so a zero value may print as any of the three names.
	/// </summary>
	public enum BookmarkKind
	{
		[Obfuscation]
		Normal = 0,
		[Obfuscation]
		Preset = 1,
		[Obfuscation]
		Folder = 2,
		[Obfuscation]
		Favorites = 3,
		/// <summary>
		/// None and Bookmark are other names of Normal: the plain, non-special bookmark kind.
		/// </summary>
		[Obfuscation]
		None = Normal,
		[Obfuscation]
		Bookmark = Normal,
	}
	/// <summary>
	/// The named values are 0, 1, 3 and 5; 2 and 4 have no name and print as numbers.
	/// </summary>
	public enum BookmarkSpecialType
	{
		[Obfuscation]
		Normal = 0,
		[Obfuscation]
		Favorites = 1,
		[Obfuscation]
		ReadingList = 3,
		[Obfuscation]
		FrequentlyVisitedSites = 5,
		/// <summary>
		/// None and Unknown are other names of Normal (no special type); Favorates is a
		/// misspelling of Favorites.
		/// </summary>
		[Obfuscation]
		None = Normal,
		[Obfuscation]
		Unknown = Normal,
		[Obfuscation]
		Favorates = Favorites,
	};
	/// <summary>
	/// Bookmark is 0 and Folder is 1. IBookmarkList.Add takes this type to decide which of the two
	/// it creates. Google and Url also equal 0.
	/// </summary>
	public enum BookmarkType
	{
		[Obfuscation]
		Bookmark = 0,
		[Obfuscation]
		Folder = 1,
		/// <summary>
		/// Google (a bookmark of the phone's browser) and Url are other names of Bookmark: an
		/// entry with an address, as opposed to a folder.
		/// </summary>
		[Obfuscation]
		Google = Bookmark,
		[Obfuscation]
		Url = Bookmark,
	}
	/// <summary>
	/// 日历事件邀请状态
	/// </summary>
	public enum CalendarEventInviteStatus
	{
		/// <summary>
		/// Untreated is 7 rather than 4, so a numeric range check of 0 to 4 would reject it.
		/// </summary>
		[Obfuscation]
		None = 0,
		[Obfuscation]
		Accept = 1,
		[Obfuscation]
		Decline = 2,
		[Obfuscation]
		Maybe = 3,
		[Obfuscation]
		Untreated = 7,
		/// <summary>
		/// The iCalendar PARTSTAT names: ACCEPTED, DECLINED, TENTATIVE (maybe) and NEEDS-ACTION
		/// (not answered yet).
		/// </summary>
		[Obfuscation]
		Accepted = Accept,
		[Obfuscation]
		Declined = Decline,
		[Obfuscation]
		Tentative = Maybe,
		[Obfuscation]
		NeedsAction = Untreated,
	}

	/// <summary>
	/// None and Never are both 0. Each repeat is its own value from 1 to 7, and Daily, Weekly,
	/// Monthly and Yearly are aliases of four of them. ICalendarEventData pairs this value with
	/// Interval and RepeatUntilTime.
	/// </summary>
	[Obfuscation]
	public enum CalendarEventRepeatType
	{
		None = 0,
		Never = 0,
		EveryDay = 1,
		EveryWorkingDay = 2,
		EveryWeek = 3,
		/// <summary>
		/// EveryTwoWeeks has its own value 4, separate from EveryWeek (3), even though
		/// ICalendarEventData also has an Interval property.
		/// </summary>
		EveryTwoWeeks = 4,
		EveryMonthWeeks = 5,
		EveryMonth = 6,
		EveryYear = 7,
		/// <summary>
		/// The iCalendar FREQ names of the same repeats.
		/// </summary>
		Daily = EveryDay,
		Weekly = EveryWeek,
		Monthly = EveryMonth,
		Yearly = EveryYear,
	}

	/// <summary>
	/// Tentative is 0, so an event whose status was never set reads as Tentative.
	/// </summary>
	[Obfuscation]
	public enum CalendarEventStatus
	{
		Tentative = 0,
		Confirmed = 1,
		Cancelled = 2
	}
	/// <summary>
	/// 日历事件的可见性
	/// </summary>
	[Obfuscation]
	public enum CalendarEventVisibility
	{
		/// <summary>
		/// 默认
		/// </summary>
		Default = 0,
		/// <summary>
		/// 机密的
		/// </summary>
		Confidential = 1,
		/// <summary>
		/// 私有
		/// </summary>
		Private = 2,
		/// <summary>
		/// 公有
		/// </summary>
		Public = 3,
	}
	/// <summary>
	/// 日程透明状态
	/// </summary>
	[Obfuscation]
	public enum CalendarEventTransparency
	{
		/// <summary>
		/// 忙碌的
		/// </summary>
		Busy = 0,
		/// <summary>
		/// 空闲的
		/// </summary>
		Free = 1,
	}
	/// <summary>
	/// Implicit values 0, 1 and 2. These are the numbers CallInEventArgs casts from its int
	/// argument, so reordering the members changes how incoming events are read.
	/// </summary>
	public enum CallAction
	{
		CallIn,
		Hangup,
		Answering,
	}
	/// <summary>
	/// None takes the implicit value 0, and bit 0x01 is unused. callLog is lower case, and block is
	/// another name for BlockedList (0x10).
	/// </summary>
	[Flags]
	public enum CallCapacitabilities
	{
		None,
		Call = 0x02,
		Hangup = 0x04,
		CallInNotify = 0x08,
		BlockedList = 0x10,
		callLog = 0x20,
		block = BlockedList,
	}
	/// <summary>
	/// Values 0 to 5 follow declaration order. Each alias below resolves to one of them, so for
	/// example Missed == InMissed == 4.
	/// </summary>
	public enum CallType
	{
		[Obfuscation]
		Unknown,
		[Obfuscation]
		OutAccept,
		[Obfuscation]
		OutMissed,
		[Obfuscation]
		InAccept,
		[Obfuscation]
		InMissed,
		[Obfuscation]
		Unsaved,
		/// <summary>
		/// Other names of the same calls: Incomming is an answered incoming call, Missed an
		/// unanswered incoming one, Outgoing an answered outgoing one and Rejected an outgoing call
		/// that was not answered (duration 0).
		/// </summary>
		[Obfuscation]
		Incomming = InAccept,
		[Obfuscation]
		Missed = InMissed,
		[Obfuscation]
		Outgoing = OutAccept,
		[Obfuscation]
		Rejected = OutMissed,
	}
	/// <summary>
	/// No member is 0, so a device with none of these abilities has value 0, which ToString prints
	/// as "0". SupportNickName and SupportNote share bits with MultiNickNames and MultiNotes.
	/// </summary>
	[Flags]
	public enum ContactCapacitabilities
	{
		Groups = 0x01,
		CustomLabels = 0x02,
		MultiOrganizations = 0x04,
		MultiNickNames = 0x08,
		MultiNotes = 0x10,
		MultiDates = 0x20,
		IMLabels = 0x40,
		IMProviders = 0x80,
		/// <summary>
		/// A device that supports nicknames (notes) keeps each one as its own entry.
		/// </summary>
		SupportNickName = MultiNickNames,
		SupportNote = MultiNotes,
	}
	/// <summary>
	/// 数据项行动作
	/// </summary>
	[Flags]
	public enum DataItemAction
	{
		/// <summary>
		/// Nothing is 0 and every other action is a single bit, so a combined value such as Delete
		/// | Commit = 0x09 still carries both.
		/// </summary>
		Nothing = 0x00,
		Delete = 0x01,
		Change = 0x02,
		Rollback = 0x04,
		Commit = 0x08,
		Add = 0x10,
		/// <summary>
		/// ValueChanged and Remove are aliases, so they test the same bits as Change and Delete.
		/// </summary>
		ValueChanged = Change,
		Remove = Delete,
	}
	/// <summary>
	/// 数据项状态
	/// </summary>
	[Flags]
	public enum DataItemState
	{
		/// <summary>
		/// None is 0 and each state is a single bit from 0x01 to 0x10. For example, Added |
		/// Modified is 0x04 | 0x10 = 0x14.
		/// </summary>
		None,
		Detached = 0x01,
		Unchanged = 0x02,
		Added = 0x04,
		Deleted = 0x08,
		Modified = 0x10,
		/// <summary>
		/// Other builds' names of the same states: a new row (to be inserted), a row marked for
		/// deletion, an updated row, and an unchanged (original) row.
		/// </summary>
		New = Added,
		/// <summary>
		/// The aliases add no bits, so Add | Inserted is just Added (0x04).
		/// </summary>
		Add = Added,
		Inserted = Added,
		Created = Added,
		Deleting = Deleted,
		Removed = Deleted,
		Updated = Modified,
		Original = Unchanged,
	}
	/// <summary>
	/// 设备能力
	/// </summary>
	[Flags]
	public enum DeviceCapacitabilities : long
	{
		/// <summary>
		/// 无能力
		/// </summary>
		None,
		/// <summary>
		/// 备份模式
		/// </summary>
		BackupMode = 0x0000000000000001,
		/// <summary>
		/// 守护功能
		/// </summary>
		Daemon = 0x0000000000000002,
		/// <summary>
		/// 文件管理
		/// </summary>
		FileManagable = 0x0000000000000004,
		/// <summary>
		/// 应用管理
		/// </summary>
		AppManagable = 0x0000000000000008,
		/// <summary>
		/// 联系人管理
		/// </summary>
		Contact = 0x0000000000000010,
		/// <summary>
		/// 短信
		/// </summary>
		Sms = 0x0000000000000020,
		/// <summary>
		/// 通话记录
		/// </summary>
		CallLog = 0x0000000000000040,
		/// <summary>
		/// 日历
		/// </summary>
		Calendar = 0x0000000000000080,
		/// <summary>
		/// 浏览器历史记录
		/// </summary>
		BrowserHistory = 0x0000000000000100,
		/// <summary>
		/// 浏览器标签
		/// </summary>
		BrowserMark = 0x0000000000000200,
		/// <summary>
		/// 备忘录
		/// </summary>
		Notes = 0x0000000000000400,
		/// <summary>
		/// 视频摄像
		/// </summary>
		Photo = 0x0000000000001000,
		/// <summary>
		/// 音乐
		/// </summary>
		Music = 0x0000000000002000,
		/// <summary>
		/// 视频
		/// </summary>
		Video = 0x0000000000004000,
		/// <summary>
		/// 铃声
		/// </summary>
		Ringtone = 0x0000000000008000,
		/// <summary>
		/// 录音
		/// </summary>
		Recording = 0x0000000000010000,
		/// <summary>
		/// 语音邮件
		/// </summary>
		Voicemail = 0x0000000000020000,
		/// <summary>
		/// 设备内部映像
		/// </summary>
		Snapshot = 0x0000000000040000,
		/// <summary>
		/// 媒体
		/// </summary>
		Media = 0x0000000000080000,

		/// <summary>
		/// 内存
		/// </summary>
		Memory = 0x0000000000100000,
		/// <summary>
		/// 卡
		/// </summary>
		Card = 0x0000000000200000,
		/// <summary>
		/// 外卡
		/// </summary>
		ExternalCard = 0x0000000000400000,

		/// <summary>
		/// 重命名
		/// </summary>
		Rename = 0x0000000000800000,
		/// <summary>
		/// The bit values leave gaps: 0x800 and 0x4000000 have no name.
		/// </summary>
		RestoreMode = 0x0000000001000000,
		/// <summary>
		/// 免越狱
		/// </summary>
		Rootable = 0x0000000002000000,
		/// <summary>
		/// 应用数据
		/// </summary>
		AppData = 0x0000000008000000,
		/// <summary>
		/// 快速载入状态
		/// </summary>
		FastLoadStat = 0x0000000010000000,
		/// <summary>
		/// Reminder is bit 29, AppDocument bit 30 and AlarmClock bit 31 (0x80000000), which is
		/// already past int.MaxValue.
		/// </summary>
		Reminder = 0x0000000020000000,
		AppDocument = 0x0000000040000000,
		/// <summary>
		/// 闹钟
		/// </summary>
		AlarmClock = 0x0000000080000000,
		/// <summary>
		/// 黑名单
		/// </summary>
		BlockedList = 0x0000000100000000,
		/// <summary>
		/// 应用列表
		/// </summary>
		AppList = 0x0000000200000000,
		/// <summary>
		/// 壁纸
		/// </summary>
		Wallpaper = 0x0000000400000000,
		/// <summary>
		/// Values from BlockedList (0x100000000, bit 32) upward need the long base type. Casting a
		/// capability set to int drops every bit from here to Grant.
		/// </summary>
		PlatformManager = 0x0000000800000000,
		DeviceIconv0 = 0x0000001000000000,
		AppDataIconv0 = 0x0000002000000000,
		Storagev0 = 0x0000004000000000,
		DeviceSettings = 0x0000008000000000,
		Statistics = 0x0000010000000000,
		Screenshot = 0x0000020000000000,
		CfgSetting = 0x0000040000000000,
		WpdKernel = 0x0000080000000000,
		AndroidShellKernel = 0x0000100000000000,
		/// <summary>
		/// ShareFileKernel is bit 45, and Grant at 0x400000000000 (bit 46) is the highest bit
		/// defined.
		/// </summary>
		ShareFileKernel = 0x0000200000000000,
		/// <summary>
		/// Root grant: the daemon asks the user to confirm elevation (ElevationRootConfirm).
		/// </summary>
		Grant = 0x0000400000000000,

		/// <summary>
		/// Other builds' names of the capabilities above: one per manager, and one per kind of
		/// content a transfer moves.
		/// </summary>
		PhotoManager = Photo,
		/// <summary>
		/// The aliases repeat existing bits, so PhotoManager | Photos | Photo still equals Photo,
		/// and testing any alias tests the shared bit.
		/// </summary>
		MusicManager = Music,
		ContactManager = Contact,
		SmsManager = Sms,
		CallLogManager = CallLog,
		CalendarManager = Calendar,
		FileManager = FileManagable,
		AppManager = AppManagable,
		VideoManager = Video,
		MediaLibManager = Media,
		Backup = BackupMode,
		Restore = RestoreMode,
		Contacts = Contact,
		Messages = Sms,
		CallLogs = CallLog,
		Reminders = Reminder,
		Photos = Photo,
		Videos = Video,
		Apps = AppManagable,
		AppDatas = AppData,
		AppFiles = AppDocument,
		Ringtones = Ringtone,
		Recordings = Recording,
		BrowserMarks = BrowserMark,
		BrowserHistorys = BrowserHistory,
	}
	/// <summary>
	/// The handler receives only the device, with no sender or EventArgs.
	/// </summary>
	public delegate void DeviceListChangedEventHandler(IMobileDevice connection);
	/// <summary>
	/// The handler gets CancelEventArgs and can set Cancel. What the raiser does with Cancel
	/// happens in the code that raises the event.
	/// </summary>
	public delegate void DeviceListChangingEventHandler(IMobileDevice device, CancelEventArgs e);
	/// <summary>
	/// 扩展通话类型
	/// </summary>
	public enum ExtCallType
	{
		/// <summary>
		/// 其他
		/// </summary>
		[Obfuscation]
		Other = 0,
		/// <summary>
		/// 语音
		/// </summary>
		[Obfuscation]
		Voice = 1,
		/// <summary>
		/// 视频
		/// </summary>
		[Obfuscation]
		Video = 8,
		/// <summary>
		/// 音频
		/// </summary>
		[Obfuscation]
		Audio = 16,
	};
	/// <summary>
	/// Covers zero and positive values plus a run of negative values from -1 to -22. None, User,
	/// UserAlbum and Album all equal 0, value 2 has no name, and GenericAlbum is 6.
	/// </summary>
	public enum FavoriteSubClass
	{
		[Obfuscation]
		None = 0,
		[Obfuscation]
		User = 0,
		[Obfuscation]
		Default = 1,
		[Obfuscation]
		Face = 3,
		[Obfuscation]
		Event = 4,
		[Obfuscation]
		Library = 5,
		[Obfuscation]
		Selfies = -1,
		[Obfuscation]
		Panoramas = -2,
		[Obfuscation]
		Videos = -3,
		[Obfuscation]
		SloMo = -4,
		[Obfuscation]
		TimeLapse = -5,
		[Obfuscation]
		Bursts = -6,
		[Obfuscation]
		Screenshots = -7,
		[Obfuscation]
		AllImport = -8,
		[Obfuscation]
		LastImport = -9,
		[Obfuscation]
		LivePhotos = -10,
		[Obfuscation]
		Favorites = -11,
		[Obfuscation]
		Places = -12,
		[Obfuscation]
		People = -13,
		[Obfuscation]
		DepthEffect = -14,
		[Obfuscation]
		Animated = -15,
		[Obfuscation]
		Memories = -16,
		[Obfuscation]
		RAW = -17,
		[Obfuscation]
		ProRes = -18,
		[Obfuscation]
		RecentlySaved = -19,
		[Obfuscation]
		RecentlyViewed = -20,
		[Obfuscation]
		RecentlyEdited = -21,
		[Obfuscation]
		Activicty = -22,
		[Obfuscation]
		GenericAlbum = 6,
		/// <summary>
		/// UserAlbum and Album are other names of User (an album the user made), FaceAlbum of
		/// Face.
		/// </summary>
		[Obfuscation]
		UserAlbum = User,
		[Obfuscation]
		Album = User,
		[Obfuscation]
		FaceAlbum = Face,
	}
	/// <summary>
	/// This enum is not marked Flags, yet its values combine as bits: ReadWrite is 1 | 2 = 3. A
	/// combination with no name of its own, such as Read | Delete = 5, prints as the number 5.
	/// </summary>
	public enum FileAttribute
	{
		None,
		/// <summary>
		/// 可读
		/// </summary>
		Read = 0x01,
		/// <summary>
		/// 可写
		/// </summary>
		Write = 0x02,
		ReadWrite = Read | Write,
		/// <summary>
		/// 可删除
		/// </summary>
		Delete = 0x04,
		/// <summary>
		/// 可执行
		/// </summary>
		Execute = 0x08,

		/// <summary>
		/// 3 | 4 | 8 = 15, every bit defined here.
		/// </summary>
		Full = ReadWrite | Delete | Execute,
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// AFCServicePool is typed as object, so callers must cast it to the type the implementation
	/// returns.
	/// </summary>
	public interface IAFCDevice
	{
		object AFCServicePool { get; }
		void AFCDisConnect();
		bool FindMyiPhone { get; }
	}
	public interface IAccount
	{
		string AccountName { get; set; }
		string AccountType { get; set; }
	}
	/// <summary>
	/// Holds one address split into parts, alongside a full Address string and a CountryCode. The
	/// interface does not keep the parts consistent with Address.
	/// </summary>
	public interface IAddressProperty : INamedProperty
	{
		string Country { get; set; }
		string Province { get; set; }
		string City { get; set; }
		string SubLocality { get; set; }
		string Street { get; set; }
		string Address { get; set; }
		string PostalCode { get; set; }
		string POBox { get; set; }
		string CountryCode { get; set; }
		string ExtendedData { get; set; }
	}
	/// <summary>
	/// Hour and Minutes have no setter on this interface, so through it an alarm's time is given
	/// only when IAlarmClockList.Add creates the alarm. Repeat uses the AlarmRepeats day bits.
	/// </summary>
	public interface IAlarmClock : IDataItem, IRWIntIdKeyDataItem, IMobileItemSync
	{
		string Label { get; set; }
		string RingTone { get; set; }
		int Hour { get; }
		int Minutes { get; }
		AlarmRepeats Repeat { get; set; }
		bool Enabled { get; set; }
		bool Vibrate { get; set; }
		bool Snooze { get; set; }
		string UID { get; set; }
	}
	/// <summary>
	/// Find(int id) looks an alarm up by its id, while the indexer takes a position in the list.
	/// Both are ints, so mixing them up still compiles.
	/// </summary>
	public interface IAlarmClockList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		/// <summary>
		/// Takes snooze before vibrate, the reverse of the property order on IAlarmClock. Both are
		/// bools, so swapped arguments compile silently.
		/// </summary>
		IAlarmClock Add(string label, int hour, int minutes, AlarmRepeats repeats, bool snooze, bool vibrate);
		IAlarmClock Find(int id);

		bool Contains(IAlarmClock value);
		void Clear();
		bool Remove(IAlarmClock value);
		void RemoveAt(int index);
		IAlarmClock this[int index] { get; }
	}
	public interface IAlarmClockManager : IMobileResManager
	{
		IAlarmClockList Alarms { get; }
	}
	/// <summary>
	/// Each operation returns an IAsyncTask and takes completion callbacks plus a userState object.
	/// LoadBoot also takes a page size and a per-page handler.
	/// </summary>
	public interface IAndroidAppManager
	{
		IAsyncTask LoadBoot(int pageSize, SyncPageReadHandler pageComplated, SyncCompletedHandler completed, object userState);
		IAsyncTask GetCurrentRunningApp(SyncCompletedHandler complete, object userState);
		IAsyncTask RunApp(string package, SyncCompletedHandler complete, object userState);
		List<IDeviceAppItem> CurrentRunningApps { get; }
		event AppMessageNotifyEventHandler AppMessageNotify;
	}
	public interface IAndroidDeviceAppItem : IDeviceAppItem
	{
		/// <summary>
		/// Takes an AppInstallMedia as the destination, where Unknown is -1 and Auto is 0.
		/// </summary>
		IAsyncTask MovePlace(AppInstallMedia destMedia, SyncCompletedHandler completed, object userState);
		IAsyncTask LoadAllInfo(SyncCompletedHandler completed, object userState);
		IAsyncTask ClearBoot(SyncCompletedHandler completed, object userState);
	}
	/// <summary>
	/// HasAppdatas sits beside Appdatas, letting callers check for data before touching the list.
	/// </summary>
	public interface IAppDataAppItem : IDeviceAppItem
	{
		bool HasAppdatas { get; }
		IAppDataItemList Appdatas { get; }
		IAsyncTask ClearAppdata(SyncCompletedHandler completed, object userState);
	}
	public interface IAppDataItem : IFileMedia, IMobileItemSync
	{
		string Directory { get; }
	}
	public interface IAppDataItemList : ICollection, IDataItemList, IMobileReadSync, IMobileListSync, IMobileWriteSync
	{
		/// <summary>
		/// The StoreMedium argument records which medium the new item belongs to.
		/// </summary>
		IAppDataItem Add(string directory, string fullName, StoreMedium storeMedium);
	}
	public interface IAppDocumentCapacitability : IMediaCapacitability
	{
		string[] SupportFileExtensions { get; set; }
		MediaType SupportMediaTypes { get; set; }
	}

	/// <summary>
	/// Because a domain extends IAppDocumentItem, it also has AppId, RootPath and its own Documents
	/// list.
	/// </summary>
	public interface IAppDocumentDomain : IAppDocumentItem
	{
		string DomainName { get; }
	}
	/// <summary>
	/// Implements both the non-generic ICollection and IEnumerable&lt;IAppDocumentDomain&gt;, so
	/// foreach can yield typed domains.
	/// </summary>
	public interface IAppDocumentDomainList : ICollection, IDataItemList, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IEnumerable<IAppDocumentDomain>
	{
		/// <summary>
		/// Takes a domain string and returns the IAppDocumentDomain it adds.
		/// </summary>
		IAppDocumentDomain AddFile(string domain);
		IAppDocumentDomain Find(string path);
		bool Contains(IAppDocumentDomain value);
		void Clear();
		bool Remove(IAppDocumentDomain value);
		void RemoveAt(int index);
		IAppDocumentDomain this[int index] { get; }
	}
	/// <summary>
	/// Owner links each file back to the item whose Documents list holds it. RemotePath is
	/// read-only.
	/// </summary>
	public interface IAppDocumentFile : IFileMedia, IMobileItemSync
	{
		IAppDocumentItem Owner { get; }
		string RemotePath { get; }
	}
	/// <summary>
	/// Unlike most lists here, it does not inherit the list sync interfaces. Each IAppDocumentFile
	/// implements IMobileItemSync itself.
	/// </summary>
	public interface IAppDocumentFileList : ICollection, IDataItemList, IEnumerable<IAppDocumentFile>
	{
		IAppDocumentFile AddFile(string fileName);
		IAppDocumentFile Find(string path);

		bool Contains(IAppDocumentFile value);
		void Clear();
		bool Remove(IAppDocumentFile value);
		void RemoveAt(int index);
		IAppDocumentFile this[int index] { get; }
	}
	public interface IAppDocumentItem : IDataItem, IThumbnailMedia
	{
		string AppId { get; }
		string AppName { get; }
		string SandBoxName { get; }
		string RootPath { get; }
		IAppDocumentFileList Documents { get; }
	}
	/// <summary>
	/// Find is keyed by appId, the same string passed first to Add.
	/// </summary>
	public interface IAppDocumentList : ICollection, IDataItemList, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IEnumerable<IAppDocumentItem>
	{
		IAppDocumentItem Add(string appId, string appName, string sandboxName);
		IAppDocumentItem Find(string appId);
		bool Contains(IAppDocumentItem value);
		void Clear();
		bool Remove(IAppDocumentItem value);
		void RemoveAt(int index);
		IAppDocumentItem this[int index] { get; }
	}
	/// <summary>
	/// Combines the resource manager, read sync and media capability in one interface.
	/// </summary>
	public interface IAppDocumentManager : IMobileResManager, IMobileReadSync, IMediaCapacitability
	{
		IAppDocumentList Apps { get; }
	}
	/// <summary>
	/// Add takes a file name, IsInstalled takes an IFileProvider, and Find takes a package name.
	/// </summary>
	public interface IAppItemList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		IDeviceAppItem Add(string fileName);
		bool IsInstalled(IFileProvider source);

		IDeviceAppItem Find(string packageName);
		void Clear();
		bool Remove(IDeviceAppItem value);
		void RemoveAt(int index);
		IDeviceAppItem this[int index] { get; }
	}
	/// <summary>
	/// Only Name has a setter; Id and Version are fixed once Add creates the item.
	/// </summary>
	public interface IAppListItem : IDataItem, IMobileItemSync
	{
		string Id { get; }
		string Name { get; set; }
		string Version { get; }
	}
	public interface IAppListItemList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		IAppListItem Add(string id, string name, string version);
		IAppListItem Find(string id);
		IAppListItem this[int index] { get; }
	}
	public interface IAppListManager : IMobileResManager
	{
		IAppListItemList AppList { get; }
	}
	public interface IAppManager : IMobileResManager, IMediaCapacitability
	{
		IAppItemList Applications { get; }
		bool IsAllowUnMarketInstall { get; }
	}
	/// <summary>
	/// GetThumbnailImage takes a System.Drawing.Size and returns a System.Drawing.Image.
	/// </summary>
	public interface IAttachment : IFileMedia, IMobileItemSync, IObjectIdKeyDataItem
	{
		System.Drawing.Image GetThumbnailImage(System.Drawing.Size resolution);
	}
	public interface IAttachmentList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		/// <summary>
		/// Find takes object because the attachment is keyed through IObjectIdKeyDataItem rather
		/// than an int id.
		/// </summary>
		IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType);
		IAttachment Find(object id);
		void Clear();
		bool Remove(IAttachment value);
		void RemoveAt(int index);
		IAttachment this[int index] { get; }
	}
	/// <summary>
	/// Remove returns void here, where most other lists return bool.
	/// </summary>
	public interface IAudioCategoryList : ICollection
	{
		bool Contains(IAudioCategory value);
		void Clear();
		void Remove(IAudioCategory value);
		void RemoveAt(int index);
		IAudioCategory Find(string title);
		IAudioCategory this[int index] { get; }
	}
	/// <summary>
	/// 音乐音频条目
	/// </summary>
	public interface IAudioList : IDataItemList, ICollection
	{
		/// <summary>
		/// Find has string and object overloads. A string argument always binds to Find(string
		/// path), so looking up by a string id needs a cast to object.
		/// </summary>
		IAudio Add(string destFileName);
		IAudio Add(string destFileName, MediaCategoryType category);
		IAudio Find(string path);
		IAudio Find(object id);
		bool Contains(IAudio value);
		void Clear();
		bool Remove(IAudio value);
		void RemoveAt(int index);
		IAudio this[int index] { get; }
	}
	public interface IBackupDeviceBaseInfo
	{
		string Path { get; set; }
		DateTime AddedTime { get; }
		DateTime ModifiedTime { get; }
		void Delete();
	}
	/// <summary>
	/// Adds the platform the backup came from to the base info's path and times.
	/// </summary>
	public interface IBackupDeviceInfo : IBackupDeviceBaseInfo
	{
		MobilePlatformID OriginalOSPlatform { get; }
	}
	/// <summary>
	/// Built from separate file-system interfaces for name, time, existence, length and deletion,
	/// plus the owning device and an encryption flag.
	/// </summary>
	public interface IBackupFileInfo : IFileSystemInfoName, IFileSystemInfoTime, IFileSystemInfoExists, IFileSystemInfoLength, IFileSystemInfoDeletion
	{
		string FilePath { get; }
		IMobileDevice Device { get; }
		bool IsEncryption { get; }
	}
	public interface IBaseFolder : IRenamableTitledObject
	{
		MediaFolderCategory Category { get; }
		MediaAttributes Attributes { get; }
		MediaFolderKind Kind { get; }
	}
	public interface IBaseMedia : IRenamableTitledObject, ITimeObject
	{
		MediaType MediaType { get; }
		long Size { get; }
	}
	public interface IBaseMetaInfo
	{
		string Artist { get; set; }
		string Album { get; set; }
		string Genre { get; set; }
		int Year { get; set; }
	}
	/// <summary>
	/// Keeps Number and UnCanonNumber side by side; both are passed to IBlockedCallList.Add and
	/// cannot be set afterwards through this interface.
	/// </summary>
	public interface IBlockedCallItem : IDataItem, IRWIntIdKeyDataItem, IMobileItemSync
	{
		string Number { get; }
		string UnCanonNumber { get; }
	}
	public interface IBlockedCallList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		IBlockedCallItem Add(string number, string unCanonNumber);
		IBlockedCallItem Find(int id);
		bool Contains(IBlockedCallItem value);
		void Clear();
		bool Remove(IBlockedCallItem value);
		void RemoveAt(int index);
		IBlockedCallItem this[int index] { get; }
	}
	public interface IBlockedListManager : IMobileResManager
	{
		IBlockedCallList BlockedList { get; }
	}
	/// <summary>
	/// Type decides between bookmark and folder. ParentId, Position and ChildrenCount are plain
	/// settable ints, so nothing in the interface keeps them consistent with each other.
	/// </summary>
	public interface IBookmark : IRenamableTitledObject, IDataItem, IIntIdKeyDataItem, IMobileItemSync, IThumbnailMedia
	{
		string Url { get; set; }
		int ParentId { get; set; }
		BookmarkType Type { get; set; }
		BookmarkSpecialType SpecialType { get; set; }
		BookmarkKind Kind { get; set; }
		int ChildrenCount { get; set; }
		int Position { get; set; }
		bool Read { get; set; }
	}
	public interface IBookmarkList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList, IEnumerable<IBookmark>
	{
		/// <summary>
		/// parentId is an int given at creation, and type chooses between bookmark and folder.
		/// </summary>
		IBookmark Add(string title, string url, int parentId, BookmarkType type);
		void RemoveAt(int index);
		void Clear();
		IBookmark Find(int id);
		IBookmark this[int index] { get; }
	}
	/// <summary>
	/// Brightness and ScreenTimeout are ints settable together with the read and write sync
	/// interfaces.
	/// </summary>
	public interface IBrightnessSetting : IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		int Brightness { get; set; }
		int ScreenTimeout { get; set; }
	}
	public interface IBrowserHistory : IRenamableTitledObject, IDataItem, IIntIdKeyDataItem, IMobileItemSync, IThumbnailMedia
	{
		string Url { get; set; }
		DateTime VisitTime { get; set; }
		int VisitCount { get; set; }
		bool LoadSuccessful { get; set; }
	}
	public interface IBrowserHistoryList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList, IEnumerable<IBrowserHistory>
	{
		/// <summary>
		/// visitTime is supplied by the caller. VisitCount and LoadSuccessful are set afterwards
		/// through IBrowserHistory.
		/// </summary>
		IBrowserHistory Add(string title, string url, DateTime visitTime);

		void RemoveAt(int index);
		void Clear();
		IBrowserHistory Find(int id);
		IBrowserHistory this[int index] { get; }
	}
	public interface IBrowserHistoryManager : IMobileResManager
	{
		IBrowserHistoryList Histories { get; }
	}
	public interface IBrowserMarkManager : IMobileResManager
	{
		IBookmarkList Bookmarks { get; }
	}
	public interface ICalendarAttendeeItem : IDataItem, IIntIdKeyDataItem
	{
		string Name { get; set; }
		string Email { get; set; }
	}
	/// <summary>
	/// As an ICollection&lt;ICalendarAttendeeItem&gt; it also inherits Add(item) and a bool
	/// Remove(item), in addition to Add(name, email).
	/// </summary>
	public interface ICalendarAttendeeList : ICollection<ICalendarAttendeeItem>
	{
		ICalendarAttendeeItem Add(string name, string email);
		void RemoveAt(int index);
		ICalendarAttendeeItem Find(int id);
		ICalendarAttendeeItem this[int index] { get; }
	}
	public interface ICalendarData : IRenamableTitledObject, IDataItem, IIntIdKeyDataItem
	{
		/// <summary>
		/// 账户
		/// </summary>
		string AccountName { get; set; }
		/// <summary>
		/// 账户类型
		/// </summary>
		string AccountType { get; set; }
	}

	/// <summary>
	/// Adds reminder and attendee lists to the event data.
	/// </summary>
	public interface ICalendarEvent : ICalendarEventData, IMobileItemSync
	{
		ICalendarReminderList Reminders { get; }
		ICalendarAttendeeList Attendees { get; }
	}
	/// <summary>
	/// 日历事件
	/// </summary>
	public interface ICalendarEventData : IRenamableTitledObject, IDataItem, IIntIdKeyDataItem, IAccount
	{
		/// <summary>
		/// 同步编号
		/// </summary>
		string SyncId { get; set; }
		/// <summary>
		/// 详细描述
		/// </summary>
		string Description { get; set; }
		///<summary>
		/// 地点
		/// </summary>
		string Place { get; set; }
		/// <summary>
		/// 周期开始时间
		/// </summary>
		DateTime StartTime { get; set; }
		/// <summary>
		/// 周期结束时间
		/// </summary>
		DateTime EndTime { get; set; }
		/// <summary>
		/// 重复周期类型
		/// </summary>
		CalendarEventRepeatType Repeat { get; set; }
		/// <summary>
		/// 重复周期中的间隔时间，如每隔几天
		/// </summary>
		int Interval { get; set; }
		/// <summary>
		/// 重复截止时间
		/// </summary>
		DateTime RepeatUntilTime { get; set; }
		/// <summary>
		/// 日历注记
		/// </summary>
		string Notes { get; set; }
		/// <summary>
		/// 日历id
		/// </summary>
		int CalendarId { get; set; }
		/// <summary>
		/// 日历名称
		/// </summary>
		string CalendarName { get; set; }
		/// <summary>
		/// 状态
		/// </summary>
		CalendarEventStatus Status { get; set; }
		/// <summary>
		/// 是否有警报
		/// </summary>
		bool HasAlarm { get; set; }
		/// <summary>
		/// 可见性
		/// </summary>
		CalendarEventVisibility Visibility { get; set; }
		/// <summary>
		/// 持续时间
		/// </summary>
		TimeSpan Duration { get; set; }
		/// <summary>
		/// 全天
		/// </summary>
		bool AllDay { get; set; }
		/// <summary>
		/// 透明状态
		/// </summary>
		CalendarEventTransparency IsTransparency { get; set; }
		/// <summary>
		/// 原始事件Id
		/// </summary>
		int OriginID { get; }
		/// <summary>
		/// 原始事件发生时间
		/// </summary>
		DateTime OriginDate { get; }
		/// <summary>
		/// 重复次数
		/// </summary>
		int RepeatCount { get; }
		/// <summary>
		/// 邀请状态
		/// </summary>
		CalendarEventInviteStatus InviteStatus { get; }
	}
	/// <summary>
	/// Add() takes no arguments and returns an event to fill in, next to the inherited ICollection
	/// Add(item). Find(int id) takes an id while the indexer takes a position.
	/// </summary>
	public interface ICalendarEventList : ICollection<ICalendarEvent>, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		ICalendarEvent Add();
		void RemoveAt(int index);
		ICalendarEvent Find(int id);
		ICalendarEvent this[int index] { get; }
	}
	/// <summary>
	/// Has the same shape as the event list, with an argument-free Add and an id-keyed Find.
	/// </summary>
	public interface ICalendarList : ICollection<ICalendar>, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
	{
		ICalendar Add();
		void RemoveAt(int index);
		ICalendar Find(int id);
		ICalendar this[int index] { get; }
	}
	/// <summary>
	/// Exposes calendars and events as two separate lists.
	/// </summary>
	public interface ICalendarManager : IMobileResManager, IMobileSync, IMobileReadSync, IMobileWriteSync
	{
		ICalendarList Calendars { get; }
		ICalendarEventList Events { get; }
	}
	/// <summary>
	/// Minutes is a long.
	/// </summary>
	public interface ICalendarReminderItem : IDataItem, IIntIdKeyDataItem
	{
		long Minutes { get; set; }
	}
	#endregion
}
