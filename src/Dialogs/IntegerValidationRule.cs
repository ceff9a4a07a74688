/*
 * Checks that text parses as a whole number in the given culture and lies in an inclusive range.
 * The failure message names that range.
 */
using System.Globalization;
using System.Windows.Controls;

namespace T4MMapPad.Dialogs
{
    // A whole number from min to max
    public class IntegerValidationRule : ValidationRule
    {
        private readonly int Min;
        private readonly int Max;

        public IntegerValidationRule(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // With min 1 and max 10, "10" passes, while "11", "2.5" and text beyond int's range
            // fail.
            if (int.TryParse(value as string, NumberStyles.Integer, cultureInfo, out int number) && number >= Min && number <= Max)
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, "Enter a whole number from " + Min + " to " + Max + ".");
        }
    }
}
