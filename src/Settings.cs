/*
 * Holds the editor's settings and raises PropertyChanged on each assignment; MainWindow listens
 * and redraws its shade and manipulation tool, and reads grid and alignment values when it needs
 * them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace T4MMapPad
{
    // The editor's settings, kept while the program runs (nothing is saved to disk)
    public class Settings : INotifyPropertyChanged
    {
        private int _ComboBoxAlignmentReferenceMode_SelectedIndex = 0;
        private int _RoundingDigitCount = 2;
        /// <summary>
        /// Grid_Snap divides by this, so snapping needs a value above zero.
        /// </summary>
        private double _GridSpacing = 10;
        private Vector _GridOffset = new Vector(0, 0);
        /// <summary>
        /// ScA 0.4 gives an alpha of about 102 out of 255, so the shade is translucent.
        /// </summary>
        private Color _ShadeColor = new Color() { ScA = 0.4f, R = 0, G = 0, B = 22 };
        private bool _UseManipulationTool = true;
        private bool _ManipulationTool_ShowMoveCenterElement = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ComboBoxAlignmentReferenceMode_SelectedIndex { get { return _ComboBoxAlignmentReferenceMode_SelectedIndex; } set { Set(ref _ComboBoxAlignmentReferenceMode_SelectedIndex, value); } }
        public int RoundingDigitCount { get { return _RoundingDigitCount; } set { Set(ref _RoundingDigitCount, value); } }
        public double GridSpacing { get { return _GridSpacing; } set { Set(ref _GridSpacing, value); } }
        public Vector GridOffset { get { return _GridOffset; } set { Set(ref _GridOffset, value); } }
        public Color ShadeColor { get { return _ShadeColor; } set { Set(ref _ShadeColor, value); } }
        public bool UseManipulationTool { get { return _UseManipulationTool; } set { Set(ref _UseManipulationTool, value); } }
        public bool ManipulationTool_ShowMoveCenterElement { get { return _ManipulationTool_ShowMoveCenterElement; } set { Set(ref _ManipulationTool_ShowMoveCenterElement, value); } }

        // Stores the value and tells the window
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // The event is raised even when the value is unchanged, so each assignment redraws the
            // window's tool.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
