/*
 * An installed app as a file media item, with package, version, size, system, boot and permission
 * details. Its extra Put overload installs from a file provider with an install medium and
 * options, and reports through the completion handler. Separate events signal Wi-Fi install and
 * uninstall completion.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IDeviceAppItem : IFileMedia, IIntIdKeyDataItem
    {
        IAsyncTask Put(IFileProvider sourceStream, AppInstallMedia appInstallMedia, AppInstallOptions options, SyncCompletedHandler completed, object userState);

        string PackageName { get; }

        string DisplayName { get; }

        string DataPath { get; }

        string Version { get; }

        int VersionCode { get; }

        long CacheSize { get; }

        long DataSize { get; }

        long Memory { get; }

        bool IsSystem { get; }

        bool IsBoot { get; }

        AppAttributes AppAttributes { get; }

        IDictionary<string, string> Permissions { get; }

        event EventHandler WiFiInstallCompleted;
        event EventHandler WiFiUnInstallCompleted;
    }
}
