namespace ZALRELIN.Device.IOS.Contacts
{
    /// <summary>
    /// The labels of a contact's numbers, addresses, IM accounts, dates and related people. A
    /// label stored by number keeps its value as text ("3" for Work), so the values must not move.
    /// Unknown is a label no mapping knows.
    /// </summary>
    public enum PropertyLabelId
    {
        Unknown = -1,
        Other = 0,
        Home = 1,
        Work = 2,
        Mobile = 3,
        Main = 4,
        iPhone = 5,
        Homefax = 6,
        Workfax = 7,
        Otherfax = 8,
        Pager = 9,
        AssistantPhone = 10,
        Radio = 11,
        HomePage = 12,
        Birthday = 13,
        Anniversary = 14,
        IM = 15,
        AIM = 16,
        MSN = 17,
        Yahoo = 18,
        ICQ = 19,
        Jabber = 20,
        GoogleTalk = 21,
        Facebook = 22,
        Skype = 23,
        QQ = 24,
        Gadu = 25,
        Mother = 26,
        Father = 27,
        Parent = 28,
        Brother = 29,
        Sister = 30,
        Child = 31,
        Friend = 32,
        Spouse = 33,
        Partner = 34,
        Assistant = 35,
        Manager = 36,
    }
}
