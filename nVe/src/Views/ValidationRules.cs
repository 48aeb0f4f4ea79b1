/*
 * Two WPF validation rules check entered values. The first checks a break-point variable's compare
 * value, read through a binding group: it must be True or False for type "B" and a number
 * otherwise. The second checks that a bound value is a number in invariant format.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using nVe.DataServices;

namespace nVe.Views
{
    public class BoolValueValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value fails with the True/False message whatever the variable's type.
            if (value == null)
            {
                return new ValidationResult(false, "Value must be True or False");
            }

            // The rule reads the first bound item's compare value, not the value argument.
            BreakPointVar bpVar = ((value as BindingGroup).Items[0] as BreakPointVar);

            if (bpVar.VarType == "B")
            {
                // Upper-casing with the invariant culture lets "true" and "TRUE" both pass.
                string compare = bpVar.VarCompareValue.ToUpper(CultureInfo.InvariantCulture);

                if ((compare == "TRUE") || (compare == "FALSE"))
                {
                    return ValidationResult.ValidResult;
                }
                else
                {
                    return new ValidationResult(false, "Value must be True or False");
                }
            }
            else
                try
                {
                    // Parsing uses the caller's culture, and a failed parse throws and is caught
                    // below.
                    double.Parse(bpVar.VarCompareValue, cultureInfo);
                    return ValidationResult.ValidResult;
                }
                catch (Exception)
                {
                    return new ValidationResult(false, "Value must be a valid number");
                }
        }
    }

    public class DoubleValueValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue;

            if (value == null)
            {
                strValue = null;
            }
            else
            {
                strValue = value.ToString();
            }

            double newValue;

            // NumberStyles.Number accepts "1,234.5" but rejects "1e5", and a null string also
            // fails.
            if (!double.TryParse(strValue, NumberStyles.Number, CultureInfo.InvariantCulture, out newValue))
            {
                return new ValidationResult(false, strValue + " is an invalid number");
            }

            return ValidationResult.ValidResult;
        }
    }
}
