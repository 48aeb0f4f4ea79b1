/*
 * View model for a modal dialog where the user picks one variable name from several categorized
 * string lists. Each list has its own Selected property and an Allowed flag. The caller fills the
 * ObservableCollections, calls SetChoices to decide which categories are enabled and Init to reset
 * the dialog and attach the text filter, then reads ChosenValue once DialogResult becomes true.
 * Every Selected setter copies its value into ChosenValue, so the last item picked on any list
 * wins. Filtering works through each list's WPF default collection view, whose Filter delegate
 * reads the shared _filterText field.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using nVe.Utility;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System;


namespace nVe.ViewModel.Dialogs
{
    public class DlgVarSelectorViewModel : NveVMBase, IModalDialogViewModel
    {
        // Filter status texts shown by the view.
        private const string FILTERING = "Filtering";
        private const string NOTFILTERING = "Not Filtering";

        string _windowTitle = string.Empty;
        string _chosenValue = string.Empty;
        string _filterText = string.Empty;
        /// <summary>
        /// Starts as NOTFILTERING, matching the empty _filterText.
        /// </summary>
        string _filterStatus = NOTFILTERING;
        /// <summary>
        /// Initial header text. The ControlNumber setter replaces it, but only when the number
        /// actually changes.
        /// </summary>
        string _controlHeader = "Values are for control x";
        int _controlNumber = 0;
        /// <summary>
        /// Starts at 1, and Init does not reset it.
        /// </summary>
        int _selectedIndex = 1;

        public DlgVarSelectorViewModel()
        {
        }

        // Called by the Main view model
        public void Init()
        {
            // Set the dialog result to null on each new activation of the dialog.
            DialogResult = null;

            MainViewModel mainViewModel = ViewModelLocator.Main;
            TransformScale = mainViewModel.TransformScale;

            // Because the ControlNumber setter acts only on a change, this leaves ControlHeader at
            // its initial text on a fresh instance, where the number is already 0. After an
            // earlier non-zero number, the header becomes "Values are for control 0".
            ControlNumber = 0;
            // This does not clear the per-list Selected fields, which keep the last item picked in
            // each list.
            ChosenValue = string.Empty;

            // An empty filter makes VarsCollection_Filter accept every item, and clearing text
            // that was set also switches FilterStatus to NOTFILTERING. FilterLists then attaches
            // the predicate and refreshes, so all lists show everything.
            FilterText = string.Empty;
            FilterLists();
        }

        // called by the main view model to decide what variable types should be allowed
        public void SetChoices(bool onlyTunables, bool onlySwitches, bool allowConstants, bool allowLocalVariables)
        {
            // Disallow all individual variables by default - The following code will override these settings
            IsGAPAllowed = false;
            IsGAPTuneAllowed = false;
            IsInSwAllowed = false;
            IsOutSwAllowed = false;
            IsXREFINAllowed = false;
            IsXREFOUTAllowed = false;
            IsConstantAllowed = false;
            IsLVAllowed = false;

            // onlySwitches takes precedence over onlyTunables: when both are true, only this
            // branch runs. The four switch and XREF categories are enabled in every branch; the
            // branches differ only in adding GAPTune (tunables) or GAP (neither flag). Example:
            // SetChoices(true, false, true, false) enables GAPTune, InSw, OutSw, XREFIN, XREFOUT
            // and Constant, and leaves GAP and LV off.
            if (onlySwitches)
            {
                IsInSwAllowed = true;
                IsOutSwAllowed = true;
                IsXREFINAllowed = true;
                IsXREFOUTAllowed = true;
            }
            // allow all tunable options
            else if (onlyTunables)
            {
                IsGAPTuneAllowed = true;
                IsInSwAllowed = true;
                IsOutSwAllowed = true;
                IsXREFINAllowed = true;
                IsXREFOUTAllowed = true;
            }
            // allow all variable options
            else
            {
                // GAP is enabled only here and GAPTune only in the tunables branch, so the two GAP
                // lists are never enabled together.
                IsGAPAllowed = true;
                IsInSwAllowed = true;
                IsOutSwAllowed = true;
                IsXREFINAllowed = true;
                IsXREFOUTAllowed = true;
            }

            // Allow any constants
            if (allowConstants)
            {
                // Constants and local variables are decided independently of the branch taken
                // above.
                IsConstantAllowed = true;
            }

            // Allow any local variables
            if (allowLocalVariables)
            {
                IsLVAllowed = true;
            }
        }
        public string WindowTitle
        {
            get { return _windowTitle; }
             set
            {
                if(_windowTitle != value)
                {
                    _windowTitle  = value;
                    OnPropertyChanged(nameof(WindowTitle));
                }
            }
        }
        public string ChosenValue
        {
            get { return _chosenValue; }
            set
            {
                if (_chosenValue != value)
                {
                    _chosenValue = value;
                    OnPropertyChanged(nameof(ChosenValue));
                }
            }
        }
        public string FilterText
        {
            get { return _filterText; }
            set 
            {                
                // Storing the text does not re-filter the lists. The views change only when
                // FilterLists runs, which happens in Init, FilterCommand and ClearFilterCommand.
                if(_filterText != value)
                {
                    _filterText = value;                    
                    OnPropertyChanged(nameof(FilterText));

                    // Add an indicator of when we are triggered filtering
                    FilterStatus = string.IsNullOrEmpty(_filterText) ? NOTFILTERING : FILTERING;
                }
            }
        }
        public string FilterStatus
        {
            get { return _filterStatus; }
            set
            {
                if (_filterStatus != value)
                {
                    _filterStatus = value;
                    OnPropertyChanged(nameof(FilterStatus));
                }
            }
        }
        public string ControlHeader
        {
            get { return _controlHeader; }
            set 
            {
                if(_controlHeader != value)
                {
                    _controlHeader = value;
                    OnPropertyChanged(nameof(ControlHeader));
                }
            }
        }
        public int ControlNumber
        {
            get { return _controlNumber; }
            set
            {
                if (_controlNumber != value)
                {
                    _controlNumber = value;
                    OnPropertyChanged(nameof(ControlNumber));
                    // The header follows the number; for example, 3 gives "Values are for control
                    // 3".
                    ControlHeader = $"Values are for control {value}";
                }
            }
        }
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set 
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }

        /// <summary>
        /// The setter raises no change notification. A replacement collection also gets its own
        /// default view with no filter until FilterLists runs again. The other list properties
        /// below follow the same pattern.
        /// </summary>
        ObservableCollection<string> _variableListsGAP = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsGAP
        {
            get { return _variableListsGAP; }
            set { _variableListsGAP = value; }
        }

        string _selectedGAP = string.Empty;
        public string SelectedGAP
        {
            get { return _selectedGAP; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                // ChosenValue is assigned before the change check. This means picking an item
                // already stored for this list, after choosing from another list, still makes it
                // the chosen value.
                ChosenValue = value;
                if (_selectedGAP != value)
                {
                    _selectedGAP = value;
                    OnPropertyChanged(nameof(SelectedGAP));
                }
            }
        }

        /// <summary>
        /// Every Allowed flag starts true, so all categories are enabled until SetChoices runs.
        /// SetChoices first writes all eight flags to false.
        /// </summary>
        bool _isGAPAllowed = true;
        public bool IsGAPAllowed
        {
            get
            { return _isGAPAllowed; }
            set
            {
                if (_isGAPAllowed != value)
                {
                    _isGAPAllowed = value;
                    OnPropertyChanged(nameof(IsGAPAllowed));
                }
            }
        }

        ObservableCollection<string> _variableListsGAPTune = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsGAPTune
        {
            get { return _variableListsGAPTune; }
            set { _variableListsGAPTune = value; }
        }

        string _selectedGAPTune = string.Empty;
        public string SelectedGAPTune
        {
            get { return _selectedGAPTune; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedGAPTune != value)
                {
                    _selectedGAPTune = value;
                    OnPropertyChanged(nameof(SelectedGAPTune));
                }
            }
        }

        bool _isGAPTuneAllowed = true;
        public bool IsGAPTuneAllowed
        {
            get
            { return _isGAPTuneAllowed; }
            set
            {
                if (_isGAPTuneAllowed != value)
                {
                    _isGAPTuneAllowed = value;
                    OnPropertyChanged(nameof(IsGAPTuneAllowed));
                }
            }
        }

        ObservableCollection<string> _variableListsInSw = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsInSw
        {
            get { return _variableListsInSw; }
            set { _variableListsInSw = value; }
        }

        string _selectedInSw = string.Empty;
        public string SelectedInSw
        {
            get { return _selectedInSw; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedInSw != value)
                {
                    _selectedInSw = value;
                    OnPropertyChanged(nameof(SelectedInSw));
                }
            }
        }

        bool _isInSwAllowed = true;
        public bool IsInSwAllowed
        {
            get
            { return _isInSwAllowed; }
            set
            {
                if (_isInSwAllowed != value)
                {
                    _isInSwAllowed = value;
                    OnPropertyChanged(nameof(IsInSwAllowed));
                }
            }
        }

        ObservableCollection<string> _variableListsOutSw = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsOutSw
        {
            get { return _variableListsOutSw; }
            set { _variableListsOutSw = value; }
        }

        string _selectedOutSw = string.Empty;
        public string SelectedOutSw
        {
            get { return _selectedOutSw; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedOutSw != value)
                {
                    _selectedOutSw = value;
                    OnPropertyChanged(nameof(SelectedOutSw));
                }
            }
        }

        bool _isOutSwAllowed = true;
        public bool IsOutSwAllowed
        {
            get
            { return _isOutSwAllowed; }
            set
            {
                if (_isOutSwAllowed != value)
                {
                    _isOutSwAllowed = value;
                    OnPropertyChanged(nameof(IsOutSwAllowed));
                }
            }
        }

        ObservableCollection<string> _variableListsXREFIN = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsXREFIN
        {
            get { return _variableListsXREFIN; }
            set { _variableListsXREFIN = value; }
        }

        string _selectedXREFIN = string.Empty;
        public string SelectedXREFIN
        {
            get { return _selectedXREFIN; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedXREFIN != value)
                {
                    _selectedXREFIN = value;
                    OnPropertyChanged(nameof(SelectedXREFIN));
                }
            }
        }

        bool _isXREFINAllowed = true;
        public bool IsXREFINAllowed
        {
            get
            { return _isXREFINAllowed; }
            set
            {
                if (_isXREFINAllowed != value)
                {
                    _isXREFINAllowed = value;
                    OnPropertyChanged(nameof(IsXREFINAllowed));
                }
            }
        }

        ObservableCollection<string> _variableListsXREFOUT = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsXREFOUT
        {
            get { return _variableListsXREFOUT;}
            set { _variableListsXREFOUT = value;}
        }

        string _selectedXREFOUT = string.Empty;
        public string SelectedXREFOUT
        {
            get { return _selectedXREFOUT; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedXREFOUT != value)
                {
                    _selectedXREFOUT = value;
                    OnPropertyChanged(nameof(SelectedXREFOUT));
                }
            }
        }

        bool _isXREFOUTAllowed = true;
        public bool IsXREFOUTAllowed
        {
            get
            { return _isXREFOUTAllowed; }
            set
            {
                if (_isXREFOUTAllowed != value)
                {
                    _isXREFOUTAllowed = value;
                    OnPropertyChanged(nameof(IsXREFOUTAllowed));
                }
            }
        }

        /// <summary>
        /// Read-only, and FilterLists never sets a filter on it, so the filter text does not narrow
        /// the constant list through this class.
        /// </summary>
        readonly ObservableCollection<string> _variableListsConstant = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsConstant
        {
            get { return _variableListsConstant; }
        }

        string _selectedConstant = string.Empty;
        public string SelectedConstant
        {
            get { return _selectedConstant; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedConstant != value)
                {
                    _selectedConstant = value;
                    OnPropertyChanged(nameof(SelectedConstant));
                }
            }
        }

        bool _isConstantAllowed = true;
        public bool IsConstantAllowed
        {
            get
            { return _isConstantAllowed; }
            set
            {
                if (_isConstantAllowed != value)
                {
                    _isConstantAllowed = value;
                    OnPropertyChanged(nameof(IsConstantAllowed));
                }
            }
        }

        ObservableCollection<string> _variableListsLV = new ObservableCollection<string>();
        public ObservableCollection<string> VariableListsLV
        {
            get { return _variableListsLV; }
            set { _variableListsLV = value; }
        }

        string _selectedLV = string.Empty;
        public string SelectedLV
        {
            get { return _selectedLV; }
            set 
            {
                //Handle changing tabs and losing focus on an item
                if (value == null) return;

                ChosenValue = value;
                if (_selectedLV != value)
                {
                    _selectedLV = value;
                    OnPropertyChanged(nameof(SelectedLV));
                }
            }
        }

        bool _isLVAllowed = true;
        public bool IsLVAllowed
        {
            get
            { return _isLVAllowed; }
            set
            {
                if (_isLVAllowed != value)
                {
                    _isLVAllowed = value;
                    OnPropertyChanged(nameof(IsLVAllowed));
                }
            }
        }

        /// <summary>
        /// OKCommand only sets DialogResult. ChosenValue may still be empty if nothing has been
        /// picked since Init.
        /// </summary>
        RelayCommand _okCommand;
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(() =>
                {
                    DialogResult = true;

                    OnPropertyChanged(nameof(DialogResult));
                }));
            }
        }

        RelayCommand _filterCommand;
        public RelayCommand FilterCommand
        {
            get
            {
                // Reassigning Filter on each CollectionView makes WPF refresh that view, so the
                // items are re-tested against the current _filterText.
                return _filterCommand ?? (_filterCommand = new RelayCommand(() =>
                {
                    // Call to force an update
                    FilterLists();
                }));
            }
        }

        RelayCommand _clearFilterCommand;
        public RelayCommand ClearFilterCommand
        {
            get
            {
                return _clearFilterCommand ?? (_clearFilterCommand = new RelayCommand(() =>
                {
                    // Quick trick to force an update
                    string s = FilterText;
                    // With _filterText empty, FilterLists refreshes every view and all items pass.
                    // Restoring the saved text afterwards keeps it in the text box but does not
                    // refresh the views, so the lists stay unfiltered until FilterCommand runs.
                    // Example: with "in*sw" typed, all items reappear while the box still reads
                    // "in*sw".
                    FilterText = string.Empty;
                    FilterLists();
                    // Restoring non-empty text makes the FilterText setter switch FilterStatus to
                    // FILTERING, which is why the status is forced back below.
                    FilterText = s;

                    // Add an indicator of when we are triggered filtering
                    FilterStatus = NOTFILTERING;
                }));
            }
        }

        void FilterLists()
        {
            // Each call only sets the Filter of one list's default view, so the order of the calls
            // has no effect.
            LoadFilteredGapItems();
            LoadFilteredGapTuneItems();
            LoadFilteredInSwItems();
            LoadFilteredOutSwItems();
            LoadFilteredXREFINItems();
            LoadFilteredXREFOUTItems();
            LoadFilteredLVItems();
        }

        void LoadFilteredGapItems()
        {
            // For an ObservableCollection the default view is a ListCollectionView, a
            // CollectionView subclass. WPF bindings to this collection instance display that same
            // view, so the filter set here changes what the bound list shows.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsGAP);
            view.Filter = VarsCollection_Filter;
        }

        void LoadFilteredGapTuneItems()
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsGAPTune);
            view.Filter = VarsCollection_Filter;
        }

        void LoadFilteredInSwItems()
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsInSw);
            view.Filter = VarsCollection_Filter;
        }

        void LoadFilteredOutSwItems()
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsOutSw);
            view.Filter = VarsCollection_Filter;
        }

        void LoadFilteredXREFINItems()
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsXREFIN);
            view.Filter = VarsCollection_Filter;
        }

        void LoadFilteredXREFOUTItems()
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsXREFOUT);
            view.Filter = VarsCollection_Filter;
        }

        void LoadFilteredLVItems()
        {
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(VariableListsLV);
            view.Filter = VarsCollection_Filter;
        }

        bool VarsCollection_Filter(object item)
        {
            if (string.IsNullOrEmpty(this._filterText)) return true;

            string s = item as string;
            // Splitting on '*' allows one wildcard: exactly two tokens means "first part, then
            // second part somewhere later in the name". Upper-casing does not change the result,
            // since both searches ignore case.
            string[] tok = this._filterText.ToUpper().Split('*');

            // With no '*' or with more than one, the else branch needs the whole text, stars
            // included, as a substring, so "a*b*c" matches only the literal "a*b*c".
            if (tok.Length == 2)
            {
                int first = s.IndexOf(tok[0], StringComparison.CurrentCultureIgnoreCase);
                if (first == -1) return false;

                // The second search starts after the end of the first match, so the two parts
                // cannot overlap. Example: "in*sw" against "INPUT_SW" finds "IN" at 0, then "SW"
                // at 6 searching from 2, so the item passes. Against "SW_IN", "IN" is at 3 and no
                // "SW" follows from 5, so it fails. For "sw*" the empty second token is found at
                // the start index, so any name containing "SW" passes.
                int second = s.IndexOf(tok[1], first + tok[0].Length, StringComparison.CurrentCultureIgnoreCase);
                if (second != -1) return true;
            }
            else if (s.Contains(this._filterText, StringComparison.CurrentCultureIgnoreCase)) return true;

            return false;
        }

        // Backing values for public properties
        private bool? dialogResult;

        /// <summary>
        /// Gets or sets whether the dialog was confirmed (OK) or canceled (Cancel)
        /// </summary>        
        public bool? DialogResult
        {
            get { return dialogResult; }
            // Because the setter is private, only Init (to null) and OKCommand (to true) change
            // the result.
            private set { SetProperty(ref dialogResult, value, nameof(DialogResult)); }
        }
    }
}
