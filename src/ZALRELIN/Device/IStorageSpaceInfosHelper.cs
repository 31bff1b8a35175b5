namespace ZALRELIN.Device
{
    public static class IStorageSpaceInfosHelper
    {
        /// <summary>
        /// The storage of that medium, or null when the device has none.
        /// </summary>
        public static IStorageSpaceInfo GetStorage(this IStorageSpaceInfos infos, StoreMedium medium)
        {
            foreach (IStorageSpaceInfo info in new IStorageSpaceInfo[] { infos.Memory, infos.Card, infos.ExternalCard })
            {
                if (info != null && info.StoreMedium == medium)
                    return info;
            }
            if (medium == StoreMedium.Memory)
                return infos.Memory;
            return medium == StoreMedium.Card ? infos.Card : null;
        }

        /// <summary>
        /// The root folder of the mounted, writable storage with the most room; empty when there
        /// is none.
        /// </summary>
        public static string GetMaxAvailableStorageRootPath(this IStorageSpaceInfos infos)
        {
            IStorageSpaceInfo best = null;
            foreach (IStorageSpaceInfo info in new IStorageSpaceInfo[] { infos.Memory, infos.Card, infos.ExternalCard })
            {
                if (info != null && info.CanWrite && info.MountState != StorageMountState.Unmounted
                    && (best == null || info.Available > best.Available))
                    best = info;
            }
            return best != null ? best.RootPath : string.Empty;
        }
    }
}
