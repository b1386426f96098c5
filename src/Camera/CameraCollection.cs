/*
 * Holds the program's cameras in one shared instance. Init reads Camera elements from Cameras.xml
 * beside the executing assembly into settings, sorts them by number and checks the numbering. It
 * then creates one camera per setting from a type named in the app settings and applies the
 * exposure, trigger and mirror values. Cameras are looked up by Name or by index, and settings by
 * No or by index. Dispose disposes each camera once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using horizon.CleaningMachineLib.Helper;


namespace horizon.CleaningMachineLib.Camera
{
    /// <summary>
    /// 相机群
    /// </summary>
    public class CameraCollection : IDisposable
    {
        /// <summary>
        /// The constructor is private, so every caller shares this single instance.
        /// </summary>
        public static readonly CameraCollection Instance = new CameraCollection();

        private bool _disposed;

        /// <summary>
        /// 相机群
        /// </summary>
        private List<ICamera> _cameras;

        /// <summary>
        /// 相机参数设置
        /// </summary>
        private List<CameraSetting> _cameraSettings;
        #region 构造、析构、Init

        /// <summary>
        /// 构造
        /// </summary>
        private CameraCollection()
        {
            _cameras = new List<ICamera>();
            _cameraSettings = new List<CameraSetting>();
            _disposed = false;
        }

        public int Count
        {
            get { return _cameras.Count; }
        }

        /// <summary>
        /// 名称属性，提供对相机的访问方式
        /// </summary>
        /// <param name="no">相机编号</param>
        /// <returns>对应的相机，不存在时为null</returns>
        public ICamera this[string no]
        {
            get
            {
                // Matches on the camera's Name, which InitCameras supplies as the setting's No
                // (the second constructor argument). Returns null when no camera matches.
                return _cameras.FirstOrDefault(cam => cam.Name == no);
            }
        }

        public ICamera this[int index]
        {
            // Index follows the sorted settings order, because cameras are created in that order.
            // An out-of-range index throws.
            get { return _cameras[index]; }
        }

        /// <summary>
        /// 初始化 相机
        /// </summary>
        public void Init()
        {
            // Order matters: cameras are built from the settings that LoadXml fills.
            // _cameraSettings is cleared on reload but _cameras is not, so a second Init appends
            // another set of cameras.
            LoadXml();
            InitCameras();
        }

        #endregion

        #region xml相关：加载、初始

        /// <summary>
        /// 加载参数文件,并排序
        /// </summary>
        private void LoadXml()
        {
            //1.找打cameras文件，并排序.
            string filePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Cameras.xml");
            if (!File.Exists(filePath)) { throw new FileNotFoundException(filePath); }

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(filePath);
            XmlNodeList xmlNodes = xDoc.GetElementsByTagName("Camera");
            if (xmlNodes.Count == 0)
                throw new Exception("Camera count NOT match.");

            _cameraSettings.Clear();
            // 顺序添加，应该下面使用ADD资源管理器可能需要时间排序.
            for (int i = 0; i < xmlNodes.Count; i += 1)
            {
                // No, Exposure and SN are required; if one is missing, Attributes[...] is null and
                // reading .Value throws. TriggerMode, MirrorX and MirrorY are optional and default
                // to Software, 0 and 0.
                String camNo = xmlNodes[i].Attributes["No"].Value;
                double exposure = Convert.ToDouble(xmlNodes[i].Attributes["Exposure"].Value);
                string sn = xmlNodes[i].Attributes["SN"].Value;
                TriggerMode triggerMode = TriggerMode.Software;
                if (xmlNodes[i].Attributes["TriggerMode"] != null)
                {
                    // Enum.Parse is case-sensitive here and throws on a name that is not a
                    // TriggerMode member.
                    triggerMode = (TriggerMode)Enum.Parse(typeof(TriggerMode), xmlNodes[i].Attributes["TriggerMode"].Value);

                }

                int mirrorX = 0, mirrorY = 0;
                if(xmlNodes[i].Attributes["MirrorX"] != null)
                {
                    mirrorX = Convert.ToInt32(xmlNodes[i].Attributes["MirrorX"].Value);
                }
                if(xmlNodes[i].Attributes["MirrorY"] != null)
                {
                    mirrorY = Convert.ToInt32(xmlNodes[i].Attributes["MirrorY"].Value);
                }
                CameraSetting cameraSetting = new CameraSetting(exposure, sn, camNo, triggerMode, mirrorX, mirrorY);
                _cameraSettings.Add(cameraSetting);
            }
     

            // Sorts by No, shorter first and then as a string, so "T10" follows "T9"; nulls come
            // first and then fail in the sequence check below.
            _cameraSettings.Sort((cam1, cam2) => cam1.No == null && cam2.No == null ? 0 : cam1.No == null ? -1 : cam2.No == null ? 1 : cam1.No.Length != cam2.No.Length ? cam1.No.Length - cam2.No.Length : cam1.No.CompareTo(cam2.No));
            int sequence = 1;
            foreach (CameraSetting cameraSetting in _cameraSettings)
            {
                // After sorting, numbers must run 1, 2, 3… after one leading character, without
                // gaps or duplicates.
                if (Convert.ToInt32(cameraSetting.No.Substring(1, cameraSetting.No.Length - 1)) != (sequence)) { throw new Exception("相机设定序号不对"); }
                sequence++;
            }
        }

        /// <summary>
        /// 初始化硬件.
        /// // 根据程序设置使用对应的相机来初始化.
        /// </summary>
        private void InitCameras()
        {
            //不管 Num序号，排列初始化.
            foreach (var cameraSetting in _cameraSettings)
            {
                //得到相机type，先通过硬件programerset初始化软件相机，使用其他软件相机赋值.
                string typeName = Util.GetAppSettings("Camera");

                // The app setting must name a type that Type.GetType can resolve; otherwise it
                // returns null and CreateInstance throws. The type needs a public constructor
                // taking two strings (sn, no) and must implement ICamera.
                Type t = System.Type.GetType(typeName);
                ICamera cam = (ICamera)Activator.CreateInstance(t, cameraSetting.Sn, cameraSetting.No);
                // Settings are applied right after construction, before the camera joins the list.
                cam.SetExposure(cameraSetting.ExposureTime);
                cam.SetTriggerMode(cameraSetting.TriggerMode);
                cam.SetMirrorX(cameraSetting.MirrorX);
                cam.SetMirrorY(cameraSetting.MirrorY);
                _cameras.Add(cam);
            }
        }

        #endregion

        #region 参数设置,相机相关
        /// <summary>
        /// 根据名称获得相机设置参数,只读模式.
        /// </summary>
        /// <param name="no">相机编号</param>
        /// <returns>对应的相机设置参数</returns>
        public CameraSetting GetCameraSetting(String no)
        {
            // CameraSetting is a struct, so a number with no match yields a default value with
            // null fields rather than null.
            return _cameraSettings.FirstOrDefault(t => t.No == no);
        }

        public CameraSetting GetCameraSetting(int index)
        {
            return _cameraSettings[index];
        }

        #endregion

        #region Dispose相关
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // The flag stops repeated Dispose calls from disposing the cameras more than once.
            if (!_disposed)
            {
                foreach (ICamera cam in _cameras)
                    cam.Dispose();

                _disposed = true;
            }
        }

        ~CameraCollection()
        {
            Dispose(false);
        }
        #endregion
    }

}
