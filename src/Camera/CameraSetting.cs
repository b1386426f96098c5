namespace horizon.CleaningMachineLib.Camera
{
    /// <summary>
    /// 相机设定参数
    /// </summary>
    public struct CameraSetting
    {
        //曝光时间
        private double _exposure;

        //SN序列号，型号
        private string _sn;
        private string _no;

        //触发模式
        private TriggerMode _triggerMode;

        //左右镜像
        private int _mirrorX;

        //上下镜像
        private int _mirrorY;

        /// <summary>
        /// 曝光时间
        /// </summary>
        public double ExposureTime { get { return _exposure; } }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Sn { get { return _sn; } }

        public string No { get { return _no; } }

        /// <summary>
        /// 触发模式.
        /// </summary>
        public TriggerMode TriggerMode { get { return _triggerMode; } }

        /// <summary>
        /// 左右镜像
        /// </summary>
        public int MirrorX { get { return _mirrorX; } }

        /// <summary>
        /// 上下镜像
        /// </summary>
        public int MirrorY { get { return _mirrorY; } }

        /// <summary>
        /// 浅拷贝.
        /// </summary>
        /// <param name="camSetting">被拷贝的相机参数</param>
        public CameraSetting(CameraSetting camSetting) : this(camSetting.ExposureTime,
            camSetting.Sn,
            camSetting.No,
            camSetting.TriggerMode,
            camSetting.MirrorX,
            camSetting.MirrorY)
        {

        }

        /// <summary>
        /// 构建相机参数
        /// </summary>
        /// <param name="exposure">曝光</param>
        /// <param name="sn">相机SN号</param>
        /// <param name="no">给它编号</param>
        /// <param name="triggerMode">触发模式</param>
        /// <param name="mirrorX">左右镜像</param>
        /// <param name="mirrorY">上下镜像</param>
        public CameraSetting(double exposure, string sn, string no, TriggerMode triggerMode, int mirrorX, int mirrorY)
        {
            _exposure = exposure;
            _sn = sn;
            // No is the camera number used for lookup and ordering and must be one character
            // followed by a number, e.g. "C1".
            _no = no;
            _triggerMode = triggerMode;
            _mirrorX = mirrorX;
            _mirrorY = mirrorY;
        }
    }
}
