/*
 * Extends ISmsItem with the message's attachments, held as an IWhatsappAttachmentList.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的IWhatsappMsgItem
    /// </summary>
    public interface IWhatsappMsgItem : ISmsItem
    {
        #region public
        IWhatsappAttachmentList WhatsappAttachments { get; }
        #endregion
    }
}
