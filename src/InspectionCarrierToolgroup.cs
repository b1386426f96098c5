/*
 * Runs every tool of the group in order and folds their results into one pass flag, a message and
 * an elapsed time. Run resets all three at the start, flushes old graphics, gathers each tool's
 * graphics and appends a line for each rejected tool. It then also requires the group outputs'
 * Flag to be true. Any exception stops the loop and is kept in Exception.
 */
using System;
using System.Diagnostics;
using horizon.CleaningMachineLib.Helper;
using HO = HalconDotNet.HOperatorSet;
using HW = HorizonVisionLib.Tools;
using DW = System.Drawing;
using DI = System.Drawing.Imaging;

namespace horizon.CleaningMachineLib
{
    class InspectionCarrierToolgroup : HorizonVisionLib.Tools.ToolGroup
    {
        public Exception Exception { get; private set; }

        public InspectionCarrierToolgroup(string name)
            : base(name)
        { }

        public InspectionCarrierToolgroup(HorizonVisionLib.Tools.ToolGroup toolGroup)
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
                        _message += string.Format("{0}: {1}\r\n", t.Name, (t as HorizonVisionLib.Tools.IImageTool).RunStatus.Message);
                    }
                }

                // For example, if all tools are accepted but the outputs Flag is false, the group
                // fails with an empty message.
                _flag = _flag && _outputs.Flag;
            }
            catch (Exception e)
            {
                // The exception's message replaces any tool lines gathered before the throw.
                this.Exception = e;
                this._flag = false;
                this._message = e.Message;
            }
            finally
            {
                watch.Stop();

                // This is set in finally, so the time is recorded even after an exception.
                this._elapsedTime = (int)watch.ElapsedMilliseconds;
            }
        }

        private void Init3DTool(HW.ITool tool)
        {
        }
    }
}
