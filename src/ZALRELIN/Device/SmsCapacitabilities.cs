using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 短消息操作能力
    /// </summary>
    [Flags]
    public enum SmsCapacitabilities
    {
        /// <summary>
        /// 不能
        /// </summary>
        None = 0x00,
        /// <summary>
        /// 可遍历对话线程
        /// </summary>
        Thread = 0x02,
        /// <summary>
        /// 可遍历文件夹
        /// </summary>
        Folders = 0x04,
        /// <summary>
        /// 可收发彩信
        /// </summary>
        MMS = 0x08,
        /// <summary>
        /// 接受和发送时支持多个收发人
        /// </summary>
        MultiRecipients = 0x10,
        /// <summary>
        /// 可发送
        /// </summary>
        SendMsg = 0x20,
    }
}
