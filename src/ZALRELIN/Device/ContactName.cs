using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The parts of a contact's name. Full is the name as given when there is one, otherwise it
    /// is composed from the parts.
    /// </summary>
    public struct ContactName
    {
        public string First;
        public string Middle;
        public string Last;
        public string Prefix;
        public string Suffix;
        public string FullInternal;

        public string Full
        {
            get { return GetFullName(FullInternal, First, Middle, Last, Prefix, Suffix, false, NameOrder.Auto); }
            set { FullInternal = value; }
        }

        /// <summary>
        /// Joins the non-empty parts with spaces: prefix, then given and middle names before the
        /// family name (after it for FamilyGivenName), then suffix. With preferParts the parts
        /// win and full is used only when every part is empty; without it a non-empty full wins.
        /// </summary>
        public static string GetFullName(string full, string first, string middle, string last, string prefix,
            string suffix, bool preferParts, NameOrder order)
        {
            if (!preferParts && !string.IsNullOrEmpty(full))
            {
                return full;
            }
            string[] parts = order == NameOrder.FamilyGivenName
                ? new string[] { prefix, last, first, middle, suffix }
                : new string[] { prefix, first, middle, last, suffix };
            List<string> names = new List<string>();
            foreach (string part in parts)
            {
                if (!string.IsNullOrEmpty(part))
                {
                    names.Add(part);
                }
            }
            return names.Count > 0 ? string.Join(" ", names) : full;
        }
    }
}
