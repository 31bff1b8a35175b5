namespace ZALRELIN.Device
{
    /// <summary>
    /// Marks the manager of one kind of a device's data (contacts, photos...); what it can do is
    /// told by the sync interfaces it implements beside this one.
    /// </summary>
    public interface IMobileResManager
    {
    }
}
