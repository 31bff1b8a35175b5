namespace ZALRELIN.Device
{
    public static class IMobileResManagerHelper
    {
        /// <summary>
        /// True when the manager can load by one of the ways; a manager that names no ways has
        /// none.
        /// </summary>
        public static bool HaveLoadWays(this IMobileResManager manager, MobileResLoadWays loadWays)
        {
            IMobileResLoadWay resLoadWay = manager as IMobileResLoadWay;
            return resLoadWay != null && (resLoadWay.LoadWays & loadWays) != 0;
        }
    }
}
