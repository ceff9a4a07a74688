/*
 * Adds one colour box to the base dialog, checked on OK by the colour rule. A swatch beside it
 * follows the text as it changes. A Default button writes the given default colour into the box.
 * The chosen colour is read back by parsing the box's text again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace T4MMapPad.Dialogs
{
    // A modal dialog that edits a colour as text, with a swatch and a Default button
    public class EditColorDialog : EditDialog
    {
        private readonly TextBox TextBoxColor;

        public EditColorDialog(Color current, Color defaultColor)
        {
            Title = "Color";
            // Color.ToString gives the #AARRGGBB form, which the rule parses back to the same
            // colour.
            TextBoxColor = AddTextBox("Color:", new ColorValidationRule(), current.ToString());
            var Swatch = new Border { Height = 24, Margin = new Thickness(4), BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Background = new SolidColorBrush(current) };
            var ButtonDefault = new Button { Content = "Default", MinWidth = 75, Margin = new Thickness(4) };
            DockPanel.SetDock(ButtonDefault, Dock.Right);
            PanelFields.Children.Add(new DockPanel { Children = { ButtonDefault, Swatch } });

            // Setting Text raises TextChanged, so the swatch follows the default colour too.
            ButtonDefault.Click += (sender, e) => TextBoxColor.Text = defaultColor.ToString();
            TextBoxColor.TextChanged += (sender, e) =>
            {
                // Text that does not parse leaves the swatch on the last valid colour.
                if (ColorValidationRule.TryParse(TextBoxColor.Text, out Color color)) Swatch.Background = new SolidColorBrush(color);
            };
        }

        // The colour the dialog was closed on with OK
        public Color Color
        {
            get
            {
                // Unparseable text yields default(Color). After OK closes the dialog, the text has
                // already passed this same parse.
                ColorValidationRule.TryParse(TextBoxColor.Text, out Color color);
                return color;
            }
        }
    }
}
