// Stand-in for the vendor's vision library (it can't be had here): the base of its image tools.
using System;
using System.Collections.Generic;
using System.Drawing;
using HalconDotNet;
using HorizonVisionLib.Basic;

namespace HorizonVisionLib.Tools
{
    /// <summary>
    /// A tool that works inside an optional rectangle (Row1, Column1 to Row2, Column2; the whole
    /// image when empty) of its input image and keeps its named results and graphics.
    /// </summary>
    public abstract class ImageTool : IImageTool
    {
        public string Name { get; set; }

        public int Row1 { get; set; }

        public int Column1 { get; set; }

        public int Row2 { get; set; }

        public int Column2 { get; set; }

        public CeImage InputImage { get; set; }

        public RunStatus RunStatus { get; private set; } = new RunStatus(false, "Not run");

        public Dictionary<string, object> Results { get; } = new Dictionary<string, object>();

        public List<StaticGraphic> Graphics { get; } = new List<StaticGraphic>();

        /// <summary>
        /// Throws when there is no input image or the rectangle lies outside it.
        /// </summary>
        public void Run()
        {
            Results.Clear();
            Graphics.Clear();
            RunStatus = new RunStatus(false, "Not run");
            HImage image = InputImage?.Image ?? throw new InvalidOperationException(Name + ": no input image");
            var full = new Rectangle(0, 0, image.Width, image.Height);
            Rectangle region = Row2 > Row1 && Column2 > Column1
                ? Rectangle.Intersect(full, new Rectangle(Column1, Row1, Column2 - Column1, Row2 - Row1)) : full;
            if (region.Width == 0 || region.Height == 0)
            {
                throw new InvalidOperationException(Name + ": the rectangle lies outside the image");
            }
            RunStatus = Compute(image, region);
        }

        protected abstract RunStatus Compute(HImage image, Rectangle region);
    }
}
