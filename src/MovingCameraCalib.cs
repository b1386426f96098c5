/*
 * Calibrates a camera that moves with the table from pairs of table positions and image points,
 * then converts image points into gripper positions. Calibrate mirrors every table point through
 * the first one, fits an image-to-table affine map with PointToPointCalib, and stores its RMS and
 * the field-of-view centre. The later conversions all measure offsets from the first table point.
 * Save and Load persist the points to points.cal in App.CalibFolder, and Load recalibrates at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HO = HalconDotNet.HOperatorSet;
using DI = System.Drawing.Imaging;
using HalconDotNet;
using System.Windows.Forms;

namespace horizon.CleaningMachineLib
{
    class MovingCameraCalib
    {
        /// <summary>
        /// The three lists share indexes: entry i of each belongs to the same sample. Add, RemoveAt
        /// and Clear change all three together and reset Calibrated and Rms.
        /// </summary>
        private readonly List<PointD> _tablePoints;
        private readonly List<PointD> _imagePoints;
        private readonly List<double> _angles;

        // 匹配点， 配方点
        private PointD _matchPoint;
        private PointD _fovCenter;

        private HalconDotNet.HHomMat2D _homMat2D;

        public bool Calibrated { get; private set; }
        public double Rms { get; private set; }
        public PointD MatchPoint { get { return _matchPoint; } }
        public int Count { get { return _tablePoints.Count; } }

        public MovingCameraCalib()
        {
            _tablePoints = new List<PointD>();
            _imagePoints = new List<PointD>();
            _angles = new List<double>();
            Calibrated = false;
            Rms = 0;
        }

        public void SetMatchPoint(PointD coordinate)
        {
            _matchPoint = coordinate;
        }

        public void Add(PointD tablePoint, double row, double column, double angle)
        {
            Calibrated = false;
            Rms = 0;
            _tablePoints.Add(tablePoint);
            _imagePoints.Add(new PointD(row, column));
            _angles.Add(angle);
        }

        public void RemoveAt(int index)
        {
            Calibrated = false;
            Rms = 0;
            _tablePoints.RemoveAt(index);
            _imagePoints.RemoveAt(index);
            _angles.RemoveAt(index);
        }

        public void Clear()
        {
            Calibrated = false;
            Rms = 0;
            _tablePoints.Clear();
            _imagePoints.Clear();
            _angles.Clear();
            _matchPoint = new PointD();
        }

        public PointPair GetPointPair(int idx)
        {
            return new PointPair(_imagePoints[idx].X, _imagePoints[idx].Y, _tablePoints[idx].X, _tablePoints[idx].Y, _angles[idx]);
        }

        public void Calibrate()
        {
            // Three or fewer points throw, so at least four are needed here, even though
            // PointToPointCalib accepts three.
            if (_tablePoints.Count <= 3)
            {
                throw new ArgumentOutOfRangeException("标定的点少于3个");
            }

            List<PointD> modifiedPoints = new List<PointD>();

            ModifyTableCoordinate(modifiedPoints);

            PointToPointCalib calib = new PointToPointCalib();
            for (int i = 0; i < modifiedPoints.Count; i++)
            {
                // The mirrored Y goes into the X slot and X into the Y slot, so the first output
                // of AffineTransPoint2d in Transform and Verify is a Y value.
                PointPair pp = new PointPair(_imagePoints[i].X, _imagePoints[i].Y, modifiedPoints[i].Y, modifiedPoints[i].X, 0);
                calib.Add(pp);
            }
            calib.Calibrate();

            this._homMat2D = calib.Transformation;
            this.Calibrated = calib.Calibrated;
            this.Rms = calib.Rms;

            SetImageCenter();
        }

        /// <summary>
        /// Reflects each table point through the first: new = 2*P0 - P. With P0 (10, 5) and P (12,
        /// 4), the result is (8, 6); the first point maps to itself.
        /// </summary>
        private void ModifyTableCoordinate(List<PointD> modifiedPoints)
        {
            foreach (var pt in _tablePoints)
            {
                PointD distance = new PointD(_tablePoints[0].X - pt.X, _tablePoints[0].Y - pt.Y);
                PointD newPt = new PointD(_tablePoints[0].X + distance.X, _tablePoints[0].Y + distance.Y);

                modifiedPoints.Add(newPt);
            }
        }

        /// <summary>
        /// Does nothing when uncalibrated, leaving _fovCenter unchanged. Otherwise _fovCenter
        /// becomes the gripper position for the given image point, using the first table point as
        /// the current position.
        /// </summary>
        public void SetImageCenter(double row = 1024, double column = 1536)
        {
            if (this.Calibrated)
            {
                Transform(row, column, _tablePoints[0], out _fovCenter);
            }
        }

        public void Transform(double row, double column, PointD currentPosition, out PointD gripperPosition)
        {
            if (!Calibrated)
            {
                throw new Exception("未标定");
            }

            double y, x;
            y = this._homMat2D.AffineTransPoint2d(row, column, out x);

            // Gripper = mapped point + (current - P0) + (match - P0). For example, mapped (1, 2),
            // P0 (10, 10), current (12, 10) and match (10, 13) give (3, 5).
            double xMatchDist = this._matchPoint.X - this._tablePoints[0].X;  // 中论中心点
            double yMatchDist = this._matchPoint.Y - this._tablePoints[0].Y;

            double xCurrentDist = currentPosition.X - this._tablePoints[0].X;  // 当前吸嘴位置距离到绝对中心点
            double yCurrentDist = currentPosition.Y - this._tablePoints[0].Y;

            gripperPosition = new PointD(x + xCurrentDist + xMatchDist, y + yCurrentDist + yMatchDist);
        }

        /// <summary>
        /// Subtracts the offset of the field-of-view centre from the first table point. There is no
        /// calibration check, so until SetImageCenter has set _fovCenter it is (0, 0).
        /// </summary>
        public void GetPhotographyPosition(PointD currentGripperPosition, out PointD photographyPosition)
        {
            double x = this._fovCenter.X - _tablePoints[0].X;
            double y = this._fovCenter.Y - _tablePoints[0].Y;
            photographyPosition = new PointD(currentGripperPosition.X - x, currentGripperPosition.Y - y);
        }

        public void GetTool(out double x, out double y)
        {
            if (Calibrated)
            {
                // This offset has the opposite sign to the one GetPhotographyPosition subtracts.
                x = _tablePoints[0].X - _fovCenter.X;
                y = _tablePoints[0].Y - _fovCenter.Y;
            }
            else
            {
                x = 0;
                y = 0;
                throw new Exception("NOT calibrate");
            }
        }

        public void Save()
        {
            if (_tablePoints.Count <= 3)
            {
                throw new ArgumentOutOfRangeException("标定的点少于3个");
            }

            string fileName = System.IO.Path.Combine(App.CalibFolder, "points.cal");
            // An existing file is replaced only when the user confirms with OK; cancelling returns
            // without writing anything.
            if (System.IO.File.Exists(fileName) && System.Windows.Forms.MessageBox.Show("已存在标定文件，是否覆盖？", "询问", MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            using (var sw = new System.IO.StreamWriter(fileName, false))
            {
                // Line one holds the match point. Each following line holds image X, image Y,
                // table X, table Y and angle, each left-aligned in 12 characters with three
                // decimals, and Load splits these back on spaces.
                sw.WriteLine("{0,-12:F3}{1,-12:F3}", _matchPoint.X, _matchPoint.Y);
                for (int i = 0; i < _tablePoints.Count; i++)
                {
                    sw.WriteLine("{0,-12:F3}{1,-12:F3}{2,-12:F3}{3,-12:F3}{4,-12:F3}", _imagePoints[i].X, _imagePoints[i].Y, _tablePoints[i].X, _tablePoints[i].Y, _angles[i]);
                }
            }
        }

        public void Load()
        {
            // Clear runs first, so previous points and the match point are dropped even when the
            // file is missing, which leaves the object uncalibrated.
            Clear();
            string fileName = System.IO.Path.Combine(App.CalibFolder, "points.cal");
            if (!System.IO.File.Exists(fileName))
            {
                return;
            }

            using (var sr = new System.IO.StreamReader(fileName))
            {
                string l;
                while ((l = sr.ReadLine()) != null)
                {
                    string[] s = l.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Two tokens mark the match-point line. Four tokens give a pair with angle 0,
                    // and an empty line has no tokens and throws at s[0].
                    if (s.Length == 2)
                    {
                        _matchPoint = new PointD(Convert.ToDouble(s[0]), Convert.ToDouble(s[1]));
                    }
                    else
                    {
                        PointD p1 = new PointD(Convert.ToDouble(s[0]), Convert.ToDouble(s[1]));
                        PointD p2 = new PointD(Convert.ToDouble(s[2]), Convert.ToDouble(s[3]));
                        _imagePoints.Add(p1);
                        _tablePoints.Add(p2);
                        if (s.Length > 4)
                        {
                            _angles.Add(Convert.ToDouble(s[4]));
                        }
                        else
                        {
                            _angles.Add(0);
                        }
                    }
                }
            }
            // Calibrate throws here when the file held three or fewer points.
            Calibrate();
        }

        public void Verify(double row, double col, out double x, out double y)
        {
            if (!Calibrated)
            {
                throw new Exception("未标定");
            }

            // Returns the raw affine mapping without the current-position or match-point offsets,
            // still in the mirrored frame.
            y = this._homMat2D.AffineTransPoint2d(row, col, out x);
        }
    }
}
