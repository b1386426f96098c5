// Stand-in for HALCON's 2D homogeneous matrix (HALCON can't be had here).
using System;

namespace HalconDotNet
{
    /// <summary>
    /// Maps (px, py) to (qx, qy) = (a*px + b*py + c, d*px + e*py + f).
    /// </summary>
    public class HHomMat2D : IDisposable
    {
        private double _a = 1, _b, _c, _d, _e = 1, _f;

        /// <summary>
        /// Least-squares affine map from three or more point pairs.
        /// </summary>
        public void VectorToHomMat2d(HTuple px, HTuple py, HTuple qx, HTuple qy)
        {
            CheckCount(px, py, qx, qy, 3);
            Centre(px, py, out double mx, out double my, out double sxx, out double sxy, out double syy);
            double det = sxx * syy - sxy * sxy;
            if (Math.Abs(det) < 1e-12)
            {
                throw new ArgumentException("Points are collinear");
            }
            Solve(px, py, qx, mx, my, sxx, sxy, syy, det, out _a, out _b, out _c);
            Solve(px, py, qy, mx, my, sxx, sxy, syy, det, out _d, out _e, out _f);
        }

        /// <summary>
        /// Least-squares rotation, uniform scale and shift from two or more point pairs.
        /// </summary>
        public void VectorToSimilarity(HTuple px, HTuple py, HTuple qx, HTuple qy)
        {
            int n = CheckCount(px, py, qx, qy, 2);
            Centre(px, py, out double mx, out double my, out double sxx, out _, out double syy);
            Centre(qx, qy, out double nx, out double ny, out _, out _, out _);
            double cos = 0, sin = 0;
            for (int i = 0; i < n; i++)
            {
                cos += (px[i] - mx) * (qx[i] - nx) + (py[i] - my) * (qy[i] - ny);
                sin += (px[i] - mx) * (qy[i] - ny) - (py[i] - my) * (qx[i] - nx);
            }
            if (sxx + syy < 1e-12)
            {
                throw new ArgumentException("Points coincide");
            }
            _a = _e = cos / (sxx + syy);
            _d = sin / (sxx + syy);
            _b = -_d;
            _c = nx - _a * mx - _b * my;
            _f = ny - _d * mx - _e * my;
        }

        /// <summary>
        /// Returns qx.
        /// </summary>
        public double AffineTransPoint2d(double px, double py, out double qy)
        {
            qy = _d * px + _e * py + _f;
            return _a * px + _b * py + _c;
        }

        public HHomMat2D HomMat2dInvert()
        {
            double det = _a * _e - _b * _d;
            if (Math.Abs(det) < 1e-15)
            {
                throw new InvalidOperationException("Matrix is singular");
            }
            var inv = new HHomMat2D { _a = _e / det, _b = -_b / det, _d = -_d / det, _e = _a / det };
            inv._c = -(inv._a * _c + inv._b * _f);
            inv._f = -(inv._d * _c + inv._e * _f);
            return inv;
        }

        public HHomMat2D Clone()
        {
            return (HHomMat2D)MemberwiseClone();
        }

        /// <summary>
        /// Splits the matrix into rotation phi, slant theta (both radians), scales and shift:
        /// [a b; d e] = R(phi) * [sx, sy*tan(theta); 0, sy]. Returns sx.
        /// </summary>
        public double HomMat2dToAffinePar(out double sy, out double phi, out double theta, out double tx, out double ty)
        {
            double sx = Math.Sqrt(_a * _a + _d * _d);
            phi = Math.Atan2(_d, _a);
            double k = _b * Math.Cos(phi) + _e * Math.Sin(phi);
            sy = -_b * Math.Sin(phi) + _e * Math.Cos(phi);
            theta = Math.Atan2(k, sy);
            tx = _c;
            ty = _f;
            return sx;
        }

        public void Dispose()
        {
        }

        private static int CheckCount(HTuple px, HTuple py, HTuple qx, HTuple qy, int min)
        {
            int n = px.Length;
            if (py.Length != n || qx.Length != n || qy.Length != n)
            {
                throw new ArgumentException("Point tuples differ in length");
            }
            if (n < min)
            {
                throw new ArgumentException("At least " + min + " points are needed");
            }
            return n;
        }

        private static void Centre(HTuple x, HTuple y, out double mx, out double my, out double sxx, out double sxy, out double syy)
        {
            mx = my = sxx = sxy = syy = 0;
            for (int i = 0; i < x.Length; i++)
            {
                mx += x[i] / x.Length;
                my += y[i] / x.Length;
            }
            for (int i = 0; i < x.Length; i++)
            {
                sxx += (x[i] - mx) * (x[i] - mx);
                sxy += (x[i] - mx) * (y[i] - my);
                syy += (y[i] - my) * (y[i] - my);
            }
        }

        private static void Solve(HTuple px, HTuple py, HTuple q, double mx, double my, double sxx, double sxy, double syy, double det,
            out double u, out double v, out double w)
        {
            double sxq = 0, syq = 0, mq = 0;
            for (int i = 0; i < q.Length; i++)
            {
                mq += q[i] / q.Length;
            }
            for (int i = 0; i < q.Length; i++)
            {
                sxq += (px[i] - mx) * (q[i] - mq);
                syq += (py[i] - my) * (q[i] - mq);
            }
            u = (sxq * syy - syq * sxy) / det;
            v = (syq * sxx - sxq * sxy) / det;
            w = mq - u * mx - v * my;
        }
    }
}
