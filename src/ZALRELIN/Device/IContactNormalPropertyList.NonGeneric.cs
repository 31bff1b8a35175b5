namespace ZALRELIN.Device
{
    /// <summary>
    /// Labelled string values of a contact: phone numbers, emails, websites, SIP addresses.
    /// </summary>
    public interface IContactNormalPropertyList : IContactNormalPropertyList<IContactNormalProperty>
    {
    }
}
