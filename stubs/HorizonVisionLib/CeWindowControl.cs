// Stand-in for the vendor's image window (it can't be had here), drawing into a HALCON-stand-in
// HWindowControl: an image, fitted or zoomed, with graphics over it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using HalconDotNet;
using HorizonVisionLib.Tools;

namespace HorizonVisionLib
{
    public class CeWindowControl
    {
        private readonly HWindowControl _control;
        private readonly List<StaticGraphic> _graphics = new List<StaticGraphic>();
        private HImage _image;

        public CeWindowControl(HWindowControl control)
        {
            _control = control;
            _control.MouseMove += Control_MouseMove;
        }

        /// <summary>
        /// The display ratio (screen pixels per image pixel) after Fit.
        /// </summary>
        public event EventHandler<double> ImageRatioUpdated;

        public event EventHandler<PixelInfo> PixelInfoUpdated;

        /// <summary>
        /// Setting it shows it.
        /// </summary>
        public HImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Repaint();
            }
        }

        /// <summary>
        /// Shows the whole image, centred, keeping its aspect ratio.
        /// </summary>
        public void Fit()
        {
            Size size = _control.ClientSize;
            if (_image == null || size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            double ratio = Math.Min((double)size.Width / _image.Width, (double)size.Height / _image.Height);
            int width = (int)Math.Round(size.Width / ratio), height = (int)Math.Round(size.Height / ratio);
            _control.ImagePart = new Rectangle((_image.Width - width) / 2, (_image.Height - height) / 2, width, height);
            _control.Invalidate();
            ImageRatioUpdated?.Invoke(this, ratio);
        }

        public void ClearGraphics()
        {
            _graphics.Clear();
            Repaint();
        }

        public void AddGraphic(StaticGraphic graphic)
        {
            _graphics.Add(graphic);
        }

        /// <summary>
        /// Draws the image, then the graphics in their colours.
        /// </summary>
        public void Repaint()
        {
            if (_image == null)
            {
                return;
            }
            _control.HalconWindow.DispObj(_image);
            foreach (var graphic in _graphics)
            {
                _control.HalconWindow.SetColor(graphic.Color);
                _control.HalconWindow.DispObj(graphic.Graphic);
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle part = _control.ImagePart;
            if (_image == null || _control.ClientSize.Width <= 0 || _control.ClientSize.Height <= 0)
            {
                return;
            }
            int row = (int)Math.Floor(part.Y + e.Y * (double)part.Height / _control.ClientSize.Height);
            int column = (int)Math.Floor(part.X + e.X * (double)part.Width / _control.ClientSize.Width);
            if (row >= 0 && row < _image.Height && column >= 0 && column < _image.Width)
            {
                PixelInfoUpdated?.Invoke(this, new PixelInfo(row, column, _image.GetGray(row, column)));
            }
        }
    }

    /// <summary>
    /// The image pixel under the mouse.
    /// </summary>
    public class PixelInfo
    {
        public PixelInfo(int row, int column, int gray)
        {
            Row = row;
            Column = column;
            Gray = gray;
        }

        public int Row { get; }

        public int Column { get; }

        public int Gray { get; }

        public override string ToString()
        {
            return string.Format("Row {0}, Column {1}, Gray {2}", Row, Column, Gray);
        }
    }
}
