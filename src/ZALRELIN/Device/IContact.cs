/*
 * Describes a contact record. Names, picture, ringtone, timestamps, pronunciations and Favorited
 * are read-write scalars. Each multi-valued field (phones, emails, addresses, groups, dates and so
 * on) is a get-only list, so entries are added, edited or removed through that list and the list
 * itself is never replaced. Edit tracking comes from IDataItem and syncing from IMobileItemSync.
 * IContact2 adds MaidenName, SocialProfiles and RelatedNames on top of IContact.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IContact : IDataItem, IIntIdKeyDataItem, IAccount, IMobileItemSync
    {
        string GivenName { get; set; }
        string MiddleName { get; set; }
        string FamilyName { get; set; }
        string FullName { get; set; }
        string FormalName { get; set; }

        byte[] PictureData { get; set; }
        string Picture { get; set; }
        string RingTone { get; set; }

        DateTime CreateTime { get; set; }
        DateTime ModifiedTime { get; set; }

        string Prefix { get; set; }
        string Suffix { get; set; }
        string GivenPronunciation { get; set; }
        string FamilyPronunciation { get; set; }
        string MiddlePronunciation { get; set; }
        bool Favorited { get; set; }

        /// <summary>
        /// Links this contact to groups by group id; see IContactGroupPropertyList.
        /// </summary>
        IContactGroupPropertyList Groups { get; }
        IContactNormalPropertyList PhoneNumbers { get; }
        IContactNormalPropertyList Emails { get; }
        IContactIMPropertyList IMAddresses { get; }
        IContactAddressPropertyList Addresses { get; }
        IContactOrganizationPropertyList Organizations { get; }
        IContactNormalPropertyList Websites { get; }
        IContactStringPropertyList NickNames { get; }
        IContactStringPropertyList Notes { get; }
        IContactDatePropertyList Dates { get; }
        IContactNormalPropertyList Sips { get; }
    }

    public interface IContact2 : IContact
    {
        string MaidenName { get; set; }
        IContactIMPropertyList SocialProfiles { get; }
        IContactNormalPropertyList RelatedNames { get; }
    }
}
