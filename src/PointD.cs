/*
 * An immutable pair of double coordinates; its default value is (0, 0).
 */
namespace horizon.CleaningMachineLib
{
    public struct PointD
    {
        private double _x;
        private double _y;

        public PointD(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double X { get { return _x; } }

        public double Y { get { return _y; } }
    }
}
