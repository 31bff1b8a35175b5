/*
 * Gathers one WeChat data set: account, contacts, threads, app files, a total message count and
 * SmsCapacitabilities.
 */
namespace ZALRELIN.Device
{
    public interface IWeChatManager : IMobileResManager
    {
        IWeChatAccount Account { get; }
        IWeChatContactItemList Contacts { get; }

        IWeChatThreadList Threads { get; }

        SmsCapacitabilities Capacitabilities { get; }

        int MsgTotalCount { get; }

        IAppDocumentDomainList AppFiles { get; }
    }
}
