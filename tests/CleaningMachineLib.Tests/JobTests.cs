/*
 * Runs each CleaningVisionFunctions job on synthetic images shown to camera T1 or T2 and checks
 * the results against the linear calibrations that Machine writes. Positions are compared to six
 * decimals with Machine.Moving or with hand-worked stationary-camera numbers. The constructor
 * reloads "TestProduct" before every test, so edits a test makes to the current project, such as a
 * replaced tool group or a cleared CurrentProject, do not reach the next test. Calibrations are
 * held statically on App, so they are swapped only inside try/finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using horizon.CleaningMachineLib.Camera;
using Xunit;
using F = horizon.CleaningMachineLib.CleaningVisionFunctions;

namespace horizon.CleaningMachineLib.Tests
{
    /// <summary>
    /// One test a job of CleaningVisionFunctions, through the library started as the example starts it.
    /// </summary>
    [Collection("Machine")]
    public class JobTests
    {
        public JobTests()
        {
            Machine.Use();
        }

        [Fact]
        public void InitCreatesFoldersOpensCamerasAndLoadsData()
        {
            // The log folder is named by year and month in yyyyMM form.
            Assert.True(Directory.Exists(Path.Combine(Machine.Bin, "Log", DateTime.Now.ToString("yyyyMM"))));
            Assert.True(Directory.Exists(Path.Combine(Machine.Bin, "Products")));
            Assert.IsType<HikGigECamera>(CameraCollection.Instance["T1"]);
            Assert.Equal(320, CameraCollection.Instance["T2"].ImageWidth);
            // The two marks come from Data/TwoMarkCarrier.txt, which Machine.Start writes with
            // marks at (0, 0) and (100, 0).
            Assert.Equal(2, MyEnvironment.CarrierCoordManager["TwoMarkCarrier"].MarksCount);
            Assert.True(App.MovingCameraCalib.Calibrated);
            // MovingCam.job, written by Machine.Start, holds a single tool group.
            Assert.Equal(1, App.MovingCamCalJob.Count);
        }

        [Fact]
        public void LoadProjectReadsJobsToolGroupsAndPositions()
        {
            Project project = F._App.CurrentProject;

            // Every entry in Machine.Jobs was saved into the project, so the counts match. Tool
            // group types follow the job names through ToolGroupFactory. "T2吸嘴盘位置" holds its Top
            // and Bottom blob tools.
            Assert.Equal(Machine.Jobs.Count, project.VisionJobs.Count);
            Assert.IsType<InspectionToolGroup>(project["T2吸嘴盘位置"].ToolGroup);
            Assert.IsType<NozzleStatusAndDatacodeToolGroup>(project["T1吸嘴二维码"].ToolGroup);
            Assert.IsType<InspectionCarrierToolgroup>(project["T1上料载具mark定位"].ToolGroup);
            Assert.Equal(2, project["T2吸嘴盘位置"].ToolGroup.Count);
            Assert.Equal(5, project["T1载具二维码"].Camera.ExposureTime);
            // 203 and 100 come from the NozzlePosition and PhotoPosition that Machine.Start saved.
            Assert.Equal(203, project.NozzlePosition.X);
            Assert.Equal(100, project.PhotoPosition.Y);
            Assert.Throws<FileNotFoundException>(() => F.LoadProject("Nope"));
        }

        [Fact]
        public void ReadCarrierDataCodeReadsTheCodeAndSavesTheImage()
        {
            // The 100-pixel code spans rows 60 to 160 and columns 100 to 200, so it lies wholly
            // inside the frame.
            Machine.Show(Machine.T1, new Img().Qr("CARRIER-7", 60, 100));
            string file = Path.Combine(Machine.Bin, "carrier.jpg");

            F.ReadCarrierDataCode(out string code, file);

            Assert.Equal("CARRIER-7", code);
            using (var image = System.Drawing.Image.FromFile(file))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, image.RawFormat);
                Assert.Equal(320, image.Width);
            }
        }

        [Fact]
        public void ReadCarrierDataCodeHoleIsNullWhenTheJobThrows()
        {
            // The hole tool looks at rows 130 to 240 for gray of 200 or more. It finds a disc at
            // row 180, but not in the all-30 frame.
            Machine.Show(Machine.T1, new Img().Disc(180, 100, 10));
            Assert.True(F.ReadCarrierDataCodeHole());
            Machine.Show(Machine.T1, new Img());
            Assert.False(F.ReadCarrierDataCodeHole());

            // A rectangle outside the image makes the tool throw.
            F._App.CurrentProject["T1载具二维码孔"].ToolGroup.FromXml(System.Xml.Linq.XElement.Parse(
                "<ToolGroup><BlobTool Name='Hole' Row1='300' Row2='400' Column2='10'/></ToolGroup>"));
            // Null is a third outcome, distinct from false.
            Assert.Null(F.ReadCarrierDataCodeHole());
        }

        [Fact]
        public void ReadCleaningCarrierTypeTellsTheType()
        {
            Machine.Show(Machine.T1, new Img().Disc(180, 100, 10));

            Assert.True(F.ReadCleaningCarrierType());
        }

        [Fact]
        public void SupplyCarrierGivesPresencePositionAndTwoCodes()
        {
            // The codes fill rows 10 to 110, above row 130, so only the disc at (180, 200) counts
            // as a nozzle. The left code covers columns 20 to 120 and the right one 200 to 300, on
            // either side of column 160, where the two code tools split.
            Machine.Show(Machine.T1, new Img().Qr("N-LEFT", 10, 20).Qr("N-RIGHT", 10, 200).Disc(180, 200, 12));

            bool present = F.SupplyCarrierNozzleStatusAndNozzleDataCode(new PointD(5, 7), out double x, out double y, out bool valid, out string code1, out string code2);

            Assert.True(present && valid);
            // Moving(180, 200, 5, 7) = (5 + 30 + 40 * 0.05, 7 - 10 + 60 * 0.05) = (37, 0).
            PointD expected = Machine.Moving(180, 200, 5, 7);
            Assert.Equal(expected.X, x, 6);
            Assert.Equal(expected.Y, y, 6);
            Assert.Equal(("N-LEFT", "N-RIGHT"), (code1, code2));

            Machine.Show(Machine.T1, new Img());
            Assert.False(F.SupplyCarrierNozzleStatusAndNozzleDataCode(new PointD(5, 7), out x, out y, out valid, out code1, out code2));
            Assert.False(valid);
        }

        [Fact]
        public void SupplyCarrierCodeCountsAsPresence()
        {
            // No disc is drawn, so a true result can only come from the decoded code.
            Machine.Show(Machine.T1, new Img().Qr("N-9", 10, 20));

            Assert.True(F.SupplyCarrierNozzleStatusAndNozzleDataCode(out string code));
            Assert.Equal("N-9", code);
        }

        [Fact]
        public void CleaningCarrierNozzleGivesItsPosition()
        {
            Machine.Show(Machine.T1, new Img().Disc(150, 240, 12));

            Assert.True(F.GetCleaningCarrierNozzleStatus(new PointD(-3, 4), out double x, out double y, out bool valid));

            Assert.True(valid);
            // Moving(150, 240, -3, 4) = (-3 + 30 + 4, 4 - 10 + 1.5) = (31, -4.5).
            Assert.Equal(Machine.Moving(150, 240, -3, 4).X, x, 6);
            Assert.Equal(Machine.Moving(150, 240, -3, 4).Y, y, 6);
        }

        [Fact]
        public void BufferCarrierWithoutNozzleIsEmpty()
        {
            Machine.Show(Machine.T1, new Img());

            Assert.False(F.GetBufferCarrierNozzleStatus());
        }

        [Fact]
        public void MarksAreMappedThroughTheMovingCalibration()
        {
            Machine.Show(Machine.T1, new Img().Disc(90, 250, 8));
            // The expected point is (11 + 30 + 4.5, 22 - 10 - 1.5) = (45.5, 10.5). The four mark
            // jobs share one tool setup, so all four must give it.
            PointD expected = Machine.Moving(90, 250, 11, 22);
            var functions = new Func<double, double, (bool, double, double)>[]
            {
                (cx, cy) => (F.GetSupplyCarrierMark(cx, cy, out double x, out double y), x, y),
                (cx, cy) => (F.GetCleaningCarrierMark(cx, cy, out double x, out double y), x, y),
                (cx, cy) => (F.GetBufferCarrierMark(cx, cy, out double x, out double y), x, y),
                (cx, cy) => (F.GetSupplyCarrierCoverPosition(cx, cy, out double x, out double y), x, y),
            };
            foreach (var function in functions)
            {
                var (found, x, y) = function(11, 22);
                Assert.True(found);
                Assert.Equal(expected.X, x, 6);
                Assert.Equal(expected.Y, y, 6);
            }

            Machine.Show(Machine.T1, new Img());
            Assert.False(F.GetSupplyCarrierMark(11, 22, out _, out _));
        }

        [Fact]
        public void NozzlePositionGoesThroughTheStationaryCalibrationAndRotationCentre()
        {
            // The Top tool covers rows 0 to 120 and finds the disc at row 60. The Bottom tool
            // covers rows 120 to 240 and finds the disc at row 180.
            Machine.Show(Machine.T2, new Img().Disc(60, 150, 8).Disc(180, 170, 8));

            Assert.True(F.GetNozzlePosition(0, 0, out double x, out double y, out double angle));

            // The marks lie at (199.6, 102.4) and (200.4, 97.6); the first, turned about the photo
            // position plus the rotation centre, (201.5, 99.5), is moved onto the nozzle position (203, 98).
            double turn = -Math.Atan2(-0.8, 4.8), cos = Math.Cos(turn), sin = Math.Sin(turn);
            double rotatedX = 201.5 + cos * (199.6 - 201.5) + sin * (102.4 - 99.5);
            double rotatedY = 99.5 - sin * (199.6 - 201.5) + cos * (102.4 - 99.5);
            // x is the nozzle less the turned mark, while y is the turned mark less the nozzle.
            Assert.Equal(203 - rotatedX, x, 6);
            Assert.Equal(-(98 - rotatedY), y, 6);
            Assert.Equal(turn * 180 / Math.PI, angle, 6);
        }

        [Fact]
        public void InspectNozzleEndMeasuresBothAreasAndDefaultOnlyGrabs()
        {
            var image = new Img().Disc(120, 160, 30).Disc(120, 160, 10, 128);
            Machine.Show(Machine.T2, image);
            // Body keeps gray of 200 or more and Hole keeps gray 100 to 150. The 255 ring and the
            // 128 core are therefore measured apart, and the background of 30 by neither tool.
            int white = image.Pixels.Cast<byte>().Count(p => p == 255), gray = image.Pixels.Cast<byte>().Count(p => p == 128);

            F.InspectNozzleEnd(F.T2VisionJobType.O104, out double area, out double holeArea);
            Assert.Equal((white, gray), ((int)area, (int)holeArea));

            string file = Path.Combine(Machine.Bin, "default.jpg");
            // The Default type only grabs and saves the frame, and both areas come back as -1.
            F.InspectNozzleEnd(F.T2VisionJobType.Default, out area, out holeArea, file);
            Assert.Equal((-1.0, -1.0), (area, holeArea));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void InspectGripperNozzleSeesTheNozzle()
        {
            Machine.Show(Machine.T2, new Img().Disc(120, 160, 20));

            Assert.True(F.InspectGripperNozzle());
        }

        [Fact]
        public void DiffSupplyCarrierCoverSubtractsTheStandard()
        {
            F.DiffSupplyCarrierCover(10.5, 3, 10, 4, out double dx, out double dy);

            // dx = 10.5 - 10 and dy = 3 - 4: the first pair less the second.
            Assert.Equal((0.5, -1.0), (dx, dy));
        }

        [Fact]
        public void HolesAreMappedThroughTheMarks()
        {
            // Carrier (x, y) lies at machine X = 100 + y, Y = 200 + x.
            F.GetCarrierHolesGripperPositions("SupplyCarrier", new List<PointD> { new PointD(100, 200), new PointD(100, 300), new PointD(160, 300) }, out var holes);
            // Three marks give six holes. The sixth, at machine (130, 250), is carrier point (50,
            // 30) under the mapping above.
            Assert.Equal(6, holes.Count);
            Assert.Equal(130, holes[5].X, 6);
            Assert.Equal(250, holes[5].Y, 6);

            F.GetCarrierHolesGripperPositions("TwoMarkCarrier", new List<PointD> { new PointD(100, 200), new PointD(100, 300) }, out holes);
            // TwoMarkCarrier's hole (50, 20) goes to (100 + 20, 200 + 50) = (120, 250).
            Assert.Equal(120, holes[0].X, 6);
            Assert.Equal(250, holes[0].Y, 6);

            // An unknown carrier name and a single mark are refused with different exception
            // types.
            Assert.Throws<ArgumentNullException>(() => F.GetCarrierHolesGripperPositions("Nope", new List<PointD> { new PointD(0, 0), new PointD(1, 1) }, out holes));
            Assert.Throws<ArgumentException>(() => F.GetCarrierHolesGripperPositions("SupplyCarrier", new List<PointD> { new PointD(0, 0) }, out holes));
        }

        [Fact]
        public void PhotographyPositionIsTheHoleLessTheCameraOffset()
        {
            // (110, 210) less the moving camera's (30, -10) offset at the image centre gives (80,
            // 220).
            F.GetCarrierHolePhotographyPosition(new List<PointD> { new PointD(110, 210) }, out var positions);

            Assert.Equal(80, positions[0].X, 6);
            Assert.Equal(220, positions[0].Y, 6);
        }

        [Fact]
        public void MovingCamAndGripperOffsetOnlyWhenCalibrated()
        {
            // The offset is the negation of that same (30, -10).
            Assert.True(F.GetMovingCamAndGrisperOffset(out double x, out double y));
            Assert.Equal(-30, x, 6);
            Assert.Equal(10, y, 6);

            WithoutMovingCalibration(() => Assert.False(F.GetMovingCamAndGrisperOffset(out x, out y)));
        }

        [Fact]
        public void MatchPointMovesLaterResults()
        {
            Machine.Show(Machine.T1, new Img().Disc(90, 250, 8));
            try
            {
                // Moving the match point from (100, 50), the first line of points.cal, to (103,
                // 48) shifts results as if the camera stood at (3, -2) instead of (0, 0).
                F.SetMovingCameraMatchPoint(103, 48);

                F.GetSupplyCarrierMark(0, 0, out double x, out double y);

                Assert.Equal(Machine.Moving(90, 250, 3, -2).X, x, 6);
                Assert.Equal(Machine.Moving(90, 250, 3, -2).Y, y, 6);
                // With the empty calibration, both setting the match point and loading a project
                // throw.
                WithoutMovingCalibration(() => Assert.Throws<Exception>(() => F.SetMovingCameraMatchPoint(1, 2)));
                WithoutMovingCalibration(() => Assert.Throws<Exception>(() => F.LoadProject("TestProduct")));
            }
            finally
            {
                // Puts back the match point written in points.cal.
                F.SetMovingCameraMatchPoint(100, 50);
            }
        }

        [Fact]
        public void FunctionsRefuseWithoutProductJobOrCalibration()
        {
            // The project has no job for type O110, only T2104, so the call throws.
            Assert.Throws<ArgumentNullException>(() => F.InspectNozzleEnd(F.T2VisionJobType.O110, out _, out _));
            StationaryCameraCalib calib = App.StationaryCameraCalib;
            // A fresh StationaryCameraCalib is uncalibrated, and GetNozzlePosition reports that
            // with the message "NOT calibrated".
            App.StationaryCameraCalib = new StationaryCameraCalib();
            try
            {
                Assert.Equal("NOT calibrated", Assert.Throws<Exception>(() => F.GetNozzlePosition(0, 0, out _, out _, out _)).Message);
            }
            finally
            {
                App.StationaryCameraCalib = calib;
            }
            // This is not undone here; the next test's constructor loads the project again.
            F._App.CurrentProject = null;
            Assert.Throws<ArgumentNullException>(() => F.ReadCarrierDataCode(out _));
        }

        private static void WithoutMovingCalibration(Action action)
        {
            // The empty MovingCameraCalib acts as an uncalibrated camera. The finally rebuilds the
            // real one through App.SetMovingCameraCalib even when the action's assertion fails.
            App.MovingCameraCalib = new MovingCameraCalib();
            try
            {
                action();
            }
            finally
            {
                App.SetMovingCameraCalib();
            }
        }
    }
}
