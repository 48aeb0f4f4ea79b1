/*
 * Leaf tree entry that exposes the name of one node setting and loads no children.
 */
using nVe.DataServices;

namespace nVe.ViewModel
{
    public class NodeSettingViewModel : NveTreeItemViewModel
    {
        #region Private Data
        private readonly NodeSetting _setting;
        #endregion // Private Data

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the NodeSettingViewModel class.
        /// </summary>
        public NodeSettingViewModel(NodeSetting setting, NodeSectionViewModel parentSection)
            : base(parentSection, false)
        {
            _setting = setting;
        }
        #endregion // Constructor

        #region Properties
        public string SettingName
        {
            get { return _setting.SettingName; }
        }

        #endregion // Properties
    }

}
