namespace WUL.Localization
{
    /// <summary>
    /// Texts shown to the user, by key. This build carries English only, so the text of a key is
    /// the English default its caller gives.
    /// </summary>
    public static class ML
    {
        public static string GetText(string key, string defaultText)
        {
            return defaultText;
        }
    }
}
