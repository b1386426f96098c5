// Stand-in for the GigE camera maker's SDK (a device; it can't be had here). Each sub-folder of
// CameraImages/ beside this dll is one GigE camera whose serial number is the folder's name; its
// frames are the folder's image files in name order, wrapping round, delivered as 8-bit gray, or
// as packed BGR when the file is in colour (read through the HALCON stand-in's image class).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using HalconDotNet;

namespace MvCamCtrl.NET
{
    public class MyCamera
    {
        public const int MV_OK = 0;
        public const uint MV_GIGE_DEVICE = 1;
        public const uint MV_USB_DEVICE = 4;
        /// <summary>
        /// Every failure gives -1 here, whereas the SDK returns a distinct error code, with the
        /// high bit set, for each kind of failure.
        /// </summary>
        private const int Failed = -1;
        private static readonly string[] ImageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".tif", ".tiff" };

        #region Types

        /// <summary>
        /// This struct holds only the serial number, whereas the SDK's GigE info carries IP
        /// settings and other fields ahead of it, so the byte offsets differ.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MV_GIGE_DEVICE_INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string chSerialNumber;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_CC_DEVICE_INFO_SPECIAL_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] stGigEInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_CC_DEVICE_INFO
        {
            public uint nTLayerType;
            public MV_CC_DEVICE_INFO_SPECIAL_INFO SpecialInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_CC_DEVICE_INFO_LIST
        {
            public uint nDeviceNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public IntPtr[] pDeviceInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_FRAME_OUT_INFO_EX
        {
            public uint nWidth;
            public uint nHeight;
            public MvGvspPixelType enPixelType;
            public uint nFrameLen;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVCC_INTVALUE_EX
        {
            public long nCurValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MVCC_FLOATVALUE
        {
            public float fCurValue;
        }

        /// <summary>
        /// The members take the values 0 to 6 in order, unlike the SDK, whose pixel-type values
        /// encode format and bit depth (Mono8 is 0x01080001).
        /// </summary>
        public enum MvGvspPixelType
        {
            PixelType_Gvsp_Mono8,
            PixelType_Gvsp_BayerGB8,
            PixelType_Gvsp_BayerBG8,
            PixelType_Gvsp_BayerGR8,
            PixelType_Gvsp_BayerRG8,
            PixelType_Gvsp_BGR8_Packed,
            PixelType_Gvsp_RGB8_Packed
        }

        public enum MV_CAM_ACQUISITION_MODE
        {
            MV_ACQ_MODE_CONTINUOUS
        }

        public enum MV_CAM_TRIGGER_MODE
        {
            MV_TRIGGER_MODE_OFF,
            MV_TRIGGER_MODE_ON
        }

        /// <summary>
        /// Software is 1 here but 7 in the SDK, so writing a raw 7 to TriggerSource does not select
        /// the software trigger in this stub.
        /// </summary>
        public enum MV_CAM_TRIGGER_SOURCE
        {
            MV_TRIGGER_SOURCE_LINE0,
            MV_TRIGGER_SOURCE_SOFTWARE
        }

        public enum MV_CAM_EXPOSURE_AUTO_MODE
        {
            MV_EXPOSURE_AUTO_MODE_OFF
        }

        public delegate void cbOutputExdelegate(IntPtr pData, ref MV_FRAME_OUT_INFO_EX pFrameInfo, IntPtr pUser);

        #endregion

        private string _folder;
        private bool _open;
        private volatile bool _grabbing;
        private Thread _freerunThread;
        private int _nextFrame;
        private cbOutputExdelegate _callback;
        private IntPtr _user;
        private readonly Dictionary<string, long> _ints = new Dictionary<string, long>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, uint> _enums = new Dictionary<string, uint>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        private static string ImagesFolder => Path.Combine(Path.GetDirectoryName(typeof(MyCamera).Assembly.Location), "CameraImages");

        /// <summary>
        /// Lists the sub-folders of CameraImages/ as GigE devices.
        /// </summary>
        public static int MV_CC_EnumDevices_NET(uint nTLayerType, ref MV_CC_DEVICE_INFO_LIST stDevList)
        {
            stDevList.nDeviceNum = 0;
            stDevList.pDeviceInfo = new IntPtr[256];
            if ((nTLayerType & MV_GIGE_DEVICE) == 0 || !Directory.Exists(ImagesFolder))
            {
                return MV_OK;
            }
            foreach (string folder in Directory.GetDirectories(ImagesFolder).OrderBy(f => f, StringComparer.Ordinal).Take(256))
            {
                var gigE = new MV_GIGE_DEVICE_INFO { chSerialNumber = Path.GetFileName(folder) };
                var info = new MV_CC_DEVICE_INFO
                {
                    nTLayerType = MV_GIGE_DEVICE,
                    SpecialInfo = new MV_CC_DEVICE_INFO_SPECIAL_INFO { stGigEInfo = new byte[64] }
                };
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(gigE));
                Marshal.StructureToPtr(gigE, ptr, false);
                Marshal.Copy(ptr, info.SpecialInfo.stGigEInfo, 0, 64);
                Marshal.FreeHGlobal(ptr);
                // The list keeps pointing at this memory for the life of the process.
                stDevList.pDeviceInfo[stDevList.nDeviceNum] = Marshal.AllocHGlobal(Marshal.SizeOf(info));
                Marshal.StructureToPtr(info, stDevList.pDeviceInfo[stDevList.nDeviceNum], false);
                stDevList.nDeviceNum++;
            }
            return MV_OK;
        }

        public int MV_CC_CreateDevice_NET(ref MV_CC_DEVICE_INFO stDevInfo)
        {
            GCHandle handle = GCHandle.Alloc(stDevInfo.SpecialInfo.stGigEInfo, GCHandleType.Pinned);
            var gigE = (MV_GIGE_DEVICE_INFO)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(MV_GIGE_DEVICE_INFO));
            handle.Free();
            string folder = Path.Combine(ImagesFolder, gigE.chSerialNumber);
            if (!Directory.Exists(folder))
            {
                return Failed;
            }
            _folder = folder;
            return MV_OK;
        }

        /// <summary>
        /// Width and Height are the size of the folder's first image.
        /// </summary>
        public int MV_CC_OpenDevice_NET()
        {
            string[] files = ImageFiles();
            if (files.Length == 0)
            {
                return Failed;
            }
            var image = new HImage(files[0]);
            _ints["Width"] = image.Width;
            _ints["Height"] = image.Height;
            _open = true;
            return MV_OK;
        }

        public int MV_CC_CloseDevice_NET()
        {
            if (_grabbing)
            {
                MV_CC_StopGrabbing_NET();
            }
            _open = false;
            return MV_OK;
        }

        public int MV_CC_DestroyDevice_NET()
        {
            _folder = null;
            return MV_OK;
        }

        public int MV_CC_RegisterImageCallBackEx_NET(cbOutputExdelegate cbOutput, IntPtr pUser)
        {
            if (_folder == null)
            {
                return Failed;
            }
            _callback = cbOutput;
            _user = pUser;
            return MV_OK;
        }

        public int MV_CC_GetIntValueEx_NET(string strKey, ref MVCC_INTVALUE_EX pstValue)
        {
            if (!_open || !_ints.TryGetValue(strKey, out long value))
            {
                return Failed;
            }
            pstValue.nCurValue = value;
            return MV_OK;
        }

        public int MV_CC_GetFloatValue_NET(string strKey, ref MVCC_FLOATVALUE pstValue)
        {
            // Only values stored earlier by MV_CC_SetFloatValue_NET can be read, whereas the SDK
            // reads any float node of the camera, such as ExposureTime, without a prior set.
            if (!_open || !_floats.TryGetValue(strKey, out float value))
            {
                return Failed;
            }
            pstValue.fCurValue = value;
            return MV_OK;
        }

        public int MV_CC_SetFloatValue_NET(string strKey, float fValue)
        {
            return Set(_floats, strKey, fValue);
        }

        public int MV_CC_SetEnumValue_NET(string strKey, uint nValue)
        {
            return Set(_enums, strKey, nValue);
        }

        public int MV_CC_SetBoolValue_NET(string strKey, bool bValue)
        {
            return Set(_bools, strKey, bValue);
        }

        /// <summary>
        /// "TriggerSoftware" gives one frame while grabbing with the software trigger on.
        /// </summary>
        public int MV_CC_SetCommandValue_NET(string strKey)
        {
            if (strKey != "TriggerSoftware" || !_grabbing || !TriggerOn
                || Get(_enums, "TriggerSource") != (uint)MV_CAM_TRIGGER_SOURCE.MV_TRIGGER_SOURCE_SOFTWARE)
            {
                return Failed;
            }
            // The frame is delivered on the caller's thread before this returns, whereas the SDK
            // calls the callback from its own thread.
            DeliverFrame();
            return MV_OK;
        }

        /// <summary>
        /// With the trigger off, a background thread gives frames one after another until
        /// StopGrabbing.
        /// </summary>
        public int MV_CC_StartGrabbing_NET()
        {
            if (!_open || _grabbing)
            {
                return Failed;
            }
            _grabbing = true;
            // With the trigger on, frames come only from TriggerSoftware, so a line trigger source
            // never gives a frame here, whereas a camera fires on its input line.
            if (!TriggerOn)
            {
                _freerunThread = new Thread(() =>
                {
                    while (_grabbing)
                    {
                        DeliverFrame();
                        // Each frame takes about 20 ms plus the time to load the file, and any
                        // frame-rate or exposure setting is ignored.
                        Thread.Sleep(20);
                    }
                });
                _freerunThread.IsBackground = true;
                _freerunThread.Start();
            }
            return MV_OK;
        }

        public int MV_CC_StopGrabbing_NET()
        {
            if (!_grabbing)
            {
                return Failed;
            }
            _grabbing = false;
            if (_freerunThread != null && _freerunThread != Thread.CurrentThread)
            {
                _freerunThread.Join();
            }
            _freerunThread = null;
            return MV_OK;
        }

        private bool TriggerOn => Get(_enums, "TriggerMode") == (uint)MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_ON;

        private int Set<T>(Dictionary<string, T> values, string key, T value)
        {
            if (!_open)
            {
                return Failed;
            }
            // Any key and value is kept while the device is open, with none of the SDK's checks of
            // node name or range. Only ReverseX, ReverseY and the trigger settings affect the
            // frames.
            values[key] = value;
            return MV_OK;
        }

        private static T Get<T>(Dictionary<string, T> values, string key)
        {
            values.TryGetValue(key, out T value);
            return value;
        }

        private string[] ImageFiles()
        {
            return Directory.GetFiles(_folder).Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Reads the next file as 8-bit gray (Mono8), or packed BGR when it is in colour, mirrors it
        /// as ReverseX / ReverseY say and hands it to the callback.
        /// </summary>
        private void DeliverFrame()
        {
            string[] files = ImageFiles();
            if (files.Length == 0 || _callback == null)
            {
                return;
            }
            var image = new HImage(files[_nextFrame++ % files.Length]);
            int width = image.Width, height = image.Height, channels = image.CountChannels();
            byte[] pixels = channels == 1 ? image.ToGray() : Bgr(image), frame = new byte[pixels.Length];
            bool mirrorX = Get(_bools, "ReverseX"), mirrorY = Get(_bools, "ReverseY");
            for (int r = 0; r < height; r++)
            {
                for (int c = 0; c < width; c++)
                {
                    for (int k = 0; k < channels; k++)
                    {
                        frame[((mirrorY ? height - 1 - r : r) * width + (mirrorX ? width - 1 - c : c)) * channels + k] = pixels[(r * width + c) * channels + k];
                    }
                }
            }
            var info = new MV_FRAME_OUT_INFO_EX
            {
                nWidth = (uint)width,
                nHeight = (uint)height,
                enPixelType = channels == 1 ? MvGvspPixelType.PixelType_Gvsp_Mono8 : MvGvspPixelType.PixelType_Gvsp_BGR8_Packed,
                nFrameLen = (uint)frame.Length
            };
            GCHandle handle = GCHandle.Alloc(frame, GCHandleType.Pinned);
            try
            {
                _callback(handle.AddrOfPinnedObject(), ref info, _user);
            }
            finally
            {
                handle.Free();
            }
        }

        private static byte[] Bgr(HImage image)
        {
            using (Bitmap bitmap = image.ToBitmap())
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var bgr = new byte[image.Width * image.Height * 3];
                for (int r = 0; r < image.Height; r++)
                {
                    Marshal.Copy(data.Scan0 + r * data.Stride, bgr, r * image.Width * 3, image.Width * 3);
                }
                bitmap.UnlockBits(data);
                return bgr;
            }
        }
    }
}
