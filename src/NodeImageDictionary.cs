using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Xml;

namespace T4MMapPad
{
    // Each drawn element's node to its image, and back
    public class NodeImageDictionary
    {
        private readonly Dictionary<XmlNode, Rectangle> Images = new Dictionary<XmlNode, Rectangle>();
        private readonly Dictionary<FrameworkElement, XmlNode> Nodes = new Dictionary<FrameworkElement, XmlNode>();

        public Rectangle this[XmlNode node]
        {
            get { return Images[node]; }
        }

        // Null when the image is no drawn element (the map area, a preview, the view)
        public XmlNode this[FrameworkElement img]
        {
            get
            {
                Nodes.TryGetValue(img, out XmlNode node);
                return node;
            }
        }

        public void Add(XmlNode node, Rectangle img)
        {
            Images.Add(node, img);
            Nodes.Add(img, node);
        }

        public void Clear()
        {
            Images.Clear();
            Nodes.Clear();
        }
    }
}
