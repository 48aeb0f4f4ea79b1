using CommunityToolkit.Mvvm.ComponentModel;
using nVe.Utils;

namespace nVe.DataServices
{
    /// <summary>
    /// class definition to contain the .Control and .Ip file data
    /// </summary>
    public class ControlIpList : ObservableObject
    {

        #region Attributes

        private uint _NodeNumber = 0;
        private string _ControlString = string.Empty;
        /// <summary>
        /// Each instance starts with its own array, so two new instances never share IP entries.
        /// </summary>
        private IndexableStringArray _ipNumber = new IndexableStringArray();

        #endregion
        #region Constructors

        public ControlIpList()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlIpList"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public ControlIpList(ControlIpList item)
        {
            ControlString = item.ControlString;
            // Exactly 8 entries are copied by index into this instance's own array. This keeps the
            // copy independent of item's array. Both arrays must accept indexes 0 to 7.
            for (int ix = 0; ix < 8; ix++)
            {
                IPNumber[ix] = item.IPNumber[ix];
            }
            // Each assignment goes through its property, so a copy raises PropertyChanged only for
            // values that differ from the defaults.
            NodeNumber = item.NodeNumber;

        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the control string.
        /// </summary>
        /// <value>The control string.</value>
        public string ControlString
        {
            get => _ControlString;
            set
            {
                // Strings are compared by value, so setting an equal string raises no event.
                if (_ControlString == value)
                {
                    return;
                }

                _ControlString = value;
                base.OnPropertyChanged(nameof(ControlString));
            }
        }

        /// <summary>
        /// Gets or sets the ip number.
        /// </summary>
        /// <value>The ip number.</value>
        public IndexableStringArray IPNumber
        {
            get => _ipNumber;
            set
            {
                // The comparison is by reference. A different array with equal contents still
                // raises PropertyChanged. Changing an element in place raises nothing for
                // IPNumber.
                if (ReferenceEquals(_ipNumber, value))
                {
                    return;
                }

                _ipNumber = value;
                base.OnPropertyChanged(nameof(IPNumber));
            }

        }

        /// <summary>
        /// Gets or sets the node number.
        /// </summary>
        /// <value>The node number.</value>
        public uint NodeNumber
        {
            get => _NodeNumber;
            set
            {
                if (_NodeNumber == value)
                {
                    return;
                }
                _NodeNumber = value;
                base.OnPropertyChanged(nameof(NodeNumber));
            }

        }
        #endregion
    };
}
