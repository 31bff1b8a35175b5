using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 资源读取方式
    /// </summary>
    [Flags]
    public enum MobileResLoadWay
    {
        /// <summary>
        /// 未知/自动
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 自动
        /// </summary>
        Auto = 0,
        /// <summary>
        /// 协议
        /// </summary>
        Protocol = 0x1,
        /// <summary>
        /// 解析文件
        /// </summary>
        File = 0x2,
        /// <summary>
        /// 中继
        /// </summary>
        Relay = 0x8,
        /// <summary>
        /// 不能备份
        /// </summary>
        NoBackup = Protocol | File | Relay,
        /// <summary>
        /// 可备份
        /// </summary>
        Backup = 0x10,
        /// <summary>
        /// 全部
        /// </summary>
        All = NoBackup | Backup,

        /// <summary>
        /// AllMask covers only the low four bits. Backup (0x10) lies outside it, so All &amp;
        /// AllMask equals NoBackup (0xB).
        /// </summary>
        AllMask = 0xF,

        /// <summary>
        /// Full, Quick and Tranditional are the ways that do not go through a backup; the
        /// transfer passes them together when no backup is made. Their bits lie outside
        /// MobileResLoadWays' own bits, so a cast of them to MobileResLoadWays matches none of
        /// that enum's ways.
        /// </summary>
        Full = 0x20,
        Quick = 0x40,
        Tranditional = 0x80,
        AccurateEnum = 0x100,
        WithThumbnail = 0x200,

        /// <summary>
        /// None is another name of Unknown/Auto (0): no particular way asked for.
        /// </summary>
        None = Unknown,
    }
}
