/*
 * Groups the Whatsapp account, contacts and threads with a total message count.
 */
namespace ZALRELIN.Device
{
    public interface IWhatsappManager : IMobileResManager
    {
        IWhatsappAccount Account { get; }

        IWhatsappContactList Contacts { get; }

        IWhatsappThreadList Threads { get; }

        int MsgTotalCount { get; }
    }
}
