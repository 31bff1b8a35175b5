/*
 * Contact record for callers, adding to IContact2 and IAccount read-write text ids, a state text
 * with its time, and sort fields.
 */
using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 输出到外部的WhatsappContactItem
    /// </summary>
    public interface IWhatsappContactItem : IContact2, IAccount
    {
        #region public 
        String UID { get; set; }
        String WhatsappID { get; set; }
        String StateText { get; set; }
        DateTime CreateStateTime { get; set; }
        int SortSign { get; set; }
        String SortSectionTitle { get; set; }
        #endregion
    }
}
