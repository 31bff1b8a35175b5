/*
 * Defines the kinds of requests used by the iCloud sync code, plus two event delegate types.
 */
using System;
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Values count up from 0 in declared order, so Unknown is 0 and equals default(RequestType),
    /// and Login is 3; reordering the members changes every stored number.
    /// </summary>
    enum RequestType
    {
        [Obfuscation]
        Unknown,
        [Obfuscation]
        Calendar,
        [Obfuscation]
        Contacts,
        [Obfuscation]
        Login,
        [Obfuscation]
        Notes,
        [Obfuscation]
        Photos,
        [Obfuscation]
        Reminders,
        [Obfuscation]
        TokenLogin,
    }

    internal delegate void ExceptionCancelEventHandler(object sender, ExceptionCancelEventArgs e);
    public delegate void WebAuthOverdueDelegate(object sender, EventArgs e);
}
