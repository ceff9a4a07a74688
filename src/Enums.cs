namespace T4MMapPad
{
    // How Equalise spaces the selection
    public enum SpacingMode { Horizontally, Vertically }

    // Which edge or centre line Align lines the selection up on (V: X values, H: Y values)
    public enum AlignmentMode { VMin, VMax, VCenter, HMin, HMax, HCenter }

    // Where Align takes its target value from
    public enum AlignmentReferenceMode { SelectionExtremum, SelectedLast }

    // The kinds of map elements
    public enum ElementType { Ground, Object, Pickup }

    // What a drag with the mouse is doing
    public enum MouseActionMode { None, Move }
}
