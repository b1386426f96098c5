/*
 * Checks the rules that the calibration, coordinate, camera-setup and settings code must keep, one
 * fact per test. Each test feeds known input and asserts the exact result. Some tests call the
 * classes directly. Others read calibrations through App after Machine.Use() has set up the shared
 * machine for the "Machine" collection. The camera test edits Cameras.xml in Machine.Bin, and the
 * carrier test edits the thread culture. Each restores what it changed in a finally block, so
 * later tests in the collection see the original state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using horizon.CleaningMachineLib.Calib;
using horizon.CleaningMachineLib.Camera;
using horizon.CleaningMachineLib.Helper;
using Xunit;

namespace horizon.CleaningMachineLib.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    [Collection("Machine")]
    public class RuleTests
    {
        [Fact]
        public void ComputeMotionPosFoldsTheTurnToTheShortestSide()
        {
            var zero = new Pose2D(0, 0, 0);
            // Only the third pose is non-zero, at 350°, so any rotation in the result comes from
            // that pose.
            var calc = new CoordinateCalculation(zero, zero, new Pose2D(0, 0, 350), zero);

            Pose2D motion = calc.ComputeMotionPos(zero);

            // Passing requires 350° to come back as -10°: the same direction reached by the
            // shorter turn. The last argument compares to 6 decimal places.
            Assert.Equal(-10, motion.Rotation, 6);
        }

        [Fact]
        public void SplitterGroupsSameAngleAndSamePositionWithoutTheFirstPair()
        {
            // The first pair is the reference. The second differs from it by 0.005° in angle. The
            // last three sit within 0.005 of each other at about (5, 5) but have widely different
            // angles.
            var pairs = new List<PointPair>
            {
                new PointPair(0, 0, 1, 1, 0), new PointPair(0, 0, 2, 2, 0.005), new PointPair(0, 0, 5, 5, 0.02),
                new PointPair(0, 0, 5.005, 5, 90), new PointPair(0, 0, 5, 5, 180),
            };
            var splitter = new PointPairSplitter(pairs);

            splitter.Split();

            // Only the pair built with 2, 2 counts as same-angle. The reference pair at angle 0
            // appears in neither list.
            Assert.Equal(new[] { 2.0 }, splitter.SameAnglePoints.Select(p => p.AxisX));
            // The three pairs near (5, 5) are grouped as same-position in their input order,
            // whatever their angles.
            Assert.Equal(new[] { 0.02, 90, 180 }, splitter.SameCoordPoints.Select(p => p.Angle));
        }

        [Fact]
        public void CamerasMustBeNumberedWithoutGaps()
        {
            string file = Path.Combine(Machine.Bin, "Cameras.xml");
            string original = File.ReadAllText(file);
            // Renumbering T2 to T3 leaves a gap in the camera numbers, which LoadXml must refuse.
            File.WriteAllText(file, original.Replace("No=\"T2\"", "No=\"T3\""));
            try
            {
                // The constructor is non-public, so a new collection is built here rather than
                // reusing CameraCollection.Instance.
                var cameras = (CameraCollection)Activator.CreateInstance(typeof(CameraCollection), true);
                var loadXml = typeof(CameraCollection).GetMethod("LoadXml", BindingFlags.NonPublic | BindingFlags.Instance);

                // Calling LoadXml through reflection wraps its exception in
                // TargetInvocationException, so the real error is read from InnerException.
                var error = Assert.Throws<TargetInvocationException>(() => loadXml.Invoke(cameras, null));

                Assert.Equal("相机设定序号不对", error.InnerException.Message);
            }
            finally
            {
                // The file is restored even if an assert fails, because every later test that
                // loads the cameras reads this same file.
                File.WriteAllText(file, original);
            }
        }

        [Fact]
        public void CarrierFileHasMarkAndHoleSectionsAndRefusesBadNumbers()
        {
            string file = Path.Combine(Path.GetTempPath(), "Carrier.txt");
            // Lines before any header count as marks, and the header "MARK" is matched in any
            // case. "5 6" shows that a space also separates numbers.
            File.WriteAllLines(file, new[] { "1,2", "Hole", "3,4", "5 6", "MARK", "7,8" });
            var carrier = new CarrierCoordinate(file);
            carrier.ReadFile();
            Assert.Equal(new[] { 1.0, 7 }, carrier.Marks.Select(p => p.X));
            Assert.Equal(new[] { 4.0, 6 }, carrier.Holes.Select(p => p.Y));

            File.WriteAllLines(file, new[] { "Mark", "1,x" });
            // A value that is not a number is not skipped: the whole read fails with
            // FormatException.
            Assert.Throws<FormatException>(() => new CarrierCoordinate(file).ReadFile());

            // ", " between the numbers, a leading space, and a locale with a decimal comma.
            File.WriteAllLines(file, new[] { "Mark", "1.5, 2", " 3.25,4" });
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator. Under this culture, "1.5" would not
            // parse as 1.5 if the reader used the current culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                carrier = new CarrierCoordinate(file);
                carrier.ReadFile();
            }
            finally
            {
                // The culture is restored before the asserts, so a failing assert cannot leave
                // de-DE on the shared test thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(new[] { 1.5, 3.25 }, carrier.Marks.Select(p => p.X));
        }

        [Fact]
        public void MovingCalibrationNeedsFourPointsAndMapsNewPoints()
        {
            var calib = new MovingCameraCalib();
            // Three points (0,0), (1,1), (2,4), one short of what Calibrate needs.
            for (int i = 0; i < 3; i++)
            {
                calib.Add(new PointD(i, i * i), i, i * i, 0);
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => calib.Calibrate());

            Machine.Use();
            // Uses the calibration that Machine.Use() prepared, not the unfinished local one.
            App.MovingCameraCalib.Transform(33, 250, new PointD(4, 5), out PointD point);
            // The expected point comes from Machine.Moving with the same 33, 250 and (4, 5),
            // compared to 6 decimal places.
            Assert.Equal(Machine.Moving(33, 250, 4, 5).X, point.X, 6);
            Assert.Equal(Machine.Moving(33, 250, 4, 5).Y, point.Y, 6);
        }

        [Fact]
        public void StationaryCalibrationFindsTheRotationCentre()
        {
            Machine.Use();

            // The rotation centre found by the stationary calibration is (1.5, -0.5).
            Assert.Equal(1.5, App.StationaryCameraCalib.ToolX, 6);
            Assert.Equal(-0.5, App.StationaryCameraCalib.ToolY, 6);
            App.StationaryCameraCalib.Transform(30, 270, out PointD point);
            Assert.Equal(204.4, point.X, 6);
            Assert.Equal(103.6, point.Y, 6);
        }

        [Fact]
        public void RmsIsTheRootOfTheSquaredErrorsOverTheCount()
        {
            var calib = new PointToPointCalib();
            // Before any Calibrate, Rms holds -9999 rather than 0, so "not calibrated" cannot be
            // mistaken for a perfect fit.
            Assert.Equal(-9999, calib.Rms);
            // A saddle-shaped error of 0.1 on the square's corners, which no affine map takes up.
            calib.Add(new PointPair(0, 0, 0.1, 0));
            calib.Add(new PointPair(0, 2, 1.9, 0));
            calib.Add(new PointPair(2, 0, -0.1, 2));
            calib.Add(new PointPair(2, 2, 2.1, 2));

            // All four corners carry an error of size 0.1 that the fit cannot remove, so the root
            // of the mean square is √(4 × 0.01 / 4) = 0.1. Dividing by anything other than the
            // count would give a different value.
            calib.Calibrate();

            Assert.Equal(0.1, calib.Rms, 9);
        }

        [Fact]
        public void MissingAppSettingIsEmpty()
        {
            // A key missing from the app settings yields an empty string, not null and not an
            // exception.
            Assert.Equal("", Util.GetAppSettings("NoSuchKey"));
            // The UI tests rely on this "Horizontal" value to check where the second window is
            // placed.
            Assert.Equal("Horizontal", Util.GetAppSettings("Layout"));
        }
    }
}
