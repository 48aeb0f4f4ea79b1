/*
 * Bindable entry that pairs an IP string with a number and two flags. Each setter returns early
 * when the value is unchanged and otherwise raises PropertyChanged, except that Enabled stays
 * silent for one change while IsInitializing is true. IsIpNumOK checks that a non-empty IP has had
 * its number assigned.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace nVe.DataServices
{
    /// <summary>
    /// Derived class with a bool member to store whether an IP address has been enabled by the user
    /// </summary>
    public class IPSetting : ObservableRecipient
    {
        /// <summary>
        /// One-shot switch: the next Enabled assignment to a different value skips notification and
        /// clears this flag, while a same-value assignment leaves it set.
        /// </summary>
        public bool IsInitializing
        {
            get;
            set;
        }

        private string _IP = "";
        public string IP
        {
            get
            {
                return this._IP;
            }
            set
            {
                if (this._IP == value)
                {
                    return;
                }

                this._IP = value;
                this.OnPropertyChanged("IP");
            }
        }

        public int Number
        {
            get
            {
                return this._Number;
            }
            set
            {
                if (this._Number == value)
                {
                    return;
                }

                this._Number = value;
                this.OnPropertyChanged("Number");
            }
        }

        private bool _canBeUnChecked = true;
        public bool CanBeUnChecked
        {
            get
            {
                return this._canBeUnChecked;
            }
            set
            {
                if (this._canBeUnChecked == value)
                {
                    return;
                }

                this._canBeUnChecked = value;
                this.OnPropertyChanged("CanBeUnChecked");
            }
        }

        private bool _Enabled = false;
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                if (this._Enabled == value)
                {
                    return;
                }

                this._Enabled = value;

                // if IsInitializing: we're constructing an nVe, so don't notify changes
                // otherwise: user has checked/unchecked XxCheckBoxItem
                if (!this.IsInitializing)
                {
                    this.OnPropertyChanged("Enabled");
                }
                else
                {
                    // Cleared here so only the first change made during setup is silent; every
                    // later toggle notifies.
                    this.IsInitializing = false;
                }
            }
        } // Enabled

        public bool IsIpNumOK()
        {
            if (this.IP.Length == 0)
            {
                return true;
            }

            // A non-empty IP whose Number is still the starting -1 fails; with Number 3 it passes,
            // and an empty IP passes even at -1.
            if (this.Number == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts at -1, the value IsIpNumOK treats as not yet numbered.
        /// </summary>
        private int _Number = -1;

    }
}
