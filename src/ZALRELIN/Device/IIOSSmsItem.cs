/*
 * An SMS item with a settable UID, a MIME type and a raw byte payload.
 */
namespace ZALRELIN.Device
{
    public interface IIOSSmsItem : ISmsItem
    {
        string UID { get; set; }

        string MimeType { get; }

        byte[] Payload { get; }
    }
}
