using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace nVe.Utility
{
    /// <summary>
    /// Text and path helpers shared by zenvoLin and the nVe programs.
    /// </summary>
    public static class NetSimUtils
    {
        /// <summary>
        /// Splits text at each separator outside double quotes; quotes stay in the fields. The list
        /// is padded with empty fields up to minFields.
        /// </summary>
        public static Collection<string> FindFields(string text, char separator, int minFields)
        {
            var fields = new Collection<string>();
            var field = new StringBuilder();
            bool inQuotes = false;
            foreach (char c in text ?? string.Empty)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }

                if (c == separator && !inQuotes)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString());

            while (fields.Count < minFields)
            {
                fields.Add(string.Empty);
            }
            return fields;
        }

        /// <summary>
        /// Removes every double quote.
        /// </summary>
        public static string DelQuotes(string text)
        {
            return text?.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Joins two paths and returns the full path with "." and ".." resolved and either slash
        /// taken as the separator.
        /// </summary>
        public static string CombinePathClean(this string path1, string path2)
        {
            return Path.GetFullPath(Path.Combine(CleanSeparators(path1), CleanSeparators(path2)));
        }

        /// <summary>
        /// Gives fullPath relative to basePath (a folder ending with a separator), e.g. "io\a.xlsx".
        /// </summary>
        public static string ConvertFullToRelative(string fullPath, string basePath)
        {
            var baseUri = new Uri(CleanSeparators(basePath));
            var relUri = baseUri.MakeRelativeUri(new Uri(CleanSeparators(fullPath)));
            return CleanSeparators(Uri.UnescapeDataString(relUri.ToString()));
        }

        /// <summary>
        /// net48's string has no Contains taking a StringComparison.
        /// </summary>
        public static bool Contains(this string text, string value, StringComparison comparisonType)
        {
            return text.IndexOf(value, comparisonType) >= 0;
        }

        private static string CleanSeparators(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
