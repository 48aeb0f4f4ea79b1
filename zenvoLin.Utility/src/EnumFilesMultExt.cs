/*
 * Collects the full paths of files in one directory that match any of several search patterns,
 * grouped in pattern order.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;

namespace zenvoLin.Utility
{
    public static class EnumFilesMultExt
    {
        public static List<string> GetFilesList(List<string> extensions, string path, SearchOption so)
        {
            //search the selected directory with the given search option
            var directory = new DirectoryInfo(path);

            List<string> tmpList = new List<string>();
            // Each pattern is searched separately, so a file matching two patterns, such as
            // "*.xml" and "*.*", is listed twice.
            foreach (var f in extensions.SelectMany(extension => directory.GetFiles(extension, so)).ToArray())
            {
                tmpList.Add(f.FullName);
            }
    
            return tmpList;
        }
    }
}
