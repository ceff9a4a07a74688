using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;

namespace T4MMapPad.Dialogs
{
    // A colour as WPF reads it (#AARRGGBB, #RRGGBB or a colour's name)
    public class ColorValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (TryParse(value as string, out Color color)) return ValidationResult.ValidResult;
            return new ValidationResult(false, "Enter a colour as #AARRGGBB.");
        }

        internal static bool TryParse(string text, out Color color)
        {
            try
            {
                color = (Color)ColorConverter.ConvertFromString(text);
                return true;
            }
            catch (Exception) // The converter throws several kinds for bad text
            {
                color = default(Color);
                return false;
            }
        }
    }
}
