namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 结果显示界面，由 CleaningVisionFunctions.SetMainForm 设定。
    /// </summary>
    public interface IMainDisplay
    {
        void ShowResult(TestResult result);
    }
}
