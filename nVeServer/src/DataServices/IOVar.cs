/*
 * A ControlVar that adds an override state kept in two linked forms, an int and a text code, plus
 * primary and pinned flags. Setting either Override or OverrideStr derives the other through the
 * static converters. Both then raise change notifications, so bound views always see a matching
 * pair. The copy constructor copies override, description and primary flag, but a copy always
 * starts unpinned.
 */
using System;

namespace nVe.DataServices
{
    public class IOVar : ControlVar
    {
        #region Constructors

        public IOVar()
            : base()
        {
        }
        public IOVar(IOVar iovar, EnControlVar type)
            : base(iovar, type)
        {
            if (iovar == null)
            {
                throw new System.ArgumentNullException("iovar");
            }
            // Assigned through the setter, so OverrideStr is derived from the copied number.
            Override = iovar.Override;
            Description = iovar.Description;
            IsPrimary = iovar.IsPrimary;
            IsPinned = false;

        }
        #endregion IOVar constructors

        #region IOVar Members

        private int _override;     // override status: NotOverridden = 0, Overridden = 1, Bias = 2
        private string _overrideStr = "";
        // string rep of above
        private bool _isPinned;

        public bool IsPrimary { get; set; }

        #endregion IOVar Members

        #region IOVar Properties

        /// <summary>
        /// Setting 2 stores "BIAS" in the text form and raises both change events; assigning the
        /// current value raises none.
        /// </summary>
        public int Override
        {
            get { return _override; }
            set
            {
                if (_override == value)
                {
                    return;
                }
                _override = value;
                _overrideStr = GetOverrideStr(_override);
                OnPropertyChanged(nameof(Override));
                OnPropertyChanged(nameof(OverrideStr));
            }
        }
        public string OverrideStr
        {
            get { return _overrideStr; }
            set
            {
                if (_overrideStr == value)
                {
                    return;
                }
                _overrideStr = value;
                // Any text other than "OVRD" or "BIAS" gives 0, while the text itself is kept
                // exactly as given.
                _override = GetOverrideInt(_overrideStr);
                OnPropertyChanged(nameof(Override));
                OnPropertyChanged(nameof(OverrideStr));
            }
        }
        public bool IsPinned
        {
            get { return _isPinned; }
            set
            {
                if (_isPinned == value)
                {
                    return;
                }
                _isPinned = value;
                OnPropertyChanged("IsPinned");
            }
        }
        #endregion IOVar Properties

        #region IOVar Methods

        /// <summary>
        /// Values other than 1 and 2 map to the empty string.
        /// </summary>
        private static string GetOverrideStr(int ovrd)
        {
            string str;
            switch (ovrd)
            {
                case 1:
                    str = "OVRD";
                    break;
                case 2:
                    str = "BIAS";
                    break;
                default:
                    str = "";
                    break;
            }
            return str;
        }
        public static int GetOverrideInt(string ovrd)
        {
            int i;
            switch (ovrd)
            {
                case "OVRD":
                    i = 1;
                    break;
                case "BIAS":
                    i = 2;
                    break;
                default:
                    i = 0;
                    break;
            }
            return i;
        }
        /// <summary>
        /// Goes through IsPinned, so a notification is raised only when the flag actually changes.
        /// </summary>
        public void PinToTop()
        {
            IsPinned = true;
        }

        public void UnPinFromTop()
        {
            IsPinned = false;
        }
        #endregion IOVar Methods
    }
}
