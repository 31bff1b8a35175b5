/*
 * Defines three media enums. MediaCategoryType is a flag set of content categories plus composite
 * masks that group them. MediaFolderCategory names what a folder holds or where it comes from, and
 * MediaFolderKind names how a folder is built. Both folder enums are plain exclusive codes with no
 * Flags attribute, so compare them with equality, not masks.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Each single category owns one bit, from 0x1 up to Wallpaper's 0x20000, so one value can name
    /// several categories. Test membership with a mask or HasFlag, but not against Unknown: it is
    /// zero, and HasFlag(Unknown) is true for every value.
    /// </summary>
    [Flags]
    [System.Reflection.Obfuscation]
    public enum MediaCategoryType
    {
        [System.Reflection.Obfuscation]
        Unknown = 0x00000000,
        [System.Reflection.Obfuscation]
        Music = 0x00000001,
        [System.Reflection.Obfuscation]
        Movie = 0x00000002,
        [System.Reflection.Obfuscation]
        Photo = 0x00000004,
        [System.Reflection.Obfuscation]
        CameraPhoto = 0x00000008,
        [System.Reflection.Obfuscation]
        CameraVideo = 0x00000010,
        [System.Reflection.Obfuscation]
        Tones = 0x00000020,
        /// <summary>
        /// Recording shares the VoiceMemos bit 0x40, so code that tests either name matches the
        /// same items.
        /// </summary>
        [System.Reflection.Obfuscation]
        VoiceMemos = 0x00000040, Recording = VoiceMemos,
        [System.Reflection.Obfuscation]
        Podcast = 0x00000080,
        [System.Reflection.Obfuscation]
        iTunesU = 0x00000100,
        [System.Reflection.Obfuscation]
        MusicVideo = 0x00000200,
        [System.Reflection.Obfuscation]
        TVShow = 0x00000400,
        [System.Reflection.Obfuscation]
        AudioBook = 0x00000800,
        [System.Reflection.Obfuscation]
        HomeVideos = 0x00001000,
        [System.Reflection.Obfuscation]
        Book = 0x00002000,
        [System.Reflection.Obfuscation]
        Data = 0x00004000,
        [System.Reflection.Obfuscation]
        Keybag = 0x00008000,
        [System.Reflection.Obfuscation]
        Voicemail = 0x00010000,
        [System.Reflection.Obfuscation]
        Wallpaper = 0x00020000,
        
        /// <summary>
        /// Media joins Music 0x1, Movie 0x2, Podcast 0x80, iTunesU 0x100, MusicVideo 0x200, TVShow
        /// 0x400, AudioBook 0x800 and HomeVideos 0x1000 into 0x1F83. Photos, tones, recordings and
        /// books fall outside it.
        /// </summary>
        [System.Reflection.Obfuscation]
        Media = Music | Podcast | iTunesU | AudioBook | Movie | MusicVideo
            | TVShow | HomeVideos,
        /// <summary>
        /// AllVideo works out to 0x1782. Podcast and iTunesU sit in both AllVideo and AllAudio, so
        /// an item of either kind matches both masks.
        /// </summary>
        [System.Reflection.Obfuscation]
        AllVideo = Movie | MusicVideo | TVShow | HomeVideos | Podcast | iTunesU,
        /// <summary>
        /// AllAudio is 0x981. It leaves out Tones and VoiceMemos, so ringtones and recordings do
        /// not match it.
        /// </summary>
        [System.Reflection.Obfuscation]
        AllAudio = Music | Podcast | iTunesU | AudioBook,
        /// <summary>
        /// AllPhoto takes CameraVideo in with the photos (0x4 | 0x8 | 0x10 = 0x1C), so a camera
        /// video matches this mask and not AllVideo.
        /// </summary>
        AllPhoto = Photo | CameraPhoto | CameraVideo,

        /// <summary>
        /// UnKnown is a misspelling of Unknown. Recorder and Tape are other names of the
        /// recording category (VoiceMemos, Recording).
        /// </summary>
        [System.Reflection.Obfuscation]
        UnKnown = Unknown,
        [System.Reflection.Obfuscation]
        Recorder = VoiceMemos,
        [System.Reflection.Obfuscation]
        Tape = VoiceMemos,
    }

    /// <summary>
    /// Codes run in sequence from 0 to 0x19, so a value is one category, not a set. Combining with
    /// | yields another code: Library 1 | Camera 2 gives Download 3.
    /// </summary>
    public enum MediaFolderCategory
    {
        [System.Reflection.Obfuscation]
        None = 0x00000000,
        [System.Reflection.Obfuscation]
        Library = 0x00000001,
        [System.Reflection.Obfuscation]
        Camera = 0x00000002,
        [System.Reflection.Obfuscation]
        Download = 0x00000003,
        [System.Reflection.Obfuscation]
        Virtual = 0x00000004,
        [System.Reflection.Obfuscation]
        MyStream = 0x00000005,
        [System.Reflection.Obfuscation]
        SharedStream = 0x00000006,
        [System.Reflection.Obfuscation]
        CloudCamera = 0x00000007,
        [System.Reflection.Obfuscation]
        RecentlyDeleted = 0x00000008,
        [System.Reflection.Obfuscation]
        Hidden = 0x00000009,
        [System.Reflection.Obfuscation]
        Memories = 0x0000000A,
        [System.Reflection.Obfuscation]
        Local = 0x0000000B,
        [System.Reflection.Obfuscation]
        iCloud = 0x0000000C,
        [System.Reflection.Obfuscation]
        Similar = 0x0000000D,
        [System.Reflection.Obfuscation]
        RecentlyEdited = 0x0000000E,
        [System.Reflection.Obfuscation]
        RecentlySaved = 0x0000000F,
        [System.Reflection.Obfuscation]
        RecentlyViewed = 0x00000010,
        [System.Reflection.Obfuscation]
        Activicty = 0x00000011,
        [System.Reflection.Obfuscation]
        Default = 0x00000012,
        [System.Reflection.Obfuscation]
        Device = 0x00000013,
        [System.Reflection.Obfuscation]
        OfflineDownloads = 0x00000014,
        [System.Reflection.Obfuscation]
        Photo = 0x00000015,
        [System.Reflection.Obfuscation]
        Notes = 0x00000016,
        [System.Reflection.Obfuscation]
        MFC_iCloudNotes = 0x00000017,
        [System.Reflection.Obfuscation]
        iPhoneBackup = 0x00000018,
        [System.Reflection.Obfuscation]
        i_CloudBackup = 0x00000019,

        /// <summary>
        /// Other builds' names of the categories above (Activity is the right spelling of
        /// Activicty).
        /// </summary>
        [System.Reflection.Obfuscation]
        UnknownMediaFolder = None,
        [System.Reflection.Obfuscation]
        MyMedia = Library,
        [System.Reflection.Obfuscation]
        CameraRoll = Camera,
        /// <summary>
        /// CameraRoll and PhotoCamera both equal Camera (2), so a switch over this enum can hold
        /// only one of the three names as a case label.
        /// </summary>
        [System.Reflection.Obfuscation]
        PhotoCamera = Camera,
        [System.Reflection.Obfuscation]
        AlbumPhotoStream = MyStream,
        [System.Reflection.Obfuscation]
        iCloudSharedAlbum = SharedStream,
        [System.Reflection.Obfuscation]
        iCloudCameraRoll = CloudCamera,
        [System.Reflection.Obfuscation]
        Deleted = RecentlyDeleted,
        [System.Reflection.Obfuscation]
        Activity = Activicty,
    }

    /// <summary>
    /// Values skip 3, so casting the integer 3 gives an unnamed value that Enum.IsDefined rejects.
    /// Auto is 4 and Root 5.
    /// </summary>
    public enum MediaFolderKind
    {
        [System.Reflection.Obfuscation]
        Normal = 0,
        [System.Reflection.Obfuscation]
        Smart = 1,
        [System.Reflection.Obfuscation]
        Preset = 2,
        [System.Reflection.Obfuscation]
        Auto = 4,
        [System.Reflection.Obfuscation]
        Root = 5,
        [System.Reflection.Obfuscation]
        Album = 6,
        [System.Reflection.Obfuscation]
        VirtualAlbum = 7,
        [System.Reflection.Obfuscation]
        MediaAlbumFolder = 8,
        [System.Reflection.Obfuscation]
        Official = 9,
        [System.Reflection.Obfuscation]
        UserCreated = 10,
    }
}
