/*
 * An immutable 2D pose of X, Y and a rotation; its default value has all three set to zero.
 */
namespace horizon.CleaningMachineLib
{
    public struct Pose2D
    {
        private double _x;
        private double _y;
        private double _rotation;

        public Pose2D(double x, double y, double rotation)
        {
            _x = x;
            _y = y;
            _rotation = rotation;
        }

        public double X { get { return _x; } }

        public double Y { get { return _y; } }

        public double Rotation { get { return _rotation; } }
    }
}
