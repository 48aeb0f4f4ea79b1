using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VWF.AT
{
    public static class AT_Utils
    {
        /// <summary>
        /// fullPath relative to baseFolder ("sub\name" for "base\sub\name"); a path outside
        /// baseFolder is returned unchanged.
        /// </summary>
        public static string ConvertFullToRelative(string fullPath, string baseFolder)
        {
            var b = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var f = Path.GetFullPath(fullPath);
            return f.StartsWith(b, StringComparison.OrdinalIgnoreCase) ? f.Substring(b.Length) : fullPath;
        }

        /// <summary>
        /// A script file's name relative to baseFolder, without its extension.
        /// </summary>
        public static string GetRelativeName(string fullPath, string baseFolder)
        {
            var ext = Path.GetExtension(fullPath);
            return ConvertFullToRelative(fullPath.Substring(0, fullPath.Length - ext.Length), baseFolder);
        }

        /// <summary>
        /// The full path of a file named relative to baseFolder; a script named without its folder
        /// is looked for in the subfolders too.
        /// </summary>
        public static string GetFullPath(string baseFolder, string relativeName)
        {
            var full = Path.Combine(baseFolder, relativeName);
            if (File.Exists(full) || !Directory.Exists(baseFolder)) { return full; }
            return Directory.GetFiles(baseFolder, Path.GetFileName(relativeName), SearchOption.AllDirectories).FirstOrDefault() ?? full;
        }

        /// <summary>
        /// True for a name that cannot be used: empty, or holding characters a file name (with
        /// nameOnly) or a path (without) cannot hold.
        /// </summary>
        public static bool InvalidName(string name, bool nameOnly = true)
        {
            if (string.IsNullOrWhiteSpace(name)) { return true; }
            return name.IndexOfAny(nameOnly ? Path.GetInvalidFileNameChars() : Path.GetInvalidPathChars()) >= 0;
        }

        /// <summary>
        /// A GAP name as the lists show it, "NAME - description", without the description.
        /// </summary>
        public static string RemoveExtraGapChars(string name)
        {
            var i = name.LastIndexOf(" - ", StringComparison.Ordinal);
            return i > 0 ? name.Substring(0, i).Trim() : name;
        }

        public static bool TryParseBoolean(string text, out bool value)
        {
            var t = (text ?? string.Empty).Trim().ToUpperInvariant();
            value = t == "T" || t == "TRUE";
            return value || t == "F" || t == "FALSE";
        }

        public static string FormatValue(double value) => value.ToString("G10", CultureInfo.InvariantCulture);

        /// <summary>
        /// Value of a calculation over V1..V6: numbers, + - * / ^, comparisons (= == != &lt;&gt;
        /// &lt; &gt; &lt;= &gt;=, 1 for true), AND/&amp;&amp;, OR/||, NOT/!, parentheses and ABS,
        /// SQRT, MIN, MAX.
        /// </summary>
        public static double Evaluate(string expression, double[] values) => new ExprParser(expression, values).Parse();

        /// <summary>
        /// The mistake in a calculation, or an empty string.
        /// </summary>
        public static string CheckExpression(string expression)
        {
            try
            {
                new ExprParser(expression, new double[6]).Parse();
                return string.Empty;
            }
            catch (FormatException e)
            {
                return e.Message;
            }
        }

        class ExprParser
        {
            readonly string _s;
            readonly double[] _v;
            int _p;

            public ExprParser(string s, double[] v) { _s = s ?? string.Empty; _v = v; }

            public double Parse()
            {
                var r = Or();
                Skip();
                if (_p < _s.Length) { throw new FormatException($"unexpected \"{_s.Substring(_p)}\""); }
                return r;
            }

            void Skip() { while (_p < _s.Length && char.IsWhiteSpace(_s[_p])) { _p++; } }

            bool Eat(string tok)
            {
                Skip();
                if (string.Compare(_s, _p, tok, 0, tok.Length, StringComparison.OrdinalIgnoreCase) != 0) { return false; }
                if (char.IsLetter(tok[0]) && _p + tok.Length < _s.Length && char.IsLetterOrDigit(_s[_p + tok.Length])) { return false; }
                _p += tok.Length;
                return true;
            }

            static double B(bool b) => b ? 1 : 0;

            double Or()
            {
                var l = And();
                while (Eat("||") || Eat("OR")) { var r = And(); l = B(l != 0 || r != 0); }
                return l;
            }

            double And()
            {
                var l = Cmp();
                while (Eat("&&") || Eat("AND")) { var r = Cmp(); l = B(l != 0 && r != 0); }
                return l;
            }

            double Cmp()
            {
                var l = Add();
                while (true)
                {
                    if (Eat("==") || Eat("=")) { l = B(l == Add()); }
                    else if (Eat("!=") || Eat("<>")) { l = B(l != Add()); }
                    else if (Eat("<=")) { l = B(l <= Add()); }
                    else if (Eat(">=")) { l = B(l >= Add()); }
                    else if (Eat("<")) { l = B(l < Add()); }
                    else if (Eat(">")) { l = B(l > Add()); }
                    else { return l; }
                }
            }

            double Add()
            {
                var l = Mul();
                while (true)
                {
                    if (Eat("+")) { l += Mul(); }
                    else if (Eat("-")) { l -= Mul(); }
                    else { return l; }
                }
            }

            double Mul()
            {
                var l = Unary();
                while (true)
                {
                    if (Eat("*")) { l *= Unary(); }
                    else if (Eat("/")) { l /= Unary(); }
                    else { return l; }
                }
            }

            double Unary()
            {
                if (Eat("-")) { return -Unary(); }
                if (Eat("!") || Eat("NOT")) { return B(Unary() == 0); }
                var b = Atom();
                return Eat("^") ? Math.Pow(b, Unary()) : b;
            }

            double Atom()
            {
                Skip();
                if (Eat("("))
                {
                    var r = Or();
                    if (!Eat(")")) { throw new FormatException("missing \")\""); }
                    return r;
                }
                foreach (var f in new[] { "ABS", "SQRT", "MIN", "MAX" })
                {
                    if (!Eat(f)) { continue; }
                    if (!Eat("(")) { throw new FormatException($"missing \"(\" after {f}"); }
                    var a = Or();
                    var b = 0.0;
                    if (f == "MIN" || f == "MAX")
                    {
                        if (!Eat(",")) { throw new FormatException($"{f} needs two values"); }
                        b = Or();
                    }
                    if (!Eat(")")) { throw new FormatException("missing \")\""); }
                    return f == "ABS" ? Math.Abs(a) : f == "SQRT" ? Math.Sqrt(a) : f == "MIN" ? Math.Min(a, b) : Math.Max(a, b);
                }
                if (_p + 1 < _s.Length && char.ToUpperInvariant(_s[_p]) == 'V' && _s[_p + 1] >= '1' && _s[_p + 1] <= '6')
                {
                    _p += 2;
                    return _v[_s[_p - 1] - '1'];
                }
                var start = _p;
                while (_p < _s.Length && (char.IsDigit(_s[_p]) || _s[_p] == '.' ||
                       ((_s[_p] == 'e' || _s[_p] == 'E') && _p > start) || ((_s[_p] == '-' || _s[_p] == '+') && _p > start && (_s[_p - 1] == 'e' || _s[_p - 1] == 'E'))))
                {
                    _p++;
                }
                if (_p > start && double.TryParse(_s.Substring(start, _p - start), NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) { return d; }
                throw new FormatException(_p < _s.Length ? $"unexpected \"{_s.Substring(start)}\"" : "value missing at the end");
            }
        }
    }
}
