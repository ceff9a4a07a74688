/*
 * Edits a map held as XML text. The code pad's text is parsed into an XmlDocument, checked, and
 * drawn as rectangles on CanvasMap, and NodeImageDictionary links each element node to its
 * rectangle. Mouse drags change the nodes' X and Y attributes directly and re-place their
 * rectangles; UpdateChanges(true) then writes the whole document back into the code pad, with
 * MapCodeIsBeingWritten keeping that write from starting a reparse. Each reparse builds a new
 * document, so DrawMap clears the images, the node lookup and the selection, which would otherwise
 * point at nodes of the old document. The overlay holding the selection frame and handle is kept
 * above the elements and rebuilt after each edit, selection change or settings change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Xml;

namespace T4MMapPad
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Map Y is drawn at canvas Y + EditorYOffset. Image_Place adds it, and the handle's press
        /// handler subtracts it again to get back to map coordinates.
        /// </summary>
        internal const double EditorYOffset = 100; // Room the view keeps below the map's Y = 0
        private const string EmptyMapCode = "<Map Width=\"800\" Height=\"400\"><Elements /><Pickups /></Map>";
        private static readonly Size ObjectSize = new Size(40, 40);
        private static readonly Size PickupSize = new Size(20, 20);

        internal Settings settings = new Settings();
        internal XmlDocument Map = new XmlDocument(); // The parsed code
        internal bool MapIsValidXml; // The code is XML
        internal bool MapIsValid; // The code is XML and a valid map
        /// <summary>
        /// While true, change events from CurrentMap are ignored, so the indented text just written
        /// is not parsed and redrawn over the current selection and drag.
        /// </summary>
        private bool MapCodeIsBeingWritten; // UpdateChanges writes the code, which is not parsed again
        private MapFile _CurrentMap;

        internal NodeImageDictionary DictNodes = new NodeImageDictionary();
        /// <summary>
        /// Indexes match MoveStartCenters during a drag, so the list must not change between
        /// Move_Start and the button's release.
        /// </summary>
        internal List<XmlNode> SelectedNodesList = new List<XmlNode>(); // In the order they were picked
        internal List<XmlNode> MirrorNodesList = new List<XmlNode>();
        internal List<Rectangle> MirrorNodesImageList = new List<Rectangle>();
        internal List<Rectangle> PolarNodesImageList = new List<Rectangle>();
        internal Effect EffectMirror = new DropShadowEffect() { Color = Colors.Red, ShadowDepth = 0 };

        private readonly Rectangle MapArea = new Rectangle() { Fill = Brushes.White };
        private readonly Rectangle ManipulationFrame = new Rectangle() { Stroke = Brushes.DodgerBlue, StrokeDashArray = new DoubleCollection() { 4, 2 }, IsHitTestVisible = false };
        private readonly Ellipse ManipulationHandle = new Ellipse() { Width = 12, Height = 12, Fill = Brushes.DodgerBlue, Cursor = Cursors.SizeAll };

        internal MouseActionMode MouseActionMode_Current = MouseActionMode.None;
        private Point MoveStart; // The mouse on CanvasMap where Move began
        private Point MoveReference; // The centre that snaps to the grid, where Move began
        private List<Point> MoveStartCenters; // The selection's centres where Move began

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            DataContext = this;
            settings.PropertyChanged += Settings_PropertyChanged;
            // Runs the handler once by hand so the initial shade and tool are applied before any
            // setting changes; the handler does not read its arguments, so null is accepted.
            Settings_PropertyChanged(settings, null);
            ManipulationHandle.MouseLeftButtonDown += ManipulationHandle_MouseLeftButtonDown;
            ComboBoxAlignmentLineUpReferenceMode.SelectedIndex = settings.ComboBoxAlignmentReferenceMode_SelectedIndex;
            // Setting CurrentMap parses and draws at once, so this needs the controls that
            // InitializeComponent creates (CanvasMap, the preview menu items).
            CurrentMap = new MapFile() { MapCode = EmptyMapCode };
        }

        // The window follows the settings: the shade around the map area and the manipulation tool
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GridView.Background = new SolidColorBrush(settings.ShadeColor);
            UpdateManipulationTool();
        }

        #region Methods (Map)
        // The code pad's map; its code is parsed and drawn whenever it changes
        public MapFile CurrentMap
        {
            get { return _CurrentMap; }
            set
            {
                _CurrentMap = value;
                _CurrentMap.PropertyChanged += (sender, e) => { if (!MapCodeIsBeingWritten) ParseMapCode(); };
                ParseMapCode();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentMap)));
            }
        }

        private void ParseMapCode()
        {
            // A fresh document each time, so text that fails to load leaves an empty document
            // instead of the previous map's nodes.
            Map = new XmlDocument();
            try
            {
                Map.LoadXml(CurrentMap.MapCode);
                MapIsValidXml = true;
            }
            catch (XmlException)
            {
                MapIsValidXml = false;
            }
            // The && keeps Map_IsValid from reading the root of a document that failed to load.
            MapIsValid = MapIsValidXml && Map_IsValid(Map);
            DrawMap();
        }

        // Map with numeric Width and Height, holding Elements and Pickups of elements with numeric X, Y (and Rotation); Grounds with a size
        private bool Map_IsValid(XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            // Both attributes must exist and be numbers; any sign is allowed here, and DrawMap
            // clamps a negative size to 0.
            if (root.Name != "Map" || !Attribute_IsNumber(root, "Width") || !Attribute_IsNumber(root, "Height")) return false;
            if (root["Elements"] == null || root["Pickups"] == null) return false;
            foreach (XmlNode node in Map_GetNodes(doc))
            {
                // Comments or other non-element children of Elements or Pickups fail this test, so
                // the drawing code only ever sees elements.
                if (!(node is XmlElement) || !Attribute_IsNumber(node, "X") || !Attribute_IsNumber(node, "Y")) return false;
                if (node.Attributes["Rotation"] != null && !Attribute_IsNumber(node, "Rotation")) return false;
                // Ground sizes must be 0 or more, e.g. Width="-5" makes the whole map invalid and
                // nothing is drawn.
                if (Node_GetElementType(node) == ElementType.Ground && !(Attribute_IsNumber(node, "Width", 0) && Attribute_IsNumber(node, "Height", 0))) return false;
            }
            return true;
        }

        // The node has the attribute, a number not below min
        private bool Attribute_IsNumber(XmlNode node, string name, double min = double.NegativeInfinity)
        {
            XmlAttribute attribute = node.Attributes[name];
            // Float | AllowThousands with the invariant culture is also the default style of
            // double.Parse, so every value accepted here is read the same way by Node_GetNumber;
            // "1,500" reads as 1500. NaN fails the comparison and is rejected.
            return attribute != null && double.TryParse(attribute.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) && value >= min;
        }

        // Called after each edit; with updateCode, writes the map back into the code pad, indented, without parsing it again
        internal void UpdateChanges(bool updateCode)
        {
            // With text that is not XML, Map is an empty document, and writing it back would wipe
            // what the user is typing.
            if (updateCode && MapIsValidXml)
            {
                MapCodeIsBeingWritten = true;
                CurrentMap.MapCode = XmlNode_ToString(Map, Formatting.Indented);
                MapCodeIsBeingWritten = false;
            }
            // The frame follows the rectangles, so it is redrawn even when the code is not
            // written.
            UpdateManipulationTool();
        }

        internal string XmlNode_ToString(XmlNode node, Formatting formatting)
        {
            var sw = new StringWriter();
            var xw = new XmlTextWriter(sw) { Formatting = formatting };
            node.WriteTo(xw);
            // The XmlTextWriter buffers, so it is flushed before the StringWriter's text is read.
            xw.Flush();
            return sw.ToString();
        }

        internal string ExceptionToString(Exception ex)
        {
            return ex.GetType().Name + ": " + ex.Message;
        }
        #endregion

        #region Methods (Node Values)
        // The Elements and Pickups collections of the document
        internal IEnumerable<XmlNode> Map_GetCollections(XmlDocument doc)
        {
            // Each indexer gives the first child element of that name, or null; Map_IsValid checks
            // both exist before anything enumerates them.
            return new XmlNode[] { doc.DocumentElement["Elements"], doc.DocumentElement["Pickups"] };
        }

        // The element nodes of both collections, in order
        private IEnumerable<XmlNode> Map_GetNodes(XmlDocument doc)
        {
            // Elements' children come before Pickups' children, and DrawMap adds the rectangles in
            // this order, so pickups are drawn on top.
            return Map_GetCollections(doc).SelectMany(Collection => Collection.ChildNodes.Cast<XmlNode>());
        }

        // The current map's element nodes; none when the map is invalid
        internal IEnumerable<XmlNode> Nodes_XmlNodes
        {
            // Callers such as Selection_Update therefore do nothing on an invalid map instead of
            // reading missing attributes.
            get { return MapIsValid ? Map_GetNodes(Map) : Enumerable.Empty<XmlNode>(); }
        }

        internal ElementType Node_GetElementType(XmlNode node)
        {
            // The parent decides pickups whatever their tag; inside Elements only the tag Ground
            // gives a ground, any other tag an object.
            if (node.ParentNode.Name == "Pickups") return ElementType.Pickup;
            return node.Name == "Ground" ? ElementType.Ground : ElementType.Object;
        }

        private double Node_GetNumber(XmlNode node, string name)
        {
            // Throws when the attribute is missing, so this is only used on documents that passed
            // Map_IsValid or on clones of one.
            return double.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
        }

        private void Node_SetNumber(XmlNode node, string name, double value)
        {
            ((XmlElement)node).SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }

        internal Point Node_GetCenter(XmlNode node)
        {
            return new Point(Node_GetNumber(node, "X"), Node_GetNumber(node, "Y"));
        }

        internal void Node_SetCenter(XmlNode node, Point P)
        {
            Node_SetNumber(node, "X", P.X);
            Node_SetNumber(node, "Y", P.Y);
        }

        internal Size Ground_GetSize(XmlNode node)
        {
            return new Size(Node_GetNumber(node, "Width"), Node_GetNumber(node, "Height"));
        }

        internal void Ground_SetSize(XmlNode node, Size s)
        {
            Node_SetNumber(node, "Width", s.Width);
            Node_SetNumber(node, "Height", s.Height);
        }

        // Rotation in degrees; absent is 0, and a 0 is not written where there was none
        internal double Node_GetRotation(XmlNode node)
        {
            return node.Attributes["Rotation"] == null ? 0 : Node_GetNumber(node, "Rotation");
        }

        internal void Node_SetRotation(XmlNode node, double rotation)
        {
            // Keeps the code unchanged for unrotated elements: with no Rotation attribute, writing
            // 0 (or its negation in TryFlipMap) adds nothing.
            if (node.Attributes["Rotation"] != null || rotation != 0) Node_SetNumber(node, "Rotation", rotation);
        }
        #endregion

        #region Methods (Drawing)
        // Draws the map anew: the map area, the elements over it in order, then the overlay and the checked previews
        private void DrawMap()
        {
            // Removes the overlay and every preview image too; they are added again below.
            CanvasMap.Children.Clear();
            DictNodes.Clear();
            // The selected nodes belong to the replaced document and have no images any more.
            SelectedNodesList.Clear();
            if (MapIsValid)
            {
                // WPF rejects a negative Width or Height, so a negative map size is drawn as 0.
                MapArea.Width = Math.Max(0, Node_GetNumber(Map.DocumentElement, "Width"));
                MapArea.Height = Math.Max(0, Node_GetNumber(Map.DocumentElement, "Height"));
                Canvas.SetTop(MapArea, EditorYOffset);
                CanvasMap.Children.Add(MapArea);
                foreach (XmlNode node in Nodes_XmlNodes)
                {
                    Rectangle img = ParseItemNode(node);
                    DictNodes.Add(node, img);
                    CanvasMap.Children.Add(img);
                }
            }
            // Added after the elements so the frame and handle lie above them.
            CanvasMap.Children.Add(CanvasOverlay);
            if (MenuItem_PrevMirrorH.IsChecked) MirrorMapPreview(Orientation.Horizontal);
            if (MenuItem_PrevMirrorV.IsChecked) MirrorMapPreview(Orientation.Vertical);
            if (MenuItem_PrevPolar.IsChecked) TryPreviewPolarElements();
            UpdateManipulationTool();
        }

        // A new image of the element, in place; it is added nowhere
        internal Rectangle ParseItemNode(XmlNode node)
        {
            // Rotation about the centre matches the node's X and Y being its centre. The stroke
            // stays empty until Selection_Update marks the element as selected.
            var img = new Rectangle() { StrokeThickness = 3, RenderTransformOrigin = new Point(0.5, 0.5) };
            switch (Node_GetElementType(node))
            {
                case ElementType.Ground: img.Fill = Brushes.SaddleBrown; break;
                case ElementType.Object: img.Fill = Brushes.SteelBlue; break;
                case ElementType.Pickup: img.Fill = Brushes.Gold; break;
            }
            Image_Place(img, node);
            return img;
        }

        // Puts the node's current position, size and rotation on its image
        internal void UpdateNodeImage(XmlNode node)
        {
            Image_Place(DictNodes[node], node);
        }

        private void Image_Place(Rectangle img, XmlNode node)
        {
            ElementType et = Node_GetElementType(node);
            // Only grounds carry a size; objects are always 40×40 and pickups 20×20.
            Size s = et == ElementType.Ground ? Ground_GetSize(node) : (et == ElementType.Object ? ObjectSize : PickupSize);
            Point P = Node_GetCenter(node);
            img.Width = s.Width;
            img.Height = s.Height;
            // Centre to top-left: an object at (100, 50) gets Left 80 and Top 50 + 100 − 20 = 130.
            Canvas.SetLeft(img, P.X - (s.Width / 2));
            Canvas.SetTop(img, P.Y + EditorYOffset - (s.Height / 2));
            img.RenderTransform = new RotateTransform(Node_GetRotation(node));
        }
        #endregion

        #region Methods (Selection / Mouse)
        internal IEnumerable<Rectangle> SelectedNodes_Images
        {
            // Evaluated lazily, on each enumeration, from the current selection.
            get { return SelectedNodesList.Select(node => DictNodes[node]); }
        }

        // Marks the selected elements and redraws the manipulation tool
        private void Selection_Update()
        {
            foreach (XmlNode node in Nodes_XmlNodes)
            {
                DictNodes[node].Stroke = SelectedNodesList.Contains(node) ? Brushes.Black : null;
            }
            UpdateManipulationTool();
        }

        // A click on an element selects it alone and starts Move, Ctrl+click adds or removes it; a click on empty space clears the selection
        private void GridView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GridView.Focus();
            // The map area, the overlay and preview images are not in the lookup and give null,
            // which counts as a click on empty space.
            XmlNode node = DictNodes[e.OriginalSource as FrameworkElement];
            if (node == null)
            {
                SelectedNodesList.Clear();
            }
            else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                if (!SelectedNodesList.Remove(node)) SelectedNodesList.Add(node);
            }
            else
            {
                // A plain click on an already selected element keeps the whole selection, so
                // several elements can be dragged together.
                if (!SelectedNodesList.Contains(node))
                {
                    SelectedNodesList.Clear();
                    SelectedNodesList.Add(node);
                }
                // The clicked element's centre is the one that snaps to the grid; the others keep
                // their offsets to it.
                Move_Start(Node_GetCenter(node), e);
            }
            Selection_Update();
        }

        // The handle moves the selection; the frame's centre snaps to the grid
        private void ManipulationHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GridView.Focus();
            // The handle's centre on the canvas, which UpdateManipulationTool put at the frame's
            // centre.
            double x = Canvas.GetLeft(ManipulationHandle) + (ManipulationHandle.Width / 2);
            double y = Canvas.GetTop(ManipulationHandle) + (ManipulationHandle.Height / 2);
            Move_Start(new Point(x, y - EditorYOffset), e);
            // Marked handled so GridView's own press handler does not also run for this press.
            e.Handled = true;
        }

        private void Move_Start(Point reference, MouseEventArgs e)
        {
            MouseActionMode_Current = MouseActionMode.Move;
            MoveReference = reference;
            MoveStart = e.GetPosition(CanvasMap);
            // Starting centres are saved so each move is computed from them instead of adding up
            // small steps.
            MoveStartCenters = SelectedNodesList.Select(node => Node_GetCenter(node)).ToList();
            // With capture, moves and the release outside the view still reach GridView, and the
            // drag ends cleanly.
            GridView.CaptureMouse();
        }

        // The selection follows the mouse, the reference centre snapped to the grid and the others keeping their offsets
        private void GridView_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseActionMode_Current != MouseActionMode.Move) return;
            Vector drag = e.GetPosition(CanvasMap) - MoveStart;
            if (drag.Length > 0)
            {
                // e.g. reference (103, 47), drag (12, 0), spacing 10, offset 0: target (115, 47)
                // snaps to (120, 50), so every selected centre moves by (17, 3).
                Point target = MoveReference + drag;
                Point snapped = new Point(Grid_Snap(target.X, settings.GridOffset.X), Grid_Snap(target.Y, settings.GridOffset.Y));
                for (int i = 0; i < SelectedNodesList.Count; i++)
                {
                    Node_SetCenter(SelectedNodesList[i], MoveStartCenters[i] + (snapped - MoveReference));
                    UpdateNodeImage(SelectedNodesList[i]);
                }
                // Only the tool is redrawn while dragging; the code is written once, on release.
                UpdateChanges(false);
            }
        }

        private void GridView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MouseActionMode_Current == MouseActionMode.Move)
            {
                MouseActionMode_Current = MouseActionMode.None;
                GridView.ReleaseMouseCapture();
                // A click without any net movement leaves the code pad's text untouched.
                if (!SelectedNodesList.Select(node => Node_GetCenter(node)).SequenceEqual(MoveStartCenters)) UpdateChanges(true);
            }
        }

        // The nearest of the points offset + k * GridSpacing on one axis
        private double Grid_Snap(double value, double offset)
        {
            // e.g. value 17, offset 3, spacing 10: (17 − 3) / 10 = 1.4 rounds to 1, giving 13.
            // Math.Round sends halves to the even number, so 1.5 and 2.5 both give 2 steps.
            return offset + (Math.Round((value - offset) / settings.GridSpacing) * settings.GridSpacing);
        }

        // Zooms the view about the mouse
        private void GridView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point P = e.GetPosition(CanvasView);
            // Zooming in then out by one notch each multiplies by 1.1 and 1/1.1, returning to the
            // previous scale.
            double factor = e.Delta > 0 ? 1.1 : 1 / 1.1;
            Matrix m = ViewTransform.Matrix;
            // Scaling about P keeps the point under the mouse in place.
            m.ScaleAtPrepend(factor, factor, P.X, P.Y);
            ViewTransform.Matrix = m;
        }

        internal void ResetTransform()
        {
            ViewTransform.Matrix = Matrix.Identity;
        }

        // M shows or hides the manipulation tool, H its move handle; not while typing in the code pad
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Otherwise typing M or H in the code would toggle the tool.
            if (TextBoxMapCode.IsKeyboardFocusWithin) return;
            if (e.Key == Key.M) ToggleUseManipulationTool();
            if (e.Key == Key.H) ToggleShowMoveCenterElement();
        }

        // A frame around the selection's bounds, and a handle at its centre
        private void UpdateManipulationTool()
        {
            // The frame and handle are single reused shapes, so the overlay is emptied before they
            // are added again.
            CanvasOverlay.Children.Clear();
            if (settings.UseManipulationTool && SelectedNodesList.Count > 0)
            {
                // The bounds come from the rectangles' unrotated boxes (Left, Top, Width, Height);
                // their RenderTransform is not taken into account.
                double left = SelectedNodes_Images.Min(s => Canvas.GetLeft(s));
                double right = SelectedNodes_Images.Max(s => Canvas.GetLeft(s) + s.Width);
                double bottom = SelectedNodes_Images.Min(s => Canvas.GetTop(s));
                double top = SelectedNodes_Images.Max(s => Canvas.GetTop(s) + s.Height);
                ManipulationFrame.Width = right - left;
                ManipulationFrame.Height = top - bottom;
                Canvas.SetLeft(ManipulationFrame, left);
                Canvas.SetTop(ManipulationFrame, bottom);
                CanvasOverlay.Children.Add(ManipulationFrame);
                if (settings.ManipulationTool_ShowMoveCenterElement)
                {
                    Canvas.SetLeft(ManipulationHandle, ((left + right) / 2) - (ManipulationHandle.Width / 2));
                    Canvas.SetTop(ManipulationHandle, ((bottom + top) / 2) - (ManipulationHandle.Height / 2));
                    CanvasOverlay.Children.Add(ManipulationHandle);
                }
            }
        }
        #endregion

        #region Methods (Previews)
        // Mirrors the document's elements across the map's centre line and turns their rotation the other way
        internal void TryFlipMap(XmlDocument doc, Orientation mode)
        {
            // Read from the given document, so a clone is mirrored with its own size.
            double width = Node_GetNumber(doc.DocumentElement, "Width");
            double height = Node_GetNumber(doc.DocumentElement, "Height");
            foreach (XmlNode node in Map_GetNodes(doc))
            {
                Point P = Node_GetCenter(node);
                // e.g. width 800: X 100 becomes 700 horizontally; height 400: Y 50 becomes 350
                // vertically.
                Node_SetCenter(node, mode == Orientation.Horizontal ? new Point(width - P.X, P.Y) : new Point(P.X, height - P.Y));
                // A mirror image turns the other way: 30 becomes −30.
                Node_SetRotation(node, -Node_GetRotation(node));
            }
        }

        // The map turned half a turn about its centre, faded under the overlay
        internal void TryPreviewPolarElements()
        {
            // Clears the previous preview so repeated calls don't pile images up.
            foreach (Rectangle img in PolarNodesImageList) CanvasMap.Children.Remove(img);
            PolarNodesImageList.Clear();
            if (MapIsValid)
            {
                try
                {
                    // Works on a deep clone so the real map and its nodes are not changed.
                    var DocToTurn = Map.CloneNode(true) as XmlDocument;
                    TryFlipMap(DocToTurn, Orientation.Horizontal);
                    // Both mirrors together turn each centre half a turn about the map's centre,
                    // e.g. (100, 50) on an 800×400 map goes to (700, 350); the rotation is negated
                    // twice and so unchanged.
                    TryFlipMap(DocToTurn, Orientation.Vertical);
                    // Taken out and added back after the preview images so the overlay stays on
                    // top.
                    CanvasMap.Children.Remove(CanvasOverlay);
                    foreach (XmlNode node in Map_GetNodes(DocToTurn))
                    {
                        Rectangle img = ParseItemNode(node);
                        // The preview images are not in DictNodes, so clicks on them act as clicks
                        // on empty space.
                        img.IsEnabled = false;
                        img.Opacity = 0.5;
                        PolarNodesImageList.Add(img);
                        CanvasMap.Children.Add(img);
                    }
                    CanvasMap.Children.Add(CanvasOverlay);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while trying to preview the map turned. " + ExceptionToString(ex));
                }
            }
        }
        #endregion

        #region Menu_Arrange_LayerOrder
        private void Menu_Arrange_LayerOrder_Raise_Click(object sender, RoutedEventArgs e)
        {
            RaiseSelection();
        }

        private void Menu_Arrange_LayerOrder_Lower_Click(object sender, RoutedEventArgs e)
        {
            LowerSelection();
        }
        #endregion
    }
}
