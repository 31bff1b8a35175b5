/*
 * Defines the integer codes used in this protocol layer: lockdown error values, kinds and
 * protection classes for backup database entries, backup command modes, data sync categories, and
 * usbmuxd message types and result codes. None of these types holds logic; what matters is the
 * exact number each member carries. Several enums number their members implicitly by position, so
 * inserting or reordering members changes the stored values.
 */
using System.Reflection;

namespace ZALRELIN.Device.IOS.Protocols {
    /// <summary>
    /// Backed by uint because every nonzero code is larger than int.MaxValue (2147483647).
    /// Undefined is 3892314113, which is 0xE8000001, and each later member through
    /// MissingBundleVersion adds exactly one, ending at 0xE800009C.
    /// </summary>
    public enum LockdownErrorCode : uint {
        /// <summary>
        /// Success is the only zero member, so default(LockdownErrorCode) reads as Success.
        /// </summary>
        Success = 0,
        Undefined = 3892314113,
        BadHeader = 3892314114,
        NoResources = 3892314115,
        Read = 3892314116,
        Write = 3892314117,
        UnknownPacket = 3892314118,
        InvalidArgument = 3892314119,
        NotFound = 3892314120,
        IsDirectory = 3892314121,
        Permission = 3892314122,
        NotConnected = 3892314123,
        TimeOut = 3892314124,
        Overrun = 3892314125,
        EOF = 3892314126,
        Unsupported = 3892314127,
        FileExists = 3892314128,
        Busy = 3892314129,
        Crypto = 3892314130,
        InvalidResponse = 3892314131,
        MissingKey = 3892314132,
        MissingValue = 3892314133,
        GetProhibited = 3892314134,
        SetProhibited = 3892314135,
        RemoveProhibited = 3892314136,
        ImmutableValue = 3892314137,
        PasswordProtected = 3892314138,
        MissingHostID = 3892314139,
        InvalidHostID = 3892314140,
        SessionActive = 3892314141,
        SessionInactive = 3892314142,
        MissingSessionID = 3892314143,
        InvalidSessionID = 3892314144,
        MissingService = 3892314145,
        InvalidService = 3892314146,
        InvalidCheckin = 3892314147,
        CheckinTimeout = 3892314148,
        MissingPairRecord = 3892314149,
        InvalidActivationRecord = 3892314150,
        MissingActivationRecord = 3892314151,
        WrongDroid = 3892314152,
        SUVerification = 3892314153,
        SUPatch = 3892314154,
        SUFirmware = 3892314155,
        ProvisioningProfileNotValid = 3892314156,
        SendMessage = 3892314157,
        ReceiveMessage = 3892314158,
        MissingOptions = 3892314159,
        MissingImageType = 3892314160,
        DigestFailed = 3892314161,
        StartService = 3892314162,
        InvalidDiskImage = 3892314163,
        MissingDigest = 3892314164,

        Mux = 3892314165,
        ApplicationAlreadyInstalled = 3892314166,
        ApplicationMoveFailed = 3892314167,
        ApplicationSINFCaptureFailed = 3892314168,
        ApplicationSandboxFailed = 3892314169,
        ApplicationVerificationFailed = 3892314170,
        ArchiveDestructionFailed = 3892314171,
        BundleVerificationFailed = 3892314172,
        CarrierBundleCopyFailed = 3892314173,
        CarrierBundleDirectoryCreationFailed = 3892314174,
        CarrierBundleMissingSupportedSIMs = 3892314175,
        CommCenterNotificationFailed = 3892314176,
        ContainerCreationFailed = 3892314177,
        ContainerP0wnFailed = 3892314178,
        ContainerRemovalFailed = 3892314179,
        EmbeddedProfileInstallFailed = 3892314180,
        Error = 3892314181,
        ExecutableTwiddleFailed = 3892314182,
        ExistenceCheckFailed = 3892314183,
        InstallMapUpdateFailed = 3892314184,
        ManifestCaptureFailed = 3892314185,
        MapGenerationFailed = 3892314186,
        MissingBundleExecutable = 3892314187,
        MissingBundleIdentifier = 3892314188,
        MissingBundlePath = 3892314189,
        MissingContainer = 3892314190,
        NotificationFailed = 3892314191,
        PackageExtractionFailed = 3892314192,
        PackageInspectionFailed = 3892314193,
        PackageMoveFailed = 3892314194,
        PathConversionFailed = 3892314195,
        RestoreContainerFailed = 3892314196,
        SeatbeltProfileRemovalFailed = 3892314197,
        StageCreationFailed = 3892314198,
        SymlinkFailed = 3892314199,
        iTunesArtworkCaptureFailed = 3892314200,
        iTunesMetadataCaptureFailed = 3892314201,
        AlreadyArchived = 3892314202,

        ServiceLimit = 3892314203,
        InvalidPairRecord = 3892314204,
        ServiceProhibited = 3892314205,
        CheckinSetupFailed = 3892314206,
        CheckinConnectionFailed = 3892314207,
        CheckinReceiveFailed = 3892314208,
        CheckinResponseFailed = 3892314209,
        CheckinSendFailed = 3892314210,
        MuxCreateListener = 3892314211,
        MuxGetListener = 3892314212,
        MuxConnect = 3892314213,

        UnknownCommand = 3892314214,

        APIInternal = 3892314215,

        SavePairRecordFailed = 3892314216,
        CheckinOutOfMemory = 3892314217,
        DeviceTooNew = 3892314218,
        DeviceRefNoGood = 3892314219,
        CannotTranslate = 3892314220,

        MobileImageMounterMissingImageSignature = 3892314221,
        MobileImageMounterResponseCreationFailed = 3892314222,
        MobileImageMounterMissingImageType = 3892314223,
        MobileImageMounterMissingImagePath = 3892314224,
        MobileImageMounterImageMapLoadFailed = 3892314225,
        MobileImageMounterAlreadyMounted = 3892314226,
        MobileImageMounterImageMoveFailed = 3892314227,
        MobileImageMounterMountPathMissing = 3892314228,
        MobileImageMounterMountPathNotEmpty = 3892314229,
        MobileImageMounterImageMountFailed = 3892314230,
        MobileImageMounterTrustCacheLoadFailed = 3892314231,
        MobileImageMounterDigestFailed = 3892314232,
        MobileImageMounterDigestCreationFailed = 3892314233,
        MobileImageMounterImageVerificationFailed = 3892314234,
        MobileImageMounterImageInfoCreationFailed = 3892314235,
        MobileImageMounterImageMapStoreFailed = 3892314236,

        BonjourSetup = 3892314237,
        DeviceOSVersionTooLow = 3892314238,
        NoWifiSyncSupport = 3892314239,
        DeviceFamilyNotSupported = 3892314240,

        EscrowLocked = 3892314241,
        PairingProhibited = 3892314242,
        ProhibitedBySupervision = 3892314243,

        DeviceDisconnected = 3892314244,
        TooBig = 3892314245,
        PackagePatchFailed = 3892314246,
        IncorrectArchitecture = 3892314247,
        PluginCopyFailed = 3892314248,
        BreadcrumbFailed = 3892314249,
        BreadcrumbUnlock = 3892314250,
        GeoJSONCaptureFailed = 3892314251,
        NewsstandArtworkCaptureFailed = 3892314252,
        MissingCommand = 3892314253,
        NotEntitled = 3892314254,
        MissingPackagePath = 3892314255,
        MissingContainerPath = 3892314256,
        MissingApplicationIdentifier = 3892314257,
        MissingAttributeValue = 3892314258,
        LookupFailed = 3892314259,
        DictCreationFailed = 3892314260,
        UserDeniedPairing = 3892314261,
        PairingDialogResponsePending = 3892314262,
        InstallProhibited = 3892314263,
        UninstallProhibited = 3892314264,
        FMiPProtected = 3892314265,
        MCProtected = 3892314266,
        MCChallengeRequired = 3892314267,
        MissingBundleVersion = 3892314268,
        /// <summary>
        /// This member leaves the consecutive run: 3892346901 is 0xE8008015, far above
        /// MissingBundleVersion, and EscrowFailure follows it by one. A test such as value &lt;=
        /// MissingBundleVersion therefore does not cover these two.
        /// </summary>
        ProfileNotFound = 3892346901,
        EscrowFailure = 3892346902
    }

    /// <summary>
    /// Stored as a byte. File, Folder and Symlink are distinct bits (1, 2, 4), so All is 7, which
    /// equals File | Folder | Symlink, and Error, 0, has no bit set. There is no Flags attribute,
    /// so ToString of a combination such as 3 prints the number instead of joined names.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public enum MbdbFileType : byte {
        Error = 0,
        File = 1,
        Folder = 2,
        Symlink = 4,
        All = 7
    }

    /// <summary>
    /// Members are numbered implicitly 0, 1, 2 in declaration order and, lacking a modifier, are
    /// internal to the assembly.
    /// </summary>
    enum MbdbNode {
        Key,
        Domain,
        Path
    }

    /// <summary>
    /// Implicit values run from Link 0 to Recovery 5. AfterFirstUnlock is an alias for 3, so it
    /// compares equal to AccessAfterFirstUserAuth, and Enum.ToString of 3 may return either name.
    /// Inserting a member before Recovery would shift Normal and Recovery.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public enum MbdbProtectionClass : byte {
        Link,
        Complete,
        CompleteUnlessOpen,
        AccessAfterFirstUserAuth,
        Normal,
        Recovery,
        AfterFirstUnlock = AccessAfterFirstUserAuth
    }

    /// <summary>
    /// Numbered by position from Dir 0 to HashFile 3, with the member spelled CamerRollFile at 1.
    /// </summary>
    [Obfuscation(Exclude = false)]
    public enum NodeType {
        Dir,
        CamerRollFile,
        NoHashFile,
        HashFile
    }

    /// <summary>
    /// Values follow declaration order from CMD_BACKUP 0 to CMD_CLOUD 7, so new modes belong at the
    /// end to keep existing numbers.
    /// </summary>
    enum cmd_mode {
        /** Backup device data */
        CMD_BACKUP,
        /** Restore device data */
        CMD_RESTORE,
        /** Get information on last backup */
        CMD_INFO,
        /** List files in last backup */
        CMD_LIST,
        /** Extract files from a backup */
        CMD_UNBACK,
        /** change backup encryption password */
        CMD_CHANGEPW,
        /** Leave a running backup process */
        CMD_LEAVE,
        /** Cloud backup */
        CMD_CLOUD
    }

    /// <summary>
    /// Numbered by position: Contacts is 0 and Notes is 3.
    /// </summary>
    public enum MobileDataSync
    {
        Contacts,
        Bookmarks,
        Calendars,
        Notes
    }

    /// <summary>
    /// Numbering starts at 1 with no zero member, so a zeroed header's message field,
    /// default(usbmuxd_msgtype), matches no name.
    /// </summary>
    enum usbmuxd_msgtype
    {
        RESULT = 1,
        CONNECT = 2,
        LISTEN = 3,
        DEVICE_ADD = 4,
        DEVICE_REMOVE = 5,
        Paired = 6,
        UnPaired = 7,
        PLIST = 8
    }

    /// <summary>
    /// Failure results use negative values and OK is 0, with positive codes above it. 4 and 5 have
    /// no member, so a received 4 or 5 casts without error but has no name. The int base makes this
    /// four bytes wide inside usbmuxd_result_msg.
    /// </summary>
    enum usbmuxd_result
    {
        [Obfuscation]
        Timeout = -4,
        [Obfuscation]
        NotConnect = -3,
        [Obfuscation]
        BadPacket = -2,
        Unknown = -1,
        [Obfuscation]
        OK = 0,
        [Obfuscation]
        BADCOMMAND = 1,
        [Obfuscation]
        BADDEV = 2,
        [Obfuscation]
        CONNREFUSED = 3,
        [Obfuscation]
        BADVERSION = 6
    }
}
