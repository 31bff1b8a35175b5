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
        /// <summary>
        /// The three purposes a transfer asks for: a plain save, a save that first compares with
        /// the items already there (merge, skip duplicates), and a save that first empties the
        /// destination.
        /// </summary>
        SavingContent = 5,
        ComparingContentItem = 6,
        ClearingDestAll = 7,
        Cleanup = 8,
        ByTransfer = 9,
        Save = 10,
        Backup = 11,
        EnterToolMode = 12,

        /// <summary>
        /// Other builds' names of the same purposes.
        /// </summary>
        Import = SavingContent,
        SaveOnly = SavingContent,
        Merge = ComparingContentItem,
        SaveWithList = ComparingContentItem,
        Overwrite = ClearingDestAll,
        SaveAll = ClearingDestAll,
        SelectEntireDevice = ClearingDestAll,
        Restore = RestoreSave,
    }
}
