namespace ZALRELIN.Device
{
    public enum PurposeOfPrepareSave
    {
        Add = 1,
        Change = 2,
        Clear = 3,
        /// <summary>
        /// RestoreSave has no explicit value and follows Clear, so it is 4.
        /// </summary>
        RestoreSave,
    }
}
