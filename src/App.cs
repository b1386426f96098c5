/*
 * Holds application-wide calibration state, derived folder paths and the current product project.
 * Init loads the moving-camera calibration, centers it on camera "T1"'s image and publishes it
 * through SetMovingCameraCalib. It then loads the stationary calibration with its register
 * position, and fills the two calibration tool groups from their job files. All paths derive from
 * the executable folder. LoadProject replaces CurrentProject only when a file loads.
 */
using Horizon.Log;
using horizon.CleaningMachineLib.Camera;
using System.IO;
using HorizonVisionLib.Tools;

namespace horizon.CleaningMachineLib
{
    internal class App
    {

        /// <summary>
        /// 当前工程
        /// </summary>
        public Project CurrentProject { get; set; }

        /// <summary>
        /// 产品程方案存储路径
        /// </summary>
        public static string ProductFolder
        {
            get
            {
                return Path.Combine(MyEnvironment.ExePath, "Products");
            }
        }

        /// <summary>
        /// 校正文件夹
        /// </summary>
        public static string CalibFolder
        {
            get
            {
                return Path.Combine(MyEnvironment.ExePath, "Calibrations");
            }
        }

        /// <summary>
        /// 移动相机
        /// </summary>
        public static MovingCameraCalib MovingCameraCalib { get; set; }

        /// <summary>
        /// 固定相机
        /// </summary>
        public static StationaryCameraCalib StationaryCameraCalib { get; set; }

        /// <summary>
        /// Loaded calibration that SetMovingCameraCalib publishes through the public
        /// MovingCameraCalib property.
        /// </summary>
        private static MovingCameraCalib movingCameraCalibForP16;


        /// <summary>
        /// 移动相机标定的视觉工程文件
        /// </summary>
        public static string MovingCameraCalibVisionJobFile
        {
            get
            {
                // Resolves to ExePath\Calibrations\VisionJob\MovingCam.job; the stationary job
                // file sits in the same VisionJob folder.
                return Path.Combine(CalibFolder, "VisionJob", "MovingCam.job");
            }
        }

        /// <summary>
        /// 固定相机标定的视觉工程文件
        /// </summary>
        public static string StationaryCameraCalibVisionJobFile
        {
            get
            {
                return Path.Combine(CalibFolder, "VisionJob", "StationaryCam.job");
            }
        }

        public static ToolGroup MovingCamCalJob { get; set; }
        public static ToolGroup StationaryCamCalJob { get; set; }

        /// <summary>
        /// 吸嘴自动标定偏离坐标X
        /// </summary>
        public static double NozzleStandardOffsetX { get; set; }

        /// <summary>
        /// 吸嘴自动标定偏离坐标Y
        /// </summary>
        public static double NozzleStandardOffsetY { get; set; }

        /// <summary>
        /// Mark点中心坐标X
        /// </summary>
        public static double MarkOffsetX { get; set; }

        /// <summary>
        /// Mark点中心坐标Y
        /// </summary>
        public static double MarkOffsetY { get; set; }

        public void Init()
        {
            InitCalibData();
            // Runs after calibration loading, so any project loaded before Init is dropped and
            // LoadProject must be called again.
            CurrentProject = null;
        }

        private void InitCalibData()
        {
            SimpleLog.Info("加载相机标定文件...", true);
            movingCameraCalibForP16 = new MovingCameraCalib();
            movingCameraCalibForP16.Load();
            // Needs a camera registered as "T1"; height comes first, so a 2592x1944 image gives a
            // center of (972, 1296).
            movingCameraCalibForP16.SetImageCenter(CameraCollection.Instance["T1"].ImageHeight / 2.0, CameraCollection.Instance["T1"].ImageWidth / 2.0);
            // Must follow Load and SetImageCenter so the published calibration already holds the
            // loaded data and center.
            SetMovingCameraCalib();
            StationaryCameraCalib = new StationaryCameraCalib();
            StationaryCameraCalib.Load();
            StationaryCameraCalib.LoadRegisterPosition();
            MovingCamCalJob = new ToolGroup("MovingCal");
            StationaryCamCalJob = new ToolGroup("StationaryCal");
            // Both job files share this folder, so creating it once covers both.
            string folder = Path.GetDirectoryName(MovingCameraCalibVisionJobFile);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // A missing job file leaves the tool group as freshly constructed, with nothing
            // loaded.
            if (File.Exists(MovingCameraCalibVisionJobFile))
            {
                MovingCamCalJob.LoadFromFile(MovingCameraCalibVisionJobFile);
            }
            if (File.Exists(StationaryCameraCalibVisionJobFile))
            {
                StationaryCamCalJob.LoadFromFile(StationaryCameraCalibVisionJobFile);
            }
        }



        /// <summary>
        /// 设置移动相机校准文件
        /// </summary>
        public static void SetMovingCameraCalib()
        {
            MovingCameraCalib = movingCameraCalibForP16;
        }
        /// <summary>
        /// 加载产品程序
        /// </summary>
        public void LoadProject(string filename)
        {
            // A missing file throws FileNotFoundException with the path as its message, and
            // CurrentProject stays as it was.
            if (File.Exists(filename))
            {
                // The file loads into a new Project first, so if LoadFromFile throws,
                // CurrentProject keeps its previous value.
                Project project = new Project();
                project.LoadFromFile(filename);
                CurrentProject = project;

                string str = "加载 " + CurrentProject.Name + " 成功";
                SimpleLog.Info(str, true);


            }
            else
                throw new FileNotFoundException(filename);
        }
    }
}
