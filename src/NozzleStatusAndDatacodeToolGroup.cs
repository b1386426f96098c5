/*
 * Runs the group's tools in sequence, flushing old graphics first and collecting each tool's
 * graphics afterwards. The flag fails when any tool is rejected or an exception occurs. On an
 * exception, only its message is kept and it replaces the per-tool lines. Elapsed milliseconds are
 * written in finally, so they are set on every exit.
 */
using System;
using System.Diagnostics;

namespace horizon.CleaningMachineLib
{
    public class NozzleStatusAndDatacodeToolGroup : HorizonVisionLib.Tools.ToolGroup
    {
        public NozzleStatusAndDatacodeToolGroup(string name)
            : base(name)
        { }

        public NozzleStatusAndDatacodeToolGroup(HorizonVisionLib.Tools.ToolGroup toolGroup)
            : base(toolGroup)
        { }

        public override void Run()
        {
            _flag = true;

            _message = "";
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
                        // Lines accumulate across tools, so two rejections give two
                        // CRLF-terminated lines in tool order.
                        _message += string.Format("{0}: {1}\r\n", t.Name, (t as HorizonVisionLib.Tools.IImageTool).RunStatus.Message);
                    }
                }

                var outputsFlag = _outputs.Flag;
            }
            catch (Exception e)
            {
                this._flag = false;
                this._message = e.Message;
            }
            finally
            {
                watch.Stop();

                this._elapsedTime = (int)watch.ElapsedMilliseconds;
            }
        }

        private void Init3DTool(HorizonVisionLib.Tools.ITool tool)
        {
        }
    }
}
