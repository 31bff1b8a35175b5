/*
 * Provides fixed lookup tables for instant-messaging labels, filled once by the static constructor
 * and only read afterwards. One pair of tables maps the ten lowercase network keys to
 * PropertyLabelId and back, and a third gives each network a display string. A fourth, wider table
 * maps category, network, IM and relation ids to strings, and its inverse is built from it.
 * IMAddressPropertyRecord uses the network keys for its service field and the wider table for
 * label and type. A miss returns Unknown, null or "other" depending on the method.
 */
using System.Collections.Generic;


namespace ZALRELIN.Device.IOS.Contacts
{
    static class IMServiceMapping
    {
        /// <summary>
        /// Keyed by lowercase network strings; GetLabelType lowercases its input before looking
        /// here.
        /// </summary>
        static Dictionary<string, PropertyLabelId> service2LabelType = new Dictionary<string, PropertyLabelId>();
        /// <summary>
        /// Exact inverse of service2LabelType over the same ten networks.
        /// </summary>
        static Dictionary<PropertyLabelId, string> LabelType2Service = new Dictionary<PropertyLabelId, string>();
        static Dictionary<PropertyLabelId, string> LabelType2LabelName = new Dictionary<PropertyLabelId, string>();

        /// <summary>
        /// Inverse of labelType2String, built at the end of the static constructor; every string in
        /// that table must be unique, or Add throws and the whole class fails to initialize on
        /// first use.
        /// </summary>
        static Dictionary<string, PropertyLabelId> string2LabelType = new Dictionary<string, PropertyLabelId>();
        static Dictionary<PropertyLabelId, string> labelType2String = new Dictionary<PropertyLabelId, string>();

        static IMServiceMapping()
        {
            service2LabelType.Add("aim", PropertyLabelId.AIM);
            service2LabelType.Add("msn", PropertyLabelId.MSN);
            service2LabelType.Add("yahoo", PropertyLabelId.Yahoo);
            service2LabelType.Add("icq", PropertyLabelId.ICQ);
            service2LabelType.Add("googletalk", PropertyLabelId.GoogleTalk);
            service2LabelType.Add("facebook", PropertyLabelId.Facebook);
            service2LabelType.Add("skype", PropertyLabelId.Skype);
            service2LabelType.Add("qq", PropertyLabelId.QQ);
            service2LabelType.Add("gadugadu", PropertyLabelId.Gadu);
            service2LabelType.Add("jabber", PropertyLabelId.Jabber);


            LabelType2Service.Add(PropertyLabelId.AIM, "aim");
            LabelType2Service.Add(PropertyLabelId.MSN, "msn");
            LabelType2Service.Add(PropertyLabelId.Yahoo, "yahoo");
            LabelType2Service.Add(PropertyLabelId.ICQ, "icq");
            LabelType2Service.Add(PropertyLabelId.GoogleTalk, "googletalk");
            LabelType2Service.Add(PropertyLabelId.Facebook, "facebook");
            LabelType2Service.Add(PropertyLabelId.Skype, "skype");
            LabelType2Service.Add(PropertyLabelId.QQ, "qq");
            LabelType2Service.Add(PropertyLabelId.Gadu, "gadugadu");
            LabelType2Service.Add(PropertyLabelId.Jabber, "jabber");

            LabelType2LabelName.Add(PropertyLabelId.AIM, "AIM");
            LabelType2LabelName.Add(PropertyLabelId.MSN, "MSN");
            LabelType2LabelName.Add(PropertyLabelId.Yahoo, "Yahoo");
            LabelType2LabelName.Add(PropertyLabelId.ICQ, "ICQ");
            LabelType2LabelName.Add(PropertyLabelId.GoogleTalk, "GoogleTalk");
            LabelType2LabelName.Add(PropertyLabelId.Facebook, "Facebook");
            LabelType2LabelName.Add(PropertyLabelId.Gadu, "GaduGadu");
            LabelType2LabelName.Add(PropertyLabelId.Jabber, "Jabber");
            LabelType2LabelName.Add(PropertyLabelId.Skype, "Skype");
            LabelType2LabelName.Add(PropertyLabelId.QQ, "QQ");


            // 25 entries: the three categories, the ten networks, the IM id and eleven relation
            // labels. For networks the strings match LabelType2LabelName.
            labelType2String.Add(PropertyLabelId.Other, "other");
            labelType2String.Add(PropertyLabelId.Home, "home");
            labelType2String.Add(PropertyLabelId.Work, "work");
            labelType2String.Add(PropertyLabelId.AIM, "AIM");
            labelType2String.Add(PropertyLabelId.MSN, "MSN");
            labelType2String.Add(PropertyLabelId.Yahoo, "Yahoo");
            labelType2String.Add(PropertyLabelId.ICQ, "ICQ");
            labelType2String.Add(PropertyLabelId.Skype, "Skype");
            labelType2String.Add(PropertyLabelId.Jabber, "Jabber");
            labelType2String.Add(PropertyLabelId.QQ, "QQ");
            labelType2String.Add(PropertyLabelId.GoogleTalk, "GoogleTalk");
            labelType2String.Add(PropertyLabelId.Facebook, "Facebook");
            labelType2String.Add(PropertyLabelId.Gadu, "GaduGadu");
            labelType2String.Add(PropertyLabelId.IM, "IM");

            labelType2String.Add(PropertyLabelId.Mother, "mother");
            labelType2String.Add(PropertyLabelId.Father, "father");
            labelType2String.Add(PropertyLabelId.Parent, "parent");
            labelType2String.Add(PropertyLabelId.Brother, "brother");
            labelType2String.Add(PropertyLabelId.Sister, "sister");
            labelType2String.Add(PropertyLabelId.Child, "child");
            labelType2String.Add(PropertyLabelId.Friend, "friend");
            labelType2String.Add(PropertyLabelId.Spouse, "spouse");
            labelType2String.Add(PropertyLabelId.Partner, "partner");
            labelType2String.Add(PropertyLabelId.Assistant, "assistant");
            labelType2String.Add(PropertyLabelId.Manager, "manager");

            // Inverting here rather than adding by hand keeps both directions in step whenever an
            // entry is added above.
            foreach (KeyValuePair<PropertyLabelId, string> item in labelType2String)
            {
                string2LabelType.Add(item.Value, item.Key);
            }
        }

        /// <summary>
        /// Get label id according to service id
        /// </summary>
        /// <param name="service">Service id</param>
        /// <returns></returns>
        public static PropertyLabelId GetLabelType(string service)
        {
            // Null or empty input and any miss return Unknown; mixed-case input such as an
            // upper-case network key still matches after SafeToLower.
            PropertyLabelId labelType;
            if (!string.IsNullOrEmpty(service) &&
                service2LabelType.TryGetValue(service.SafeToLower(), out labelType))
            {
                return labelType;
            }
            return PropertyLabelId.Unknown;
        }

        /// <summary>
        /// Get service corresponding to label id
        /// </summary>
        /// <param name="labelType"></param>
        /// <returns></returns>
        public static string GetIMService(PropertyLabelId labelType)
        {
            // Returns null for any id that is not one of the ten networks, including Home, Work,
            // Other and IM.
            string serviceName;
            if (LabelType2Service.TryGetValue(labelType, out serviceName))
            {
                return serviceName;
            }
            return null;
        }

        public static string GetLabel(PropertyLabelId labelType)
        {
            // Covers only the ten networks and returns null for other ids, unlike GetLabelName,
            // which falls back to "other".
            string label;
            if (LabelType2LabelName.TryGetValue(labelType, out label))
            {
                return label;
            }
            return null;
        }

        /// <summary>
        /// Get label id according to label string
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static PropertyLabelId GetLabelId(string type)
        {
            // Exact, case-sensitive match, e.g. "work" gives Work but "Work" gives Unknown; null
            // or empty input also gives Unknown.
            PropertyLabelId id;
            if (!string.IsNullOrEmpty(type) &&
                string2LabelType.TryGetValue(type, out id))
            {
                return id;
            }
            return PropertyLabelId.Unknown;
        }

        public static string GetLabelName(PropertyLabelId type)
        {
            string typeString;
            // Ids without an entry, such as Mobile, fall back to "other" instead of null, so
            // callers always get a usable type string.
            if (labelType2String.TryGetValue(type, out typeString))
            {
                return typeString;
            }
            return labelType2String[PropertyLabelId.Other];
        }
    }
}
