// Part of the iPhone protocol stand-in: the names of the device link (DL) messages and file
// attributes the backup service exchanges.
namespace ZALRELIN.Device.IOS.Protocols
{
    public static class DataLinkProto
    {
        public const string DLMessageUploadFiles = "DLMessageUploadFiles";
        public const string DLMessageDownloadFiles = "DLMessageDownloadFiles";
        public const string DLContentsOfDirectory = "DLContentsOfDirectory";
        public const string DLMessageCreateDirectory = "DLMessageCreateDirectory";
        public const string DLMessageMoveFiles = "DLMessageMoveFiles";
        public const string DLMessageMoveItems = "DLMessageMoveItems";
        public const string DLMessageRemoveFiles = "DLMessageRemoveFiles";
        public const string DLMessageRemoveItems = "DLMessageRemoveItems";
        public const string DLMessageCopyItem = "DLMessageCopyItem";
        public const string DLMessageGetFreeDiskSpace = "DLMessageGetFreeDiskSpace";
        public const string DLMessageProcessMessage = "DLMessageProcessMessage";
        public const string DLMessageStatusResponse = "DLMessageStatusResponse";
        public const string DLMessageDisconnect = "DLMessageDisconnect";

        public const string DLFileModificationDate = "DLFileModificationDate";
        public const string DLFileSize = "DLFileSize";
        public const string DLFileType = "DLFileType";
        public const string DLFileTypeRegular = "DLFileTypeRegular";
        public const string DLFileTypeDirectory = "DLFileTypeDirectory";
        public const string DLFileTypeLink = "DLFileTypeSymbolicLink";
        public const string DLFileTypeUnknown = "DLFileTypeUnknown";
    }
}
