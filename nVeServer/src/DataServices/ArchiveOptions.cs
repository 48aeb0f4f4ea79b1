/*
 * Holds the archive choices for a GAP project: a set of independent on/off flags plus a list of
 * GAP file names. The parameterless constructor sets every flag to false and creates a new empty
 * list. The full constructor stores each argument as given.
 */
using System.Collections.ObjectModel;

namespace nVe.DataServices
{
    /// <summary>
    /// Container of ArchiveOptions
    /// 
    /// Contains a collection of GAP project archive options
    /// 
    /// </summary>
    public class ArchiveOptions
    {
        public ArchiveOptions()
            : this(false, false, false, false, false, false, new Collection<string>())
        {
        }
        public ArchiveOptions(bool ipMap, bool legacyFiles, bool snapshotFiles, bool extraModels, bool toolkitFiles, bool controlAssistantFiles, Collection<string> gapFiles)
        {
            IpMap           = ipMap;
            LegacyFiles     = legacyFiles;
            SnapshotFiles   = snapshotFiles;
            ExtraModels     = extraModels;
            ToolkitFiles    = toolkitFiles;
            // The caller's collection is kept by reference, not copied, and is not checked for
            // null. The property has no setter, but callers can still add items to the list or
            // remove them.
            GapFiles        = gapFiles;
            ControlAssistantFiles = controlAssistantFiles;
        }

        public Collection<string> GapFiles { get; }

        public bool IpMap { get; set; }

        public bool LegacyFiles { get; set; }

        public bool ControlAssistantFiles { get; set; }

        public bool SnapshotFiles { get; set; }

        public bool ExtraModels { get; set; }

        public bool ToolkitFiles { get; set; }
    }
}
