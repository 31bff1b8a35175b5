using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Conversions between the phone's values and the program's.
    /// </summary>
    static class AndroidUtils
    {
        /// <summary>
        /// The phone's times are UTC milliseconds since 1970; they are shown as local times.
        /// </summary>
        public static DateTime UTCToDateTime(long utc)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(utc).LocalDateTime;
        }

        public static long DateTimeToUTC(DateTime time)
        {
            return new DateTimeOffset(time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Local) : time).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Where a path of the phone lies: on the card (or external card) when under its root,
        /// else in the phone's memory.
        /// </summary>
        public static StoreMedium GetStoreMedium(StorageSpaceInfos storages, string path)
        {
            if (Under(storages.ExternalCard, path))
                return StoreMedium.ExternalStore;
            if (Under(storages.Card, path))
                return StoreMedium.PrimitiveStore;
            return StoreMedium.MainMemory;
        }

        private static bool Under(IStorageSpaceInfo storage, string path)
        {
            if (storage == null || string.IsNullOrEmpty(storage.RootPath) || string.IsNullOrEmpty(path))
                return false;
            string root = storage.RootPath.TrimEnd('/');
            return path == root || path.StartsWith(root + "/", StringComparison.Ordinal);
        }
    }
}
