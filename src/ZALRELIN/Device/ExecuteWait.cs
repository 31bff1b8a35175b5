namespace ZALRELIN.Device
{
    /// <summary>
    /// How a program task waits on its program. None: until it exits, reading its output as it
    /// comes.
    /// </summary>
    public enum ExecuteWait
    {
        None,
    }
}
