/*
 * Maps PropertyLabelId values to label strings in two vocabularies, all built once in the static
 * constructor and only read afterwards. The preset and user tables together feed string2LabelType:
 * GetLabelId searches it exactly or case-insensitively, and GetLabelName maps ids back to strings.
 * IsPreset tells NamedPropertyRecord whether an id can be written as a bare type or needs type
 * "other" plus a label. A separate db_ pair maps capitalized strings such as "HomeFAX" to ids for
 * DBGetLabelId. A miss returns Unknown from GetLabelId, Other from DBGetLabelId and "other" from
 * GetLabelName.
 */
using System;
using System.Collections.Generic;


namespace ZALRELIN.Device.IOS.Contacts
{
    static class PropertyLabelMapping
    {
        /// <summary>
        /// 21 preset ids: other, home, work, the phone and fax kinds, pager, home page, anniversary
        /// and eleven relation labels.
        /// </summary>
        static Dictionary<PropertyLabelId, string> presetLabelTypes = new Dictionary<PropertyLabelId, string>();
        /// <summary>
        /// Four ids whose strings are used exactly as given here; IsPreset returns false for them.
        /// </summary>
        static Dictionary<PropertyLabelId, string> userLabelTypes = new Dictionary<PropertyLabelId, string>();

        static Dictionary<string, PropertyLabelId> string2LabelType = new Dictionary<string, PropertyLabelId>();
        static Dictionary<PropertyLabelId, string> db_labelType2String = new Dictionary<PropertyLabelId, string>();
        static Dictionary<string, PropertyLabelId> db_string2LabelType = new Dictionary<string, PropertyLabelId>();

        static PropertyLabelMapping()
        {
            presetLabelTypes.Add(PropertyLabelId.Other, "other");
            presetLabelTypes.Add(PropertyLabelId.Home, "home");
            presetLabelTypes.Add(PropertyLabelId.Work, "work");
            presetLabelTypes.Add(PropertyLabelId.Mobile, "mobile");
            presetLabelTypes.Add(PropertyLabelId.Main, "main");
            presetLabelTypes.Add(PropertyLabelId.Homefax, "home fax");
            presetLabelTypes.Add(PropertyLabelId.Workfax, "work fax");
            presetLabelTypes.Add(PropertyLabelId.Pager, "pager");

            presetLabelTypes.Add(PropertyLabelId.HomePage, "home page");
            presetLabelTypes.Add(PropertyLabelId.Anniversary, "anniversary");

            presetLabelTypes.Add(PropertyLabelId.Mother, "mother");
            presetLabelTypes.Add(PropertyLabelId.Father, "father");
            presetLabelTypes.Add(PropertyLabelId.Parent, "parent");
            presetLabelTypes.Add(PropertyLabelId.Brother, "brother");
            presetLabelTypes.Add(PropertyLabelId.Sister, "sister");
            presetLabelTypes.Add(PropertyLabelId.Child, "child");
            presetLabelTypes.Add(PropertyLabelId.Friend, "friend");
            presetLabelTypes.Add(PropertyLabelId.Spouse, "spouse");
            presetLabelTypes.Add(PropertyLabelId.Partner, "partner");
            presetLabelTypes.Add(PropertyLabelId.Assistant, "assistant");
            presetLabelTypes.Add(PropertyLabelId.Manager, "manager");

            userLabelTypes.Add(PropertyLabelId.iPhone, "iPhone");
            userLabelTypes.Add(PropertyLabelId.Otherfax, "_$!<OtherFAX>!$_");
            userLabelTypes.Add(PropertyLabelId.AssistantPhone, "_$!<AssistantPhone>!$_");
            userLabelTypes.Add(PropertyLabelId.Radio, "Radio");

            // Both tables feed one dictionary, so a string may appear only once across preset and
            // user labels, or Add throws during type initialization.
            foreach (KeyValuePair<PropertyLabelId, string> item in presetLabelTypes)
            {
                string2LabelType.Add(item.Value, item.Key);
            }
            foreach (KeyValuePair<PropertyLabelId, string> item in userLabelTypes)
            {
                string2LabelType.Add(item.Value, item.Key);
            }

            // 24 entries in capitalized form; it covers the preset ids plus Otherfax,
            // AssistantPhone and Radio, but not the iPhone user label.
            db_labelType2String.Add(PropertyLabelId.Other, "Other");
            db_labelType2String.Add(PropertyLabelId.Home, "Home");
            db_labelType2String.Add(PropertyLabelId.Work, "Work");
            db_labelType2String.Add(PropertyLabelId.Mobile, "Mobile");
            db_labelType2String.Add(PropertyLabelId.Main, "Main");
            db_labelType2String.Add(PropertyLabelId.Homefax, "HomeFAX");
            db_labelType2String.Add(PropertyLabelId.Workfax, "WorkFAX");
            db_labelType2String.Add(PropertyLabelId.Otherfax, "OtherFAX");
            db_labelType2String.Add(PropertyLabelId.Pager, "Pager");

            db_labelType2String.Add(PropertyLabelId.HomePage, "HomePage");
            db_labelType2String.Add(PropertyLabelId.Anniversary, "Anniversary");
            db_labelType2String.Add(PropertyLabelId.AssistantPhone, "AssistantPhone");
            db_labelType2String.Add(PropertyLabelId.Radio, "Radio");

            db_labelType2String.Add(PropertyLabelId.Mother, "Mother");
            db_labelType2String.Add(PropertyLabelId.Father, "Father");
            db_labelType2String.Add(PropertyLabelId.Parent, "Parent");
            db_labelType2String.Add(PropertyLabelId.Brother, "Brother");
            db_labelType2String.Add(PropertyLabelId.Sister, "Sister");
            db_labelType2String.Add(PropertyLabelId.Child, "Child");
            db_labelType2String.Add(PropertyLabelId.Friend, "Friend");
            db_labelType2String.Add(PropertyLabelId.Spouse, "Spouse");
            db_labelType2String.Add(PropertyLabelId.Partner, "Partner");
            db_labelType2String.Add(PropertyLabelId.Assistant, "Assistant");
            db_labelType2String.Add(PropertyLabelId.Manager, "Manager");

            // Built from the table above, so its 24 strings must stay unique.
            foreach (KeyValuePair<PropertyLabelId, string> item in db_labelType2String)
            {
                db_string2LabelType.Add(item.Value, item.Key);
            }
        }

        public static PropertyLabelId GetLabelId(string type)
        {
            return GetLabelId(type, false);
        }

        public static PropertyLabelId GetLabelId(string type, bool ignoreCase)
        {
            PropertyLabelId id;
            if (ignoreCase)
            {
                // Scans every entry with an ordinal case-insensitive comparison and returns the
                // first match, e.g. "HOME FAX" gives Homefax. A null type matches nothing and
                // returns Unknown.
                foreach (KeyValuePair<string, PropertyLabelId> item in string2LabelType)
                {
                    if (string.Equals(item.Key, type, StringComparison.OrdinalIgnoreCase))
                    {
                        return item.Value;
                    }
                }
            }
            else
            {
                // Exact case-sensitive lookup. Dictionary.TryGetValue throws ArgumentNullException
                // for a null key, so callers must pass a non-null type on this path.
                if (string2LabelType.TryGetValue(type, out id))
                {
                    return id;
                }
            }
            return PropertyLabelId.Unknown;
        }

        /// <summary>
        /// Get Phone label id according to string describe it.
        /// </summary>
        /// <param name="type">Phone label string id.</param>
        /// <returns></returns>
        public static PropertyLabelId DBGetLabelId(string type)
        {
            PropertyLabelId labelId;
            // Case-sensitive: "Mobile" gives Mobile but "mobile" gives Other. A miss returns Other
            // rather than Unknown, and a null type throws as in GetLabelId.
            if (db_string2LabelType.TryGetValue(type, out labelId))
            {
                return labelId;
            }
            return PropertyLabelId.Other;
        }

        public static string GetLabelName(PropertyLabelId type)
        {
            {
                string typeString;
                // Preset strings are checked before user strings; an id in neither table, e.g.
                // Unknown, yields "other".
                if (presetLabelTypes.TryGetValue(type, out typeString))
                {
                    return typeString;
                }
            }
            {
                string typeString;
                if (userLabelTypes.TryGetValue(type, out typeString))
                {
                    return typeString;
                }
            }
            return presetLabelTypes[PropertyLabelId.Other];
        }

        public static bool IsPreset(PropertyLabelId value)
        {
            // True only for the 21 preset ids; the four user ids return false, so
            // NamedPropertyRecord writes them as type "other" with a label.
            return presetLabelTypes.ContainsKey(value);
        }
    }
}
