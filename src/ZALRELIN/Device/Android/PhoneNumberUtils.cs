using System.Text;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Phone numbers as the phone compares them.
    /// </summary>
    static class PhoneNumberUtils
    {
        private const int MinMatch = 7;

        /// <summary>
        /// The same number: their dialable characters (digits, '+', '*', '#') are equal, or, when
        /// both have at least seven digits, their last seven digits are (so that a number with a
        /// country or trunk prefix matches one without). strict asks for the whole numbers.
        /// </summary>
        public static bool compare(string a, string b, bool strict)
        {
            if (a == null || b == null)
                return a == b;
            string x = Dialable(a), y = Dialable(b);
            if (x == y)
                return x.Length > 0 || a == b;
            if (strict)
                return false;
            string dx = Digits(x), dy = Digits(y);
            return dx.Length >= MinMatch && dy.Length >= MinMatch && dx.Substring(dx.Length - MinMatch) == dy.Substring(dy.Length - MinMatch);
        }

        private static string Dialable(string number)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in number)
            {
                if (char.IsDigit(c) || c == '+' || c == '*' || c == '#')
                    text.Append(c);
            }
            return text.ToString();
        }

        private static string Digits(string number)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in number)
            {
                if (char.IsDigit(c))
                    text.Append(c);
            }
            return text.ToString();
        }
    }
}
