// Stand-ins for HALCON's two WinForms window controls (HALCON can't be had here): they paint
// the window's image, scaled from ImagePart to the control, and its contours over it.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace HalconDotNet
{
    public class HWindowControl : Control
    {
        public HWindowControl()
        {
            DoubleBuffered = true;
            HalconWindow = new HWindow(this);
            BackColor = Color.Black;
        }

        public HWindow HalconWindow { get; }

        public Color BorderColor { get; set; } = Color.Black;

        /// <summary>
        /// The part of the image, in pixels, shown over the whole control.
        /// </summary>
        public Rectangle ImagePart { get; set; } = new Rectangle(0, 0, 640, 480);

        public Size WindowSize
        {
            get { return ClientSize; }
            set { Size = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle part = ImagePart;
            float sx = (float)ClientSize.Width / Math.Max(part.Width, 1), sy = (float)ClientSize.Height / Math.Max(part.Height, 1);
            lock (HalconWindow.Contours)
            {
                if (HalconWindow.Bitmap != null)
                {
                    e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                    e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
                    e.Graphics.DrawImage(HalconWindow.Bitmap, ClientRectangle, part, GraphicsUnit.Pixel);
                }
                foreach (var (contour, color) in HalconWindow.Contours)
                {
                    using (var pen = new Pen(color))
                    {
                        foreach (var line in contour.Polylines)
                        {
                            var points = Array.ConvertAll(line, p => new PointF((float)(p.Column + 0.5 - part.X) * sx, (float)(p.Row + 0.5 - part.Y) * sy));
                            if (points.Length > 1)
                            {
                                e.Graphics.DrawLines(pen, points);
                            }
                        }
                    }
                }
            }
            using (var pen = new Pen(BorderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }
    }

    public class HSmartWindowControl : HWindowControl
    {
        /// <summary>
        /// Shows the whole image, by default the one shown, centred and keeping its aspect ratio.
        /// </summary>
        public void SetFullImagePart(HImage image = null)
        {
            image = image ?? HalconWindow.Image;
            if (image != null && ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                double scale = Math.Max((double)image.Width / ClientSize.Width, (double)image.Height / ClientSize.Height);
                int width = (int)Math.Round(ClientSize.Width * scale), height = (int)Math.Round(ClientSize.Height * scale);
                ImagePart = new Rectangle((image.Width - width) / 2, (image.Height - height) / 2, width, height);
                Invalidate();
            }
        }

        /// <summary>
        /// Zooms in (wheel forward) or out about the pointer.
        /// </summary>
        public void HSmartWindowControl_MouseWheel(object sender, MouseEventArgs e)
        {
            Rectangle part = ImagePart;
            double factor = e.Delta > 0 ? 0.8 : 1.25;
            double fx = (double)e.X / Math.Max(ClientSize.Width, 1), fy = (double)e.Y / Math.Max(ClientSize.Height, 1);
            double width = Math.Max(part.Width * factor, 2), height = Math.Max(part.Height * factor, 2);
            ImagePart = new Rectangle((int)Math.Round(part.X + fx * (part.Width - width)), (int)Math.Round(part.Y + fy * (part.Height - height)),
                (int)Math.Round(width), (int)Math.Round(height));
            Invalidate();
        }
    }
}
