using System.Collections.ObjectModel;

namespace nVe.DataServices
{
    public class ArchiveOptions
    {
        #region constructor

        /// <summary>
        /// Every flag starts false, and GapFiles starts as an empty collection, so it is never null
        /// after this constructor.
        /// </summary>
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

        /// <summary>
        /// The caller's gapFiles collection is kept by reference, not copied. Later changes on
        /// either side are seen by both, and a null argument leaves GapFiles null.
        /// </summary>
        public ArchiveOptions(bool ipMap,
            bool legacyFiles,
            bool snapshotFiles,
            bool extraModels,
            bool toolkitFiles,
            bool controlAssistantFiles,
            Collection<string> gapFiles)
        {
            IpMap = ipMap;
            LegacyFiles = legacyFiles;
            SnapshotFiles = snapshotFiles;
            ExtraModels = extraModels;
            ToolkitFiles = toolkitFiles;
            // GapFiles has no setter, so only the constructors can assign it. Its contents can
            // still be changed through the collection.
            GapFiles = gapFiles;
            ControlAssistantFiles = controlAssistantFiles;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the gap files.
        /// </summary>
        /// <value>The gap files.</value>
        public Collection<string> GapFiles { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [network map].
        /// </summary>
        /// <value><c>true</c> if [network map]; otherwise, <c>false</c>.</value>
        public bool IpMap { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [legacy files].
        /// </summary>
        /// <value><c>true</c> if [legacy files]; otherwise, <c>false</c>.</value>
        public bool LegacyFiles { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [node:] [control assistant files].
        /// </summary>
        /// <value><c>true</c> if [control assistant files]; otherwise, <c>false</c>.</value>
        public bool ControlAssistantFiles { get; set; }

        /// <summary>
        /// Gets or sets a value indicating node:] [snapshot files].
        /// </summary>
        /// <value><c>true</c> if [snapshot files]; otherwise, <c>false</c>.</value>
        public bool SnapshotFiles { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [node: extra-models].
        /// </summary>
        /// <value><c>true</c> if [extra models]; otherwise, <c>false</c>.</value>
        public bool ExtraModels { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [node: toolkit files].
        /// </summary>
        /// <value><c>true</c> if [toolkit files]; otherwise, <c>false</c>.</value>
        public bool ToolkitFiles { get; set; }
        #endregion
    }
}
