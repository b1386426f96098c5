using horizon.CleaningMachineLib.Camera;
using Xunit;

namespace horizon.CleaningMachineLib.Tests
{
    /// <summary>
    /// Runs last (see ShutdownLast): it closes the cameras.
    /// </summary>
    [Collection("Shutdown")]
    public class ShutdownTests
    {
        [Fact]
        public void FinalizingClosesTheCameras()
        {
            Machine.Use();
            Assert.True(CameraCollection.Instance["T1"].Exposure > 0);

            CleaningVisionFunctions.Finalizing();

            // A closed device reports no exposure.
            Assert.Equal(0, CameraCollection.Instance["T1"].Exposure);
            Assert.Equal(0, CameraCollection.Instance["T2"].Exposure);
        }
    }
}
