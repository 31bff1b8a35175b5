namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// One attachment of a note; Path is the file's place on the phone.
    /// </summary>
    public class BaseIOSNoteAttachmentRecord : DataRecord
    {
        public int id;
        public int parentid;
        public int width;
        public int height;
        public string thumbname;
        public string folder;
        public string childfolder;
        public string appid;
        public string utitype;
        public string usertitle;
        public string tableColumnname;
        public bool iscallrecording;
        public string Title;
        public string Path;
        public string FileName;
        public string Extension;
        public string MimeType;
        public MediaType MediaType;
    }
}
