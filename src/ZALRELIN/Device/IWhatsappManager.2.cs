namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的WhatsappManager接口
    /// 用于获取与whatsApp联系人的信息
    /// </summary>
    public interface IWhatsappManager : IMobileResManager
    {
        #region public
        /// <summary>
        /// whatsapp的对话信息列表
        /// </summary>
        IWhatsappThreadList WhatsappThreads { get; }
        /// <summary>
        /// 能力信息
        /// </summary>
        SmsCapacitabilities Capacitabilities { get; }
        /// <summary>
        /// 列表信息
        /// </summary>
        int WhatsappCount { get; }
        #endregion
    }
}
