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
        /// destination. A plain save is the one the first names call Clear: nothing to prepare.
        /// </summary>
        SavingContent = Clear,
        ComparingContentItem = 6,
        ClearingDestAll = 7,
        Cleanup = 8,
        ByTransfer = 9,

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
        Restore = SavingContent,
        Save = ComparingContentItem,
        Backup = ComparingContentItem,
        EnterToolMode = ClearingDestAll,
    }
}
