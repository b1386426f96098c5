/*
 * Calibrates a fixed camera against machine axis positions. Samples (table point, image
 * row/column, angle) come from Add or from StationaryPoints.cal via Load. Calibrate splits them
 * into same-angle samples, which feed a point-to-point fit giving an image-to-axis affine matrix,
 * and same-position samples, whose mapped points are fitted with a circle to get a tool offset.
 * Transform and Verify map image points through that matrix and require Calibrated. A registered
 * nozzle position is kept separately and saved to and read from its own file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HalconDotNet;
using horizon.CleaningMachineLib.Calib;
using horizon.CleaningMachineLib.Helper;


namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 行列系统标定中的单个系统线性转换算法，工位相机。
    /// </summary>

    class StationaryCameraCalib
    {


        /// <summary>
        /// The three lists are parallel: index i in each belongs to one sample, and Add, RemoveAt
        /// and Load change all three together.
        /// </summary>
        private readonly List< PointD> _tablePoints;   //判定用点。常规数据.
        private readonly  List<PointD> _imagePoints;
        private readonly List<double> _angles;
        //判定转换矩阵
        private HHomMat2D _homMat2D = null;

        //定心后输出的圆中心
        private HTuple _fittedRow;
        private HTuple _fittedColumn;
        private HTuple _fittedRadius;
        private HTuple _fittedStartPhi;
        private HTuple _fittedEndPhi;
        private HTuple _pointOrder;

        /// <summary>
        /// Set only from the point-to-point fit result, and cleared by Add and RemoveAt.
        /// </summary>
        public bool Calibrated { get; private set; }

        public double Rms { get; private set; }

        public int Count { get { return _tablePoints.Count; } }
        /// <summary>
        /// Offset from the first same-position sample's axis coordinates to the fitted rotation
        /// center. It stays 0 when there are fewer than three such samples.
        /// </summary>
        public double ToolX { get; private set; }
        public double ToolY { get; private set; }


        public PointD RegisteredNozzlePosition
        {
            get;
            private set;
        }


        public StationaryCameraCalib()
        {
            _tablePoints = new List<PointD>();
            _imagePoints = new List<PointD>();
            _angles = new List<double>();
            Calibrated = false;
            Rms = 0;
            RegisteredNozzlePosition = new PointD(0, 0);

        }

        public void Add(PointD tablePoint, double row, double column,double angle)
        {
            // Any change to the samples invalidates the previous fit until Calibrate runs again.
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

        public PointPair GetPointPair(int idx)
        {
            return new PointPair(_imagePoints[idx].X, _imagePoints[idx].Y, _tablePoints[idx].X, _tablePoints[idx].Y, _angles[idx]);
        }

        public void Calibrate()
        {

            // Needs at least four samples; three or fewer throw.
            if (_tablePoints.Count <= 3) {
                throw new ArgumentOutOfRangeException("标定的点少于3个");
            }
            //两条线性化处理.
            //拍摄中心点，视野中点像素 和 轴中心坐标.
            List<PointPair> pointPairs = new List<PointPair>();
            for (int i = 0; i < _tablePoints.Count; i++) {
                pointPairs.Add(new PointPair(_imagePoints[i].X, _imagePoints[i].Y, _tablePoints[i].X, _tablePoints[i].Y, _angles[i]));
            }
            // The splitter uses the first sample's angle and the last sample's axis position as
            // references. Translation samples must therefore share the first sample's angle, and
            // rotation samples the last sample's position.
            PointPairSplitter splitter = new PointPairSplitter(pointPairs);
            splitter.Split();
            // Must run first, because CalcRotationCenter maps image points through the matrix this
            // produces.
            NPointCalib(splitter.SameAnglePoints);
            CalcRotationCenter(splitter.SameCoordPoints);
        }

        private void NPointCalib(List<PointPair> sameAnglePointPairs)
        {
            PointToPointCalib calib = new PointToPointCalib();
            for(int i = 0; i < sameAnglePointPairs.Count; i++)
            {
                var pointPair = sameAnglePointPairs[i];
                // Axis values are passed Y first, and Transform and Verify read the returned value
                // as Y and the out value as X to match. The angle is fixed at 0 because these
                // samples share one angle.
                calib.Add(new PointPair(pointPair.Row, pointPair.Column, pointPair.AxisY, pointPair.AxisX, 0));
            }
            calib.Calibrate();
            _homMat2D = calib.Transformation;
            Calibrated = calib.Calibrated;
            Rms = calib.Rms;
        }

        private void CalcRotationCenter(List<PointPair> sameCoordPointPairs)
        {
            ToolX = 0;
            ToolY = 0;
            // Fewer than three same-position samples cannot define a circle, so no fit is
            // attempted and the offsets stay 0.
            if (sameCoordPointPairs.Count < 3) {
                return;
            }
            double[] x = new double[sameCoordPointPairs.Count];
            double[] y = new double[sameCoordPointPairs.Count];
            double[] angles = new double[sameCoordPointPairs.Count];
            for (int i = 0; i < sameCoordPointPairs.Count; i++)
            {
                double row, column;
                column = _homMat2D.AffineTransPoint2d(sameCoordPointPairs[i].Row, sameCoordPointPairs[i].Column, out row);
                x[i] = column;
                y[i] = row;
                angles[i] = sameCoordPointPairs[i].Angle;
            }

            // The fitted circle's center is taken as the rotation center.
            FitCircle(x, y);

            double centerRow = _fittedRow;
            double centerColumn = _fittedColumn;
            ToolX = centerColumn - sameCoordPointPairs[0].AxisX;
            ToolY = centerRow - sameCoordPointPairs[0].AxisY;

        }

        private void FitCircle(double[] xs, double[] ys)
        {
            HTuple x = new HTuple();
            HTuple y = new HTuple();
            for(int i = 0; i < xs.Length; i++)
            {
                x.Append(xs[i]);
                y.Append(ys[i]);
            }
            HXLDCont xld = new HXLDCont();
            xld.GenContourPolygonXld(x, y);
            
            // Geometric fit with Tukey weighting. The arguments mean: -1 uses all points, 0
            // closure distance, no end points clipped, 3 robust iterations, clipping factor 2.
            xld.FitCircleContourXld("geotukey", -1, 0, 0, 3, 2, out _fittedRow, out _fittedColumn, out _fittedRadius, out _fittedStartPhi, out _fittedEndPhi, out _pointOrder);

        }


        public void Transform(double row, double column,out PointD gripperPosition)
        {
            if (!Calibrated) {
                throw new Exception("未标定");
            }
            double axisX;
            // The returned value is axis Y and the out value is axis X, matching the order used in
            // NPointCalib.
            double axisY = _homMat2D.AffineTransPoint2d(row, column, out axisX);
            gripperPosition = new PointD(axisX, axisY);
        }


        /// <summary>
        /// 加载标定文件
        /// </summary>
        public void Load()
        {
            //判定标定文件是否存在
            string fileName = Path.Combine(App.CalibFolder, "StationaryPoints.cal");
            // A missing file leaves the current samples unchanged.
            if (!File.Exists(fileName)) {
                return;
            }
            _imagePoints.Clear();
            _tablePoints.Clear();
            _angles.Clear();
            using(StreamReader sr = new StreamReader(fileName)) {
                string readLine;
                while((readLine = sr.ReadLine())!= null) {
                    // Each line holds image X, image Y, table X, table Y and an optional angle,
                    // which defaults to 0. A blank or short line throws when words is indexed.
                    string[] words = readLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    PointD imagePoint = new PointD(Convert.ToDouble(words[0]), Convert.ToDouble(words[1]));
                    PointD tablePoint = new PointD(Convert.ToDouble(words[2]), Convert.ToDouble(words[3]));
                    _imagePoints.Add(imagePoint);
                    _tablePoints.Add(tablePoint);
                    if(words.Length>4) _angles.Add(Convert.ToDouble(words[4]));
                    else _angles.Add(0);
                }
            }
            // Recalibrates immediately from the loaded samples, so a file with three or fewer
            // lines throws.
            Calibrate();
        }

        /// <summary>
        /// 保存标定文件
        /// </summary>
        public void Save()
        {
            if (_tablePoints.Count <= 3) {
                throw new ArgumentOutOfRangeException("标定的点少于3个");
            }
            string fileName = Path.Combine(App.CalibFolder, "StationaryPoints.cal");
            // Declining the overwrite prompt returns without writing anything.
            if (File.Exists(fileName) && MessageBox.Show("已存在标定文件，是否覆盖？", "询问", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) {
                return;
            }

            using(StreamWriter sw = new StreamWriter(fileName, false)) 
            {
                for(int i = 0; i < _tablePoints.Count; i++)
                {
                    // Each value is left-aligned in a 12-character field with three decimals,
                    // which is the layout Load splits on spaces.
                    sw.WriteLine("{0,-12:F3}{1,-12:F3}{2,-12:F3}{3,-12:F3}{4,-12:F3}", _imagePoints[i].X, _imagePoints[i].Y, _tablePoints[i].X, _tablePoints[i].Y, _angles[i]);
                }
            }
        }
        public void SaveRegisterPosition(PointD position)
        {
            // Assigned before the overwrite prompt, so the in-memory position changes even if
            // writing is declined.
            RegisteredNozzlePosition = position;
            string fileName = Path.Combine(App.CalibFolder, "StationaryRegisterPosition.cal");
            if (File.Exists(fileName) && MessageBox.Show("已存在标定文件，是否覆盖？", "询问", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) {
                return;
            }

            using (StreamWriter sw = new StreamWriter(fileName, false)) {
                sw.WriteLine("{0,-12:F3}{1,-12:F3}", position.X, position.Y);
            }
        }

        public void LoadRegisterPosition()
        {
            string fileName = Path.Combine(App.CalibFolder, "StationaryRegisterPosition.cal");
            if (!File.Exists(fileName)) {
                return;
            }
            using (StreamReader sr = new StreamReader(fileName)) {
                string readLine;
                // Each line overwrites the position, so the last line wins.
                while ((readLine = sr.ReadLine()) != null) {
                    string[] words = readLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    RegisteredNozzlePosition = new PointD(Convert.ToDouble(words[0]), Convert.ToDouble(words[1]));
                }
            }
        }

        public void Verify(double row, double col,out double x,out double y)
        {
            if (!Calibrated) {
                throw new Exception("未标定");
            }
            // Same mapping as Transform, returned as two separate values.
            y = _homMat2D.AffineTransPoint2d(row, col, out x);
        }
    }
}
