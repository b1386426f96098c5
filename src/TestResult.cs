using System;
using System.Collections.Generic;
using HorizonVisionLib.Basic;
using HorizonVisionLib.Tools;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 视觉作业一次运行的结果
    /// </summary>
    public class TestResult
    {
        /// <summary>
        /// 作业的触发命令，前两个字符为相机编号
        /// </summary>
        public string Command { get; set; }

        public CeImage OutputImage { get; set; }

        public bool ShowGraphics { get; set; }

        public List<StaticGraphic> Graphics { get; set; } = new List<StaticGraphic>();

        /// <summary>
        /// 工具组的输出值，按输出顺序；输出不全时为空
        /// </summary>
        public List<object> Data { get; set; } = new List<object>();

        /// <summary>
        /// 每个工具是否通过
        /// </summary>
        public List<bool> ItemFlags { get; set; } = new List<bool>();

        public bool TotalResult { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
