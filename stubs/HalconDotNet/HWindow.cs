// Stand-in for HALCON's graphics window (HALCON can't be had here): keeps the shown image and
// the contours drawn over it, and has its control repaint them.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace HalconDotNet
{
    public class HWindow
    {
        private readonly Control _control;
        private Color _color = Color.Green;

        internal HWindow(Control control)
        {
            _control = control;
        }

        internal HImage Image { get; private set; }

        internal Bitmap Bitmap { get; private set; }

        internal List<(HXLDCont Contour, Color Color)> Contours { get; } = new List<(HXLDCont Contour, Color Color)>();

        /// <summary>
        /// An image replaces the shown image and its contours; a contour is drawn over it in the
        /// current colour.
        /// </summary>
        public void DispObj(HObject obj)
        {
            lock (Contours)
            {
                if (obj is HImage image)
                {
                    // Showing the same image again (a repaint of its graphics) keeps its bitmap.
                    if (image != Image)
                    {
                        Bitmap?.Dispose();
                        Image = image;
                        Bitmap = image.ToBitmap();
                    }
                    Contours.Clear();
                }
                else if (obj is HXLDCont contour)
                {
                    Contours.Add((contour, _color));
                }
            }
            _control.Invalidate();
        }

        /// <summary>
        /// Contours are always drawn as lines, so the mode ("margin", "fill") changes nothing here.
        /// </summary>
        public void SetDraw(string mode)
        {
        }

        public void SetColor(string color)
        {
            _color = Color.FromName(color);
        }
    }
}
