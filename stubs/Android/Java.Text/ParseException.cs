// Stand-in for java.text.ParseException: text that does not fit a date format.
using System;

namespace Java.Text
{
    public class ParseException : Exception
    {
        public ParseException(string message)
            : base(message)
        {
        }
    }
}
