/*
 * Item statistics for a device, one IStatItem per data category in IDataStatistics.
 * IDataStatistics2 does not extend IDataStatistics; it exposes its figures through a single
 * IStatItems collection instead.
 */
namespace ZALRELIN.Device
{
    public interface IDataStatistics : IMobileReadSync
    {
        IStatItem Contacts { get; }

        IStatItem Sms { get; }

        IStatItem AppInfo { get; }

        IStatItem Photos { get; }

        IStatItem Musics { get; }

        IStatItem Medias { get; }

        IStatItem Playlists { get; }

        IStatItem Movies { get; }

        IStatItem Calllog { get; }

        IStatItem Events { get; }

        IStatItem Books { get; }

        IStatItem MMS { get; }

        IStatItem Msg { get; }

        IStatItem Cameras { get; }

        IStatItem Recordings { get; }

        IStatItem Ringtones { get; }

        IStatItem UserData { get; }

        IStatItem Pictures { get; }
    }

    public interface IDataStatistics2 : IMobileReadSync
    {
        IStatItems Stats { get; }
    }
}
