/*
 * Menu handlers for the map editor's edit, code, snapping and view commands. Layer-order commands
 * swap adjacent XML sibling nodes and move their canvas Rectangles to match; DictNodes links each
 * node to its Rectangle and back. Spacing and alignment read positions from the selection's nodes
 * or Rectangles and write new centre coordinates back into the nodes, then redraw each node with
 * UpdateNodeImage and finish with one UpdateChanges(true). Other handlers copy and paste the map
 * XML through the clipboard, round stored values, edit grid and colour settings through dialogs,
 * and add or remove faded mirror and polar preview Rectangles on CanvasMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.ComponentModel;

using T4MMapPad.Dialogs;

namespace T4MMapPad
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Methods (Edit Mode)
        #region Menu_Arrange_LayerOrder
        // Lower Selection to its Previous Sibling
        // (Swaps the selection with their siblings)
        internal void LowerSelection()
        {
            // The selection moves one step toward the start of its parent's child list. A selected
            // node never jumps over another selected node, so a run of selected siblings moves as
            // one block.
            if (SelectedNodesList.Count > 0)
            {
                // Copying the list gives fixed sort keys, because the swaps below reorder the live
                // nodes while the selection is still being walked.
                var NodesList = new List<XmlNode>(Nodes_XmlNodes);
                // Working front to back means the earliest selected node moves first and frees the
                // slot that the next selected node moves into.
                var OrderedNodesList = SelectedNodesList.OrderBy(s => NodesList.IndexOf(s));
                foreach (XmlNode node in OrderedNodesList)
                {
                    var SiblingList = new List<XmlNode>();
                    // Copying ChildNodes into a List makes the node's position among its siblings
                    // available through IndexOf.
                    foreach (XmlNode sibling in node.ParentNode.ChildNodes) SiblingList.Add(sibling);
                    int i = SiblingList.IndexOf(node);
                    // Example: siblings [a,b,c,d] with b and c selected. b swaps with a, giving
                    // [b,a,c,d]. c then swaps with a, giving [b,c,a,d]. If a and b were selected,
                    // a is already first and b's previous sibling is selected, so neither moves.
                    if (i > 0 && !SelectedNodesList.Contains(SiblingList[i - 1]))
                    {
                        // The earlier sibling is passed first, which is the order Nodes_Swap
                        // needs.
                        if (node.PreviousSibling != null) Nodes_Swap(node.PreviousSibling, node);
                    }
                }
                // Called once after all swaps instead of once per swap. It runs even when no node
                // could move.
                UpdateChanges(true);
            }
        }

        // Raise Selection to its Next Sibling
        // (Swaps the selection with their siblings)
        internal void RaiseSelection()
        {
            if (SelectedNodesList.Count > 0)
            {
                var NodesList = new List<XmlNode>(Nodes_XmlNodes);
                // Mirrors LowerSelection: the last selected node moves first so the nodes behind
                // it have a free slot.
                var OrderedNodesList = SelectedNodesList.OrderByDescending(s => NodesList.IndexOf(s));
                foreach (XmlNode node in OrderedNodesList)
                {
                    var SiblingList = new List<XmlNode>();
                    foreach (XmlNode sibling in node.ParentNode.ChildNodes) SiblingList.Add(sibling);
                    int i = SiblingList.IndexOf(node);
                    // Example: siblings [a,b,c,d] with b and c selected. c swaps with d, giving
                    // [a,b,d,c]. b then swaps with d, giving [a,d,b,c].
                    if (i < SiblingList.Count - 1 && !SelectedNodesList.Contains(SiblingList[i + 1]))
                    {
                        if (node.NextSibling != null) Nodes_Swap(node, node.NextSibling);
                    }
                }
                UpdateChanges(true);
            }
        }

        // Swaps the specified nodes with siblings
        private void Nodes_Swap(XmlNode nodeA, XmlNode nodeB) // Intended to only be used on sibling nodes
        {
            // InsertBefore takes nodeB out of its current place and puts it in front of nodeA.
            // This is a true swap only when nodeB directly follows nodeA, which is how both
            // callers pass them.
            nodeA.ParentNode.InsertBefore(nodeB, nodeA); // Swap the element nodes
            // Swap display layer order
            Rectangle imgA = DictNodes[nodeA];
            // DictNodes is looked up by XmlNode here to get the node's Rectangle. The spacing code
            // looks it up by Rectangle to get the node.
            Rectangle imgB = DictNodes[nodeB];
            Canvas_SwapChildren(imgA, imgB);
        }

        // Swaps the z-index of the specified UI elements
        private void Canvas_SwapChildren(FrameworkElement a, FrameworkElement b)
        {
            // Swaps the two elements' positions in the Canvas child list, which sets their drawing
            // order. Trace with [A,X,B]: before=0, after=2. Removing A gives [X,B], inserting A at
            // 2 gives [X,B,A], removing B gives [X,A], and inserting B at 0 gives [B,X,A]. Both
            // elements must share the same Canvas parent.
            var owner = a.Parent as Canvas;
            int before = owner.Children.IndexOf(a);
            int after = owner.Children.IndexOf(b);
            owner.Children.Remove(a);
            owner.Children.Insert(after, a);
            owner.Children.Remove(b);
            owner.Children.Insert(before, b);
        }
        #endregion

        #region Menu_Arrange_Spacing
        //  Arrange the elements equally
        private void Menu_Arrange_Spacing_EqualiseCenters_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedNodesList.Count > 1)
            {
                // The clicked MenuItem's Tag must hold a SpacingMode name, otherwise Enum.Parse
                // throws.
                var mode = (SpacingMode)Enum.Parse(typeof(SpacingMode), (sender as MenuItem).Tag as string);
                switch (mode)
                {
                    case SpacingMode.Horizontally:
                        #region Horizontally
                        {
                            // Works in stored node coordinates, not canvas pixels. The first and
                            // last values of this order stay fixed as the two ends of the range.
                            var SortedNodes = SelectedNodesList.OrderBy(s => Node_GetNumber(s, "X"));
                            double Xmin = Node_GetNumber(SortedNodes.First(), "X");
                            double Xmax = Node_GetNumber(SortedNodes.Last(), "X");
                            double DX = Xmax - Xmin;
                            // The selection check above guarantees at least two nodes, so the
                            // divisor is never zero. Example: X values 0, 3 and 10 give DL = 10 /
                            // 2 = 5.
                            double DL = DX / (SelectedNodesList.Count - 1);

                            var SortedNodesArray = SortedNodes.ToArray();
                            // Stops before the last node, which already sits at Xmax. In the
                            // example the nodes get X = 0 and 5, and the third keeps 10.
                            for (int i = 0; i < SelectedNodesList.Count - 1; i++)
                            {
                                XmlNode node = SortedNodesArray[i];
                                Node_SetNumber(node, "X", Xmin + (DL * i));
                            }
                            break;
                        }
                        #endregion
                    case SpacingMode.Vertically:
                        #region Vertically
                        {
                            // Reads and writes the node's own Y value, so EditorYOffset plays no
                            // part here, unlike the gap mode below.
                            var SortedNodes = SelectedNodesList.OrderBy(s => Node_GetNumber(s, "Y"));
                            double Ymin = Node_GetNumber(SortedNodes.First(), "Y");
                            double Ymax = Node_GetNumber(SortedNodes.Last(), "Y");
                            double DY = Ymax - Ymin;
                            double DL = DY / (SelectedNodesList.Count - 1);

                            var SortedNodesArray = SortedNodes.ToArray();
                            for (int i = 0; i < SelectedNodesList.Count - 1; i++)
                            {
                                XmlNode node = SortedNodesArray[i];
                                Node_SetNumber(node, "Y", Ymin + (DL * i));
                            }
                            break;
                        }
                        #endregion
                }
                // Values are written first and the images are redrawn afterwards, so every
                // Rectangle reflects the new coordinates.
                foreach (XmlNode node in SelectedNodesList) UpdateNodeImage(node);
                UpdateChanges(true);
            }
            else MessageBox.Show("Not enough elements are selected.");
        }

        // Arrange the elements so that the gaps between them are equal
        private void Menu_Arrange_Spacing_EqualiseGaps_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedNodesList.Count > 1)
            {
                var mode = (SpacingMode)Enum.Parse(typeof(SpacingMode), (sender as MenuItem).Tag as string);
                bool fail = false;
                switch (mode)
                {
                    case SpacingMode.Horizontally:
                        #region Horizontally
                        {
                            // Works on canvas Rectangles sorted by their centre so that edges and
                            // widths can be used. The first and last Rectangles keep their places.
                            var SortedNodes = SelectedNodes_Images.OrderBy(s => Canvas.GetLeft(s) + (s.Width / 2));
                            double Xmin = Canvas.GetLeft(SortedNodes.First());
                            // The span runs from the first Rectangle's left edge to the last
                            // Rectangle's right edge.
                            double Xmax = Canvas.GetLeft(SortedNodes.Last()) + SortedNodes.Last().Width;
                            double DXSelection = Xmax - Xmin; // Maximum Possible Gap Space
                            double DXNodeWidths = 0; // Sum of Node widths
                            foreach (Rectangle node in SortedNodes) { DXNodeWidths += node.Width; }
                            // Example: widths 10, 20 and 10 with left edges at 0, 15 and 50. The
                            // span is 60 and the widths total 40, so the gaps total 20 and each
                            // gap is 20 / 2 = 10.
                            double DXGaps = DXSelection - DXNodeWidths;
                            double gap = DXGaps / (SelectedNodesList.Count - 1); // Gap Size

                            Rectangle[] SortedNodesArray = SortedNodes.ToArray();
                            // If the widths exceed the span, nothing is moved and the error
                            // message is shown instead.
                            if (DXGaps < 0) fail = true;
                            else
                            {
                                // Only the inner Rectangles move. Each one is placed from the
                                // previous Rectangle's already updated left edge, so the positions
                                // chain from the first. In the example the middle Rectangle's left
                                // edge becomes 0 + 10 + 10 = 20.
                                for (int i = 1; i < SelectedNodesList.Count - 1; i++)
                                {
                                    FrameworkElement img = SortedNodesArray[i];
                                    FrameworkElement img_prev = SortedNodesArray[i - 1];
                                    XmlNode node = DictNodes[img];
                                    double x_prev = Canvas.GetLeft(img_prev) + img_prev.Width;
                                    double x = x_prev + gap;
                                    Canvas.SetLeft(img, x);
                                    // The node stores the centre, so half the width is added back.
                                    // In the example that gives 20 + 10 = 30.
                                    Node_SetNumber(node, "X", x + (img.Width / 2));
                                }
                            }
                            break;
                        }
                        #endregion
                    case SpacingMode.Vertically:
                        #region Vertically
                        {
                            var SortedNodes = SelectedNodes_Images.OrderBy(s => Canvas.GetTop(s) + (s.Height / 2));
                            double Ymin = Canvas.GetTop(SortedNodes.First());
                            double Ymax = Canvas.GetTop(SortedNodes.Last()) + SortedNodes.Last().Height;
                            double DYSelection = Ymax - Ymin; // Maximum Possible Gap Space
                            double DYNodeHeights = 0; // Sum of Node heights
                            foreach (Rectangle node in SortedNodes) { DYNodeHeights += node.Height; }
                            double DYGaps = DYSelection - DYNodeHeights;
                            double gap = DYGaps / (SelectedNodesList.Count - 1); // Gap Size

                            Rectangle[] SortedNodesArray = SortedNodes.ToArray();
                            if (DYGaps < 0) fail = true;
                            else
                            {
                                for (int i = 1; i < SelectedNodesList.Count - 1; i++)
                                {
                                    FrameworkElement img = SortedNodesArray[i];
                                    FrameworkElement img_prev = SortedNodesArray[i - 1];
                                    XmlNode node = DictNodes[img];
                                    double y_prev = Canvas.GetTop(img_prev) + img_prev.Height;
                                    double y = y_prev + gap;
                                    Canvas.SetTop(img, y);
                                    // The stored Y is the canvas centre minus EditorYOffset, which
                                    // is the same conversion the alignment code uses.
                                    Node_SetNumber(node, "Y", (y + (img.Height / 2)) - EditorYOffset);
                                }
                            }
                            break;
                        }
                        #endregion
                }
                // Images and changes are only updated when a layout was actually written.
                if (!fail)
                {
                    foreach (XmlNode node in SelectedNodesList) UpdateNodeImage(node);
                    UpdateChanges(true);
                }
                else MessageBox.Show("Error: Not enough room for any gaps.");
            }
            else MessageBox.Show("Not enough elements are selected.");
        }

        // Line up the elements so that they all have the same value
        private void ComboBoxAlignmentLineUpReferenceMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only remembers the chosen reference mode in settings. Menu_Arrange_Align_Click reads
            // the ComboBox's current item directly.
            settings.ComboBoxAlignmentReferenceMode_SelectedIndex = (sender as ComboBox).SelectedIndex;
        }

        /// <summary>
        /// Finds one target edge or centre, either from the whole selection or from the last
        /// selected element. Every selected node's centre is then set so that its own edge or
        /// centre meets that target, and all nodes are redrawn.
        /// </summary>
        private void Menu_Arrange_Align_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedNodesList.Count > 0)
            {
                var mode = (AlignmentMode)Enum.Parse(typeof(AlignmentMode), (sender as MenuItem).Tag as string);
                // The reference mode comes from the selected ComboBoxItem's Tag, parsed the same
                // way as the menu Tag.
                var ref_mode = (AlignmentReferenceMode)Enum.Parse(typeof(AlignmentReferenceMode), ((ComboBoxItem)(ComboBoxAlignmentLineUpReferenceMode.SelectedItem)).Tag as string);

                // The line up target for the selection based on the last element in the list
                var ref_node = SelectedNodesList.Last();
                // With SelectedLast, this Rectangle's geometry gives the target, so it keeps its
                // own position.
                var ref_img = DictNodes[ref_node];

                // Get the target value for each line up mode
                switch (mode)
                {
                    #region X values
                    #region Left
                    case (AlignmentMode.VMin):
                        {
                            // Starts as NaN and is replaced only by whichever of the two
                            // reference-mode cases below matches.
                            double x = double.NaN;
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectionExtremum):
                                    var x_collection = SelectedNodes_Images.Select(s => Canvas.GetLeft(s));
                                    // The smallest left edge in the selection.
                                    x = x_collection.Min();
                                    break;
                            }
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectedLast):
                                    x = Canvas.GetLeft(ref_img);
                                    break;
                            }
                            foreach (XmlNode node in SelectedNodesList)
                            {
                                // Converts the shared left edge into each node's centre. Example:
                                // target x = 5 and width 20 give X = 15.
                                Node_SetNumber(node, "X", x + (DictNodes[node].Width / 2));
                            }
                            break;
                        }
                    #endregion
                    #region Right
                    case (AlignmentMode.VMax):
                        {
                            double x = double.NaN;
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectionExtremum):
                                    var x_collection = SelectedNodes_Images.Select(s => Canvas.GetLeft(s) + s.Width);
                                    // The largest right edge in the selection.
                                    x = x_collection.Max();
                                    break;
                            }
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectedLast):
                                    x = Canvas.GetLeft(ref_img) + ref_img.Width;
                                    break;
                            }
                            foreach (XmlNode node in SelectedNodesList)
                            {
                                // Subtracting half the width lines up right edges. Example: x =
                                // 100 and width 20 give X = 90.
                                Node_SetNumber(node, "X", x - (DictNodes[node].Width / 2));
                            }
                            break;
                        }
                    #endregion
                    #region Center
                    case (AlignmentMode.VCenter):
                        {
                            double x = double.NaN;
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectionExtremum):
                                    var x_collection = SelectedNodes_Images.Select(s => Canvas.GetLeft(s) + (s.Width / 2));
                                    double x_min = x_collection.Min();
                                    double x_max = x_collection.Max();
                                    // This is the midpoint between the outermost centres, not
                                    // their mean. Example: centres 10, 12 and 40 give (10 + 40) /
                                    // 2 = 25.
                                    x = (x_min + x_max) / 2;
                                    break;
                            }
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectedLast):
                                    x = Canvas.GetLeft(ref_img) + (ref_img.Width / 2);
                                    break;
                            }
                            foreach (XmlNode node in SelectedNodesList)
                            {
                                Node_SetNumber(node, "X", x);
                            }
                            break;
                        }
                    #endregion
                    #endregion
                    #region Y values
                    #region Bottom
                    case (AlignmentMode.HMin):
                        {
                            double y = double.NaN;
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectionExtremum):
                                    var y_collection = SelectedNodes_Images.Select(s => Canvas.GetTop(s));
                                    // The smallest canvas Top among the selected Rectangles.
                                    y = y_collection.Min();
                                    break;
                            }
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectedLast):
                                    y = Canvas.GetTop(ref_img);
                                    break;
                            }
                            foreach (XmlNode node in SelectedNodesList)
                            {
                                // Converts the canvas edge into a stored centre. Example: y = 50,
                                // height 10 and EditorYOffset 0 give Y = 55.
                                Node_SetNumber(node, "Y", (y + (DictNodes[node].Height / 2)) - EditorYOffset);
                            }
                            break;
                        }
                    #endregion
                    #region Top
                    case (AlignmentMode.HMax):
                        {
                            double y = double.NaN;
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectionExtremum):
                                    var y_collection = SelectedNodes_Images.Select(s => Canvas.GetTop(s) + s.Height);
                                    // The largest bottom edge (Top plus Height) in canvas
                                    // coordinates.
                                    y = y_collection.Max();
                                    break;
                            }
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectedLast):
                                    y = Canvas.GetTop(ref_img) + ref_img.Height;
                                    break;
                            }
                            foreach (XmlNode node in SelectedNodesList)
                            {
                                Node_SetNumber(node, "Y", (y - (DictNodes[node].Height / 2)) - EditorYOffset);
                            }
                            break;
                        }
                    #endregion
                    #region Middle
                    case (AlignmentMode.HCenter):
                        {
                            double y = double.NaN;
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectionExtremum):
                                    var y_collection = SelectedNodes_Images.Select(s => Canvas.GetTop(s) + (s.Height / 2));
                                    double y_min = y_collection.Min();
                                    double y_max = y_collection.Max();
                                    // Midpoint of the outermost vertical centres, in the same way
                                    // as the X centre case.
                                    y = (y_min + y_max) / 2;
                                    break;
                            }
                            switch (ref_mode)
                            {
                                case (AlignmentReferenceMode.SelectedLast):
                                    y = Canvas.GetTop(ref_img) + (ref_img.Height / 2);
                                    break;
                            }
                            foreach (XmlNode node in SelectedNodesList)
                            {
                                // Only EditorYOffset is removed, because the target is already a
                                // centre.
                                Node_SetNumber(node, "Y", y - EditorYOffset);
                            }
                            break;
                        }
                    #endregion
                    #endregion
                }

                // Update the images of the affected elements
                foreach (XmlNode node in SelectedNodesList)
                {
                    UpdateNodeImage(node);
                }
                // One change update is made for the whole alignment, after every image has been
                // redrawn.
                UpdateChanges(true);
            }
            else MessageBox.Show("No elements are selected.");
        }
        #endregion
        #endregion

        #region Methods (Code Pad / Code Format)
        private void Menu_Code_CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            CopyMapToClipboard();
        }

        private void Menu_Code_PasteFromClipboard_Click(object sender, RoutedEventArgs e)
        {
            PasteCodeFromClipboard();
        }

        private void Menu_Code_FormatCode_Click(object sender, RoutedEventArgs e)
        {
            // Passing false makes an invalid map report itself with a message box.
            AutoFormatMapCode(false);
        }

        private void Menu_Code_RoundValues_Click(object sender, RoutedEventArgs e)
        {
            RoundValues();
        }

        private void Menu_Code_RoundingDigits_Click(object sender, RoutedEventArgs e)
        {
            EditDialog win = new EditDialog();
            // The 0 to 15 range matches the digit counts that Math.Round accepts in RoundValues.
            // The current setting is shown as the starting text.
            TextBox txtDigits = win.AddTextBox("Digits:", new IntegerValidationRule(0, 15), settings.RoundingDigitCount.ToString());

            if (win.ShowDialog() == true)
            {
                // Runs only after the dialog returns true, and parses the text the validation rule
                // was given.
                settings.RoundingDigitCount = int.Parse(txtDigits.Text);
            }
        }

        internal void CopyMapToClipboard()
        {
            // An invalid map leaves the clipboard untouched and shows a message.
            if (MapIsValid)
            {
                // Create cloned XML
                var DocToCopy = Map.CloneNode(true) as XmlDocument;
                // Attributes are removed from a deep clone, so the Hidden and Frozen values on the
                // live Map stay in place.
                XmlNode_RemoveAttribute(DocToCopy, "Hidden", true);
                XmlNode_RemoveAttribute(DocToCopy, "Frozen", true);
                // The text is serialized with Formatting.None before being placed on the
                // clipboard.
                Clipboard.SetText(XmlNode_ToString(DocToCopy, Formatting.None));
            }
            else MessageBox.Show("The map is currently invalid and cannot be copied right now.");
        }

        private void PasteCodeFromClipboard()
        {
            if (Clipboard.ContainsText())
            {
                // The pasted text replaces the map code as it is. The silent format call below
                // then shows no message if the text is not valid XML.
                CurrentMap.MapCode = Clipboard.GetText();
                AutoFormatMapCode(true);
            }
            else MessageBox.Show("The clipboard does not contain text data.");
        }


        private void XmlNode_RemoveAttribute(XmlNode node, string attributeName, bool recursive = false)
        {
            // Nodes such as the XmlDocument itself and text nodes have a null Attributes
            // collection, so they are skipped but still recursed into.
            if (node.Attributes != null)
            {
                // RemoveNamedItem returns null when the attribute is absent, so missing attributes
                // are not an error.
                node.Attributes.RemoveNamedItem(attributeName);
            }
            if (recursive)
            {
                if (node.ChildNodes.Count > 0)
                {
                    // Depth-first walk over every descendant. Only attributes change, so the
                    // ChildNodes list being walked stays the same.
                    foreach (XmlNode cnode in node.ChildNodes)
                    {
                        XmlNode_RemoveAttribute(cnode, attributeName, recursive);
                    }
                }
            }
        }

        internal void AutoFormatMapCode(bool silent)
        {
            // The only work here is UpdateChanges(true), and it runs only when the map parses as
            // XML. Otherwise a message is shown unless the call is silent.
            if (MapIsValidXml)
            {
                UpdateChanges(true);
            }
            else
            {
                if (!silent)MessageBox.Show("The map is currently invalid and cannot be formatted right now.");
            }
        }

        internal void RoundValues()
        {
            // Read once, so every node is rounded to the same number of places.
            int roundPlaces = settings.RoundingDigitCount;
            foreach (XmlNode node in Nodes_XmlNodes)
            {
                // Get element type
                ElementType et = Node_GetElementType(node);

                // Round the elements' central coordinates. Applies to all the elements
                Point P = Node_GetCenter(node);
                // Math.Round's default mode rounds midpoints to even. With 2 digits, 1.23456
                // becomes 1.23, and with 0 digits, 2.5 becomes 2.
                Node_SetCenter(node, new Point(Math.Round(P.X, roundPlaces), Math.Round(P.Y, roundPlaces)));

                // Round ground state elements' sizes
                if (et == ElementType.Ground)
                {
                    // Only Ground elements also have their width and height rounded.
                    Size s = Ground_GetSize(node);
                    Ground_SetSize(node, new Size(Math.Round(s.Width, roundPlaces), Math.Round(s.Height, roundPlaces)));
                }

                // Round rotation value. Applies to all the elements
                double r = Node_GetRotation(node);
                // Rotation is rounded for every element type.
                Node_SetRotation(node, Math.Round(r, roundPlaces));

                // Update the element's displayed graphic
                UpdateNodeImage(node);
            }
            // A single change update runs after all nodes have been rounded and redrawn.
            UpdateChanges(true);
        }

        private void Menu_Snapping_GridSpacing_Click(object sender, RoutedEventArgs e)
        {
            ChangeGridSpacing();
        }

        private void Menu_Snapping_GridOffset_Click(object sender, RoutedEventArgs e)
        {
            ChangeGridOffset();
        }

        internal void ChangeGridSpacing()
        {
            EditDialog win = new EditDialog();
            TextBox txtSpacing = win.AddTextBox("Spacing:", new DoubleValidationRule(double.Epsilon));
            // Shows the current spacing as the starting text.
            txtSpacing.Text = settings.GridSpacing.ToString();

            if (win.ShowDialog() == true)
            {
                // Runs only when the dialog returns true. The text is parsed as a double.
                settings.GridSpacing = double.Parse(txtSpacing.Text);
            }
        }

        internal void ChangeGridOffset()
        {
            EditDialog win = new EditDialog();
            TextBox txtX = win.AddTextBox("X:", new DoubleValidationRule());
            TextBox txtY = win.AddTextBox("Y:", new DoubleValidationRule());
            // Both boxes start with the current offset values.
            txtX.Text = settings.GridOffset.X.ToString();
            txtY.Text = settings.GridOffset.Y.ToString();

            if (win.ShowDialog() == true)
            {
                // X and Y are parsed and stored together as one Vector.
                settings.GridOffset = new Vector(double.Parse(txtX.Text), double.Parse(txtY.Text));
            }
        }
        #endregion

        #region Methods (View Mode)
        private void Menu_View_PreviewMirror_Checked(object sender, RoutedEventArgs e)
        {
            // The Tag must name an Orientation value. It picks the axis the preview is flipped
            // across.
            var mode = (Orientation)Enum.Parse(typeof(Orientation), (sender as FrameworkElement).Tag as string);
            // Only one of the two mirror menu items stays checked. Checking one clears the other
            // before the preview is rebuilt.
            if (sender == MenuItem_PrevMirrorH)
                MenuItem_PrevMirrorV.IsChecked = false;
            if (sender == MenuItem_PrevMirrorV)
                MenuItem_PrevMirrorH.IsChecked = false;
            MirrorMapPreview(mode);
        }

        private void Menu_View_PreviewMirror_Unchecked(object sender, RoutedEventArgs e)
        {
            if (MirrorNodesImageList.Count > 0)
            {
                foreach (Rectangle img in MirrorNodesImageList)
                {
                    // Removes only the preview Rectangles from the canvas. The lists are cleared
                    // the next time MirrorMapPreview runs.
                    CanvasMap.Children.Remove(img);
                }
            }
        }

        private void Menu_View_PreviewPolar_Checked(object sender, RoutedEventArgs e)
        {
            // The checked handler hands the preview work to TryPreviewPolarElements.
            TryPreviewPolarElements();
        }

        private void Menu_View_PreviewPolar_Unchecked(object sender, RoutedEventArgs e)
        {
            if (PolarNodesImageList.Count > 0)
            {
                foreach (Rectangle img in PolarNodesImageList)
                {
                    // Removes the polar preview Rectangles from the canvas, in the same way as the
                    // mirror unchecked handler.
                    CanvasMap.Children.Remove(img);
                }
            }
        }
        #endregion

        #region Settings
        private void Menu_View_ResetTransform_Click(object sender, RoutedEventArgs e)
        {
            ResetTransform();
        }

        private void Menu_View_ShadeColor_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the current shade colour and a second colour whose alpha is set with
            // the float ScA and whose RGB uses byte channels.
            EditColorDialog win = new EditColorDialog(settings.ShadeColor, new Color() { ScA = 0.4f, R = 0, G = 0, B = 22 });
            if (win.ShowDialog() == true)
            {
                // The setting changes only when the dialog returns true.
                settings.ShadeColor = win.Color;
            }
        }
        #endregion

        #region Methods Outsourced to Main Window
        private void ToggleUseManipulationTool()
        {
            // The toggle is ignored while any mouse action mode is active.
            if (MouseActionMode_Current == MouseActionMode.None)
            {
                settings.UseManipulationTool = !settings.UseManipulationTool;
            }
        }
        private void ToggleShowMoveCenterElement()
        {
            if (MouseActionMode_Current == MouseActionMode.None)
            {
                // Follows the same rule as ToggleUseManipulationTool and only flips the setting
                // when no mouse action is active.
                settings.ManipulationTool_ShowMoveCenterElement = !settings.ManipulationTool_ShowMoveCenterElement;
            }
        }
        #endregion

        #region Methods (Mirror Preview)
        private void MirrorMapPreview(Orientation mode)
        {
            // An invalid map leaves any existing preview in place.
            if (MapIsValid)
            {
                try
                {
                    // Create modified XML
                    var DocToMirror = Map.CloneNode(true) as XmlDocument;
                    // The flip is applied to a deep clone, so the live Map and its nodes stay
                    // unchanged.
                    TryFlipMap(DocToMirror, mode);
                    // Previews from an earlier call are removed from the canvas, then both lists
                    // are emptied so they start fresh.
                    if (MirrorNodesImageList.Count > 0)
                    {
                        foreach (Rectangle img in MirrorNodesImageList)
                        {
                            CanvasMap.Children.Remove(img);
                        }
                    }
                    MirrorNodesList.Clear();
                    MirrorNodesImageList.Clear();

                    // Store all the elements from the "Elements" and the "Pickups" collections
                    var Collections = Map_GetCollections(DocToMirror);
                    foreach (XmlNode Collection in Collections)
                    {
                        foreach (XmlNode node in Collection.ChildNodes)
                        {
                            MirrorNodesList.Add(node);
                            // MirrorNodesList and MirrorNodesImageList stay parallel: index i in
                            // one matches index i in the other. The loop below depends on that.
                            MirrorNodesImageList.Add(ParseItemNode(node));
                        }
                    }

                    // Temporarily remove the Overlay Canvas, so the preview elements will render under it
                    CanvasMap.Children.Remove(CanvasOverlay);
                    // Add each of the mirrored elements onto the map canvas
                    for (int i = 0; i < MirrorNodesList.Count; i++)
                    {
                        MirrorNodesImageList[i].IsEnabled = false; // Makes them inactive
                        MirrorNodesImageList[i].Opacity = 0.5; // Makes them look faded
                        MirrorNodesImageList[i].Effect = EffectMirror; // Tints them red
                        // Canvas children are drawn in list order, so these Rectangles land above
                        // the map's own elements but below the overlay re-added next.
                        CanvasMap.Children.Add(MirrorNodesImageList[i]);
                    }
                    // Re-add the Overlay Canvas back to push it back up to the foreground
                    CanvasMap.Children.Add(CanvasOverlay);
                }
                catch (Exception ex)
                {
                    // Any failure while flipping or parsing is shown in a message box.
                    MessageBox.Show("An error occurred while trying to mirror the map. " + ExceptionToString(ex));
                }
            }
        }
        #endregion
    }
}
