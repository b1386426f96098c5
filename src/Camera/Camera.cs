/*
 * Supplies images through the ICamera members by reading files from a folder on disk. Acquire
 * returns the next file in directory order and wraps to the first after the last. StartAcquire
 * runs a background loop that calls Acquire every 50 ms and puts each image into ImageQ, and
 * StopAcquire clears the loop flag and waits for the thread. SendSoftwareTrigger queues one image
 * from a single fixed file, and the size, exposure and SN properties return constant values.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Threading;
using HorizonVisionLib.Basic;
using HalconDotNet;

namespace horizon.CleaningMachineLib.Camera
{
    /// <summary>
    /// 相机类
    /// </summary>
    public partial class Camera:ICamera
    {
        private string Path= "D:\\Workspace\\2020\\ProjectA\\Images\\20210531";
        private ConcurrentQueue<CeImage> _imageQ;
        private readonly string _sn;
        private readonly string _name;
        private TriggerMode _trigMode;
        private bool _disposed;
        private static int _count;
        private Thread _acqThread;              //拍图线程
        /// <summary>
        /// Volatile so the acquisition thread sees StopAcquire clear it at its next loop check.
        /// </summary>
        private volatile bool _threadEnable;    //线程循环开关.
        private AutoResetEvent _imgReady;
        private String _command;
        /// <summary>
        /// Index of the next file to read. It wraps to 0 once it reaches the current file count.
        /// </summary>
        private int _index = 0;
        #region 构建，析构，初始相机

        /// <summary>
        /// 构建Camera
        /// </summary>
        /// <param name="sn">相机SN号</param>
        /// <param name="name">相机名称</param>
        public Camera(string sn,String name)
        {
            _sn = sn;
            _name = name;
            _command = _name;
            _imageQ = new ConcurrentQueue<CeImage>();
            _disposed = false;
            _threadEnable = false;
            _imgReady = new AutoResetEvent(false);
            Init();
        }

        #region 初始化相机，注册回调函数

        /// <summary>
        /// 初始化相机
        /// </summary>
        private void Init()
        {
  
        }

  

        #region Dispose相关

        /// <summary>
        /// / 一次性释放连接占用的资源
        /// </summary>
        public void Dispose()
        {
          
        }

        #endregion

        #endregion
        #endregion

        #region 单次采图功能

        /// <summary>
        /// 从图片文件夹中依次读取一张图片
        /// </summary>
        /// <returns>读取的图片，文件夹不存在时为null</returns>
        public CeImage Acquire()
        {
            if (!System.IO.Directory.Exists(Path)) { return null; }
            // The folder is listed again on every call, so added or removed files take effect
            // immediately. With an empty folder the index resets to 0 and files[0] throws. With 3
            // files and _index at 3, it wraps, reads files[0] and leaves _index at 1.
            var files = System.IO.Directory.GetFiles(Path);
            if (_index >= files.Length)
            { _index = 0; }
            HImage img = new HImage(files[_index++]);
            return new CeImage(img,0, "T11", "T1");
        }

        #endregion

        #region 连续采图功能

        /// <summary>
        /// 开始连续采图：线程依次读取图片放入 ImageQ
        /// </summary>
        public void StartAcquire()
        {
            // A second call while the loop is running returns without starting another thread.
            if (_threadEnable) { return; }
            _threadEnable = true;
            _acqThread = new Thread(() =>
            {
                while (_threadEnable)
                {
                    CeImage img = Acquire();
                    if (img != null) { _imageQ.Enqueue(img); }
                    // Pauses 50 ms between reads, so the queue grows by at most one image per 50
                    // ms plus load time. A null from a missing folder is skipped and the loop
                    // keeps polling.
                    Thread.Sleep(50);
                }
            });
            // Background so the thread does not keep the process alive if StopAcquire is never
            // called.
            _acqThread.IsBackground = true;
            _acqThread.Start();
        }

        public void StopAcquire()
        {
            _threadEnable = false;
            // Join blocks until the loop sees the flag, which can take up to one sleep plus one
            // read. The null check covers StopAcquire being called before any StartAcquire.
            _acqThread?.Join();
        }

        #endregion

        #region 参数设置功能

        /// <summary>
        /// 设置触发模式
        /// </summary>
        /// <param name="trigMode">触发模式</param>
        public void SetTriggerMode(TriggerMode trigMode)
        {
        }

        /// <summary>
        /// 通过软件设置曝光时间
        /// </summary>
        /// <param name="ms">曝光时间</param>
        public void SetExposure(double ms)
        {

        }

        /// <summary>
        /// 镜像 
        /// </summary>
        /// <param name="mirror">左右镜像</param>
        public void SetMirrorX(int mirror)
        {

        }

        public void SetMirrorY(int mirror)
        {
        }

        #endregion

        #region 软件触发功能(通过Message)
        public void SendSoftwareTrigger(string command)
        {

            // Each call queues a freshly loaded image from this file; the command text is not
            // used.
            string path = @"D:\WorkPlace\2019\ProjectB\SourceCode\Images\Position1.bmp";
            HImage img = new HImage(path);
            _imageQ.Enqueue(new CeImage(img, 0, "T11", "T1"));
        }
        #endregion
        #region 属性
        /// <summary>
        /// /待处理照片队列,每个线程都经手一幅图总有完事的一天，
        /// </summary>
        public ConcurrentQueue<CeImage> ImageQ {
            get
            {
                return _imageQ;
            }
        }

        public double Exposure {
            get
            {
                return 20;
            }
        }
        /// <summary>
        /// SN
        /// </summary>
        public string SN { get { return "22126594"; } }

        public string Name {
            get { return _name; }
        }

        public int ImageHeight { get {
                return 2048;
            } }

        public int ImageWidth { get {
                return 3072;
            } }

      
        #endregion
    }
}
