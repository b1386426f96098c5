/*
 * Holds process-wide state: the assembly folder, the camera collection and the carrier coordinate
 * manager. Initialize must run before these are used. It sets up logging first so later failures
 * can be logged, creates the product and calibration folders, initialises the cameras and then the
 * coordinate manager. Finalizing disposes the shared camera collection.
 */
using System;
using System.Linq;
using System.Text;
using horizon.CleaningMachineLib.Camera;
using HO = HalconDotNet.HOperatorSet;
using System.IO;
using S = horizon.CleaningMachineLib.Helper.Util;

namespace horizon.CleaningMachineLib
{
    class MyEnvironment
    {
        public static CameraCollection Cameras;

        public static string ExePath;

        public static CarrierCoordinateManager CarrierCoordManager;

        static MyEnvironment()
        {
            ExePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        public static void Initialize()
        {
            InitLog();

            if (!Directory.Exists(App.ProductFolder))
            {
                Directory.CreateDirectory(App.ProductFolder);
            }
            if (!Directory.Exists(App.CalibFolder))
            {
                Directory.CreateDirectory(App.CalibFolder);
            }
            InitCamera();
            CarrierCoordManager = new CarrierCoordinateManager();
            CarrierCoordManager.Init();
        }

        private static void InitCamera()
        {
            try
            {
                Horizon.Log.SimpleLog.Info("初始化相机...",true);
                Cameras = CameraCollection.Instance;
                Cameras.Init();
            }
            catch (Exception ex)
            {
                Horizon.Log.SimpleLog.Log(ex,true);
                System.Windows.Forms.MessageBox.Show(GetExceptionMessage(ex), "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // A camera failure is logged and shown to the user, then the process ends with
                // exit code -1, so Initialize never goes on without cameras.
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Recurses to the innermost exception and reports only its type and message, with each
        /// outer level adding one newline. An exception wrapping one inner exception yields the
        /// inner type, the inner message and two trailing newlines.
        /// </summary>
        private static string GetExceptionMessage(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            if (exception.InnerException != null)
            {
                sb.Append(GetExceptionMessage(exception.InnerException));
                sb.Append(Environment.NewLine);
            }
            else
            {
                sb.Append(exception.GetType().ToString());
                sb.Append(Environment.NewLine);
                sb.Append(exception.Message);
                sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        private static void InitLog()
        {
            // Logs go to a Log subfolder of the assembly folder, with one folder per year and
            // month taken at start-up. Files use the prefix cv_ and Debug severity.
            var logPath = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Log", DateTime.Now.ToString("yyyyMM"));
            Horizon.Log.SimpleLog.SetLogFile(logPath, "cv_", severityFilter: Horizon.Log.SimpleLog.Severity.Debug);
        }

        public static void Finalizing()
        {
            CameraCollection.Instance.Dispose();
        }
    }
}
