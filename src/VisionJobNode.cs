using System.Windows.Forms;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// 工程树中的视觉作业节点
    /// </summary>
    internal class VisionJobNode : TreeNode
    {
        public VisionJob VisionJob { get; }

        public VisionJobNode(VisionJob visionJob)
            : base(visionJob.TriggerCommand)
        {
            VisionJob = visionJob;
        }
    }
}
