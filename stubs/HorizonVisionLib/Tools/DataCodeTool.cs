// Stand-in for the vendor's vision library (it can't be had here): a data-code tool, reading
// through the served package ZXing.Net.
using System;
using System.Drawing;
using HalconDotNet;
using ZXing;
using ZXing.Common;

namespace HorizonVisionLib.Tools
{
    /// <summary>
    /// Reads a QR code or Data Matrix: Text ("" when nothing was read); accepted when read.
    /// </summary>
    public class DataCodeTool : ImageTool
    {
        protected override RunStatus Compute(HImage image, Rectangle region)
        {
            byte[] gray = image.ToGray();
            var crop = new byte[region.Width * region.Height];
            for (int r = 0; r < region.Height; r++)
            {
                Buffer.BlockCopy(gray, (region.Y + r) * image.Width + region.X, crop, r * region.Width, region.Width);
            }
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = true,
                Options = new DecodingOptions { TryHarder = true, PossibleFormats = new[] { BarcodeFormat.QR_CODE, BarcodeFormat.DATA_MATRIX } }
            };
            Result result = reader.Decode(new RGBLuminanceSource(crop, region.Width, region.Height, RGBLuminanceSource.BitmapFormat.Gray8));
            Results["Text"] = result?.Text ?? "";
            if (result == null)
            {
                return new RunStatus(false, "No code read");
            }
            // The outline is the parallelogram on the first three corner points the reader gives.
            ResultPoint[] points = result.ResultPoints;
            if (points.Length >= 3)
            {
                var rows = new HTuple();
                var columns = new HTuple();
                foreach (int i in new[] { 0, 1, 2, 3, 0 })
                {
                    rows.Append((i == 3 ? points[0].Y + points[2].Y - points[1].Y : points[i].Y) + region.Y);
                    columns.Append((i == 3 ? points[0].X + points[2].X - points[1].X : points[i].X) + region.X);
                }
                var outline = new HXLDCont();
                outline.GenContourPolygonXld(rows, columns);
                Graphics.Add(new StaticGraphic(outline, "green"));
            }
            return new RunStatus(true, "OK");
        }
    }
}
