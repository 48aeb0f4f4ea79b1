/*
 * Holds on/off choices for what to include in an archive, plus a list of gap file names. The
 * parameterless constructor turns every choice off and starts with an empty list.
 */
using System.Collections.ObjectModel;

namespace nVe.DataServices;

public class ArchiveOptions
{
    public ArchiveOptions()
    {
        IpMap = false;
        LegacyFiles = false;
        SnapshotFiles = false;
        ExtraModels = false;
        ToolkitFiles = false;
        ControlAssistantFiles = false;
        GapFiles = new Collection<string>();
    }

    public ArchiveOptions(bool ipMap, bool legacyFiles, bool snapshotFiles, bool extraModels, bool toolkitFiles, bool controlAssistantFiles, Collection<string> gapFiles)
    {
        IpMap = ipMap;
        LegacyFiles   = legacyFiles;
        SnapshotFiles = snapshotFiles;
        ExtraModels  = extraModels;
        ToolkitFiles  = toolkitFiles;
        // Keeps the caller's collection itself, so later changes to it show through GapFiles, and
        // a null argument leaves GapFiles null.
        GapFiles = gapFiles;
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
