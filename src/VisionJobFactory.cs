using horizon.CleaningMachineLib.Camera;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 视觉作业工厂
    /// </summary>
    internal static class VisionJobFactory
    {
        public static VisionJob Create(string name, CameraSetting setting)
        {
            return new VisionJob(name, setting);
        }
    }
}
