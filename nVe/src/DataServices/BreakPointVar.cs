/*
 * Holds a breakpoint's settings for one watched control variable: a comparison rule, a comparison
 * value, and enabled, auto-disable and hit flags. Each property raises a change notification when
 * it is set. The operator enum and its text form are kept in step, and the boolean and analog
 * flags are kept mutually exclusive. The "FromInput" methods parse loose text into these settings.
 * The "ForOutput" properties write them back as text that those methods can read again.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using nVe.Utils;

namespace nVe.DataServices
{
    public class BreakPointVar : ControlVar
    {
        /// <summary>
        /// BAD comes first, so it is the default value of an unset rule; it is also the value that
        /// VarCompareRule gives to any text outside the six operators.
        /// </summary>
        public enum BreakCompareRule
        {
            BAD,
            EQ,
            NE,
            GT,
            GE,
            LT,
            LE
        }

        /// <summary>
        /// Operator choices offered for this variable: only "=" and "!=" when VarType is "B", and
        /// all six operators otherwise.
        /// </summary>
        public Collection<string> CompareRulesList { get; } = new Collection<string>();
        /// <summary>
        /// Filled with "False" and "True" for every variable passed to the copy constructor,
        /// whatever its type.
        /// </summary>
        public Collection<string> ValueList { get; } = new Collection<string>();

        public BreakPointVar() { }

        public BreakPointVar(ControlVar cvar)
        {
            // On null, a warning is raised and the object keeps its defaults, with both lists
            // empty.
            if (cvar == null)
            {
                NveException.HandleWarningException(new NveException("Project was null"), true);
                return;
            }

            NodeID = cvar.NodeID;
            Index = cvar.Index;
            VarName = cvar.VarName;
            // VarType is copied before VarCompareValue is assigned, because that setter checks
            // VarType to decide whether to turn the value into "True" or "False".
            VarType = cvar.VarType;
            VarValue = cvar.VarValue;
            EVarType = cvar.EVarType;
            if (cvar.VarType == "B")
            {
                // The rule starts as BAD, so this assignment counts as a change, and its setter
                // also sets VarCompareRule to "=".
                ECompareRule = BreakCompareRule.EQ;
                VarCompareValue = "False";
                CompareRulesList.Add("=");
                CompareRulesList.Add("!=");
            }
            else
            {
                ECompareRule = BreakCompareRule.GT;
                VarCompareValue = "0";
                CompareRulesList.Add("=");
                CompareRulesList.Add("!=");
                CompareRulesList.Add(">");
                CompareRulesList.Add(">=");
                CompareRulesList.Add("<");
                CompareRulesList.Add("<=");
            }
            ValueList.Add("False");
            ValueList.Add("True");

            // Setting one flag clears the other, so only one of them is set after construction.
            if (VarType == "B") IsBoolean = true;
            else IsAnalog = true;
        }

        private BreakCompareRule _eCompareRule;
        private bool _autoDisable;
        private bool _isAnalog;
        private bool _isBoolean;
        private string _varCompareValue = "";
        private string _varCompareRule = "";
        private bool _breakEnabled = true;
        private bool _isHit ;

        public BreakCompareRule ECompareRule
        {
            get => _eCompareRule;
            set
            {
                // Setting BAD matches no case below, so VarCompareRule keeps its old text while
                // the enum becomes BAD.
                if (_eCompareRule == value) return;
                _eCompareRule = value;
                switch (_eCompareRule)
                {
                    case BreakCompareRule.EQ:
                        VarCompareRule = "=";
                        break;
                    case BreakCompareRule.NE:
                        VarCompareRule = "!=";
                        break;
                    case BreakCompareRule.GT:
                        VarCompareRule = ">";
                        break;
                    case BreakCompareRule.GE:
                        VarCompareRule = ">=";
                        break;
                    case BreakCompareRule.LT:
                        VarCompareRule = "<";
                        break;
                    case BreakCompareRule.LE:
                        VarCompareRule = "<=";
                        break;
                }

                OnPropertyChanged("ECompareRule");
            }
        }

        public string VarCompareValue
        {
            get => _varCompareValue;
            set
            {
                // For a boolean variable, any text the pattern matches becomes "True" and anything
                // else becomes "False"; for example, "t" gives "True" but "1" gives "False", which
                // is why SetCompareValueFromInput checks for numbers afterwards.
                if (VarType == "B")
                {
                    if (Regex.IsMatch(value,"[T|t].*")) _varCompareValue = "True";
                    else _varCompareValue = "False";
                }
                else _varCompareValue = value;
                OnPropertyChanged("VarCompareValue");
            }
        }

        public string VarCompareRule
        {
            get => _varCompareRule;
            set
            {
                if (_varCompareRule == value) return;
                _varCompareRule = value;
                BreakCompareRule code;
                switch (_varCompareRule)
                {
                    case "=":
                        code = BreakCompareRule.EQ;
                        break;
                    case "!=":
                        code = BreakCompareRule.NE;
                        break;
                    case ">":
                        code = BreakCompareRule.GT;
                        break;
                    case ">=":
                        code = BreakCompareRule.GE;
                        break;
                    case "<":
                        code = BreakCompareRule.LT;
                        break;
                    case "<=":
                        code = BreakCompareRule.LE;
                        break;
                    default:
                        code = BreakCompareRule.BAD;
                        break;
                }
                // The field is written directly rather than through ECompareRule, so no
                // ECompareRule notification is raised; the two setters can call each other without
                // looping back.
                _eCompareRule = code;
                OnPropertyChanged("VarCompareRule");
            }
        }

        public bool BreakEnabled
        {
            get => _breakEnabled;
            set
            {
                if (_breakEnabled == value) return;
                _breakEnabled = value;
                OnPropertyChanged("BreakEnabled");
            }
        }

        public bool AutoDisable
        {
            get => _autoDisable;
            set
            {
                if (_autoDisable == value) return;
                _autoDisable = value;
                OnPropertyChanged("AutoDisable");
            }
        }

        public bool IsAnalog
        {
            get => _isAnalog;
            set
            {
                if (_isAnalog == value) return;
                _isAnalog = value;
                // The opposite flag is written through its field, so only this property raises a
                // notification.
                _isBoolean = !value;
                OnPropertyChanged("IsAnalog");
            }
        }

        public bool IsBoolean
        {
            get => _isBoolean;
            set
            {
                if (_isBoolean == value) return;
                _isBoolean = value;
                _isAnalog = !value;
                OnPropertyChanged("IsBoolean");
            }
        }

        public bool IsHit
        {
            get => _isHit;
            set
            {
                if (_isHit == value) return;
                _isHit = value;
                OnPropertyChanged("IsHit");
            }
        }

        /// <summary>
        /// Takes a string and parses it to determine what the break enabled attribute should be.
        /// </summary>
        /// <param name="sInput">Accepted values are 0, 1,t (T),and f (F).  Numerics (except 0) wil set 
        /// the BreakEnabled attribute to true, T to true and all others to false</param>
        public void SetEnabledFlagFromInput(string sInput)
        {
            // The en-US culture with NumberStyles.Number accepts text such as "1,000" or "-2.5",
            // and any nonzero value enables the breakpoint; text that is not a number falls
            // through to the pattern check.
            if (double.TryParse(sInput, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out var d))
            {
                if (d == 0.0) BreakEnabled = false;
                else BreakEnabled = true;
            }
            else
            {
                if (Regex.IsMatch(sInput, "[T|t].*")) BreakEnabled = true;
                else BreakEnabled = false;
            }
        }

        /// <summary>
        /// Takes a string as input and parses it to determine what the value of the auto disable attribute should be
        /// </summary>
        /// <param name="sInput">Accepted values are 0, 1,t (T),and f (F).  Numerics (except 0) wil set 
        /// the AutoDisable attribute to true, T to true and all others to false</param>
        public void SetAutoDisableFromInput(string sInput)
        {
            // Uses the same parsing as SetEnabledFlagFromInput: "0" or "0.00" gives false, "3"
            // gives true, "TRUE" gives true, and "FALSE" gives false.
            if (double.TryParse(sInput, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out var d))
            {
                if (d == 0.0) AutoDisable = false;
                else AutoDisable = true;
            }
            else
            {
                if (Regex.IsMatch(sInput, "[T|t].*")) AutoDisable = true;
                else AutoDisable = false;
            }
        }

        /// <summary>
        /// Writing "TRUE" or "FALSE" means the SetEnabledFlagFromInput and SetAutoDisableFromInput
        /// parsers read these values back unchanged.
        /// </summary>
        public string EnabledFlagForOutput => BreakEnabled ? "TRUE" : "FALSE";
        public string AutoDisableForOutput => AutoDisable ? "TRUE" : "FALSE";

        public string CompareValueForOutput
        {
            get
            {
                string rstring = _varCompareValue;
                // The T check runs first, so "True" becomes "1.0000" and "False" becomes "0.0000",
                // while a number such as "2.5" is returned as it was stored.
                if (Regex.IsMatch(_varCompareValue, "[T|t].*")){ rstring = "1.0000";}
                else if (Regex.IsMatch(_varCompareValue, "[F|f].*")){rstring = "0.0000";}
                return rstring;
            }
        } 

        public void SetCompareValueFromInput(string sInput)
        {
            // The value is stored first as text, which for a boolean variable applies the T
            // pattern; a numeric input then overrides that result, so "1.0000" from
            // CompareValueForOutput reads back as "True" and "0" reads back as "False".
            VarCompareValue = sInput;
            if (double.TryParse(sInput, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out var d))
            {
                if (VarType == "B")
                {
                    if (d == 0.0) VarCompareValue = "False";
                    else VarCompareValue = "True";
                }
            }
        }
    } // end class BreakPointVar
}
