/*
 * Computes the stage move that carries a part seen at a photographed pose onto its target pose.
 * The target is the model pose shifted by the vector from the photography position to the
 * placement position. ComputeMotionPos finds the turn to the target angle, rotates the seen point
 * by it about the photography position, and turns the remaining translation, plus the offset, into
 * a stage move. Angles are in degrees.
 */
using System;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 坐标变换类
    /// </summary>
    /// <remarks>
    /// 不支持序列化
    /// <seealso cref="System.Drawing.Point"/>
    /// <seealso cref="System.Drawing.Drawing2D.Matrix"/>
    /// 以上两种为需要的方式
    /// 需要注意的是
    ///        相机拍摄的坐标系方向与运动平台相对移动量方向可能并不是一致的。
    /// </remarks>
    public class CoordinateCalculation
    {
        private Pose2D _photographyPos;
        private Pose2D _placementPos;
        private Pose2D _modelPosition;
        private Pose2D _offset;

        public CoordinateCalculation(Pose2D photographyPos, Pose2D placementPos, Pose2D modelPosition, Pose2D offset)
        {
            _photographyPos = photographyPos;
            _placementPos = placementPos;
            _modelPosition = modelPosition;
            _offset = offset;
        }
        /// <summary>
        /// 计算运动量
        /// </summary>
        /// <param name="fromPos"></param>
        /// <returns></returns>
        public Pose2D ComputeMotionPos(Pose2D fromPos)
        {
            Pose2D pos_To = ComputeToPos();
            // A negative angle is moved into 0–360, e.g. −10 becomes 350.
            double dFrom = fromPos.Rotation < 0 ? fromPos.Rotation + 360 : fromPos.Rotation;
            double dTo = pos_To.Rotation - dFrom;

            #region 
            if (dTo > 360)
            {
                dTo -= 360;
            }
            else if (dTo < -360)
            {
                dTo += 360;
            }
            #endregion
            // Wraps the turn into −180…180 so the shorter way round is taken; e.g. target 10 and
            // seen −10 give 10 − 350 = −340, then +360 = 20.
            if (dTo > 180)
            {
                dTo -= 360;
            }
            if (dTo < -180)
            {
                dTo += 360;
            }
            double dRotatedY;

            double dRotatedX = ComputeRotatedPoint(fromPos, dTo, out dRotatedY);//应当Motion到达的位置

            double sum_x2 = pos_To.X - dRotatedX;
            double sum_y2 = pos_To.Y - dRotatedY;

            // The leftover translation is applied relative to the photography position and moved
            // back by the placement position, and the offset is added to all three values.
            return new Pose2D(
                _photographyPos.X + sum_x2 - _placementPos.X + _offset.X,
                _photographyPos.Y + sum_y2 - _placementPos.Y + _offset.Y,
                dTo + _offset.Rotation);
        }


        /// <summary>
        /// Rotates the point counterclockwise by dAngle about the photography position; e.g. at 90°
        /// a point one unit to its right ends one unit above it.
        /// </summary>
        private double ComputeRotatedPoint(Pose2D fromPos, double dAngle, out double rotatedY)
        {
            double refX = fromPos.X - _photographyPos.X; //划平移矢量．．．
            double refY = fromPos.Y - _photographyPos.Y;

            double dRotatedX = Math.Cos(DegreeToRadian(dAngle)) * refX - Math.Sin(DegreeToRadian(dAngle)) * refY + _photographyPos.X;
            rotatedY = Math.Sin(DegreeToRadian(dAngle)) * refX + Math.Cos(DegreeToRadian(dAngle)) * refY + _photographyPos.Y;

            return dRotatedX;
        }

        /// <summary>
        /// 计算目的产品位置
        /// </summary>
        /// <remarks>
        /// 目的产品位置 = 模板位置 + (放置位置 - 拍照位置)
        /// </remarks>
        /// <returns></returns>
        private Pose2D ComputeToPos()
        {
            double refX = _placementPos.X - _photographyPos.X; //划平移矢量．．．
            double refY = _placementPos.Y - _photographyPos.Y;

            // Only a negative model angle is shifted, into 0–360; X and Y get the
            // placement-minus-photography vector added.
            double angle = (_modelPosition.Rotation < 0 ? _modelPosition.Rotation + 360 : _modelPosition.Rotation);
            return new Pose2D(_modelPosition.X + refX, _modelPosition.Y + refY, angle);

        }

        private static double DegreeToRadian(double dAngle)
        {
            return dAngle * Math.PI / 180;
        }
    }
}
