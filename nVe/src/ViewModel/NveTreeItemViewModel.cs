using System.Collections.ObjectModel;

namespace nVe.ViewModel
{
    /// <summary>
    /// Base of the items of the project tree. An item made with lazyLoadChildren holds one dummy
    /// child until it is first expanded; then LoadChildren fills Children.
    /// </summary>
    public class NveTreeItemViewModel : NveVMBase
    {
        static readonly NveTreeItemViewModel DummyChild = new NveTreeItemViewModel();

        readonly ObservableCollection<NveTreeItemViewModel> _children;
        readonly NveTreeItemViewModel _parent;
        bool _isExpanded;
        bool _isSelected;
        string _nodeDescription;

        protected NveTreeItemViewModel(NveTreeItemViewModel parent, bool lazyLoadChildren = false)
        {
            _parent = parent;
            _children = new ObservableCollection<NveTreeItemViewModel>();
            if (lazyLoadChildren)
                _children.Add(DummyChild);
        }

        // For the dummy child.
        private NveTreeItemViewModel()
        {
        }

        public ObservableCollection<NveTreeItemViewModel> Children
        {
            get { return _children; }
        }

        public NveTreeItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// True while the children wait to be loaded on the first expansion.
        /// </summary>
        public bool LoadOnDemand
        {
            get { return _children != null && _children.Count == 1 && _children[0] == DummyChild; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
                if (LoadOnDemand)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public string NodeDescription
        {
            get { return _nodeDescription; }
            set
            {
                if (value != _nodeDescription)
                {
                    _nodeDescription = value;
                    OnPropertyChanged("NodeDescription");
                }
            }
        }

        /// <summary>
        /// Whether nVe runs licensed; unlicensed node items leave out the licensed views.
        /// </summary>
        protected bool IsLicensed => ViewModelLocator.Main?.Licensed == true;

        protected virtual void LoadChildren()
        {
        }

        public virtual void UpdateNodeDescription()
        {
        }
    }
}
