using System;
using System.Collections.Concurrent;
using HorizonVisionLib.Basic;

namespace horizon.CleaningMachineLib.Camera
{
    /// <summary>
    /// 相机接口：CameraCollection 按 "Camera" 设置创建的相机都实现它。
    /// </summary>
    public interface ICamera : IDisposable
    {
        /// <summary>
        /// 相机编号，如 "T1"
        /// </summary>
        string Name { get; }

        int ImageWidth { get; }

        int ImageHeight { get; }

        /// <summary>
        /// 曝光时间(ms)
        /// </summary>
        double Exposure { get; }

        /// <summary>
        /// 连续采集时的图像队列
        /// </summary>
        ConcurrentQueue<CeImage> ImageQ { get; }

        void SetExposure(double ms);

        void SetTriggerMode(TriggerMode trigMode);

        void SetMirrorX(int mirror);

        void SetMirrorY(int mirror);

        /// <summary>
        /// 开始连续采集，图像进入 ImageQ
        /// </summary>
        void StartAcquire();

        void StopAcquire();

        /// <summary>
        /// 单次采图，失败时为 null
        /// </summary>
        CeImage Acquire();
    }
}
