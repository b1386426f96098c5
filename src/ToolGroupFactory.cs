using HorizonVisionLib.Tools;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 按触发命令创建本库的工具组：T2 作业为 InspectionToolGroup，T1 的吸嘴二维码作业为
    /// NozzleStatusAndDatacodeToolGroup，其余 T1 作业为 InspectionCarrierToolgroup。
    /// </summary>
    internal static class ToolGroupFactory
    {
        public static ToolGroup CreateToolGroup(string command)
        {
            if (command.StartsWith("T2"))
            {
                return new InspectionToolGroup(command);
            }
            string step = command.Substring(2);
            if (step == CleaningVisionFunctions.T1VisionJobNames[(int)CleaningVisionFunctions.T1VisionJobType.NozzleDataCode]
                || step == CleaningVisionFunctions.T1VisionJobNames[(int)CleaningVisionFunctions.T1VisionJobType.SupplyCarrierNozzleDataCode])
            {
                return new NozzleStatusAndDatacodeToolGroup(command);
            }
            return new InspectionCarrierToolgroup(command);
        }
    }
}
