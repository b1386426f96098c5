/*
 * Exercises the T1 camera from the shared camera collection against frames that Machine.Show
 * writes into that camera's image folder, and each test replaces the folder's contents first.
 * Tests that change trigger mode, exposure or mirroring set them back afterwards, because every
 * test in the "Machine" collection reuses the same camera object.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using horizon.CleaningMachineLib.Camera;
using Xunit;

namespace horizon.CleaningMachineLib.Tests
{
    /// <summary>
    /// HikGigECamera through ICamera, on the camera-SDK stand-in.
    /// </summary>
    [Collection("Machine")]
    public class CameraTests
    {
        private readonly ICamera _camera;

        public CameraTests()
        {
            Machine.Use();
            _camera = CameraCollection.Instance["T1"];
        }

        [Fact]
        public void AcquireGivesTheFramesInTurn()
        {
            // Two frames are shown, gray 10 and gray 200. The third grab equals the first, so the
            // frames repeat in turn. Min and max are compared because which frame comes first is
            // not fixed.
            Machine.Show(Machine.T1, new Img(10), new Img(200));

            int[] grays = { Gray(), Gray(), Gray() };

            Assert.Equal(new[] { 10, 200 }, new[] { Math.Min(grays[0], grays[1]), Math.Max(grays[0], grays[1]) });
            Assert.Equal(grays[0], grays[2]);
        }

        [Fact]
        public void ExposureAndMirrorReachTheDevice()
        {
            Machine.Show(Machine.T1, new Img().Disc(100, 40, 5));
            try
            {
                _camera.SetExposure(12.5);
                _camera.SetMirrorX(1);

                Assert.Equal(12.5, _camera.Exposure, 6);
                // The disc sits at column 40. Mirrored across 320 columns, it lands at column 319
                // - 40 = 279 in the same row 100.
                Assert.Equal(255, _camera.Acquire().Image.GetGray(100, 319 - 40));
            }
            finally
            {
                // Puts back exposure 5 and no mirroring so later tests on the shared camera see
                // the usual frames.
                _camera.SetExposure(5);
                _camera.SetMirrorX(0);
            }
        }

        [Fact]
        public void FreerunFillsTheQueueUntilStopped()
        {
            Machine.Show(Machine.T1, new Img());
            _camera.SetTriggerMode(TriggerMode.Freerun);
            _camera.StartAcquire();
            var watch = Stopwatch.StartNew();
            while (_camera.ImageQ.Count < 3 && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            _camera.StopAcquire();
            _camera.SetTriggerMode(TriggerMode.Software);
            // Software trigger is restored before counting. A count taken after a further 100 ms
            // must not have grown, which shows that acquisition really stopped.
            int count = _camera.ImageQ.Count;
            Thread.Sleep(100);

            Assert.True(count >= 3);
            Assert.Equal(count, _camera.ImageQ.Count);
        }

        [Fact]
        public void AColourFrameKeepsItsColoursAndPlace()
        {
            // Show with no images leaves the folder empty, so the colour PNG written below is the
            // only frame.
            Machine.Show(Machine.T1);
            using (var bitmap = new Bitmap(320, 240))
            {
                bitmap.SetPixel(5, 7, Color.FromArgb(200, 100, 20));
                bitmap.Save(Path.Combine(Machine.Bin, "CameraImages", Machine.T1, "frame0.png"));
            }

            using (Bitmap frame = _camera.Acquire().Image.ToBitmap())
            {
                // The exact (200, 100, 20) rules out swapped red and blue channels, and the black
                // neighbour at (6, 7) rules out a shifted pixel.
                Assert.Equal(Color.FromArgb(200, 100, 20), frame.GetPixel(5, 7));
                Assert.Equal(Color.FromArgb(0, 0, 0), frame.GetPixel(6, 7));
            }
        }

        [Fact]
        public void FramesThatNobodyWaitsForLeaveManualAcquireWorking()
        {
            Machine.Show(Machine.T1, new Img(10));
            var camera = (HikGigECamera)_camera;
            camera.SetTriggerMode(TriggerMode.Software);
            camera.StartAcquire();
            try
            {
                // Two triggered frames are left unread, and ManualAcquire must still return the
                // gray-10 frame.
                camera.SendSoftwareTrigger("T1");
                camera.SendSoftwareTrigger("T1");

                Assert.Equal(10, camera.ManualAcquire().Image.GetGray(0, 0));
            }
            finally
            {
                camera.StopAcquire();
            }
        }

        [Fact]
        public void ACameraWithoutDeviceIsNotFound()
        {
            Assert.Equal("NOT found camera NOPE", Assert.Throws<Exception>(() => new HikGigECamera("NOPE", "T3")).Message);
        }

        private int Gray()
        {
            // Every shown frame is uniform, so pixel (0, 0) gives its gray.
            return _camera.Acquire().Image.GetGray(0, 0);
        }
    }
}
