/*
 * Checks that a bound string holds an invariant-culture integer within optional limits, treating
 * Min or Max left at its int extreme as no limit, and returns a message naming whichever limit
 * applies.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace nVe.ViewModel
{
    public class IntegerValidation : ValidationRule
    {
        public int Min { get; set; } = int.MinValue;
        public int Max { get; set; } = int.MaxValue;

        private bool NoMin { get; set; }
        private bool NoMax { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, "Must not be null");
            }

            // Recomputed on every call, so changes to Min or Max between validations take effect.
            NoMin = Min == int.MinValue;
            NoMax = Max == int.MaxValue;

            int intVal = int.MinValue;
            try
            {
                // An empty string skips parsing and keeps int.MinValue, so it passes when Min is
                // unset but fails with Min = 0.
                if (((string)value).Length > 0)
                {
                    // A non-string value fails the cast, and text beyond int range such as
                    // "3000000000" fails Parse; both reach the catch below.
                    intVal = int.Parse((string)value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return new ValidationResult(false, $"Must be a valid integer");
            }

            string validationMsg = string.Empty;
            // With both bounds unset this branch runs, and no int exceeds int.MaxValue, so every
            // parsed value passes.
            if (NoMin)
            {
                if (intVal > Max)
                {
                    validationMsg = $"Value must be less than or equal to {Max}";
                }
            }
            else if (NoMax)
            {
                if (intVal < Min)
                {
                    validationMsg = $"Value must be greater than or equal to {Min}";
                }
            }
            else if (intVal < Min || intVal > Max)
            {
                validationMsg = $"Value must be between {Min} and {Max}";
            }

            if (!string.IsNullOrEmpty(validationMsg))
            {
                return new ValidationResult(false, validationMsg);
            }
           
            return ValidationResult.ValidResult;
        }
    }
}
