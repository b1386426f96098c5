// Stand-in for the vendor's vision library (it can't be had here): the tool interfaces.
using HorizonVisionLib.Basic;

namespace HorizonVisionLib.Tools
{
    public interface ITool
    {
        string Name { get; }

        void Run();
    }

    public interface IImageTool : ITool
    {
        CeImage InputImage { get; set; }

        RunStatus RunStatus { get; }
    }

    /// <summary>
    /// Whether the tool's last run accepted, and why not.
    /// </summary>
    public class RunStatus
    {
        public RunStatus(bool result, string message)
        {
            Result = result;
            Message = message;
        }

        public bool Result { get; }

        public string Message { get; }
    }
}
