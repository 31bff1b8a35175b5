/*
 * Entry point for a device's contact data: contacts, groups, accounts, property labels and the
 * Capacitabibities value.
 */
namespace ZALRELIN.Device
{
    public interface IContactManager : IMobileResManager, IMobileReadSync
    {
        IContactList Contacts { get; }
        IContactGroupList Groups { get; }
        IContactAccountList Accounts { get; }
        IContactPropertyLabelList Labels { get; }

        ContactCapacitabilities Capacitabibities { get; }
    }
}
