/*
 * Splits calibration point pairs into two groups: pairs whose angle is within 0.01 of the first
 * pair's angle, and pairs whose axis X and Y are both within 0.01 of the last pair's. The
 * constructor only keeps the list. Split clears and refills both exposed lists, so they hold the
 * result of the latest call.
 */
using System;
using System.Collections.Generic;

namespace horizon.CleaningMachineLib.Calib
{
    /// <summary>
    /// 标定点对分离器，将标定产生的点对分离成相同角度的点对和相同坐标位置的点对
    /// </summary>
    class PointPairSplitter
    {
        private List<PointPair> _pointPairs;
        public List<PointPair> SameAnglePoints { get { return _sameAnglePoints; } }
        public List<PointPair> SameCoordPoints { get { return _sameCoordPoints;} }

        private readonly double _epsilon = 0.01;
        private List<PointPair> _sameAnglePoints = new List<PointPair>();
        private List<PointPair> _sameCoordPoints = new List<PointPair>();
        public PointPairSplitter(List<PointPair> pointPairs)
        {
            _pointPairs = pointPairs;
            
        }

        /// <summary>
        /// 从刚才标定的点对中，将相同角度点对与相同坐标位置的点对分离出来.
        /// </summary>
        public void Split()
        {
            // An empty list throws here. Both loops start at index 1, so the first pair serves as
            // the angle reference but is not added itself. For example, with a base angle of 90, a
            // pair at 90.005 is kept and one at 90.01 is not.
            PointPair basePointPair = _pointPairs[0];
            var baseAngle = basePointPair.Angle;
            SameAnglePoints.Clear();
            SameCoordPoints.Clear();
            for(int i = 1; i < _pointPairs.Count; i++)
            {
                PointPair point = _pointPairs[i];
                if (Math.Abs(point.Angle - baseAngle) < _epsilon) {
                    SameAnglePoints.Add(point);
                }
            }

            // The last pair is the position reference and, when there are at least two pairs,
            // falls inside the loop range, so it is added to SameCoordPoints itself.
            PointPair lastPointPair = _pointPairs[_pointPairs.Count - 1];
            PointD basePoint = new PointD(lastPointPair.AxisX, lastPointPair.AxisY);
            for(int i = 1; i < _pointPairs.Count; i++)
            {
                PointPair point = _pointPairs[i];
                if (Math.Abs(point.AxisX - basePoint.X) < _epsilon) {
                    if(Math.Abs(point.AxisY - basePoint.Y) < _epsilon) {
                        SameCoordPoints.Add(point);
                    }
                }
            }



        }
    }
}
