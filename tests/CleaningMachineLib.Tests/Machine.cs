/*
 * Starts the library once per test run. It first writes the files the library reads at start-up,
 * then builds and saves the "TestProduct" recipe from the XML tool setups in Jobs. The calibration
 * files come from exact linear mappings so tests can predict machine positions, and Moving
 * restates the moving-camera one. Cameras take their frames from PNG files in
 * CameraImages/<serial>; Show replaces those files and Img draws them with uniform gray
 * backgrounds, white discs and QR codes. OnUiThread runs WinForms code on an STA thread, and
 * ShutdownLast makes the "Shutdown" collection run after the rest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using horizon.CleaningMachineLib.Camera;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("horizon.CleaningMachineLib.Tests.ShutdownLast", "CleaningMachineLib.Tests")]

namespace horizon.CleaningMachineLib.Tests
{
    /// <summary>
    /// The library started once, as the example host starts it, with the test's own camera images
    /// (320 x 240), calibration files and recipe "TestProduct" beside the dll.
    /// Moving camera: a point seen at (row, column) lies at current + (30 + (column - 160) * 0.05,
    /// -10 + (row - 120) * 0.05). Stationary camera: (row, column) is at
    /// (200 + (column - 160) * 0.04, 100 - (row - 120) * 0.04), rotation centre (1.5, -0.5) from the gripper.
    /// </summary>
    internal static class Machine
    {
        /// <summary>
        /// Camera serial numbers. Each one names a folder under CameraImages.
        /// </summary>
        public const string T1 = "DA1000001", T2 = "DA1000002";
        public static readonly string Bin = Path.GetDirectoryName(typeof(CleaningVisionFunctions).Assembly.Location);
        /// <summary>
        /// Lazy runs Start once however many test classes call Use, and with its default thread
        /// safety only one thread runs it.
        /// </summary>
        private static readonly Lazy<bool> _started = new Lazy<bool>(Start);

        /// <summary>
        /// Each value is the inner XML of one job's ToolGroup. The key's first two characters pick
        /// the camera setting in MakeJob.
        /// </summary>
        public static readonly Dictionary<string, string> Jobs = new Dictionary<string, string>
        {
            ["T1载具二维码"] = "<DataCodeTool Name='Code'/><Output Link='Code.Text'/>",
            ["T1载具二维码孔"] = Blob("Hole", 130) + "<Output Link='Hole.Area'/>",
            ["T1清洗载具类型"] = Blob("Type", 130),
            ["T1上料载具料有无"] = Blob("Nozzle", 130) + Links("Nozzle", "Area", "Row", "Column"),
            ["T1吸嘴二维码"] = "<DataCodeTool Name='A' Row2='120' Column2='160'/><DataCodeTool Name='B' Row2='120' Column1='160' Column2='320'/>"
                + "<Output Link='A.Text'/><Output Link='B.Text'/>",
            ["T1上料载具料有无和吸嘴二维码"] = Blob("Nozzle", 130) + "<DataCodeTool Name='Code' Row2='120' Column2='160'/><Output Link='Code.Text'/>",
            ["T1清洗载具料有无"] = Blob("Nozzle", 130) + Links("Nozzle", "Area", "Row", "Column"),
            ["T1仓储载具料有无"] = Blob("Nozzle", 130),
            ["T1上料载具mark定位"] = Blob("Mark", 0) + Links("Mark", "Row", "Column"),
            ["T1清洗载具mark定位"] = Blob("Mark", 0) + Links("Mark", "Row", "Column"),
            ["T1仓储载具mark定位"] = Blob("Mark", 0) + Links("Mark", "Row", "Column"),
            ["T1上料载具盖板孔定位"] = Blob("Mark", 0) + Links("Mark", "Row", "Column"),
            ["T2吸嘴盘位置"] = "<BlobTool Name='Top' MinGray='200' MinArea='20' Row2='120' Column2='320'/>"
                + "<BlobTool Name='Bottom' MinGray='200' MinArea='20' Row1='120' Row2='240' Column2='320'/>" + Links("Top", "Row", "Column") + Links("Bottom", "Row", "Column"),
            ["T2104"] = Blob("Body", 0) + "<BlobTool Name='Hole' MinGray='100' MaxGray='150'/><Output Link='Body.Area'/><Output Link='Hole.Area'/>",
            ["T2夹爪有吸嘴"] = Blob("Nozzle", 0),
        };

        private static string Blob(string name, int row1)
        {
            // Builds a blob tool over rows row1 to 240 and all 320 columns. It keeps pixels of
            // gray 200 or more in regions of at least 20 pixels, so the default background of 30
            // is never found.
            return string.Format("<BlobTool Name='{0}' MinGray='200' MinArea='20' Row1='{1}' Row2='240' Column2='320'/>", name, row1);
        }

        private static string Links(string tool, params string[] results)
        {
            // For example, Links("Mark", "Row", "Column") gives two Output elements, linking
            // Mark.Row and Mark.Column.
            return string.Concat(results.Select(r => string.Format("<Output Link='{0}.{1}'/>", tool, r)));
        }

        /// <summary>
        /// Starts the library once and loads "TestProduct" afresh.
        /// </summary>
        public static void Use()
        {
            // Fails the test if Start did not complete. The reload undoes project changes left by
            // the previous test.
            Assert.True(_started.Value);
            CleaningVisionFunctions.LoadProject("TestProduct");
        }

        private static bool Start()
        {
            // Both camera folders hold a blank frame before Init opens the cameras.
            Show(T1, new Img());
            Show(T2, new Img());
            string calib = Path.Combine(Bin, "Calibrations");
            Directory.CreateDirectory(Path.Combine(calib, "VisionJob"));
            // The first line is the match point (100, 50). Each grid line pairs an image point
            // with a machine position: dx = 2, dy = 0 gives row 120, column 200 at (68, 60). The
            // centre line, (70, 60), sits (-30, 10) from the match point, which matches the (30,
            // -10) offset in Moving.
            var lines = new List<string> { "100 50" };
            foreach (var (dx, dy) in Grid())
            {
                lines.Add(string.Format("{0} {1} {2} {3} 0", 120 + dy / 0.05, 160 + dx / 0.05, 70 - dx, 60 - dy));
            }
            File.WriteAllLines(Path.Combine(calib, "points.cal"), lines);
            // The first line puts the image centre (120, 160) at (200, 100). Then dx = 2, dy = 2
            // gives row 70, column 210 at (202, 102): 0.04 per pixel, with rows growing as Y
            // falls.
            lines = new List<string> { "120 160 200 100 0" };
            foreach (var (dx, dy) in Grid())
            {
                lines.Add(string.Format("{0} {1} {2} {3} 0", 120 - dy / 0.04, 160 + dx / 0.04, 200 + dx, 100 + dy));
            }
            // The gripper at (202, 102) turned about (203.5, 101.5): the nozzle is seen on a circle.
            foreach (int angle in new[] { 90, 180, 270 })
            {
                // At angle 90, x = 203.5 - 0.5 = 203 and y = 101.5 - 1.5 = 100, which gives row
                // 120 and column 235. At angle 0 the formula would return (202, 102) itself. The R
                // format keeps the doubles exact when read back.
                double a = angle * Math.PI / 180, x = 203.5 - 1.5 * Math.Cos(a) - 0.5 * Math.Sin(a), y = 101.5 - 1.5 * Math.Sin(a) + 0.5 * Math.Cos(a);
                lines.Add(string.Format("{0:R} {1:R} 202 102 {2}", 120 - (y - 100) / 0.04, 160 + (x - 200) / 0.04, angle));
            }
            File.WriteAllLines(Path.Combine(calib, "StationaryPoints.cal"), lines);
            File.WriteAllText(Path.Combine(calib, "StationaryRegisterPosition.cal"), "200 100");
            File.WriteAllText(Path.Combine(calib, "VisionJob", "MovingCam.job"), "<ToolGroup Name='MovingCal'>" + Blob("Mark", 0) + "</ToolGroup>");
            // Two marks, at (0, 0) and (100, 0), and one hole at (50, 20), in carrier coordinates.
            File.WriteAllLines(Path.Combine(Bin, "Data", "TwoMarkCarrier.txt"), new[] { "Mark", "0,0", "100,0", "Hole", "50,20" });

            // Init comes before the jobs are built because MakeJob asks CameraCollection for
            // camera settings.
            CleaningVisionFunctions.Init();
            var project = new Project { Name = "TestProduct", NozzlePosition = new Pose2D(203, 98, 0), PhotoPosition = new Pose2D(200, 100, 0) };
            foreach (var job in Jobs)
            {
                project.Add(MakeJob(job.Key, job.Value));
            }
            // Saved into App.ProductFolder so LoadProject can find the recipe by its name.
            project.Save(App.ProductFolder);
            return true;
        }

        private static IEnumerable<(double, double)> Grid()
        {
            // Nine (dx, dy) offsets, each -2, 0 or 2, with dy varying slowest.
            return from dy in new[] { -2.0, 0, 2 } from dx in new[] { -2.0, 0, 2 } select (dx, dy);
        }

        public static VisionJob MakeJob(string name, string tools)
        {
            // Substring(0, 2) is "T1" or "T2" for every key in Jobs. The factories choose the job
            // and tool group types from the full name.
            var job = VisionJobFactory.Create(name, CameraCollection.Instance.GetCameraSetting(name.Substring(0, 2)));
            job.ToolGroup = ToolGroupFactory.CreateToolGroup(name);
            job.ToolGroup.FromXml(XElement.Parse("<ToolGroup>" + tools + "</ToolGroup>"));
            return job;
        }

        /// <summary>
        /// The camera's folder then holds this one image, which every frame gives.
        /// </summary>
        public static void Show(string sn, params Img[] images)
        {
            string folder = Path.Combine(Bin, "CameraImages", sn);
            Directory.CreateDirectory(folder);
            // Old frames are deleted first, so Show with no images leaves the camera folder empty.
            foreach (string file in Directory.GetFiles(folder))
            {
                File.Delete(file);
            }
            for (int i = 0; i < images.Length; i++)
            {
                // Files are named frame0.png, frame1.png and so on in argument order, and the
                // camera serves them in turn.
                images[i].Save(Path.Combine(folder, "frame" + i + ".png"));
            }
        }

        /// <summary>
        /// Where the moving-camera calibration puts image point (row, column) seen from current.
        /// </summary>
        public static PointD Moving(double row, double column, double currentX, double currentY)
        {
            // The image centre maps to current + (30, -10), and each pixel adds 0.05: columns
            // along X, rows along Y. For example, Moving(120, 160, 0, 0) = (30, -10).
            return new PointD(currentX + 30 + (column - 160) * 0.05, currentY - 10 + (row - 120) * 0.05);
        }

        /// <summary>
        /// Runs the action on a new STA thread (the WinForms tests).
        /// </summary>
        public static void OnUiThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                // The exception is caught here and rethrown on the caller's thread. An unhandled
                // exception on this thread would end the test process instead of failing the test.
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // The original exception is kept as InnerException.
                throw new Exception("UI thread: " + error.Message, error);
            }
        }
    }

    /// <summary>
    /// A 320 x 240 gray test image.
    /// </summary>
    internal class Img
    {
        /// <summary>
        /// Indexed [row, column], with 240 rows and 320 columns.
        /// </summary>
        public readonly byte[,] Pixels = new byte[240, 320];

        /// <summary>
        /// The default background of 30 lies outside both gray bands the blob tools use: 200 and
        /// up, and 100 to 150.
        /// </summary>
        public Img(byte background = 30)
        {
            for (int r = 0; r < 240; r++)
            {
                for (int c = 0; c < 320; c++)
                {
                    Pixels[r, c] = background;
                }
            }
        }

        /// <summary>
        /// A disc whose centroid is exactly (row, column).
        /// </summary>
        public Img Disc(int row, int column, int radius, byte value = 255)
        {
            // There is no bounds check, so the disc must lie wholly inside the image or the
            // indexer throws. Symmetry about (row, column) gives the exact centroid; for example,
            // radius 10 fills rows row - 10 to row + 10.
            for (int r = row - radius; r <= row + radius; r++)
            {
                for (int c = column - radius; c <= column + radius; c++)
                {
                    if ((r - row) * (r - row) + (c - column) * (c - column) <= radius * radius)
                    {
                        Pixels[r, c] = value;
                    }
                }
            }
            return this;
        }

        public Img Qr(string text, int row, int column)
        {
            var writer = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 100, Height = 100, Margin = 1 }
            };
            var data = writer.Write(text);
            for (int r = 0; r < data.Height; r++)
            {
                for (int c = 0; c < data.Width; c++)
                {
                    // ZXing returns 4 bytes per pixel, and the modules are pure black or white, so
                    // the first byte alone gives the gray. The code is copied with its top-left
                    // corner at (row, column) and must fit inside the image.
                    Pixels[row + r, column + c] = data.Pixels[(r * data.Width + c) * 4];
                }
            }
            return this;
        }

        public void Save(string file)
        {
            using (var bitmap = new Bitmap(320, 240, PixelFormat.Format24bppRgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, 320, 240), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                // Each row starts at r * Stride, which GDI+ pads to a multiple of four bytes.
                var bytes = new byte[data.Stride * 240];
                for (int r = 0; r < 240; r++)
                {
                    for (int c = 0; c < 320 * 3; c++)
                    {
                        // c / 3 repeats each gray in all three channels, which gives a gray colour
                        // image.
                        bytes[r * data.Stride + c] = Pixels[r, c / 3];
                    }
                }
                Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
                bitmap.UnlockBits(data);
                bitmap.Save(file, ImageFormat.Png);
            }
        }
    }

    /// <summary>
    /// The collection "Shutdown" (Finalizing closes the cameras) runs after the others.
    /// </summary>
    public class ShutdownLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            // false sorts before true, and OrderBy is stable, so collections whose name contains
            // "Shutdown" go last and the rest keep their order.
            return testCollections.OrderBy(c => c.DisplayName.Contains("Shutdown"));
        }
    }
}
