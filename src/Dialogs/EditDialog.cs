/*
 * Gives a modal window that callers or subclasses fill with labelled text boxes, each paired with
 * a validation rule. The fields sit above a right-aligned OK/Cancel row. The rules are not bound
 * to the boxes, so they run only when OK is clicked, in the order the boxes were added. Enter
 * triggers OK, and Cancel or Escape closes the window with a false result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace T4MMapPad.Dialogs
{
    // A modal dialog of labelled text boxes; OK closes it only when each box passes its rule
    public class EditDialog : Window
    {
        protected readonly StackPanel PanelFields = new StackPanel();
        /// <summary>
        /// Keeps insertion order, which decides which failing box is reported first.
        /// </summary>
        private readonly List<KeyValuePair<TextBox, ValidationRule>> Fields = new List<KeyValuePair<TextBox, ValidationRule>>();

        public EditDialog()
        {
            Title = "Edit";
            // Needs a running Application with a main window, which the dialog centres over.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            var ButtonOK = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
            var ButtonCancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };
            ButtonOK.Click += ButtonOK_Click;
            var PanelButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ButtonOK, ButtonCancel } };
            DockPanel.SetDock(PanelButtons, Dock.Bottom);
            // PanelButtons comes first and is docked to the bottom, so PanelFields, as the last
            // child, fills the space above it.
            Content = new DockPanel { Margin = new Thickness(8), Children = { PanelButtons, PanelFields } };
        }

        // Adds a labelled text box that OK checks with the rule
        public TextBox AddTextBox(string label, ValidationRule rule, string text = "")
        {
            var box = new TextBox { Text = text, MinWidth = 150, Margin = new Thickness(4) };
            PanelFields.Children.Add(new DockPanel { Children = { new Label { Content = label, MinWidth = 60 }, box } });
            Fields.Add(new KeyValuePair<TextBox, ValidationRule>(box, rule));
            return box;
        }

        // Closes with true only when every text box is valid; otherwise tells why and stays open
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            foreach (var field in Fields)
            {
                // Uses the current culture, so in a culture with a comma decimal "1,5" is 1.5.
                ValidationResult result = field.Value.Validate(field.Key.Text, CultureInfo.CurrentCulture);
                if (!result.IsValid)
                {
                    // Only the first failing box is reported and focused. Later boxes are checked
                    // on the next click.
                    MessageBox.Show(this, result.ErrorContent.ToString());
                    field.Key.Focus();
                    return;
                }
            }
            // Closes a window shown with ShowDialog, which then returns true.
            DialogResult = true;
        }
    }
}
