namespace ZALRELIN.Device
{
    public enum FileLinkType
    {
    }
}
