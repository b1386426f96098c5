/*
 * Turns two image points from a test result into a target pose for motion. Analyze calls Init,
 * which maps Data[0..3] as two (row, column) points through the stationary camera calibration. It
 * then takes the angle of the line between the two points. That pose goes through a
 * CoordinateCalculation built from the project's photo position plus tool offsets and its nozzle
 * position. X and Y are swapped going into and coming out of that calculation.
 */
using System;

namespace horizon.CleaningMachineLib
{
    class PositioiningAnalyzer
    {
        private TestResult _result;
        private Project _project;
        private PointD _position1;
        private PointD _position2;

        private Pose2D _target;

        public Pose2D Target { get { return this._target; } }

        public PositioiningAnalyzer(TestResult result, Project project)
        {
            this._result = result;
            this._project = project;
        }

        /// <summary>
        /// Init runs on every Analyze, so Target is reset before each new result is computed.
        /// </summary>
        private void Init()
        {
            this._target = new Pose2D();

            var row1 = (double)this._result.Data[0];
            var column1 = (double)this._result.Data[1];
            var row2 = (double)this._result.Data[2];
            var column2 = (double)this._result.Data[3];

            App.StationaryCameraCalib.Transform(row1, column1, out this._position1);
            App.StationaryCameraCalib.Transform(row2, column2, out this._position2);
        }

        public string Analyze()
        {
            Init();
            var toolModifier = new CoordinateCalculation(
                new Pose2D(this._project.PhotoPosition.Y + App.StationaryCameraCalib.ToolY, this._project.PhotoPosition.X + App.StationaryCameraCalib.ToolX, this._project.PhotoPosition.Rotation),
                new Pose2D(this._project.PhotoPosition.Y + App.StationaryCameraCalib.ToolY, this._project.PhotoPosition.X + App.StationaryCameraCalib.ToolX, this._project.PhotoPosition.Rotation),
                new Pose2D(this._project.NozzlePosition.Y, this._project.NozzlePosition.X, this._project.NozzlePosition.Rotation),
                new Pose2D(0, 0, 0));

            // The angle is atan2(dX, dY) in degrees. For example, position1 (11, 5) and position2
            // (10, 5) give atan2(1, 0), which is 90.
            var angleR = Math.Atan2(this._position1.X - this._position2.X, this._position1.Y - this._position2.Y);
            var angleD = Radian2Degree(angleR);

            var currentPose = new Pose2D(this._position1.Y, this._position1.X, angleD);
            var targetPose = toolModifier.ComputeMotionPos(currentPose);
            
            this._target = new Pose2D(targetPose.Y, targetPose.X, targetPose.Rotation);

            // The target is also kept in Target and is returned as text such as
            // X:1.000,Y:2.000,R:90.000.
            return string.Format("X:{0:F3},Y:{1:F3},R:{2:F3}", this._target.X, this._target.Y, this._target.Rotation);
        }

        private static double Radian2Degree(double radian)
        {
            return radian * 180.0 / Math.PI;
        }
    }
}
