/*
 * Translates between instant-messaging service names, PropertyLabelId values and display label
 * strings using five lookup tables filled once in the static constructor. Lookups never change the
 * tables, and each getter returns a fixed fallback (Unknown, null or "other") when the input is
 * not found.
 */
using System.Collections.Generic;


namespace ZALRELIN.Device.iCloudBackupAndSync.Common
{
    static class IMServiceMapping
    {
        /// <summary>
        /// service2LabelType and LabelType2Service hold the same ten pairs in opposite directions,
        /// keyed by lowercase service ids such as "aim".
        /// </summary>
        static Dictionary<string, PropertyLabelId> service2LabelType;
        static Dictionary<PropertyLabelId, string> LabelType2Service;
        /// <summary>
        /// Label name per service id; only GetLabel reads it, and ids outside its ten entries give
        /// null.
        /// </summary>
        static Dictionary<PropertyLabelId, string> labelType2LabelName;

        /// <summary>
        /// string2LabelType is not filled by hand but inverted from labelType2String below, so the
        /// two stay in step. Lookups are case-sensitive, so "AIM" matches here while only "aim"
        /// matches service2LabelType.
        /// </summary>
        static Dictionary<string, PropertyLabelId> string2LabelType;
        static Dictionary<PropertyLabelId, string> labelType2String;

        static IMServiceMapping()
        {
            service2LabelType = new Dictionary<string, PropertyLabelId>();
            LabelType2Service = new Dictionary<PropertyLabelId, string>();
            labelType2LabelName = new Dictionary<PropertyLabelId, string>();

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

            labelType2LabelName.Add(PropertyLabelId.AIM, "MSN");
            labelType2LabelName.Add(PropertyLabelId.MSN, "MSN");
            labelType2LabelName.Add(PropertyLabelId.Yahoo, "MSN");
            labelType2LabelName.Add(PropertyLabelId.ICQ, "MSN");
            labelType2LabelName.Add(PropertyLabelId.GoogleTalk, "MSN");
            labelType2LabelName.Add(PropertyLabelId.Facebook, "MSN");
            labelType2LabelName.Add(PropertyLabelId.Gadu, "MSN");
            labelType2LabelName.Add(PropertyLabelId.Jabber, "MSN");
            labelType2LabelName.Add(PropertyLabelId.Skype, "Skype");
            labelType2LabelName.Add(PropertyLabelId.QQ, "QQ");

            string2LabelType = new Dictionary<string, PropertyLabelId>();
            labelType2String = new Dictionary<PropertyLabelId, string>();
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

            // Inverting uses Add, so two ids sharing one label string would make first use of the
            // class fail with a TypeInitializationException.
            foreach (KeyValuePair<PropertyLabelId, string> item in labelType2String)
            {
                string2LabelType.Add(item.Value, item.Key);
            }
        }

        public static PropertyLabelId GetLabelType(string service)
        {
            PropertyLabelId labelType;
            // Dictionary lookups reject a null key with ArgumentNullException, so service must not
            // be null; unknown names, or names differing only in case such as "AIM", give Unknown.
            if (service2LabelType.TryGetValue(service, out labelType))
            {
                return labelType;
            }

            return PropertyLabelId.Unknown;
        }

        public static string GetIMService(PropertyLabelId labelType)
        {
            string service;
            if (LabelType2Service.TryGetValue(labelType, out service))
            {
                return service;
            }

            // null marks a label type that has no IM service, e.g. Home or Other.
            return null;
        }

        public static string GetLabel(PropertyLabelId labelType)
        {
            string lable;
            if (labelType2LabelName.TryGetValue(labelType, out lable))
            {
                return lable;
            }

            return null;
        }

        public static PropertyLabelId GetLabelId(string type)
        {
            PropertyLabelId labelType;
            if (string2LabelType.TryGetValue(type, out labelType))
            {
                return labelType;
            }

            // Matches the display strings, e.g. "GaduGadu" gives Gadu, while the service id
            // "gadugadu" gives Unknown here.
            return PropertyLabelId.Unknown;
        }

        public static string GetLabelName(PropertyLabelId type)
        {
            string label;
            if (labelType2String.TryGetValue(type, out label))
            {
                return label;
            }

            // Unlisted ids such as Mobile fall back to the Other label, "other", rather than null.
            return labelType2String[PropertyLabelId.Other];
        }
    }
}
