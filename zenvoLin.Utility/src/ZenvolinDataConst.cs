using System;
using System.IO;

namespace VWF
{
    public static class ZenvolinDataConst
    {
        /// <summary>
        /// The zenvoLin UserSettings folder under the user's application data folder.
        /// </summary>
        public static string ZenvolinAppDataLocation =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obtanix", "zenvoLin", "UserSettings");
    }
}
