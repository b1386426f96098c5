// Stand-in for the vendor's vision library (it can't be had here): result graphics.
using System.Collections.Generic;
using HalconDotNet;

namespace HorizonVisionLib.Tools
{
    /// <summary>
    /// A contour drawn in a colour.
    /// </summary>
    public class StaticGraphic
    {
        public StaticGraphic(HObject graphic, string color)
        {
            Graphic = graphic;
            Color = color;
        }

        public HObject Graphic { get; }

        public string Color { get; }
    }

    public class GraphicCollection : List<StaticGraphic>
    {
        public void Flush()
        {
            Clear();
        }
    }
}
