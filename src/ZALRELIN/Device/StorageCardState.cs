namespace ZALRELIN.Device
{
    public enum StorageCardState
    {
        /// <summary>
        /// Mounted is zero, so an unset state reads as mounted.
        /// </summary>
        Mounted = 0, // USB中 ==> Mounted
        Unmounted = 1, // 取下安全位置 ==> Unmounted
        Shared = 2, // 适应于UMS共享 ==> Shared ==> UMS ==> Mounted
        Removed = 3, // 物理上拔下来了 ==> removed
    }
}
