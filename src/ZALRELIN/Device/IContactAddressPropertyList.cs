namespace ZALRELIN.Device
{
    /// <summary>
    /// Addresses are added by label; the parts are then set on the new entry.
    /// </summary>
    public interface IContactAddressPropertyList : INamedPropertyList<IAddressProperty>
    {
    }
}
