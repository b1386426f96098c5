using horizon.CleaningMachineLib.Camera;
using Horizon.Log;
using HorizonVisionLib.Basic;
using halcon = HalconDotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 清洗机视觉功能接口。
    /// 现阶段，固定的名称 T1，类型1，T1型相机，用于环境和移动相机
    /// 现阶段，固定的名称 T2，类型2，T2型相机，用于固定相机。
    /// </summary>
    public static class CleaningVisionFunctions
    {
        internal static App _App;
        private static IMainDisplay _mainDisplay;

        public static void Init()
        {
#if !DEBUG
            horizon.Base.Security.SecurityChecker.Do();
#endif
            InitializeHalconEnvironment();

            MyEnvironment.Initialize();
            _App = new App();
            _App.Init();
        }

        public static void LoadProject(string name)
        {
            if (!App.MovingCameraCalib.Calibrated)
            {
                throw new Exception("NOT calibrated");
            }
            _App.LoadProject(Path.Combine(App.ProductFolder, name, name + ".hvs"));
        }

#if true
        public static void SetMovingCameraMatchPoint(double x, double y)
        {
            if (!App.MovingCameraCalib.Calibrated)
            {
                throw new Exception("NOT calibrated");
            }
            App.MovingCameraCalib.SetMatchPoint(new PointD(x, y));
        }
#endif
        public static void SetMainForm(IMainDisplay display)
        {
            _mainDisplay = display;
        }

        private static void InitializeHalconEnvironment()
        {
            halcon.HSystem.SetSystem("clip_region", "false");
        }

        [Obsolete]
        private static void Start()
        {
            for (int ix = 0; ix < MyEnvironment.Cameras.Count; ix++)
            {
                MyEnvironment.Cameras[ix].StartAcquire();
            }
        }

        [Obsolete]
        private static void Stop()
        {
            for (int ix = 0; ix < MyEnvironment.Cameras.Count; ix++)
            {
                MyEnvironment.Cameras[ix].StopAcquire();
            }
        }

        public static void Finalizing()
        {
            MyEnvironment.Finalizing();
        }

        /// <summary>
        /// 载具二维码文字读取。
        /// 固定名称 T1 相机，只有一个作业，识别载具二维码。
        /// </summary>
        /// <param name="code">读取的文字。</param>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        public static void ReadCarrierDataCode(out string code, string imageFile = null, bool showGraphics = true)
        {
            code = string.Empty;
			string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }

            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.CarrierDataCode]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.CarrierDataCode] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);

            CeImage image = Acquire(cameraName);

            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }

            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            if (job.TestResult.TotalResult)
            {
                code = (string)job.TestResult.Data[0];
            }
            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }
        }

        private static CeImage Acquire(string cameraName)
        {
            CeImage image = null;
            for (int retry = 0; retry < 3; retry++)
            {
                image = CameraCollection.Instance[cameraName].Acquire();
                if (image != null)
                {
                    break;
                }
            }
            return image;
        }

        /// <summary>
        /// 读取载具二维码孔的有无。
        /// </summary>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果读取成功，则为TRUE；如果不成功，则为FALSE</returns>
        public static bool? ReadCarrierDataCodeHole(string imageFile = null, bool showGraphics = true)
        {
            bool? result = null;
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.CarrierDataCodeHole]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.CarrierDataCodeHole] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);

            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }

            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            result = job.TestResult.ItemFlags[0];
            if (!job.TestResult.TotalResult)
            {
                if (job.TestResult.Exception != null)
                {
                    result = null;
                }
            }
            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }
            return result;
        }

        /// <summary>
        /// 读取清洗载具类型。
        /// </summary>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果读取成功，则为TRUE；如果不成功，则为FALSE</returns>
        public static bool? ReadCleaningCarrierType(string imageFile = null, bool showGraphics = true)
        {
            bool? result = null;
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.CleaningCarrierType]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.CleaningCarrierType] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            result = job.TestResult.ItemFlags[0];
            if (!job.TestResult.TotalResult)
            {
                if (job.TestResult.Exception != null)
                {
                    result = null;
                }
            }
            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }
            return result;
        }

        /// <summary>
        /// 读取上料载具的喷嘴状态和喷嘴二维码。
        /// 固定名称 T1 相机。
        /// 1）　上料载具料有无，并获取喷嘴位置。
        /// 2）　如果有喷嘴，读取喷嘴二维码。
        /// </summary>
        /// <param name="currentPosition">Current position of moving camera.</param>
        /// <param name="x">The target position when a nozzle is present.</param>
        /// <param name="y">The target position when a nozzle is present.</param>
        /// <param name="valid">The target position is valid.</param>
        /// <param name="code1">Data code of nozzle data code result.[0]</param>
        /// <param name="code2">Data code of nozzle data code result.[1]</param>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果有喷嘴，则为true，否则为false</returns>
        public static bool SupplyCarrierNozzleStatusAndNozzleDataCode(PointD currentPosition, out double x, out double y, out bool valid, out string code1, out string code2,
            string imageFile = null, bool showGraphics = true)
        {
            bool result = true;
            code1 = string.Empty;
            code2 = string.Empty;
            x = 0;
            y = 0;
            valid = false;
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.SupplyCarrierNozzle]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.SupplyCarrierNozzle] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            //上料台是否有吸嘴
            result = job.TestResult.ItemFlags[0];
            double mX, mY;
            PointD point;
            if (job.TestResult.Data.Count >= 3)
            {
                mX = (double)job.TestResult.Data[1];
                mY = (double)job.TestResult.Data[2];

                if (App.MovingCameraCalib.Calibrated)
                {
                    App.MovingCameraCalib.Transform(mX, mY, currentPosition, out point);
                    x = point.X + App.MarkOffsetX + App.NozzleStandardOffsetX;
                    y = point.Y + App.MarkOffsetY + App.NozzleStandardOffsetY;
                }
                else
                {
                    x = mY;
                    y = mX;
                }
                valid = true;
            }

            //如果有吸嘴，获取序列号代码
            if (result)
            {
                if (!String.IsNullOrEmpty(imageFile))
                {
                    image.Image.WriteImage("jpeg", 0, imageFile);
                }

                job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.NozzleDataCode]];
                if (job == null)
                {
                    throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.NozzleDataCode] + "为空");
                }
                CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
                image = Acquire(cameraName);


                if (image == null)
                {
                    throw new NullReferenceException("取像失败");
                }
                job.InputImage = image;
                job.Run();
                if (job.TestResult.TotalResult)
                {
                    code1 = (string)job.TestResult.Data[0];
                    code2 = (string)job.TestResult.Data[1];
                }
            }

            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }

            string ext, imageFileName;
            if (!String.IsNullOrEmpty(imageFile))
            {
                ext = ".jpeg";
                imageFileName = Path.ChangeExtension(imageFile, ext);
                image.Image.WriteImage("jpeg", 0, imageFileName);
            }

            return result;
        }

        public static bool SupplyCarrierNozzleStatusAndNozzleDataCode(out string dataCode,
            string imageFile = null, bool showGraphics = true)
        {
            dataCode = string.Empty;
            bool result = true;
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.SupplyCarrierNozzleDataCode]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.SupplyCarrierNozzleDataCode] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            //上料台是否有吸嘴
            result = job.TestResult.ItemFlags[0];
            dataCode = (string)job.TestResult.Data[0];

            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }

            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }

            if (!result)
            {
                result = !String.IsNullOrEmpty(dataCode);
            }

            return result;
        }

        [Obsolete]
        private static void ReadNozzleDataCode(out string code1, out string code2)
        {
            code1 = string.Empty;
            code2 = string.Empty;
            CeImage image = Acquire("T1");
            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            VisionJob job = _App.CurrentProject["T1" + T1VisionJobNames[(int)T1VisionJobType.NozzleDataCode]];
            job.InputImage = image;
            job.Run();
            if (job.TestResult.TotalResult)
            {
                code1 = (string)job.TestResult.Data[0];
                code2 = (string)job.TestResult.Data[1];
            }
        }

        [Obsolete]
        private static bool GetSupplyCarrierMaterialStatus()
        {
            bool result = true;
            CeImage image = CameraCollection.Instance["T1"].Acquire();

            VisionJob job = _App.CurrentProject["T1" + T1VisionJobNames[(int)T1VisionJobType.SupplyCarrierNozzle]];
            job.InputImage = image;
            job.Run();
            if (job.TestResult.TotalResult)
            {
                result = job.TestResult.ItemFlags[0];
            }
            return result;
        }

        /// <summary>
        /// 清洗载具喷嘴状态和 x，y 坐标值。
        /// 固定名称 T1 相机，用于清洗载体喷嘴的 Job。
        /// </summary>
        /// <param name="currentPosition">Current position of moving camera.</param>
        /// <param name="x">The target position when a nozzle is present.</param>
        /// <param name="y">The target position when a nozzle is present.</param>
        /// <param name="valid">The target position is valid.</param>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果检测到喷嘴，则为TRUE；如果未检测到喷嘴，则为FALSE</returns>
        public static bool GetCleaningCarrierNozzleStatus(PointD currentPosition, out double x, out double y,out bool valid,
            string imageFile = null, bool showGraphics = true)
        {
            bool result = true;
            x = 0;
            y = 0;
            valid = false;
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.CleaningCarrierNozzle]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.CleaningCarrierNozzle] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            //清洗台喷嘴状态
            result = job.TestResult.ItemFlags[0];
            double mX, mY;
            PointD point;
            if (job.TestResult.TotalResult)
            {
                if (job.TestResult.Data.Count >= 3)
                {
                    mX = (double)job.TestResult.Data[1];
                    mY = (double)job.TestResult.Data[2];

                    if (App.MovingCameraCalib.Calibrated)
                    {
                        App.MovingCameraCalib.Transform(mX, mY, currentPosition, out point);
                        x = point.X + App.MarkOffsetX + App.NozzleStandardOffsetX;
                        y = point.Y + App.MarkOffsetY + App.NozzleStandardOffsetY;
                    }
                    else
                    {
                        x = mY;
                        y = mX;
                    }
                    valid = true;
                }
            }

            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }

            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }
            return result;
        }

        /// <summary>
        /// 仓储载具喷嘴状态。
        /// </summary>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果检测到喷嘴，则为TRUE；如果未检测到喷嘴，则为FALSE</returns>
        public static bool GetBufferCarrierNozzleStatus(string imageFile = null, bool showGraphics = true)
        {
            bool result = true;
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)T1VisionJobType.BufferCarrierNozzle]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)T1VisionJobType.BufferCarrierNozzle] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            //缓存台喷嘴状态
            result = job.TestResult.ItemFlags[0];
            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }
            return result;
        }

        /// <summary>
        /// 位置补偿校正寄存器上料载盖（读）。
        /// </summary>
        /// <param name="currentX">Current position for moving camera. - x</param>
        /// <param name="currentY">Current position for moving camera. - y</param>
        /// <param name="x">获取被测物的x坐标值</param>
        /// <param name="y">获取被测物的y坐标值</param>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果已读取被测量物体的 x 坐标值和 y 坐标值，则为 true，否则为 false。</returns>
        public static bool GetSupplyCarrierMark(double currentX, double currentY, out double x, out double y, string imageFile = null, bool showGraphics = true)
        {
            return GetMark("T1", T1VisionJobType.SupplyCarrierMark, new PointD(currentX, currentY), out x, out y, imageFile, showGraphics);
        }

        /// <summary>
        /// 补偿校正清洗载具的位置（读）。
        /// </summary>
        /// <param name="currentX">Current position for moving camera. - x</param>
        /// <param name="currentY">Current position for moving camera. - y</param>
        /// <param name="x">获取被测物的x坐标值</param>
        /// <param name="y">获取被测物的y坐标值</param>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果已读取被测量物体的 x 坐标值和 y 坐标值，则为 true，否则为 false。</returns>
        public static bool GetCleaningCarrierMark(double currentX, double currentY, out double x, out double y, string imageFile = null, bool showGraphics = true)
        {
            return GetMark("T1", T1VisionJobType.CleaningCarrierMark, new PointD(currentX, currentY), out x, out y, imageFile, showGraphics);
        }

        /// <summary>
        /// 补偿校正仓储载具的位置（读）。
        /// </summary>
        /// <param name="currentX">Current position for moving camera. - x</param>
        /// <param name="currentY">Current position for moving camera. - y</param>
        /// <param name="x">获取被测物的x坐标值</param>
        /// <param name="y">获取被测物的y坐标值</param>
        /// <param name="imageFile">图像文件名</param>
        /// <param name="showGraphics">是否显示图形。true 显示图形，false 不显示。</param>
        /// <returns>如果已读取被测量物体的 x 坐标值和 y 坐标值，则为 true，否则为 false。</returns>
        public static bool GetBufferCarrierMark(double currentX, double currentY, out double x, out double y, string imageFile = null, bool showGraphics = true)
        {
            return GetMark("T1", T1VisionJobType.BufferCarrierMark, new PointD(currentX, currentY), out x, out y, imageFile, showGraphics);
        }

        public static bool GetSupplyCarrierCoverPosition(double currentX, double currentY, out double x, out double y, string imageFile = null, bool showGraphics = true)
        {
            return GetMark("T1", T1VisionJobType.SupplyCarrierCoverPosition, new PointD(currentX, currentY), out x, out y, imageFile, showGraphics);
        }

        private static bool GetMark(string cameraName, T1VisionJobType visionJobType, PointD currentPosition, out double x, out double y, string imageFile, bool showGraphics)
        {
            bool result = false;
            x = 0;
            y = 0;
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T1VisionJobNames[(int)visionJobType]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T1VisionJobNames[(int)visionJobType] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            result = job.TestResult.TotalResult;
            double lx, ly;
            PointD point;
            if (result)
            {
                lx = (double)job.TestResult.Data[0];
                ly = (double)job.TestResult.Data[1];
                if (App.MovingCameraCalib.Calibrated)
                {
                    App.MovingCameraCalib.Transform(lx, ly, currentPosition, out point);
                    x = point.X + App.MarkOffsetX + App.NozzleStandardOffsetX;
                    y = point.Y + App.MarkOffsetY + App.NozzleStandardOffsetY;
                }
                else
                {
                    x = ly;
                    y = lx;
                }
            }

            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }

            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            return result;
        }

        /// <summary>
        /// 读取喷嘴位置和角度。
        /// </summary>
        /// <param name="currentX">Current position for moving camera. - x</param>
        /// <param name="currentY">Current position for moving camera. - y</param>
        /// <param name="x">获取被测物的x坐标值</param>
        /// <param name="y">获取被测物的y坐标值</param>
        /// <param name="angle">获取角度。</param>
        /// <param name="imageFile">图像文件名。</param>
        /// <param name="showGraphics">是否显示图形。true 表示显示图形，false 表示不显示图形。</param>
        /// <returns>如果能读取被测物体的x坐标值和y坐标值返回true，否则返回false。</returns>
        public static bool GetNozzlePosition(double currentX, double currentY, out double x, out double y, out double angle, string imageFile = null, bool showGraphics = true)
        {
            return GetNozzlePosition("T2", T2VisionJobType.NozzlePosition, new PointD(currentX, currentY), out x, out y, out angle, imageFile, showGraphics);
        }

        private static bool GetNozzlePosition(string cameraName, T2VisionJobType visionJobType, PointD currentPosition, out double x, out double y, out double angle, string imageFile, bool showGraphics)
        {
            bool result = false;
            x = 0;
            y = 0;
            angle = 0;
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            if (!App.StationaryCameraCalib.Calibrated)
            {
                throw new Exception("NOT calibrated");
            }
            VisionJob job = _App.CurrentProject[cameraName + T2VisionJobNames[(int)visionJobType]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T2VisionJobNames[(int)visionJobType] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            job.TestResult.ShowGraphics = showGraphics;
            result = job.TestResult.TotalResult;
            PositioiningAnalyzer analyzer;
            if (result)
            {
                if (App.StationaryCameraCalib.Calibrated)
                {
                    analyzer = new PositioiningAnalyzer(job.TestResult, _App.CurrentProject);
                    analyzer.Analyze();
                    x = analyzer.Target.X;
                    y = -analyzer.Target.Y;
                    angle = analyzer.Target.Rotation;
                }
                else
                {
                    result = false;
                }
            }
            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }
            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            return result;
        }

        public static void DiffSupplyCarrierCover(double x, double y, double stdX, double stdY,
            out double diffX, out double diffY)
        {
            diffX = x - stdX;
            diffY = y - stdY;
        }

        public static void GetCarrierHolesGripperPositions(string carrierName, List<PointD> marks, out List<PointD> gripperHolePositions)
        {
            CarrierCoordinate data = MyEnvironment.CarrierCoordManager[carrierName];
            if (data == null)
            {
                throw new ArgumentNullException(carrierName, ", 没有此名称的载具数据");
            }
            if (marks.Count == 0)
            {
                throw new ArgumentException("Mark 数据为空");
            }
            if (marks.Count < 2)
            {
                throw new ArgumentException("Mark 数据少于2个");
            }
            halcon::HTuple targetMarkX, targetMarkY;
            targetMarkX = new halcon::HTuple();
            targetMarkY = new halcon::HTuple();
            foreach (var markPos in marks)
            {
                targetMarkX.Append(markPos.X);
                targetMarkY.Append(markPos.Y);
            }
            double tx, ty;
            using (var lastMarkX = new halcon::HTuple())
            {
                using (var lastMarkY = new halcon::HTuple())
                {
                    foreach (var markPos in data.Marks)
                    {
                        lastMarkX.Append(markPos.X);
                        lastMarkY.Append(markPos.Y);
                    }
                    using (var homMat2D = new halcon::HHomMat2D())
                    {
                        if (marks.Count > 2)
                        {
                            homMat2D.VectorToHomMat2d(lastMarkX, lastMarkY, targetMarkY, targetMarkX); // x,y NG
                        }
                        else
                        {
                            homMat2D.VectorToSimilarity(lastMarkX, lastMarkY, targetMarkY, targetMarkX); // x,y NG
                        }
                        {
                            homMat2D.HomMat2dToAffinePar(out double sx, out double sy, out double phi, out double thetaX, out double thetaY);
                            gripperHolePositions = new List<PointD>();
                            foreach (var p in data.Holes)
                            {
                                ty = homMat2D.AffineTransPoint2d(p.X, p.Y, out tx);
                                gripperHolePositions.Add(new PointD(tx, ty));
                            }
                        }
                    }
                }
            }
        }

        public static void GetCarrierHolePhotographyPosition(List<PointD> gripperHolePositions, out List<PointD> photographyPositions)
        {
            if (gripperHolePositions == null)
            {
                throw new ArgumentNullException("夹爪位置数据为null");
            }
            photographyPositions = new List<PointD>();
            PointD point;
            foreach (PointD pos in gripperHolePositions)
            {
                App.MovingCameraCalib.GetPhotographyPosition(pos, out point);
                photographyPositions.Add(point);
            }
        }

        /// <summary>
        /// 获取移动相机和喷嘴夹爪的偏移量
        /// </summary>
        /// <param name="offsetX">偏移量x</param>
        /// <param name="offsetY">偏移量y</param>
        /// <returns>如果测量，则为TRUE；如果不测量，则为FALSE</returns>
        public static bool GetMovingCamAndGrisperOffset(out double offsetX, out double offsetY)
        {
            bool result = false;
            offsetX = 0;
            offsetY = 0;
            try
            {
                App.MovingCameraCalib.GetTool(out offsetX, out offsetY);
                result = true;
            }
            catch (Exception) { }
            return result;
        }

        public static void InspectNozzleEnd(T2VisionJobType jobType,
            out double area, out double holeArea,
            string imageFile = null, bool showGraphics = true)
        {
            area = 0;
            holeArea = 0;

            string cameraName = "T2";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T2VisionJobNames[(int)jobType]];
			// Camera in nozzle magazine and gripper
            if (jobType == T2VisionJobType.Default)
            {
                CeImage image = Acquire(cameraName);
                if (image == null)
                {
                    throw new NullReferenceException("取像失败");
                }
                TestResult result = new TestResult();
                result.OutputImage = image;
                result.Command = cameraName + T2VisionJobNames[(int)jobType];
                result.ShowGraphics = false;
                area = -1;
                holeArea = -1;
                if (_mainDisplay != null)
                {
                    _mainDisplay.ShowResult(result);
                }
                if (!String.IsNullOrEmpty(imageFile))
                {
                    image.Image.WriteImage("jpeg", 0, imageFile);
                }
                return;
            }
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T2VisionJobNames[(int)jobType] + "为空");
            }
            if (job != null)
            {
                CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
                CeImage image = Acquire(cameraName);

                if (image == null)
                {
                    throw new NullReferenceException("取像失败");
                }
                job.InputImage = image;
                job.Run();
                job.TestResult.ShowGraphics = showGraphics;
                area = (double)job.TestResult.Data[0];
                holeArea = (double)job.TestResult.Data[1];
                if (_mainDisplay != null)
                {
                    _mainDisplay.ShowResult(job.TestResult);
                }
                if (!String.IsNullOrEmpty(imageFile))
                {
                    image.Image.WriteImage("jpeg", 0, imageFile);
                }
            }
        }

        public static bool InspectGripperNozzle(string imageFile = null, bool showGraphics = true)
        {
            bool result = false;
            string cameraName = "T2";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (_App.CurrentProject == null)
            {
                throw new ArgumentNullException("No Product");
            }
            VisionJob job = _App.CurrentProject[cameraName + T2VisionJobNames[(int)T2VisionJobType.GripperContainNozzle]];
            if (job == null)
            {
                throw new ArgumentNullException("Job " + cameraName + T2VisionJobNames[(int)T2VisionJobType.GripperContainNozzle] + "为空");
            }
            CameraCollection.Instance[cameraName].SetExposure(job.Camera.ExposureTime);
            CeImage image = Acquire(cameraName);


            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            job.InputImage = image;
            job.Run();
            result = job.TestResult.ItemFlags[0];

            job.TestResult.ShowGraphics = showGraphics;
            if (_mainDisplay != null)
            {
                _mainDisplay.ShowResult(job.TestResult);
            }
            if (!String.IsNullOrEmpty(imageFile))
            {
                image.Image.WriteImage("jpeg", 0, imageFile);
            }

            return result;
        }

        #region Self Check
        internal static void SelfCheckMark(PointD currentPosition)
        {
            string cameraName = "T1";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (App.MovingCamCalJob.Count == 0)
            {
                throw new Exception("移动相机自检设定为空");
            }

            CeImage image = Acquire(cameraName);

            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            App.MovingCamCalJob.InputImage = image;
            App.MovingCamCalJob.Run();
            double lx = (double)App.MovingCamCalJob.GetOutput(0);
            double ly = (double)App.MovingCamCalJob.GetOutput(1);
            PointD point;
            App.MovingCameraCalib.Transform(lx, ly, currentPosition, out point);
            PointD markPos = App.MovingCameraCalib.MatchPoint;
            App.MarkOffsetX = markPos.X - point.X;
            App.MarkOffsetY = markPos.Y - point.Y;
            SimpleLog.Info(String.Format("Mark offset X:{0:F3}, Y:{1:F3}", App.MarkOffsetX, App.MarkOffsetY), true);
        }

        internal static void SelfCheckNozzle()
        {
            string cameraName = "T2";
            if (CameraCollection.Instance == null)
            {
                throw new ArgumentNullException("CameraCollection");
            }
            if (CameraCollection.Instance[cameraName] == null)
            {
                throw new ArgumentNullException("Camera:" + cameraName);
            }
            if (App.StationaryCamCalJob.Count == 0)
            {
                throw new Exception("固定相机自检设定为空");
            }

            CeImage image = Acquire(cameraName);

            if (image == null)
            {
                throw new NullReferenceException("取像失败");
            }
            App.StationaryCamCalJob.InputImage = image;
            App.StationaryCamCalJob.Run();
            double lx = (double)App.StationaryCamCalJob.GetOutput(0);
            double ly = (double)App.StationaryCamCalJob.GetOutput(1);
            PointD point;
            App.StationaryCameraCalib.Transform(lx, ly, out point);
            App.NozzleStandardOffsetX = point.X - App.StationaryCameraCalib.RegisteredNozzlePosition.X;
            App.NozzleStandardOffsetY = point.Y - App.StationaryCameraCalib.RegisteredNozzlePosition.Y;
            SimpleLog.Info(String.Format("Nozzle offset X:{0:F3}, Y:{1:F3}", App.NozzleStandardOffsetX, App.NozzleStandardOffsetY), true);
        }
        #endregion // Self Check

        internal static string[] T1VisionJobNames = new string[]{
                                                                    // ↓ T1 相机。载具
                                                                    "载具二维码",          // 01
                                                                    "清洗载具料有无",      // 02
                                                                    "上料载具料有无",      // 03
                                                                    "仓储载具料有无",      // 04
                                                                    "吸嘴二维码",          // 05
                                                                    "清洗载具mark定位",    // 06
                                                                    "上料载具mark定位",    // 07
                                                                    "仓储载具mark定位",    // 08
                                                                    "载具二维码孔",        // 09
                                                                    "上料载具料有无和吸嘴二维码",// 10
                                                                    "清洗载具类型",       // 11
                                                                    "上料载具盖板孔定位" // 12
                                                                };
        internal static string[] T2VisionJobNames = new string[]{
																	// 喷嘴相机
                                                                    "104",                  // 喷嘴中心
                                                                    "110",                  // 小孔圆。
                                                                    "115",                  // 小孔喷嘴,
                                                                    "120",                  // 缺陷检查大孔 Gripper

                                                                    "130",                  // 十字线检查
                                                                    "140",                  // 小孔小圆
                                                                    "161",                  // 喷嘴中心位置检测（横向滑板）
                                                                    "185",                  // 横滑板中心
                                                                    "199",                  // 喷嘴有无（八个）
                                                                    "205",                  // 大圆孔
                                                                    "206",                  // 大孔（镜像Easy）
                                                                    "225",                  // 十字模式
                                                                    "226",                  // 小孔模式
                                                                    "230",                  // 十字模式MainContrast
                                                                    "235",                  // 小孔模式MainContrast
                                                                    "240",                  // 小孔模式MainContrast
                                                                    "256",                  // 大孔外观
                                                                    "276",                  // 假喷嘴判定
                                                                    "Default",              // 默认作业名称
                                                                    "夹爪有吸嘴",
                                                                    "吸嘴盘位置"
                                                                };

#if true
        internal enum T1VisionJobType
        {
            CarrierDataCode,                    // 26.1.1.

            CleaningCarrierNozzle,              // 26.1.3.
            SupplyCarrierNozzle,
            BufferCarrierNozzle,
            NozzleDataCode,

            CleaningCarrierMark,                // 26.1.4.
            SupplyCarrierMark,
            BufferCarrierMark,

            CarrierDataCodeHole,                // 26.1.5.

            SupplyCarrierNozzleDataCode,

            CleaningCarrierType,                // 26.1.6.
            SupplyCarrierCoverPosition,
        }

        public enum T2VisionJobType
        {
            // ↑ Camera in nozzle magazine and gripper
            O104,   // 喷嘴中心                  T2D1
            O110,   // 小孔圆                T2D2
            O115,   // 小孔喷嘴              T2D3
            O120,   // 缺陷检查大孔 Gripper      T2D4
            O130,   // 十字线检查                T2D5
            O140,   // 小孔小圆                  T2D6
            O161,   // 喷嘴中心位置检测  （横滑块）   T2D7
            O185,   // 横滑块中心                T2D8
            O199,   // 喷嘴有无                  T2D9
            O205,   // 大圆孔                    T2D10
            O206,   // 大孔（Easy）               T2D11
            O225,   // 十字模式                  T2D12
            O226,   // 小孔模式                  T2D13
            O230,   // 十字模式 MainContrast   T2D14
            O235,   // 小孔模式 MainContrast   T2D15
            O240,   // 小孔模式 MainContrast   T2D16
            O256,   // 大孔外观               T2D17
            O276,   // 假喷嘴判定                T2D18
            Default,        // 默认作业              T2Default
            GripperContainNozzle,   // 夹爪有无喷嘴              T2Default
            NozzlePosition, // 吸嘴盘位置
        }
#endif
    }
}
