/*
 * Checks that text parses as a number in the given culture and is not below a lower bound. The
 * failure message depends on how that bound was set.
 */
using System.Globalization;
using System.Windows.Controls;

namespace T4MMapPad.Dialogs
{
    // A number not below min (any number when no min is given)
    public class DoubleValidationRule : ValidationRule
    {
        private readonly double Min;

        /// <summary>
        /// The default of negative infinity lets any parsed number pass. A parsed NaN still fails,
        /// since any comparison with NaN is false.
        /// </summary>
        public DoubleValidationRule(double min = double.NegativeInfinity)
        {
            Min = min;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (double.TryParse(value as string, NumberStyles.Float | NumberStyles.AllowThousands, cultureInfo, out double number) && number >= Min)
            {
                return ValidationResult.ValidResult;
            }
            if (double.IsNegativeInfinity(Min)) return new ValidationResult(false, "Enter a number.");
            // double.Epsilon, the smallest positive double, works as a "strictly above zero"
            // bound: 0 fails and 0.001 passes.
            if (Min == double.Epsilon) return new ValidationResult(false, "Enter a number above 0.");
            // Min is joined as text with the current culture's formatting, so 1.5 may read "1,5".
            return new ValidationResult(false, "Enter a number not below " + Min + ".");
        }
    }
}
