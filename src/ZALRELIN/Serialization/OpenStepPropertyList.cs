using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Writes the old ASCII (OpenStep) property list: { "key" = value; }, ( a, b ), &lt;hex&gt;.
    /// Numbers, booleans and dates, which that format lacks, take GNUstep's &lt;*I..&gt;,
    /// &lt;*R..&gt;, &lt;*BY&gt; and &lt;*D..&gt; forms.
    /// </summary>
    internal static class OpenStepPropertyList
    {
        public static byte[] Write(object root)
        {
            StringBuilder text = new StringBuilder();
            WriteValue(text, root);
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        private static void WriteValue(StringBuilder text, object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    text.Append((bool)value ? "<*BY>" : "<*BN>");
                    return;
                case TypeCode.String:
                    WriteString(text, (string)value);
                    return;
                case TypeCode.DateTime:
                    text.Append("<*D").Append(((DateTime)value).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append(" +0000>");
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    text.Append("<*R").Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture)).Append('>');
                    return;
                case TypeCode.Object:
                    break;
                default:
                    text.Append("<*I").Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture)).Append('>');
                    return;
            }
            if (value is byte[])
            {
                text.Append('<').Append(Convert.ToHexString((byte[])value).ToLowerInvariant()).Append('>');
            }
            else if (value is NSUID)
            {
                text.Append("{\"CF$UID\" = <*I").Append(((NSUID)value).Value.ToString(CultureInfo.InvariantCulture)).Append(">;}");
            }
            else if (value is IDictionary)
            {
                text.Append('{');
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (entry.Value != null)
                    {
                        WriteString(text, Convert.ToString(entry.Key));
                        text.Append(" = ");
                        WriteValue(text, entry.Value);
                        text.Append("; ");
                    }
                }
                text.Append('}');
            }
            else if (value is IList)
            {
                text.Append('(');
                string separator = string.Empty;
                foreach (object item in (IList)value)
                {
                    if (item != null)
                    {
                        text.Append(separator);
                        WriteValue(text, item);
                        separator = ", ";
                    }
                }
                text.Append(')');
            }
            else
            {
                throw new NotSupportedException("A " + value.GetType() + " has no property list form.");
            }
        }

        private static void WriteString(StringBuilder text, string value)
        {
            text.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                    case '\\':
                        text.Append('\\').Append(c);
                        break;
                    case '\n':
                        text.Append("\\n");
                        break;
                    case '\t':
                        text.Append("\\t");
                        break;
                    default:
                        text.Append(c);
                        break;
                }
            }
            text.Append('"');
        }
    }
}
