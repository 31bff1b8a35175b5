using System.Drawing;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A part of an MMS: a file on the phone with its content type. Saved with its message.
    /// </summary>
    internal class Attachment : FileMedia<FileMediaRecord>, IAttachment
    {
        private readonly SMSManager owner;
        private string contentType;

        public Attachment(SMSManager owner, string title, string fileName, string mimeType, MediaType mediaType)
            : base(fileName)
        {
            this.owner = owner;
            Title = title;
            contentType = mimeType;
            MediaType = mediaType;
        }

        public Attachment(SMSManager owner, SmsPartNode part)
            : this(owner, part.name, part.path, part.contenttype, ZALRELIN.Common.MediaTypeHelper.MediaTypeByMimeType(part.contenttype))
        {
            Id = part.id;
        }

        public int Id { get; set; }

        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }

        public override FileManager FileManager
        {
            get { return owner.Device.FileManager; }
        }

        /// <summary>
        /// No thumbnails are made of the parts.
        /// </summary>
        public Image GetThumbnailImage(Size resolution)
        {
            return null;
        }

        public SmsPartNode ToNode()
        {
            return new SmsPartNode { id = Id, contenttype = contentType, name = Title, path = Path };
        }
    }
}
