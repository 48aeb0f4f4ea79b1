/*
 * Tree entry for one section of a node's configuration. It fetches the section's settings from the
 * config service when its children load, and adds one leaf entry per setting.
 */
using nVe.DataServices;
using nVe.Utils;


namespace nVe.ViewModel
{
    public class NodeSectionViewModel : NveTreeItemViewModel
    {
        #region Private Data
        private readonly IConfigDataService ConfigDataService;
        /// <summary>
        /// The section whose settings are requested and whose name is shown.
        /// </summary>
        private readonly NodeSection _section;
        #endregion // Private Data

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the NodeSectionViewModel class.
        /// </summary>
        public NodeSectionViewModel(NodeSection section, NodeItemViewModel parentProject, IConfigDataService cfgDataService)
            : base(parentProject, true)
        {
            _section = section;
            ConfigDataService = cfgDataService;
        }
        #endregion // Constructor

        #region Properties

        public string SectionName
        {
            get { return _section.SectionName; }
        }

        #endregion // Properties

        #region Private Helpers

        protected override void LoadChildren()
        {

            // An error or a null result leaves the section with no children. Settings are added in
            // the order the service returns them.
            ConfigDataService.GetSettings(_section, (item, error) =>
            {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                    return;
                }

                if (item == null)
                {
                    return;
                }

                var nodesettings = item;
                foreach (var s in nodesettings)
                {
                    Children.Add(new NodeSettingViewModel(s, this));
                }
            });
        }

        #endregion // Private Helpers
    }

}
