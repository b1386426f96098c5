namespace horizon.CleaningMachineLib.Camera
{
    /// <summary>
    /// 触发模式
    /// </summary>
    public enum TriggerMode
    {
        Software,
        Hardware,
        Freerun
    }
}
