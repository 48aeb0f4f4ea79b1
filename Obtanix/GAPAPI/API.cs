/*
 * Builds the named-pipe address for the GAP API service and classifies file names by extension.
 * Both Uri overloads end in one format call, and the file-name checks are suffix tests that ignore
 * case.
 */
using System;

namespace Obtanix.GAPAPI
{
    public static class API
    {
        public const string SERVICE_NAME = "APIService";

        public const string TEMPLATE_DOT_EXTENSION = ".Template";
        public const string PROJECT_EXTENSION = "GAP4";
        public const string PROJECT_DOT_EXTENSION = ".GAP4";
        public const string PROJECT_EXTENSION_3_0 = "GAP3";
        public const string PROJECT_DOT_EXTENSION_3_0 = ".GAP3";
        /// <summary>
        /// Appended after a project extension, so IsProjectFileName also accepts names ending in
        /// ".GAP4$" or ".GAP3$".
        /// </summary>
        public const string PROJECT_XMANIFEST = "$";

        public const string MODULE_GROUP_SEPARATOR = "/";
        public const string REFERENCE_SEPARATOR = ":";
        public const string ALIAS_SEPARATOR = "@";
        public const string INVERT_SEPARATOR = "!";

        /// <summary>
        /// Convenience method for creating the API uri.
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public static string Uri(int processId)
        {
            return Uri(API.SERVICE_NAME, processId);
        }

        public static string Uri(string serviceName, int processId)
        {
            return string.Format("net.pipe://localhost/GAP/{0}/{1}", serviceName, processId);
        }

        public static bool IsTemplateFileName(string fileName)
        {
            // Matching ignores case, so "Plant.template" counts as a template.
            return fileName.EndsWith(API.TEMPLATE_DOT_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsProjectFileName(string fileName)
        {
            // There are four accepted suffixes: "Plant.gap4$" returns true, while "Plant.GAP"
            // returns false.
            return fileName.EndsWith(API.PROJECT_DOT_EXTENSION, StringComparison.InvariantCultureIgnoreCase)
                 || fileName.EndsWith(API.PROJECT_DOT_EXTENSION + API.PROJECT_XMANIFEST, StringComparison.InvariantCultureIgnoreCase)
                 || fileName.EndsWith(API.PROJECT_DOT_EXTENSION_3_0, StringComparison.InvariantCultureIgnoreCase)
                 || fileName.EndsWith(API.PROJECT_DOT_EXTENSION_3_0 + API.PROJECT_XMANIFEST, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
