// Part of the stand-in contacts provider: the WHERE clause of a query, update or delete, over
// one row's columns. It takes comparisons (=, ==, <>, !=, <, <=, >, >=), IN lists, AND, OR, NOT,
// brackets, numbers, 'text', NULL and ? for the next selection argument, with SQL's NULL logic:
// a comparison with NULL is neither true nor false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Android.Content
{
    internal class Selection
    {
        static readonly Regex Token = new Regex(@"\s*('(?:[^']|'')*'|-?\d+(?:\.\d+)?|[A-Za-z_][A-Za-z0-9_.]*|<>|!=|<=|>=|==|[=<>(),?])");

        readonly List<string> tokens = new List<string>();
        readonly string[] args;
        int pos;
        int argIndex;

        Selection(string where, string[] args)
        {
            this.args = args ?? new string[0];
            int at = 0;
            while (at < where.Length && where.Substring(at).Trim().Length > 0)
            {
                Match m = Token.Match(where, at);
                if (!m.Success || m.Index != at)
                {
                    throw new ArgumentException("Bad selection near: " + where.Substring(at));
                }
                tokens.Add(m.Groups[1].Value);
                at += m.Length;
            }
        }

        /// <summary>
        /// A test that takes a row only where the clause is true; an empty clause takes every row.
        /// </summary>
        public static Func<IDictionary<string, object>, bool> Compile(string where, string[] args)
        {
            if (string.IsNullOrWhiteSpace(where))
            {
                return row => true;
            }
            Selection s = new Selection(where, args);
            Func<IDictionary<string, object>, bool?> test = s.Or();
            if (s.pos < s.tokens.Count)
            {
                throw new ArgumentException("Bad selection near: " + s.tokens[s.pos]);
            }
            return row => test(row) == true;
        }

        Func<IDictionary<string, object>, bool?> Or()
        {
            var left = And();
            while (Accept("OR"))
            {
                var l = left;
                var r = And();
                left = row => l(row) | r(row);
            }
            return left;
        }

        Func<IDictionary<string, object>, bool?> And()
        {
            var left = Not();
            while (Accept("AND"))
            {
                var l = left;
                var r = Not();
                left = row => l(row) & r(row);
            }
            return left;
        }

        Func<IDictionary<string, object>, bool?> Not()
        {
            if (Accept("NOT"))
            {
                var inner = Not();
                return row => !inner(row);
            }
            if (Accept("("))
            {
                var inner = Or();
                Expect(")");
                return inner;
            }
            var left = Operand();
            if (Accept("IN"))
            {
                Expect("(");
                var list = new List<Func<IDictionary<string, object>, object>> { Operand() };
                while (Accept(","))
                {
                    list.Add(Operand());
                }
                Expect(")");
                return row =>
                {
                    object value = left(row);
                    int?[] found = list.Select(item => Compare(value, item(row))).ToArray();
                    return found.Contains(0) ? true : found.Contains(null) ? (bool?)null : false;
                };
            }
            string op = Next();
            var right = Operand();
            return row =>
            {
                int? c = Compare(left(row), right(row));
                if (c == null)
                {
                    return null;
                }
                switch (op)
                {
                    case "=":
                    case "==":
                        return c == 0;
                    case "<>":
                    case "!=":
                        return c != 0;
                    case "<":
                        return c < 0;
                    case "<=":
                        return c <= 0;
                    case ">":
                        return c > 0;
                    case ">=":
                        return c >= 0;
                }
                throw new ArgumentException("Bad operator in selection: " + op);
            };
        }

        Func<IDictionary<string, object>, object> Operand()
        {
            string token = Next();
            if (token == "?")
            {
                if (argIndex >= args.Length)
                {
                    throw new ArgumentException("Too few selection arguments");
                }
                object arg = args[argIndex++];
                return row => arg;
            }
            if (token.StartsWith("'"))
            {
                string text = token.Substring(1, token.Length - 2).Replace("''", "'");
                return row => text;
            }
            if (char.IsDigit(token[0]) || token[0] == '-')
            {
                double number = double.Parse(token, CultureInfo.InvariantCulture);
                return row => number;
            }
            if (token.Equals("NULL", StringComparison.OrdinalIgnoreCase))
            {
                return row => null;
            }
            return row => row.TryGetValue(token, out object value) ? value : null;
        }

        /// <summary>
        /// Numbers (and text that reads as one) compare as numbers, other values as text; null
        /// when either side is NULL.
        /// </summary>
        static int? Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            if (TryNumber(a, out double x) && TryNumber(b, out double y))
            {
                return x.CompareTo(y);
            }
            return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }

        internal static bool TryNumber(object value, out double number)
        {
            if (value is string)
            {
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
            number = 0;
            if (value is byte[])
            {
                return false;
            }
            number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return true;
        }

        bool Accept(string token)
        {
            if (pos < tokens.Count && tokens[pos].Equals(token, StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                return true;
            }
            return false;
        }

        void Expect(string token)
        {
            if (!Accept(token))
            {
                throw new ArgumentException("Expected " + token + " in selection");
            }
        }

        string Next()
        {
            if (pos >= tokens.Count)
            {
                throw new ArgumentException("Selection ends too soon");
            }
            return tokens[pos++];
        }
    }
}
