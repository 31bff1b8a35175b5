/*
 * Maps PropertyLabelId values to and from two groups of label strings. One group of preset and
 * user labels serves GetLabelId, GetLabelName and IsPreset, and a separate capitalized group
 * serves DBGetLabelId. All tables are filled once in the static constructor and only read
 * afterwards; unknown input falls back to Unknown, Other or "other" depending on the method.
 */
using System.Collections.Generic;


namespace ZALRELIN.Device.iCloudBackupAndSync.Common
{
    static class PropertyLabelMapping
    {

        /// <summary>
        /// presetLabelTypes holds the ten labels that IsPreset treats as preset; userLabelTypes
        /// holds four more whose strings are used verbatim, including the wrapped form
        /// "_$!&lt;OtherFAX&gt;!$_".
        /// </summary>
        static Dictionary<PropertyLabelId, string> presetLabelTypes;
        static Dictionary<PropertyLabelId, string> userLabelTypes;
        static Dictionary<string, PropertyLabelId> string2LabelType;

        #region db

        static Dictionary<PropertyLabelId, string> db_labelType2String;
        static Dictionary<string, PropertyLabelId> db_string2LabelType;
        #endregion

        static PropertyLabelMapping()
        {
            presetLabelTypes = new Dictionary<PropertyLabelId, string>();
            userLabelTypes = new Dictionary<PropertyLabelId, string>();

            string2LabelType = new Dictionary<string, PropertyLabelId>();
            db_labelType2String = new Dictionary<PropertyLabelId, string>();
            db_string2LabelType = new Dictionary<string, PropertyLabelId>();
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

            userLabelTypes.Add(PropertyLabelId.iPhone, "iPhone");
            userLabelTypes.Add(PropertyLabelId.Otherfax, "_$!<OtherFAX>!$_");
            userLabelTypes.Add(PropertyLabelId.AssistantPhone, "_$!<AssistantPhone>!$_");
            userLabelTypes.Add(PropertyLabelId.Radio, "Radio");

            // Both tables feed one reverse table through Add, so a label string repeated in either
            // table would make the static constructor throw on first use.
            foreach (KeyValuePair<PropertyLabelId, string> item in presetLabelTypes)
            {
                string2LabelType.Add(item.Value, item.Key);
            }

            foreach (KeyValuePair<PropertyLabelId, string> item in userLabelTypes)
            {
                string2LabelType.Add(item.Value, item.Key);
            }

            #region db

            // These strings differ from the preset ones in case and spacing, e.g. "HomeFAX" here
            // versus "home fax" above, and there is no iPhone entry.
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

            foreach (KeyValuePair<PropertyLabelId, string> item in db_labelType2String)
            {
                db_string2LabelType.Add(item.Value, item.Key);
            }
            #endregion
        }

        public static PropertyLabelId GetLabelId(string type)
        {
            PropertyLabelId labelType;
            // Case-sensitive: "home" gives Home, while "Home" gives Unknown.
            if (string2LabelType.TryGetValue(type, out labelType))
            {
                return labelType;
            }

            return PropertyLabelId.Unknown;
        }

        #region DB
        public static PropertyLabelId DBGetLabelId(string type)
        {
            PropertyLabelId labelType;
            if (db_string2LabelType.TryGetValue(type, out labelType))
            {
                return labelType;
            }

            // Unlike GetLabelId, unmatched text falls back to Other; for example "iPhone" gives
            // Other here because the db table has no iPhone entry.
            return PropertyLabelId.Other;
        }
        #endregion

        public static string GetLabelName(PropertyLabelId type)
        {
            string label;
            // Preset labels are checked before user labels: iPhone, found only in userLabelTypes,
            // gives "iPhone", and an id in neither table gives "other".
            if (presetLabelTypes.TryGetValue(type, out label))
            {
                return label;
            }
            if (userLabelTypes.TryGetValue(type, out label))
            {
                return label;
            }

            return presetLabelTypes[PropertyLabelId.Other];
        }

        public static bool IsPreset(PropertyLabelId value)
        {
            // Only the ten preset ids return true; user ids such as Radio return false.
            return presetLabelTypes.ContainsKey(value);
        }

    }
}
