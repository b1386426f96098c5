using Xunit;

namespace horizon.CleaningMachineLib.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ComputeMotionPosFoldsTheTurnToTheShortestSide()
        {
            var zero = new Pose2D(0, 0, 0);
            var calc = new CoordinateCalculation(zero, zero, new Pose2D(0, 0, 350), zero);

            Pose2D motion = calc.ComputeMotionPos(zero);

            Assert.Equal(-10, motion.Rotation, 6);
        }
    }
}
