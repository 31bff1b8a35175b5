namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// How a search compares a domain or path: whole, by its start, by its end, or anywhere in it.
    /// </summary>
    public enum BackupPathMatchType
    {
        Exact,
        StartFuzzy,
        EndFuzzy,
        Fuzzy
    }
}
