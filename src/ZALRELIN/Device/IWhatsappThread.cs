/*
 * Extends ISmsThread with the conversation's message list, whose IWhatsappMsgItem entries each
 * carry their own attachment list.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的IWhatsappThread
    /// Whatsapp的对话信息
    /// </summary>
    public interface IWhatsappThread : ISmsThread
    {
        #region public
        IWhatsappMsgItemList WhatsappMsgItems { get; }
        #endregion
    }
}
