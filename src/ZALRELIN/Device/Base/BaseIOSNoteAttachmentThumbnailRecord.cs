namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One preview image of a note attachment.
    /// </summary>
    public class BaseIOSNoteAttachmentThumbnailRecord : DataRecord
    {
        public int id;
        public int attachmentid;
        public int width;
        public int height;
        public string typename;
        public string thumbname;
        public string folder;
        public string childfolder;
    }
}
