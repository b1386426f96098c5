// Stand-in for the vendor's vision library (it can't be had here): a blob tool.
using System.Drawing;
using HalconDotNet;

namespace HorizonVisionLib.Tools
{
    /// <summary>
    /// Pixels with MinGray &lt;= gray &lt;= MaxGray: Area always, Row and Column of their centre when
    /// Area &gt; 0; accepted when Area &gt;= MinArea.
    /// </summary>
    public class BlobTool : ImageTool
    {
        public int MinGray { get; set; } = 128;

        public int MaxGray { get; set; } = 255;

        public double MinArea { get; set; } = 1;

        protected override RunStatus Compute(HImage image, Rectangle region)
        {
            byte[] gray = image.ToGray();
            double area = 0, rows = 0, columns = 0;
            for (int r = region.Top; r < region.Bottom; r++)
            {
                for (int c = region.Left; c < region.Right; c++)
                {
                    int g = gray[r * image.Width + c];
                    if (g >= MinGray && g <= MaxGray)
                    {
                        area++;
                        rows += r;
                        columns += c;
                    }
                }
            }
            bool accepted = area >= MinArea;
            Results["Area"] = area;
            if (area > 0)
            {
                Results["Row"] = rows / area;
                Results["Column"] = columns / area;
                var cross = new HXLDCont();
                cross.GenCrossContourXld(rows / area, columns / area, 20, 0);
                Graphics.Add(new StaticGraphic(cross, accepted ? "green" : "red"));
            }
            return new RunStatus(accepted, accepted ? "OK" : string.Format("Area {0} < MinArea {1}", area, MinArea));
        }
    }
}
