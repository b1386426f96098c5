/*
 * Wraps one GigE camera, found by serial number among devices enumerated once when the type is
 * first used, and turns the frames its driver delivers into queued CeImage objects. The static
 * constructor enumerates the devices and records which list entries are GigE. The instance
 * constructor opens the matching camera, registers the frame callback and reads the current width
 * and height. Each frame is copied, converted and pushed onto ImageQ, and in manual trigger mode
 * it also releases a one-slot semaphore. Acquire and ManualAcquire send a software trigger, wait
 * up to one second on that semaphore and take one image from the queue.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;

using MvCamCtrl.NET;
using HalconDotNet;

using HorizonVisionLib.Basic;

using MvDeviceInfoList = MvCamCtrl.NET.MyCamera.MV_CC_DEVICE_INFO_LIST;
using MvDeviceInfo = MvCamCtrl.NET.MyCamera.MV_CC_DEVICE_INFO;
using MvGigEDeviceInfo = MvCamCtrl.NET.MyCamera.MV_GIGE_DEVICE_INFO;
using MvImageCallbackEx = MvCamCtrl.NET.MyCamera.cbOutputExdelegate;
using MvFrameOutInfoEx = MvCamCtrl.NET.MyCamera.MV_FRAME_OUT_INFO_EX;
using MvIntValue = MvCamCtrl.NET.MyCamera.MVCC_INTVALUE_EX;
using MvFloatValue = MvCamCtrl.NET.MyCamera.MVCC_FLOATVALUE;

namespace horizon.CleaningMachineLib.Camera
{
    /// <summary>
    /// 海康相机
    /// </summary>
    public class HikGigECamera : ICamera, IDisposable
    {
        /// <summary>
        /// Filled from the driver's frame callback and drained by the acquire methods and
        /// ClearImageQ, so both sides reach it without a lock.
        /// </summary>
        private ConcurrentQueue<CeImage> _imageQ;

        private readonly string _sn;
        private readonly string _name;
        /// <summary>
        /// Holds the last mode passed to SetTriggerMode, and TriggerMode reports this value without
        /// reading the camera.
        /// </summary>
        private TriggerMode _trigMode;
        private bool _disposed;

        private static int _count;
        private Thread _acqThread;
        private volatile bool _threadEnable;
        private MyCamera _camera;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable while the driver
        /// can still call it; a delegate held only in a local could be collected.
        /// </summary>
        private MvImageCallbackEx ImageCallback;
        /// <summary>
        /// Starts at 0 with a maximum of 1; releasing it while it is already at 1 would throw
        /// SemaphoreFullException, which the callback avoids by checking CurrentCount first.
        /// </summary>
        private SemaphoreSlim _trigEvent;
        /// <summary>
        /// Frame counter stamped into each CeImage. StartAcquire resets it to 0, every queued frame
        /// advances it by one, and it also paces the periodic garbage collection.
        /// </summary>
        private int _index;
        /// <summary>
        /// Set by Acquire, ManualAcquire and SetTriggerMode(Software) and cleared by other
        /// SetTriggerMode calls; it is volatile because the driver callback reads it.
        /// </summary>
        private volatile bool _manualTrigger;
        /// <summary>
        /// Starts as the camera name and then holds the string given to the last
        /// SendSoftwareTrigger; the callback reads it when a frame arrives and tags that frame with
        /// it.
        /// </summary>
        private string _command;

        /// <summary>
        /// Filled once by DeviceListAcq from the static constructor and shared by every instance,
        /// so cameras connected later are not seen.
        /// </summary>
        private static MvDeviceInfoList _deviceList;
        private static readonly System.Collections.Generic.List<MvGigEDeviceInfo> _gigEInfoes;
        /// <summary>
        /// Maps a position in _gigEInfoes back to the entry in _deviceList it came from, because
        /// non-GigE devices are skipped; e.g. devices [USB, GigE] give the pair 0 → 1.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<int, int> _coupledIndex;

        /// <summary>
        /// First set from the camera's Width and Height features in Init, then overwritten by every
        /// decoded frame.
        /// </summary>
        private int _imageWidth;
        private int _imageHeight;

        /// <summary>
        /// Handles each grabbed frame. The native bytes are copied into a managed array of
        /// nFrameLen bytes and pinned only while HALCON builds the image, so nothing here keeps the
        /// driver's buffer after return.
        /// </summary>
        private unsafe void ImageCallbackFunc(IntPtr pData, ref MvFrameOutInfoEx pFrameInfo, IntPtr pUser)
        {
            uint width = pFrameInfo.nWidth;
            uint height = pFrameInfo.nHeight;

            var buffer = new byte[pFrameInfo.nFrameLen];
            System.Runtime.InteropServices.Marshal.Copy(pData, buffer, 0, (int)pFrameInfo.nFrameLen);

            var image = new HImage();

            // Mono8 frames go into the queue as single-channel images. The Bayer types below are
            // passed through CfaToRgb and the packed types are read as interleaved colour, so both
            // arrive as RGB images. Any other pixel type is dropped, and no signal is released for it.
            if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_Mono8)
            {
                // Pins the managed buffer so the garbage collector cannot move it while its
                // address is handed to HALCON.
                fixed (byte* ptr = &buffer[0])
                {
                    // With "byte", HALCON reads one byte per pixel, width × height bytes from the
                    // pointer, and makes a single-channel image.
                    image.GenImage1("byte", (int)width, (int)height, (IntPtr)ptr);
                    ImageQ.Enqueue(new CeImage(image, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;

                    // Releases the one-slot semaphore that Acquire and ManualAcquire wait on, unless
                    // a frame that nobody waited for already did (its maximum count is 1).
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }
            else if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGB8)
            {
                fixed (byte* ptr = &buffer[0])
                {
                    image.GenImage1("byte", (int)width, (int)height, (IntPtr)ptr);
                    // The pattern name matches the sensor layout given by the pixel type. Bilinear
                    // interpolation fills in each pixel's two missing colours and yields a
                    // three-channel image of the same size.
                    var imageRgb = image.CfaToRgb("bayer_gb", "bilinear");
                    ImageQ.Enqueue(new CeImage(imageRgb, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }
            else if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerBG8)
            {
                fixed (byte* ptr = &buffer[0])
                {
                    image.GenImage1("byte", (int)width, (int)height, (IntPtr)ptr);
                    var imageRgb = image.CfaToRgb("bayer_bg", "bilinear");
                    ImageQ.Enqueue(new CeImage(imageRgb, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }
            else if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerGR8)
            {
                fixed (byte* ptr = &buffer[0])
                {
                    image.GenImage1("byte", (int)width, (int)height, (IntPtr)ptr);
                    var imageRgb = image.CfaToRgb("bayer_gr", "bilinear");
                    ImageQ.Enqueue(new CeImage(imageRgb, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }
            else if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_BayerRG8)
            {
                fixed (byte* ptr = &buffer[0])
                {
                    image.GenImage1("byte", (int)width, (int)height, (IntPtr)ptr);
                    var imageRgb = image.CfaToRgb("bayer_rg", "bilinear");
                    ImageQ.Enqueue(new CeImage(imageRgb, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }
            else if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_BGR8_Packed)
            {
                fixed (byte* ptr = &buffer[0])
                {
                    // The whole frame is read from row 0, column 0 at its full width and height.
                    // "bgr" tells HALCON the byte order within each pixel, which it splits into
                    // three channels.
                    image.GenImageInterleaved((IntPtr)ptr, "bgr", (int)width, (int)height, -1, "byte", (int)width, (int)height, 0, 0, -1, 0);
                    ImageQ.Enqueue(new CeImage(image, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }
            else if (pFrameInfo.enPixelType == MyCamera.MvGvspPixelType.PixelType_Gvsp_RGB8_Packed)
            {
                fixed (byte* ptr = &buffer[0])
                {
                    // Same layout as the BGR case with the byte order reversed.
                    image.GenImageInterleaved((IntPtr)ptr, "rgb", (int)width, (int)height, -1, "byte", (int)width, (int)height, 0, 0, -1, 0);
                    ImageQ.Enqueue(new CeImage(image, _index++, _command, _name));
                    _imageWidth = (int)width;
                    _imageHeight = (int)height;
                    if (_manualTrigger && _trigEvent.CurrentCount == 0)
                    {
                        _trigEvent.Release();
                    }
                }
            }

            // After the 8th, 16th and later queued frames since StartAcquire, a full collection
            // reclaims the per-frame byte arrays and HImage wrappers.
            if (_index % 8 == 0)
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Runs once, before the type is first used. If enumeration fails, the exception escapes
        /// the type initializer and any later use of the class throws TypeInitializationException.
        /// </summary>
        static HikGigECamera()
        {
            _deviceList = new MvDeviceInfoList();
            _gigEInfoes = new System.Collections.Generic.List<MvGigEDeviceInfo>();
            _coupledIndex = new System.Collections.Generic.Dictionary<int, int>();
            DeviceListAcq();
        }

        /// <summary>
        /// 枚举相机设备
        /// </summary>
        private static void DeviceListAcq()
        {
            GC.Collect();
            // Asks for both GigE and USB devices; only GigE entries are kept in the loop below.
            var ret = MyCamera.MV_CC_EnumDevices_NET((uint)MyCamera.MV_GIGE_DEVICE | (uint)MyCamera.MV_USB_DEVICE, ref _deviceList);
            if (ret != MyCamera.MV_OK)
            {
                throw new Exception("Enumerate devices fail!");
            }

            for (int i = 0; i < _deviceList.nDeviceNum; i++)
            {
                // Each pDeviceInfo entry is a native pointer, and it is marshalled into a managed
                // copy of the device info.
                var devInfo = (MvDeviceInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(_deviceList.pDeviceInfo[i], typeof(MvDeviceInfo));
                if (devInfo.nTLayerType == MyCamera.MV_GIGE_DEVICE)
                {
                    // The GigE details are stored as the byte array SpecialInfo.stGigEInfo; its
                    // bytes are read back as the GigE info structure.
                    var ptr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(devInfo.SpecialInfo.stGigEInfo, 0);
                    var gigeInfo = (MvGigEDeviceInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(MvGigEDeviceInfo));
                    _gigEInfoes.Add(gigeInfo);
                    // Count − 1 is the position of the entry just added, paired with its index in
                    // the full device list.
                    _coupledIndex.Add(_gigEInfoes.Count - 1, i);
                }
            }
        }

        /// <summary>
        /// Either returns with an opened camera or throws from Init when no enumerated GigE device
        /// has this serial number.
        /// </summary>
        public HikGigECamera(string sn, string name)
        {
            _sn = sn;
            _name = name;
            _command = _name;

            _imageQ = new ConcurrentQueue<CeImage>();
            _disposed = false;
            _threadEnable = false;
            _camera = null;
            _trigEvent = new SemaphoreSlim(0, 1);
            _manualTrigger = false;

            Init();
        }
        public ConcurrentQueue<CeImage> ImageQ => _imageQ;
        public TriggerMode TriggerMode => _trigMode;
        public string SN => _sn;
        public string Name => _name;

        public int ImageHeight => _imageHeight;
        public int ImageWidth => _imageWidth;

        /// <summary>
        /// The camera value is divided by 1000 and SetExposure multiplies by 1000, so both use
        /// milliseconds; e.g. a stored 5000 reads as 5.0.
        /// </summary>
        public double Exposure
        {
            get
            {
                var floatValue = new MvFloatValue();
                _camera.MV_CC_GetFloatValue_NET("ExposureTime", ref floatValue);
                return floatValue.fCurValue / 1000d;
            }
        }

        /// <summary>
        /// True between a successful StartAcquire and StopAcquire; Acquire uses it to decide
        /// whether grabbing must be stopped and switched to software trigger first.
        /// </summary>
        private volatile bool _running;

        /// <summary>
        /// Clears the queue and the pending signal and resets the frame counter before grabbing
        /// starts, so old frames and numbers don't mix with new ones. Failure codes are shown as
        /// eight hex digits.
        /// </summary>
        public void StartAcquire()
        {
            ClearImageQ();
            _index = 0;
            var ret = _camera.MV_CC_StartGrabbing_NET();
            if (ret != MyCamera.MV_OK)
            {
                throw new Exception(string.Format("Start grabbing failed:{0:x8}", (ret)));
            }
            _running = true;
        }

        /// <summary>
        /// If stopping fails, the exception is thrown before _running is cleared, so the flag stays
        /// true.
        /// </summary>
        public void StopAcquire()
        {
            int nRet = _camera.MV_CC_StopGrabbing_NET();
            if (nRet != MyCamera.MV_OK)
            {
                throw new Exception(string.Format("Stop grabbing failed:{0:x8}", nRet));
            }
            _running = false;
        }

        /// <summary>
        /// Grabs one frame. A running stream is stopped and switched to software trigger; otherwise
        /// the trigger mode is left as set. Grabbing is stopped again before it returns, and it
        /// returns null if no frame was queued within a second.
        /// </summary>
        public CeImage Acquire()
        {
            CeImage image = null;

            _manualTrigger = true;
            if (_running)
            {
                StopAcquire();
                SetTriggerMode(TriggerMode.Software);
            }

            StartAcquire();

            SendSoftwareTrigger(_command);

            // Wait returns false after 1000 ms without a signal. That result is not used: the
            // dequeue below then finds an empty queue and the method returns null.
            _trigEvent.Wait(1000);

            StopAcquire();

            _imageQ.TryDequeue(out image);
            return image;
        }

        /// <summary>
        /// Unlike Acquire, it does not start or stop grabbing. It clears old frames and any stale
        /// signal, triggers, waits up to 1000 ms and returns the first queued frame, or null.
        /// </summary>
        public CeImage ManualAcquire()
        {
            ClearImageQ();
            _manualTrigger = true;
            //assume camera has been in grabbing state...
            SendSoftwareTrigger(_command);

            _trigEvent.Wait(1000);

            CeImage image;
            _imageQ.TryDequeue(out image);

            return image;
        }

        /// <summary>
        /// Throws at once if no camera was opened. Acquisition mode is forced to continuous, then
        /// only the features for the chosen trigger are written. Any enum value other than the
        /// three listed leaves TriggerMode and TriggerSource as they were.
        /// </summary>
        public void SetTriggerMode(TriggerMode trigMode)
        {
            if (_camera == null)
            {
                throw new NullReferenceException("Camera");
            }

            _trigMode = trigMode;

            // Cleared first and set again only in the Software case, so in Hardware and Freerun
            // mode frames are queued without releasing the semaphore.
            _manualTrigger = false;

            int nRet;
            nRet = _camera.MV_CC_SetEnumValue_NET("AcquisitionMode", (uint)MyCamera.MV_CAM_ACQUISITION_MODE.MV_ACQ_MODE_CONTINUOUS);

            switch (trigMode)
            {
                case TriggerMode.Software:
                    nRet = _camera.MV_CC_SetEnumValue_NET("TriggerMode", (uint)MyCamera.MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_ON);
                    nRet = _camera.MV_CC_SetEnumValue_NET("TriggerSource", (uint)MyCamera.MV_CAM_TRIGGER_SOURCE.MV_TRIGGER_SOURCE_SOFTWARE);
                    _manualTrigger = true;
                    break;

                case TriggerMode.Hardware:
                    nRet = _camera.MV_CC_SetEnumValue_NET("TriggerMode", (uint)MyCamera.MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_ON);
                    nRet = _camera.MV_CC_SetEnumValue_NET("TriggerSource", (uint)MyCamera.MV_CAM_TRIGGER_SOURCE.MV_TRIGGER_SOURCE_LINE0);
                    break;

                case TriggerMode.Freerun:
                    nRet = _camera.MV_CC_SetEnumValue_NET("TriggerMode", (uint)MyCamera.MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_OFF);
                    break;
            }
        }

        /// <summary>
        /// Auto exposure is turned off first so the fixed time is not overridden. The value is
        /// scaled by 1000, e.g. 2.5 ms is written as 2500. The two error codes checked below return
        /// quietly, and any other failure throws.
        /// </summary>
        public void SetExposure(double ms)
        {
            int nRet = _camera.MV_CC_SetEnumValue_NET("ExposureAuto", (uint)MyCamera.MV_CAM_EXPOSURE_AUTO_MODE.MV_EXPOSURE_AUTO_MODE_OFF);
            nRet = _camera.MV_CC_SetFloatValue_NET("ExposureTime", (float)(ms * 1000));
            if (nRet != MyCamera.MV_OK)
            {
                if (nRet == -2147483130 || nRet == int.MinValue)
                    return;

                throw new Exception(string.Format("Set Exposure Time Fail!\r\nError code {0}", nRet));
            }
        }

        /// <summary>
        /// Any non-zero value turns ReverseX on and 0 turns it off; SetMirrorY does the same for
        /// ReverseY.
        /// </summary>
        public void SetMirrorX(int mirror)
        {
            int nRet = _camera.MV_CC_SetBoolValue_NET("ReverseX", !(mirror == 0));
        }

        public void SetMirrorY(int mirror)
        {
            int nRet = _camera.MV_CC_SetBoolValue_NET("ReverseY", !(mirror == 0));
        }

        /// <summary>
        /// The command is stored before firing, so the frame that results is tagged with it. It is
        /// kept even when the trigger then fails and throws.
        /// </summary>
        public void SendSoftwareTrigger(string command)
        {
            _command = command;
            int nRet = _camera.MV_CC_SetCommandValue_NET("TriggerSoftware");
            if (nRet != MyCamera.MV_OK)
            {
                throw new Exception(string.Format("Trigger Fail!\r\nError code {0}", nRet));
            }
        }

        /// <summary>
        /// Scans every GigE entry for a matching serial number. For a match it creates and opens
        /// the device, registers the frame callback, reads the current size and turns off
        /// mirroring. If no entry matches, _camera stays null and the final check throws.
        /// </summary>
        private void Init()
        {
            for (int i = 0; i < _gigEInfoes.Count; i++)
            {
                if (_gigEInfoes[i].chSerialNumber == _sn)
                {
                    // _coupledIndex[i] turns the GigE position back into the full list position,
                    // whose device info CreateDevice needs.
                    var info = (MvDeviceInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(_deviceList.pDeviceInfo[_coupledIndex[i]], typeof(MvDeviceInfo));
                    _camera = new MyCamera();
                    int ret;
                    ret = _camera.MV_CC_CreateDevice_NET(ref info);

                    if (ret != MyCamera.MV_OK)
                    {
                        throw new Exception("Create camera fail...");
                    }

                    ret = _camera.MV_CC_OpenDevice_NET();

                    if (ret != MyCamera.MV_OK)
                    {
                        // Destroys the created handle so a failed open does not leave it
                        // allocated.
                        _camera.MV_CC_DestroyDevice_NET();
                        throw new Exception("Open camera fail...");
                    }

                    // Registered before any grabbing starts, so the first frame after StartAcquire
                    // already reaches ImageCallbackFunc.
                    RegisterImageCallBack();
                    MvIntValue stParam = new MvIntValue();
                    _camera.MV_CC_GetIntValueEx_NET("Width", ref stParam);
                    _imageWidth = (int)stParam.nCurValue;
                    MvIntValue stHeightParam = new MvIntValue();
                    _camera.MV_CC_GetIntValueEx_NET("Height", ref stHeightParam);
                    _imageHeight = (int)stHeightParam.nCurValue;

                    //mirror....
                    ret = _camera.MV_CC_SetBoolValue_NET("ReverseY", false);
                    ret = _camera.MV_CC_SetBoolValue_NET("ReverseX", false);
                }
            }

            if (_camera == null) throw new Exception(string.Format("NOT found camera {0}", _sn));
        }

        /// <summary>
        /// Hands ImageCallbackFunc to the driver with a zero user pointer, which the callback does
        /// not read.
        /// </summary>
        private bool RegisterImageCallBack()
        {
            ImageCallback = new MvImageCallbackEx(ImageCallbackFunc);
            int nRet = _camera.MV_CC_RegisterImageCallBackEx_NET(ImageCallback, IntPtr.Zero);
            if (nRet != MyCamera.MV_OK)
            {
                Console.WriteLine("Register image callback failed!");
                return true;
            }
            return false;
        }

        private void ClearImageQ()
        {
            // A signal left by a frame that nobody waited for goes with the frames, so the next
            // wait is for a new frame.
            _trigEvent.Wait(0);
            // This early return only skips the drain loop; the pending signal was already taken
            // above.
            if (_imageQ.IsEmpty)
            {
                return;
            }

            CeImage temp;
            // Frames that the callback adds while this loop runs are removed as well, until the
            // queue is seen empty.
            while (_imageQ.TryDequeue(out temp))
            {
                //discard all the images in queue...
            }
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its work only once, guarded by _disposed. It closes and then destroys the device
        /// handle, doing the same whether it is called from Dispose or from the finalizer.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (_camera != null)
                {
                    int nRet;

                    nRet = _camera.MV_CC_CloseDevice_NET();
                    nRet = _camera.MV_CC_DestroyDevice_NET();

                    Interlocked.Decrement(ref _count);
                    Interlocked.CompareExchange(ref _count, -1, 0);
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// If Dispose was never called, the device is still closed when the object is finalized.
        /// </summary>
        ~HikGigECamera()
        {
            Dispose(false);
        }
        #endregion
    }
}
