using System;
using System.IO;
using System.Xml.Linq;
using horizon.CleaningMachineLib.Camera;
using HorizonVisionLib.Basic;
using HorizonVisionLib.Tools;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 视觉作业：一个相机设定加一个工具组，触发命令为作业名（相机编号 + 步骤名）。
    /// </summary>
    internal class VisionJob
    {
        public VisionJob(string name, CameraSetting cameraSetting)
        {
            TriggerCommand = name;
            Camera = cameraSetting;
        }

        public string TriggerCommand { get; }

        public CameraSetting Camera { get; set; }

        public ToolGroup ToolGroup { get; set; }

        public CeImage InputImage { get; set; }

        /// <summary>
        /// 最近一次 Run 的结果，运行前为 null
        /// </summary>
        public TestResult TestResult { get; private set; }

        /// <summary>
        /// 以 InputImage 运行工具组并生成 TestResult。
        /// </summary>
        public void Run()
        {
            ToolGroup.InputImage = InputImage;
            ToolGroup.Run();

            TestResult result = new TestResult
            {
                Command = TriggerCommand,
                OutputImage = InputImage,
                TotalResult = ToolGroup.Flag,
                Message = ToolGroup.Message,
                Exception = (ToolGroup as InspectionToolGroup)?.Exception ?? (ToolGroup as InspectionCarrierToolgroup)?.Exception
            };
            // Data stays empty unless every output has a value, so Data.Count tells a found position.
            if (ToolGroup.Outputs.Flag)
            {
                for (int i = 0; i < ToolGroup.Outputs.Count; i++)
                {
                    result.Data.Add(ToolGroup.GetOutput(i));
                }
            }
            foreach (ITool tool in ToolGroup.Tools)
            {
                result.ItemFlags.Add(ToolGroup.IsAccept(tool));
            }
            result.Graphics.AddRange(ToolGroup.Graphics);
            TestResult = result;
        }

        /// <summary>
        /// 工具组保存在工程文件旁，返回工程文件中的作业节点。
        /// </summary>
        public XElement Save(string projectFile)
        {
            ToolGroup.SaveToFile(GetToolGroupFile(projectFile));
            return new XElement("VisionJob",
                new XAttribute("Name", TriggerCommand),
                new XAttribute("Exposure", Camera.ExposureTime.ToString("F3")));
        }

        /// <summary>
        /// 从工程文件的作业节点和工程文件旁的工具组文件读取。
        /// </summary>
        public void Load(string projectFile, XElement element)
        {
            XAttribute exposure = element.Attribute("Exposure");
            if (exposure != null)
            {
                Camera = new CameraSetting(Convert.ToDouble(exposure.Value), Camera.Sn, Camera.No, Camera.TriggerMode, Camera.MirrorX, Camera.MirrorY);
            }
            ToolGroup = ToolGroupFactory.CreateToolGroup(TriggerCommand);
            ToolGroup.LoadFromFile(GetToolGroupFile(projectFile));
        }

        private string GetToolGroupFile(string projectFile)
        {
            return Path.Combine(Path.GetDirectoryName(projectFile), TriggerCommand + ".job");
        }
    }
}
