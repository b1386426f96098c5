// Stand-in for HALCON's contour class (HALCON can't be had here): polylines of (row, column)
// points.
using System;
using System.Collections.Generic;

namespace HalconDotNet
{
    public class HXLDCont : HObject
    {
        public List<(double Row, double Column)[]> Polylines { get; } = new List<(double Row, double Column)[]>();

        public void GenContourPolygonXld(HTuple row, HTuple column)
        {
            var points = new (double Row, double Column)[row.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = (row[i], column[i]);
            }
            Polylines.Clear();
            Polylines.Add(points);
        }

        /// <summary>
        /// Two lines of the given length crossing at (row, column), turned by angle (radians).
        /// </summary>
        public void GenCrossContourXld(double row, double column, double size, double angle)
        {
            Polylines.Clear();
            for (int k = 0; k < 2; k++)
            {
                double a = angle + k * Math.PI / 2, dr = -Math.Sin(a) * size / 2, dc = Math.Cos(a) * size / 2;
                Polylines.Add(new[] { (row - dr, column - dc), (row + dr, column + dc) });
            }
        }

        /// <summary>
        /// Least-squares (algebraic) circle through the contour's points; the algorithm and clipping
        /// parameters are not used. Point order is 1 for counter-clockwise in the image, else -1.
        /// </summary>
        public void FitCircleContourXld(string algorithm, int maxNumPoints, double maxClosureDist, int clippingEndPoints, int iterations,
            double clippingFactor, out HTuple row, out HTuple column, out HTuple radius, out HTuple startPhi, out HTuple endPhi, out HTuple pointOrder)
        {
            // Only the first contour is fitted and each result holds one value, whereas HALCON
            // fits every contour in the object and returns one entry per contour. maxNumPoints,
            // maxClosureDist and iterations are ignored as well.
            var p = Polylines[0];
            if (p.Length < 3)
            {
                throw new ArgumentException("At least 3 points are needed");
            }
            double mx = 0, my = 0;
            foreach (var q in p)
            {
                mx += q.Column / p.Length;
                my += q.Row / p.Length;
            }
            // Solves x*x + y*y + D*x + E*y + F = 0 in the least-squares sense about the centroid.
            var m = new double[3, 3];
            var v = new double[3];
            foreach (var q in p)
            {
                double[] u = { q.Column - mx, q.Row - my, 1 };
                double z = -(u[0] * u[0] + u[1] * u[1]);
                for (int i = 0; i < 3; i++)
                {
                    v[i] += u[i] * z;
                    for (int j = 0; j < 3; j++)
                    {
                        m[i, j] += u[i] * u[j];
                    }
                }
            }
            double[] s = Solve3(m, v);
            double cx = -s[0] / 2, cy = -s[1] / 2;
            column = new HTuple(cx + mx);
            row = new HTuple(cy + my);
            radius = new HTuple(Math.Sqrt(cx * cx + cy * cy - s[2]));
            startPhi = new HTuple(Math.Atan2(-(p[0].Row - my - cy), p[0].Column - mx - cx));
            endPhi = new HTuple(Math.Atan2(-(p[p.Length - 1].Row - my - cy), p[p.Length - 1].Column - mx - cx));
            double area = 0;
            for (int i = 0; i < p.Length; i++)
            {
                var a = p[i];
                var b = p[(i + 1) % p.Length];
                area += a.Column * b.Row - b.Column * a.Row;
            }
            // This gives the numbers 1 and -1, whereas HALCON returns the strings 'positive' and
            // 'negative'.
            pointOrder = new HTuple(area < 0 ? 1 : -1);
        }

        private static double[] Solve3(double[,] m, double[] v)
        {
            double det = Det(m);
            if (Math.Abs(det) < 1e-12)
            {
                throw new ArgumentException("Points are collinear");
            }
            var result = new double[3];
            for (int k = 0; k < 3; k++)
            {
                var mk = (double[,])m.Clone();
                for (int i = 0; i < 3; i++)
                {
                    mk[i, k] = v[i];
                }
                result[k] = Det(mk) / det;
            }
            return result;
        }

        private static double Det(double[,] m)
        {
            return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
        }
    }
}
