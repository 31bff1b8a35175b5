/*
 * Declares the item and list contracts for device data: SMS threads and messages, contact
 * properties, notes, photos, playlists and playable media, recordings, reminders, ringtones,
 * voicemails, wallpapers, videos, id keys, music, WeChat and Whatsapp attachments. Most kinds come
 * as a pair: a list with Add factories that return the new item, removal members and an indexer,
 * and an item interface. Within this file the list, read and write sync set sits on list types and
 * IMusicManager, while most items carry IMobileItemSync. A list's Find, where present, takes an id
 * or a natural key such as a path, numbers, a chat id or a server id.
 */
using System;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    #region SMS

    /// <summary>
    /// SMS message fields, all writable except ThreadId; ISmsItem extends this with Attachments.
    /// </summary>
    public interface IMsgItem : IDataItem, IIntIdKeyDataItem, IMobileItemSync
    {
        string Number { get; set; }

        string Subject { get; set; }

        string Body { get; set; }

        SmsType SmsType { get; set; }

        DateTime Time { get; set; }

        SmsSendState SendState { get; set; }

        string ContactId { get; set; }

        int ThreadId { get; }

        bool Locked { get; set; }

        bool Read { get; set; }
    }

    /// <summary>
    /// One read-only number record; IMsgNumberList.Add builds it from the same three strings, and
    /// ISmsThread2.NumberInfos holds a list of them.
    /// </summary>
    public interface IMsgNumber
    {
        string Number { get; }

        string UnCanonNumber { get; }

        string Country { get; }
    }

    /// <summary>
    /// Besides the inherited ICollection&lt;IMsgNumber&gt;.Add(item), which returns nothing, the
    /// three-string Add returns the resulting entry.
    /// </summary>
    public interface IMsgNumberList : System.Collections.Generic.ICollection<IMsgNumber>
    {
        IMsgNumber Add(string number, string uncanonNumber, string country);
        /// <summary>
        /// RemoveAt and the settable indexer give list-style access that ICollection&lt;T&gt; alone
        /// lacks.
        /// </summary>
        void RemoveAt(int index);

        IMsgNumber this[int index] { get; set; }
    }

    #endregion SMS

    #region ContactInfoTypes

    /// <summary>
    /// Marker interface with no members of its own, only the two data-item bases.
    /// </summary>
    public interface IContactProperty : IIntIdKeyDataItem, IDataItem
    {
    }

    /// <summary>
    /// Adds a writable Name and ICloneable, whose Clone returns object, so callers cast the copy
    /// back.
    /// </summary>
    public interface INamedProperty : IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        string Name { get; set; }
    }

    /// <summary>
    /// Both Add overloads return T, unlike IList&lt;T&gt;.Add(T), which returns nothing; Add(5)
    /// binds to the labelId overload and Add("Home") to the name overload.
    /// </summary>
    public interface INamedPropertyList<T> : IContactPropertyList<T>, System.Collections.Generic.IList<T>
        where T : INamedProperty
    {
        T Add(int labelId);

        T Add(string name);
    }

    /// <summary>
    /// Organization fields on top of a named property; every one is a writable string.
    /// </summary>
    public interface IOrganizationProperty : INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        string Company { get; set; }

        string Department { get; set; }

        string Job { get; set; }

        string Title { get; set; }

        string Symbol { get; set; }

        string CompanyPronunciation { get; set; }

        string OfficeLocation { get; set; }
    }

    #endregion ContactInfoTypes

    #region Note

    /// <summary>
    /// Non-generic ICollection with a typed enumerator; notes are removed only by index or Clear,
    /// and Find takes an int id.
    /// </summary>
    public interface INoteItemList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList,
        System.Collections.Generic.IEnumerable<INoteItem>
    {
        INoteItem Add(string title, string content);

        void RemoveAt(int index);

        void Clear();

        INoteItem Find(int id);

        INoteItem this[int index] { get; }
    }

    /// <summary>
    /// The writable int Id from IRWIntIdKeyDataItem can be set on the item, while FolderId and
    /// Encryption stay read-only here.
    /// </summary>
    public interface INoteItem : IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IRWIntIdKeyDataItem, IMobileItemSync
    {
        string Content { get; set; }

        string Summary { get; set; }

        string Snippet { get; set; }

        string Author { get; set; }

        bool Encryption { get; }

        int FolderId { get; }

        INoteAttachmentList Attachments { get; }
    }

    /// <summary>
    /// Unlike INoteItemList, this folder list declares the list, read and write sync interfaces
    /// itself.
    /// </summary>
    public interface INoteFolderList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList,
        IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync,
        System.Collections.Generic.IEnumerable<INoteFolder>
    {
        INoteFolder Add(string folderName);

        void RemoveAt(int index);

        void Clear();

        INoteFolder Find(int id);

        INoteFolder this[int index] { get; }
    }

    /// <summary>
    /// Has no ITimeObject, so ModifyTime is its only timestamp; ParentId is a read-only int and
    /// Items holds the folder's notes.
    /// </summary>
    public interface INoteFolder : IBaseFolder, IRenamableTitledObject, ITitledObject, IRWIntIdKeyDataItem, IDataItem, IMobileItemSync
    {
        int ParentId { get; }

        INoteItemList Items { get; }

        string SmartJson { get; }
        DateTime ModifyTime { get; }
    }

    /// <summary>
    /// Inherits ICollection&lt;INoteAttachment&gt;, so Add(INoteAttachment), Remove, Contains and
    /// CopyTo exist beside the Add(fileName) factory.
    /// </summary>
    public interface INoteAttachmentList : System.Collections.Generic.ICollection<INoteAttachment>, System.Collections.IEnumerable, IDataItemList
    {
        INoteAttachment Add(string fileName);

        void RemoveAt(int index);

        INoteAttachment Find(int id);

        INoteAttachment this[int index] { get; }
    }

    /// <summary>
    /// ParentId is writable here, unlike the read-only ParentId of INoteFolder.
    /// </summary>
    public interface INoteAttachment : IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IIntIdKeyDataItem
    {
        int ParentId { get; set; }

        string UserTitle { get; set; }

        bool IsCallLogRecording { get; set; }

        string UtiType { get; set; }
    }

    #endregion Note

    #region Photo

    /// <summary>
    /// Folders are added and found by path rather than by id, and CameraFolder exposes one folder
    /// directly.
    /// </summary>
    public interface IPhotoFolderList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
    {
        IPhotoFolder Add(string path, MediaFolderCategory category);

        IPhotoFolder Find(string path);

        IPhotoFolder CameraFolder { get; }

        void Clear();

        bool Remove(IPhotoFolder value);

        void RemoveAt(int index);

        IPhotoFolder this[int index] { get; }
    }

    /// <summary>
    /// Unlike IVideoFolder, a photo folder also implements IPhotoAlbum and IThumbnailMedia, so it
    /// offers its own thumbnail calls.
    /// </summary>
    public interface IPhotoFolder : IMediaFolder, IBaseFolder, IRenamableTitledObject, ITitledObject, IObjectIdKeyDataItem, IDataItem, IMobileItemSync, IPhotoAlbum, IThumbnailMedia
    {
        IPhotoList Items { get; }
    }

    public interface IPhotoList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
    {
        IPhoto Add(string destFileName);

        /// <summary>
        /// The long factory passes media type and both timestamps as well as the destination name.
        /// </summary>
        IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime);

        /// <summary>
        /// Takes object because IPhoto's key comes from IObjectIdKeyDataItem, whose Id is object.
        /// </summary>
        IPhoto Find(object id);

        void Clear();

        bool Remove(IPhoto value);

        void RemoveAt(int index);

        IPhoto this[int index] { get; }
    }

    /// <summary>
    /// Resolution arrives through IVisualMedia; orientation and both coordinates are read-only
    /// here.
    /// </summary>
    public interface IPhoto : IVisualMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IObjectIdKeyDataItem
    {
        PhotoOrientation Orientation { get; }

        double Longitude { get; }

        double Latitude { get; }
    }

    #endregion Photo

    #region Playlist

    /// <summary>
    /// IMusicManager derives from this, which is how music playlists are reached.
    /// </summary>
    public interface IPlaylistManager
    {
        IPlaylists Playlists { get; }
    }

    /// <summary>
    /// The playlist collection itself carries the list, read and write sync interfaces, unlike
    /// IPlaylistItems.
    /// </summary>
    public interface IPlaylists : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        IPlaylist Add(string name);

        IPlaylist Find(object id);

        bool Contains(IPlaylist value);

        void Clear();

        bool Remove(IPlaylist value);

        void RemoveAt(int index);

        IPlaylist this[int index] { get; }
    }

    /// <summary>
    /// ParentId is object, like the object Id key; the two byte-array members carry no structure at
    /// this level.
    /// </summary>
    public interface IPlaylist : IBaseFolder, IRenamableTitledObject, ITitledObject, ITimeObject, IObjectIdKeyDataItem, IDataItem, IMobileItemSync
    {
        PlaylistType Type { get; }

        object ParentId { get; }

        int PlayOrder { get; }

        byte[] SmartCriteria { get; }

        byte[] SmartInfo { get; }

        [Obsolete("Use Type instead.")]
        bool IsSmart { get; }

        IPlaylistItems Items { get; }
    }

    /// <summary>
    /// Find is overloaded: an argument typed as string binds to Find(string path), so Find("x") is
    /// a path lookup while Find((object)"x") reaches the id overload.
    /// </summary>
    public interface IPlayableMediaList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
    {
        IPlayableMedia Add(string destFileName, MediaCategoryType category);

        IPlayableMedia Find(string path);

        IPlayableMedia Find(object id);

        bool Contains(IPlayableMedia value);

        void Clear();

        bool Remove(IPlayableMedia value);

        void RemoveAt(int index);

        IPlayableMedia this[int index] { get; }
    }

    /// <summary>
    /// Adds only Duration, a double; IRecordingMedia, IRingtone and IVoicemail all build on it.
    /// </summary>
    public interface IPlayableMedia : IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem
    {
        double Duration { get; }
    }

    /// <summary>
    /// Add takes a media id; FindById and RemoveById take an object id beside the value-based
    /// Contains and Remove.
    /// </summary>
    public interface IPlaylistItems : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
    {
        IPlaylistItem Add(object mediaId);

        IPlaylistItem FindById(object id);

        bool Contains(IPlaylistItem value);

        void Clear();

        bool Remove(IPlaylistItem value);

        void RemoveAt(int index);

        bool RemoveById(object id);

        IPlaylistItem this[int index] { get; }
    }

    /// <summary>
    /// MediaId is read-only while Media, Order and Checked are settable.
    /// </summary>
    public interface IPlaylistItem : IObjectIdKeyDataItem, IDataItem, IMobileItemSync
    {
        object MediaId { get; }

        int Order { get; set; }

        bool Checked { get; set; }

        IPlayableMedia Media { get; set; }
    }

    #endregion Playlist

    #region Recording

    public interface IRecordingList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList,
        System.Collections.Generic.IEnumerable<IRecordingMedia>
    {
        IRecordingMedia Add(string fileName);

        void Clear();

        bool Remove(IRecordingMedia value);

        void RemoveAt(int index);

        /// <summary>
        /// Takes object, matching the IObjectIdKeyDataItem key of IRecordingMedia.
        /// </summary>
        IRecordingMedia Find(object id);

        IRecordingMedia this[int index] { get; }
    }

    /// <summary>
    /// Its Id is a writable int, the same type as the settable IRecordingMedia.FolderId; Items
    /// holds the folder's recordings.
    /// </summary>
    public interface IRecordingFolder : IBaseFolder, IRenamableTitledObject, ITitledObject, IRWIntIdKeyDataItem, IDataItem, IMobileItemSync
    {
        string UUID { get; set; }

        /// <summary>
        /// rank and type are lowercase members, used as they stand.
        /// </summary>
        int rank { get; set; }

        int type { get; set; }

        IRecordingList Items { get; }
    }

    public interface IRecordingMedia : IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem
    {
        int FolderId { get; set; }
    }

    #endregion Recording

    #region Reminder

    /// <summary>
    /// The reminder list carries its own sync interfaces, which IReminderManager lacks.
    /// </summary>
    public interface IReminderList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync,
        IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList, System.Collections.Generic.IEnumerable<IReminder>
    {
        /// <summary>
        /// Only a title and due time go into Add; repeat, priority and location fields are left to
        /// the returned item's setters.
        /// </summary>
        IReminder Add(string title, DateTime dueTime);

        void RemoveAt(int index);

        void Clear();

        IReminder Find(int id);

        IReminder this[int index] { get; }
    }

    /// <summary>
    /// All scheduling fields are writable; RepeatDays is an int array and EarlyTime a long.
    /// </summary>
    public interface IReminder : IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IIntIdKeyDataItem, IMobileItemSync
    {
        string Description { get; set; }

        DateTime DueTime { get; set; }

        DateTime CompletionTime { get; set; }

        ReminderRepeatType Repeat { get; set; }

        int RepeatInterval { get; set; }

        int RepeatCount { get; set; }

        int[] RepeatDays { get; set; }

        ReminderRepeatWeekOfMonth RepeatWeekOfMonth { get; set; }

        DayOfWeek RepeatWeekDay { get; set; }

        DateTime EndRepeatTime { get; set; }

        ReminderPriorityLevel Priority { get; set; }

        string List { get; set; }

        string LocationTitle { get; set; }

        string Location { get; set; }

        long EarlyTime { get; set; }
    }

    #endregion Reminder

    #region Smses

    /// <summary>
    /// Threads are created by id alone or with numbers and a last time, and found by id or by the
    /// numbers array.
    /// </summary>
    public interface ISmsThreadList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync,
        IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        ISmsThread Add(int id);

        ISmsThread Add(int id, string[] numbers, DateTime lastTime);

        ISmsThread Find(int id);

        ISmsThread Find(string[] numbers);

        void Clear();

        bool Remove(ISmsThread value);

        void RemoveAt(int index);

        ISmsThread this[int index] { get; }
    }

    /// <summary>
    /// Load returns an IAsyncTask for the thread, and SendSms returns the new item while handing
    /// back its task through the out parameter, the same shape as ISmsManager.SendSms.
    /// </summary>
    public interface ISmsThread : IDataItem, IIntIdKeyDataItem, IMobileItemSync
    {
        IAsyncTask Load(SyncCompletedHandler completed, object userState);

        ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task);

        int MessageCount { get; }

        int UnReadCount { get; }

        bool AllRead { get; }

        string Snippet { get; }

        DateTime Time { get; }

        string[] Numbers { get; }

        string DisplayName { get; }

        SmsContactName[] Names { get; }

        ISmsItemList Items { get; }
    }
    /// <summary>
    /// Extends ISmsThread with per-number records and a writable UID; code holding an ISmsThread
    /// can test for it with an is check.
    /// </summary>
    public interface ISmsThread2 : ISmsThread, IDataItem, IIntIdKeyDataItem, IMobileItemSync
    {
        IMsgNumberList NumberInfos { get; }
        string UID { get; set; }

    }
    public interface ISmsItemList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync,
        IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        /// <summary>
        /// The parameter named SmsType shares its name with its type, and numbers is a single
        /// string, not an array.
        /// </summary>
        ISmsItem Add(SmsType SmsType, string numbers, string body);

        ISmsItem Find(int id);

        void Clear();

        bool Remove(ISmsItem value);

        void RemoveAt(int index);

        ISmsItem this[int index] { get; }
    }

    public interface ISmsItem : IMsgItem, IDataItem, IIntIdKeyDataItem, IMobileItemSync
    {
        IAttachmentList Attachments { get; }
    }

    #endregion Smses

    #region Ringtone

    /// <summary>
    /// Typed enumerator plus removal by value, index or Clear; Find takes an object id.
    /// </summary>
    public interface IRingtoneList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList,
        System.Collections.Generic.IEnumerable<IRingtone>
    {
        IRingtone Add(string fileName);

        void Clear();

        bool Remove(IRingtone value);

        void RemoveAt(int index);

        IRingtone Find(object id);

        IRingtone this[int index] { get; }
    }

    public interface IRingtone : IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem
    {
        /// <summary>
        /// Writable, so a ringtone's type can change after Add(fileName), which takes no type.
        /// </summary>
        RingtoneType Type { get; set; }
    }

    #endregion Ringtone

    #region Voicemail

    public interface IVoicemailList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList, System.Collections.Generic.IEnumerable<IVoicemail>
    {
        /// <summary>
        /// Add takes every voicemail field at once; removal is only by index or Clear.
        /// </summary>
        IVoicemail Add(string fileName, string number, DateTime time, double duration, VoicemailState state);

        void RemoveAt(int index);

        void Clear();

        IVoicemail Find(object id);

        IVoicemail this[int index] { get; }
    }

    public interface IVoicemail : IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem
    {
        string Number { get; set; }

        string Name { get; set; }

        VoicemailState State { get; set; }
    }

    #endregion Voicemail

    #region Wallpaper

    /// <summary>
    /// Wallpapers are added with a WallpaperType, and there is no Find, so lookup is by index only.
    /// </summary>
    public interface IWallpaperList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
    {
        IWallpaper Add(string fileName, WallpaperType wallpaperType);

        void Clear();

        bool Remove(IWallpaper value);

        void RemoveAt(int index);

        IWallpaper this[int index] { get; }
    }

    public interface IWallpaper : IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia
    {
        /// <summary>
        /// Read-only on the item; the type is passed to IWallpaperList.Add.
        /// </summary>
        WallpaperType Type { get; }

        WallpaperKind Kind { get; }
    }

    #endregion Wallpaper

    #region Video

    /// <summary>
    /// Same members as IPhotoFolderList plus a typed enumerator; folders are found by path.
    /// </summary>
    public interface IVideoFolderList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList, System.Collections.Generic.IEnumerable<IVideoFolder>
    {
        IVideoFolder Add(string path, MediaFolderCategory category);

        IVideoFolder Find(string path);

        IVideoFolder CameraFolder { get; }

        void Clear();

        bool Remove(IVideoFolder value);

        void RemoveAt(int index);

        IVideoFolder this[int index] { get; }
    }

    /// <summary>
    /// Unlike IPhotoFolder, has no thumbnail or album interface.
    /// </summary>
    public interface IVideoFolder : IMediaFolder, IBaseFolder, IRenamableTitledObject, ITitledObject, IObjectIdKeyDataItem, IDataItem, IMobileItemSync
    {
        IVideoList Items { get; }
    }

    /// <summary>
    /// No Find; videos are added by destination name, optionally with a MediaCategoryType.
    /// </summary>
    public interface IVideoList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList, System.Collections.Generic.IEnumerable<IVideo>
    {
        IVideo Add(string destFileName);

        IVideo Add(string destFileName, MediaCategoryType category);

        void Clear();

        bool Remove(IVideo value);

        void RemoveAt(int index);

        IVideo this[int index] { get; }
    }

    #endregion Video

    #region RWData

    /// <summary>
    /// The two read-only key interfaces stand alone, while the writable int and long variants
    /// extend IDataItem.
    /// </summary>
    public interface IStringIdKeyDataItem
    {
        string Id { get; }
    }

    public interface IObjectIdKeyDataItem
    {
        object Id { get; }
    }

    public interface IRWIntIdKeyDataItem : IDataItem
    {
        int Id { get; set; }
    }

    public interface IRWLongIdKeyDataItem : IDataItem
    {
        long Id { get; set; }
    }

    #endregion RWData

    #region IMusicItems

    /// <summary>
    /// Combines the music list with playlists and media categories through IPlaylistManager and
    /// IMediaCategoryManager.
    /// </summary>
    public interface IMusicManager : IMobileResManager, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync,
        IPlaylistManager, IMediaCategoryManager, IMediaCapacitability
    {
        IAudioList Musics { get; }
    }

    #endregion IMusicItems

    #region WeChat

    /// <summary>
    /// Eight raw byte arrays; IWeChatContactItemList.Add takes them in this same order after its
    /// five scalar parameters.
    /// </summary>
    public interface IWeChatContactItemProperty
    {
        byte[] DBContactLocal { get; set; }

        byte[] DBContactOther { get; set; }

        byte[] DBContactRemark { get; set; }

        byte[] DBContactHeadImage { get; set; }

        byte[] DBContactProfile { get; set; }

        byte[] DBContactSocial { get; set; }

        byte[] DBContactChatRoom { get; set; }

        byte[] DBContactBrand { get; set; }
    }

    /// <summary>
    /// IWeChatMsgItemList.Add takes its ten arguments in the order of these writable properties,
    /// and Find keys on an Int64; SenderName, SenderHeadImage and the attachment members are
    /// read-only.
    /// </summary>
    public interface IWeChatMsgItem
    {
        string ChatId { get; set; }
        int TableId { get; set; }
        int LocalId { get; set; }
        Int64 ServerId { get; set; }

        DateTime MsgTime { get; set; }

        string Msg { get; set; }

        int Status { get; set; }

        int Type { get; set; }

        int Des { get; set; }
        string Sender { get; set; }
        string SenderName { get; }
        string[] SenderHeadImage { get; }

        WeChatAttachmentType AttachmentType { get; }
        IWeChatAttachmentList WeChatAttachments { get; }
    }

    public interface IWeChatMsgItemList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList, System.Collections.Generic.IEnumerable<IWeChatMsgItem>
    {
        IWeChatMsgItem Add(string chatid, int tableid, int localid, Int64 servierid, DateTime modifytime,
            string msg, int status, int type, int des, string sender);

        IWeChatMsgItem Find(Int64 servierid);

        void Clear();

        bool Remove(IWeChatMsgItem value);

        void RemoveAt(int index);

        IWeChatMsgItem this[int index] { get; }
    }

    /// <summary>
    /// IWeChatThreadList.Add takes chat id, time, strres and byres in the order ChatId, ChatTime,
    /// StrRes and ByteRes appear here, and Find takes the chat id string.
    /// </summary>
    public interface IWeChatThread
    {
        IWeChatMsgItemList WeChatMsgItems { get; }
        string ChatId { get; set; }

        DateTime ChatTime { get; set; }

        string StrRes { get; set; }

        byte[] ByteRes { get; set; }

        string ChatName { get; }
        string[] ChatImage { get; }
    }

    public interface IWeChatThreadList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList, System.Collections.Generic.IEnumerable<IWeChatThread>
    {
        IWeChatThread Add(string chatid, DateTime modifytime, string strres, byte[] byres);

        IWeChatThread Find(string chatid);

        void Clear();

        bool Remove(IWeChatThread value);

        void RemoveAt(int index);

        IWeChatThread this[int index] { get; }
    }

    /// <summary>
    /// Has both Type, a writable int, and type, a read-only WechatContactType, told apart only by
    /// case; IWeChatContactItemList.Find takes a userName string.
    /// </summary>
    public interface IWeChatContactItem : IWeChatContactItemProperty
    {
        string WeChatId { get; set; }

        string UserName { get; set; }

        int Type { get; set; }

        int CertificationFlag { get; set; }

        string EncodeUserName { get; set; }
        string WeChatAccount { get; }

        string Alias { get; }

        string Description { get; }

        WechatContactType type { get; }

        string[] ContactHeadImage { get; }
    }

    public interface IWeChatContactItemList : System.Collections.ICollection, System.Collections.IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList, System.Collections.Generic.IEnumerable<IWeChatContactItem>
    {
        IWeChatContactItem Add(string wechatid, string userName, int type, int flag, string encodename,
            byte[] contactlocal, byte[] contactother, byte[] contactremark,
            byte[] headimage, byte[] profile, byte[] social, byte[] chatroom, byte[] brand);

        IWeChatContactItem Find(string userName);

        void Clear();

        bool Remove(IWeChatContactItem value);

        void RemoveAt(int index);

        IWeChatContactItem this[int index] { get; }
    }

    public interface IWeChatAttachment : IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IObjectIdKeyDataItem
    {
        string Thumbpath { get; set; }
    }

    public interface IWeChatAttachmentList : System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList, System.Collections.Generic.IEnumerable<IWeChatAttachment>
    {
        IWeChatAttachment Add(string filePath, string thumbpath, WeChatAttachmentType msgType);

        /// <summary>
        /// Takes an object named thumbname, while the item also has an object Id key.
        /// </summary>
        IWeChatAttachment Find(object thumbname);

        void Clear();

        bool Remove(IWeChatAttachment value);

        void RemoveAt(int index);

        IWeChatAttachment this[int index] { get; }
    }

    /// <summary>
    /// Three writable strings; IWeChatManager.Account exposes one instance.
    /// </summary>
    public interface IWeChatAccount
    {
        string Id { get; set; }

        string PhoneNumber { get; set; }

        string Name { get; set; }
    }

    #endregion WeChat

    #region Whatsapp attachment

    /// <summary>
    /// Adds a writable ThumbPath to IAttachment and the shared file-media interfaces.
    /// </summary>
    public interface IWhatsappAttachment : IAttachment, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject,
        ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IObjectIdKeyDataItem
    {
        string ThumbPath { get; set; }
    }

    #endregion Whatsapp attachment
}
