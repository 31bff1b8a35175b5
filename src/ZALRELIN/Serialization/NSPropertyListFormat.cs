namespace ZALRELIN.Serialization
{
    /// <summary>
    /// The encodings of a property list, numbered as Apple's CFPropertyListFormat.
    /// </summary>
    public enum NSPropertyListFormat
    {
        OpenStep = 1,
        Xml = 100,
        Binary = 200
    }
}
