/*
 * Runs each tool of the group in order, collecting its graphics and building a pass flag and a
 * message while timing the whole run. The flag depends only on whether each tool is accepted and
 * whether an exception escapes. A caught exception is stored in Exception, and its message
 * replaces the accumulated tool lines.
 */
using System;
using System.Diagnostics;
using horizon.CleaningMachineLib.Helper;
using HO = HalconDotNet.HOperatorSet;
using DW = System.Drawing;
using DI = System.Drawing.Imaging;

namespace horizon.CleaningMachineLib
{
    public class InspectionToolGroup : HorizonVisionLib.Tools.ToolGroup
    {
        public Exception Exception { get; private set; }

        public InspectionToolGroup(string name)
            : base(name)
        { }

        public InspectionToolGroup(HorizonVisionLib.Tools.ToolGroup toolGroup)
            : base(toolGroup)
        { }

        public override void Run()
        {
            _flag = true;

            _message = "";
            Exception = null;
            _elapsedTime = 0;

            Stopwatch watch = Stopwatch.StartNew();

            try
            {
                _graphics.Flush();

                foreach (var t in _tools)
                {
                    Init3DTool(t);

                    t.Run();

                    this.AddToolGraphics(t);

                    if (!IsAccept(t))
                    {
                        _flag = false;
                        // Each rejected tool adds a CRLF-terminated line such as "Locate: not
                        // found". The tool must be an IImageTool for RunStatus to be read.
                        _message += string.Format("{0}: {1}\r\n", t.Name, (t as HorizonVisionLib.Tools.IImageTool).RunStatus.Message);
                    }
                }

                var outputsFlag = _outputs.Flag;
            }
            catch (Exception e)
            {
                this.Exception = e;
                this._flag = false;
                this._message = e.Message;
            }
            finally
            {
                watch.Stop();

                // This is set in finally, so every exit path records the elapsed milliseconds.
                this._elapsedTime = (int)watch.ElapsedMilliseconds;
            }
        }

        private void Init3DTool(HorizonVisionLib.Tools.ITool tool)
        {
        }
    }
}
