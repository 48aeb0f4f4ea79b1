// Stands in for the native engine wrapper (vwfLib.dll): the engine calls that nVe (010) makes and
// the other parts do not. Added by the 010 work.
using System.IO;

namespace VWF
{
    public static partial class NativeMethodAccessors
    {
        /// <summary>
        /// Makes a project of one GAP node for a GAP dll: &lt;dll folder&gt;/&lt;baseName&gt;.nveprj with
        /// node baseName (&lt;baseName&gt;.nvenode) running the dll, saved and left open. projectName is
        /// the project file; errMsg is empty on success.
        /// </summary>
        public static bool BuildProjectFromDll(string dll, string baseName, out string projectName, out string errMsg)
        {
            errMsg = string.Empty;
            var dir = Path.GetDirectoryName(Path.GetFullPath(dll));
            projectName = Path.Combine(dir, baseName + "." + NetsimDataConst.NVEPRJEXT);
            if (!File.Exists(dll))
                errMsg = dll + " does not exist.";
            else if (File.Exists(projectName))
                errMsg = projectName + " already exists.";
            else if (!CreateProject(projectName, baseName, baseName))
                errMsg = "Could not create " + projectName + ".";
            else if (CreateGapNode(Path.Combine(dir, baseName + "." + NetsimDataConst.NVENODEEXT), dll, string.Empty, baseName) == 0)
                errMsg = "Could not add node " + baseName + ".";
            else if (!SaveCfgFile(0))
                errMsg = "Could not save " + projectName + ".";
            return errMsg.Length == 0;
        }
    }
}
