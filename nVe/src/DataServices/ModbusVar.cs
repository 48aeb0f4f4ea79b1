/*
 * Observable record of one repeated Modbus variable, in which most setters raise PropertyChanged
 * only on a real change. RepeatType and RepeatValue together derive RepeatValueString, which each
 * of their setters recomputes against the other's current value, so it follows whichever was set
 * last. SetEnabledFlagFromInput turns text into ForceEnabled, and EnabledFlagForOutput writes that
 * flag back as TRUE or FALSE.
 */
namespace nVe.DataServices
{
    /// <summary>
    /// Repeated Modbus Variable class
    /// </summary>
    public class ModbusVar : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        public ModbusVar()
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="modbusVar">Modbus Variable to be copied</param>
        public ModbusVar(ModbusVar modbusVar)
        {
            // A null source leaves the defaults in place: empty channel and type, index -1 and
            // both flags false.
            if (modbusVar == null)
            {
                return;
            }

            this.IsMaster = modbusVar.IsMaster;
            this.ModbusChannel = modbusVar.ModbusChannel;
            this.ModbusIndex = modbusVar.ModbusIndex;
            // RepeatType is copied before RepeatValue, and RepeatValueString is not copied but
            // rebuilt by those two setters. For example, a source with type "Bool" and value 1
            // gives "False" after the type step, then "True" after the value step. When the
            // source's type is empty and its value is 0, neither setter fires and
            // RepeatValueString stays null.
            this.RepeatType = modbusVar.RepeatType;
            this.RepeatNumber = modbusVar.RepeatNumber;
            this.RepeatValue = modbusVar.RepeatValue;
            this.RepeatMultiplier = modbusVar.RepeatMultiplier;
            this.RepeatInput = modbusVar.RepeatInput;
            this.ForceEnabled = modbusVar.ForceEnabled;
            this.Comment = modbusVar.Comment;
        }

        /// <summary>
        /// Takes input string (zero/non-zero from embedded system) and sets ForceEnabled flag accordingly
        /// </summary>
        /// <param name="sInput">Input string to be evaluated</param>
        public void SetEnabledFlagFromInput(string sInput)
        {
            // Parses with en-US rules and NumberStyles.Number, so "0", "0.00" and "-0" clear the
            // flag while "1", "-2" or "1,000" set it.
            if (double.TryParse(sInput,
                System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.GetCultureInfo("en-US"),
                out double dVal))
            {
                if (dVal == 0)
                {
                    this.ForceEnabled = false;
                }
                else
                {
                    this.ForceEnabled = true;
                }
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(sInput, "[T|t].*"))
            {
                this.ForceEnabled = true;
            }
            else
            {
                this.ForceEnabled = false;
            }
        }

        /// <summary>
        /// Outputs a string version of the EnableFlag for writing to the Modbus Output file
        /// </summary>
        public string EnabledFlagForOutput
        {
            get
            {
                // Upper-case output that SetEnabledFlagFromInput reads back to the same flag,
                // since "TRUE" matches its pattern and "FALSE" does not.
                return this.ForceEnabled ? "TRUE" : "FALSE";
            }
        }

        /// <summary>
        /// Gets or sets the IsMaster property
        /// </summary>
        public bool IsMaster
        {
            // Plain auto-property; unlike the other properties it raises no PropertyChanged.
            get;
            set;
        }

        private string _modbusChannel = "";
        /// <summary>
        /// Gets or sets the ModbusChannel property
        /// </summary>
        public string ModbusChannel
        {
            get
            {
                return this._modbusChannel;
            }
            set
            {
                if (this._modbusChannel == value)
                {
                    return;
                }

                this._modbusChannel = value;
                this.OnPropertyChanged("ModbusChannel");
            }
        }

        /// <summary>
        /// Starts at -1 until a caller assigns an index.
        /// </summary>
        private int _modbusIndex = -1;
        /// <summary>
        /// Gets or sets the ModbusIndex property
        /// </summary>
        public int ModbusIndex
        {
            get
            {
                return this._modbusIndex;
            }
            set
            {
                if (this._modbusIndex == value)
                {
                    return;
                }

                this._modbusIndex = value;
                this.OnPropertyChanged("ModbusIndex");
            }
        }

        private string _repeatType = "";
        /// <summary>
        /// Gets or sets the RepeatType property
        /// </summary>
        public string RepeatType
        {
            get
            {
                return this._repeatType;
            }
            set
            {
                if (this._repeatType == value)
                {
                    return;
                }

                this._repeatType = value;
                this.OnPropertyChanged("RepeatType");

                // A type starting with B in any case shows the value as a boolean word. For
                // example, type "Bool" with value 5 gives "True" and with 0 gives "False", while
                // type "Int" with 5 gives "5".
                if (this._repeatType.StartsWith("B", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    this.RepeatValueString = this.RepeatValue != 0 ? "True" : "False";
                }
                else
                {
                    // int.ToString uses the current culture, so negative values follow that
                    // culture's sign format.
                    this.RepeatValueString = this.RepeatValue.ToString();
                }
            }
        }

        /// <summary>
        /// Held as text and null until set; no conversion is done here.
        /// </summary>
        private string _repeatNumber;
        /// <summary>
        /// Gets or sets the RepeatNumber property
        /// </summary>
        public string RepeatNumber
        {
            get
            {
                return this._repeatNumber;
            }
            set
            {
                if (this._repeatNumber == value)
                {
                    return;
                }

                this._repeatNumber = value;
                this.OnPropertyChanged("RepeatNumber");
            }
        }

        private int _repeatValue;
        /// <summary>
        /// Gets or sets the RepeatValue property
        /// </summary>
        public int RepeatValue
        {
            get
            {
                return this._repeatValue;
            }
            set
            {
                if (this._repeatValue == value)
                {
                    return;
                }

                this._repeatValue = value;
                this.OnPropertyChanged("RepeatValue");

                // Same derivation as in the RepeatType setter, now using the new value against the
                // current type, so the string stays in step whichever of the two changes last.
                if (this.RepeatType.StartsWith("B", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    this.RepeatValueString = this.RepeatValue != 0 ? "True" : "False";
                }
                else
                {
                    this.RepeatValueString = this.RepeatValue.ToString();
                }
            }
        }

        private double _repeatInput;
        /// <summary>
        /// Gets or sets the RepeatInput property
        /// </summary>
        public double RepeatInput
        {
            get
            {
                return this._repeatInput;
            }
            set
            {
                // Exact double comparison; NaN never compares equal, so assigning NaN always
                // raises the event.
                if (this._repeatInput == value)
                {
                    return;
                }

                this._repeatInput = value;
                this.OnPropertyChanged("RepeatInput");
            }
        }

        private double _repeatMultiplier;
        /// <summary>
        /// Gets or sets the RepeatMultiplier property
        /// </summary>
        public double RepeatMultiplier
        {
            get
            {
                return this._repeatMultiplier;
            }
            set
            {
                if (this._repeatMultiplier == value)
                {
                    return;
                }

                this._repeatMultiplier = value;
                this.OnPropertyChanged("RepeatMultiplier");
            }
        }

        /// <summary>
        /// Public setter, but any later change to RepeatType or RepeatValue overwrites what was
        /// stored here.
        /// </summary>
        private string _repeatValueString;
        /// <summary>
        /// Gets or sets the RepeatValueString property
        /// </summary>
        public string RepeatValueString
        {
            get
            {
                return this._repeatValueString;
            }
            set
            {
                if (this._repeatValueString == value)
                {
                    return;
                }

                this._repeatValueString = value;
                this.OnPropertyChanged("RepeatValueString");
            }
        }

        private bool _forceEnabled;
        /// <summary>
        /// Gets or sets the ForceEnabled property
        /// </summary>
        public bool ForceEnabled
        {
            get
            {
                return this._forceEnabled;
            }
            set
            {
                if (this._forceEnabled == value)
                {
                    return;
                }

                // Changed by SetEnabledFlagFromInput and read by EnabledFlagForOutput.
                this._forceEnabled = value;
                this.OnPropertyChanged("ForceEnabled");
            }
        }

        private string _comment;
        /// <summary>
        /// Gets or sets the Comment property
        /// </summary>
        public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                if (this._comment == value)
                {
                    return;
                }

                this._comment = value;
                this.OnPropertyChanged("Comment");
            }
        }
    } // ModbusVar Class
}
