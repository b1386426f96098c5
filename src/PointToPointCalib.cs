/*
 * Fits a 2D affine transformation from image points (row, column) to axis coordinates using a list
 * of PointPair correspondences. Any change to the list clears Calibrated, so Calibrate must run
 * again before Transform or Rms give results. The fit is HALCON's VectorToHomMat2d over all pairs.
 * Rms measures how far the inverse mapping places each axis point from its image point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HO = HalconDotNet.HOperatorSet;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// One correspondence between an image point and an axis point. Angle is stored but not used by
    /// the fit.
    /// </summary>
    public struct PointPair
    {
        private double _row;
        private double _column;
        private double _xAxis;
        private double _yAxis;
        private double _angle;

        public PointPair(double row, double column, double x, double y, double angle = 0)
        {
            this._row = row;
            this._column = column;
            this._xAxis = x;
            this._yAxis = y;
            this._angle = angle;
        }

        public double Row { get { return this._row; } }

        public double Column { get { return this._column; } }

        public double AxisX { get { return this._xAxis; } }

        public double AxisY { get { return this._yAxis; } }

        public double Angle { get { return this._angle; } }
    }

    class PointToPointCalib
    {
        private readonly List<PointPair> _pointPairs;
        private HalconDotNet.HHomMat2D _homMat2D;

        public IEnumerable<PointPair> PointPairs { get { return this._pointPairs; } }

        public bool Calibrated { get; private set; }

        public HalconDotNet.HHomMat2D Transformation { get { return this._homMat2D; } }

        public int Count
        {
            get
            {
                int count = 0;
                if (this._pointPairs != null)
                {
                    count = this._pointPairs.Count;
                }

                return count;
            }
        }

        public PointPair this[int index] { get { return this._pointPairs[index]; } }

        public PointToPointCalib()
        {
            this.Calibrated = false;
            this._pointPairs = new List<PointPair>();
        }

        /// <summary>
        /// Copies the pairs into this object's own list and clones the matrix, keeping a null
        /// matrix null.
        /// </summary>
        public PointToPointCalib(PointToPointCalib other)
            :this()
        {
            this._pointPairs.Clear();
            foreach (var pair in other.PointPairs)
            {
                this._pointPairs.Add(pair);
            }
            this._homMat2D = other.Transformation == null ? null : other.Transformation.Clone();
            this.Calibrated = other.Calibrated;
        }

        public PointToPointCalib DeepClone()
        {
            return new PointToPointCalib(this);
        }

        /// <summary>
        /// Add, RemoveAt, Remove and Clear all clear Calibrated, so Transform throws and Rms
        /// returns -9999 until Calibrate runs again.
        /// </summary>
        public void Add(PointPair pointPair)
        {
            this.Calibrated = false;
            this._pointPairs.Add(pointPair);
        }

        public void RemoveAt(int index)
        {
            this.Calibrated = false;
            this._pointPairs.RemoveAt(index);
        }

        /// <summary>
        /// PointPair is a struct, so the first pair with equal field values is removed. Calibrated
        /// is cleared even when nothing matched.
        /// </summary>
        public void Remove(PointPair pointPair)
        {
            this.Calibrated = false;
            this._pointPairs.Remove(pointPair);
        }

        public void Clear()
        {
            this.Calibrated = false;
            this._pointPairs.Clear();
        }

        public void Calibrate()
        {
            // Calibrated is cleared first so that a thrown or failed calibration leaves the object
            // uncalibrated.
            this.Calibrated = false;
            // Fewer than three pairs throw, since an affine fit needs at least three non-collinear
            // points.
            if (this.Count < 3)
            {
                throw new Exception("点数至少3个， 现在" + this.Count.ToString());
            }

            HalconDotNet.HTuple rows = new HalconDotNet.HTuple();
            HalconDotNet.HTuple columns = new HalconDotNet.HTuple();
            HalconDotNet.HTuple axisX = new HalconDotNet.HTuple();
            HalconDotNet.HTuple axisY = new HalconDotNet.HTuple();

            // The four tuples are filled in list order, so entry i of each tuple belongs to pair
            // i.
            foreach (var pair in this._pointPairs)
            {
                rows.Append(pair.Row);
                columns.Append(pair.Column);
                axisX.Append(pair.AxisX);
                axisY.Append(pair.AxisY);
            }

            _homMat2D = new HalconDotNet.HHomMat2D();
            _homMat2D.VectorToHomMat2d(rows, columns, axisX, axisY);

            double tx, ty, scaleX, scaleY, angle;

            _homMat2D.HomMat2dToAffinePar(out tx, out ty, out scaleX, out scaleY, out angle);

            this.Calibrated = true;
        }

        public void Transform(double row, double column, out double axis1, out double axis2)
        {
            if (!this.Calibrated)
            {
                throw new Exception("未标定");
            }

            // axis1 is the first output of the mapping and corresponds to AxisX; axis2 corresponds
            // to AxisY.
            axis1 = this._homMat2D.AffineTransPoint2d(row, column, out axis2);
        }

        /// <summary>
        /// Returns -9999 when not calibrated. Otherwise it maps each axis point back to image space
        /// with the inverse transform and returns sqrt(sum of squared errors / count). Example:
        /// errors of 3 and 4 pixels over 2 points give sqrt(25 / 2) = 3.54.
        /// </summary>
        public double Rms
        {
            get
            {
                double result = -9999;

                if (this.Calibrated)
                {
                    double sum = 0;
                    for (int i = 0; i < Count; i++)
                    {
                        double row, column;
                        row = this._homMat2D.HomMat2dInvert().AffineTransPoint2d(this._pointPairs[i].AxisX, this._pointPairs[i].AxisY, out column);

                        double diff = (row - this._pointPairs[i].Row) * (row - this._pointPairs[i].Row) + (column - this._pointPairs[i].Column) * (column - this._pointPairs[i].Column);
                        sum += diff;
                    }
                    result = Math.Sqrt(sum / Count);
                }

                return result;
            }
        }
    }
}
