/*
 * A user control that shows results in two HALCON smart windows, placed side by side or stacked
 * according to the Layout setting. The constructor builds the windows and the table layout. Load
 * then fixes their order in _windowControls and hooks up mouse-wheel forwarding. ShowResult can be
 * called from any thread: it marshals itself onto the UI thread, picks a window from the result
 * command, and draws the image followed by the result graphics. Close stops live display on the
 * first two cameras when their live flags are set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using HorizonVisionLib.Tools;
using horizon.CleaningMachineLib.Helper;
using horizon.CleaningMachineLib.Camera;
using System.Threading.Tasks;
using Horizon.Log;

namespace horizon.CleaningMachineLib
{
    /// <summary>
    /// Summary description for MainDisplay.
    /// </summary>
    public class MainDisplay : UserControl, IMainDisplay
    {
        #region Windows Fields

        HalconDotNet.HSmartWindowControl[] _windowControls;

        /// <summary>
        /// These flags are volatile so that a loop on another thread sees changes to them without
        /// caching the value.
        /// </summary>
        volatile bool _isLive1;
        Task _liveTask1;
        volatile bool _isLive2;
        Task _liveTask2;

        StaticGraphic[] _crossGraphics;

        private HalconDotNet.HSmartWindowControl _hSmartWindowControl1;
        private HalconDotNet.HSmartWindowControl _hSmartWindowControl2;
        private Panel panel1;
        private System.ComponentModel.IContainer components;

        #endregion

        #region ImageContent

        /// <summary>
        /// Pairs an image with the index of the window it is meant for.
        /// </summary>
        private class ImageContent
        {
            public HalconDotNet.HImage Image;
            public int Index;

            public ImageContent(HalconDotNet.HImage image, int index)
            {
                this.Image = image;
                this.Index = index;
            }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first, because InitLayout places the table into the
        /// designer-created panel1 field, which is null until then.
        /// </summary>
        public MainDisplay()
        {
            InitializeComponent();
            _hSmartWindowControl1 = new HalconDotNet.HSmartWindowControl();
            _hSmartWindowControl2 = new HalconDotNet.HSmartWindowControl();
            _hSmartWindowControl1.Dock = DockStyle.Fill;
            _hSmartWindowControl2.Dock = DockStyle.Fill;
            InitLayout();
        }

        private void InitLayout()
        {
            // This local panel1 hides the field; the designer panel is reached only through
            // this.panel1.
            Panel panel1 = new Panel();
            panel1.Dock = DockStyle.Fill;
            panel1.Controls.Add(_hSmartWindowControl1);
            Panel panel2 = new Panel();
            panel2.Dock = DockStyle.Fill;
            panel2.Controls.Add(_hSmartWindowControl2);
            TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
            tableLayoutPanel.Controls.Clear();
            tableLayoutPanel.Dock = DockStyle.Fill;
            // The comparison ignores case, so "horizontal" also gives two 50% columns. Any other
            // value, including the result for a missing key, stacks the windows in two 50% rows.
            string s = Util.GetAppSettings("Layout");
            if (string.Compare(s, "Horizontal", true)==0)
            {
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                tableLayoutPanel.Controls.Add(panel1, 0, 0);
                tableLayoutPanel.Controls.Add(panel2, 1, 0);
            }
            else
            {
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                tableLayoutPanel.Controls.Add(panel1, 0, 0);
                tableLayoutPanel.Controls.Add(panel2, 0, 1);
            }
            this.panel1.Controls.Add(tableLayoutPanel);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void MainDisplay_Load(object sender, EventArgs e)
        {
            // The null check means a repeated Load does not subscribe the wheel handlers twice.
            // Index 0 is window 1 and index 1 is window 2.
            if (this._windowControls == null)
            {
                this._windowControls = new HalconDotNet.HSmartWindowControl[]
                {
                    _hSmartWindowControl1, _hSmartWindowControl2
                };

                _hSmartWindowControl1.MouseWheel += new MouseEventHandler(hSmartWindowControl1_MouseWheel);
                _hSmartWindowControl2.MouseWheel += new MouseEventHandler(hSmartWindowControl2_MouseWheel);

                _crossGraphics = new StaticGraphic[2];
            }
        }

        /// <summary>
        /// Rebuilds the event with X and Y reduced by the control's Location in its parent, keeping
        /// the button, clicks and delta, then hands it to the control's own wheel handler. For
        /// example, a control at (10, 20) receiving (110, 220) forwards (100, 200).
        /// </summary>
        private void hSmartWindowControl2_MouseWheel(object sender, MouseEventArgs e)
        {
            var loc = _hSmartWindowControl2.Location;
            MouseEventArgs e2 = new MouseEventArgs(e.Button, e.Clicks, e.X - loc.X, e.Y - loc.Y, e.Delta);
            _hSmartWindowControl2.HSmartWindowControl_MouseWheel(sender, e2);
        }

        private void hSmartWindowControl1_MouseWheel(object sender, MouseEventArgs e)
        {
            var loc = _hSmartWindowControl1.Location;
            MouseEventArgs e2 = new MouseEventArgs(e.Button, e.Clicks, e.X - loc.X, e.Y - loc.Y, e.Delta);
            _hSmartWindowControl1.HSmartWindowControl_MouseWheel(sender, e2);
        }

        /// <summary>
        /// Builds a cross centred at row H/2 - 1 and column W/2 - 1, with a size of twice the image
        /// width so both lines run past every edge. For example, W 100 and H 80 give a centre of
        /// (39, 49) and a size of 200.
        /// </summary>
        private HalconDotNet.HXLDCont GenCrossLine(ICamera camera)
        {
            HalconDotNet.HXLDCont line = new HalconDotNet.HXLDCont();

            line.GenCrossContourXld(camera.ImageHeight / 2.0 - 1, camera.ImageWidth / 2.0 - 1, 2.0 * camera.ImageWidth, 0);

            return line;
        }

        public void ShowResult(TestResult result)
        {
            // BeginInvoke queues the call on the UI thread and returns at once, so the null checks
            // below throw on the UI thread, not back to the caller.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<TestResult>(ShowResult), result);
                return;
            }

            if (result == null)
            {
                throw new Exception("测试结果为空");
            }
            if (result.OutputImage == null)
            {
                throw new Exception("结果图像为空");
            }
            if (result.OutputImage.Image == null)
            {
                throw new Exception("结果图像为空");
            }

            // The window index comes from the second character of the command: "T2..." gives "2",
            // which becomes index 1, the second window. A command shorter than two characters, or
            // a digit other than 1 or 2, throws.
            string cmd = result.Command.Substring(0, 2);
            int index = Convert.ToInt32(cmd.Substring(1)) - 1;
            ShowImage(result.OutputImage.Image, index);

            // Result graphics are drawn after the image so they appear on top of it. Null entries
            // are skipped.
            if (result.ShowGraphics)
            {
                for (int i = 0; i < result.Graphics.Count; i++)
                {
                    StaticGraphic graphic = result.Graphics[i];
                    if (graphic != null)
                    {
                        _windowControls[index].HalconWindow.DispObj(graphic.Graphic);
                    }
                }
            }
        }

        /// <summary>
        /// When already on the UI thread, as it is when called from ShowResult, the image is drawn
        /// directly and therefore before the result graphics.
        /// </summary>
        private void ShowImage(HalconDotNet.HImage image, int index)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<HalconDotNet.HImage, int>(ShowImage), image, index);
                return;
            }

            this._windowControls[index].HalconWindow.DispObj(image);
            // The visible part is reset to the full image. Draw mode and colour are set afterwards
            // so that later graphics appear as cyan outlines.
            this._windowControls[index].SetFullImagePart(null);
            this._windowControls[index].HalconWindow.SetDraw("margin");
            this._windowControls[index].HalconWindow.SetColor("cyan");
        }


        private void btnGrab1_Click(object sender, EventArgs e)
        {
        }

        private void btnGrab2_Click(object sender, EventArgs e)
        {
        }

        private void btnLive1_Click(object sender, EventArgs e)
        {
        }

        private void StopLive1(ICamera camera)
        {
        }

        private void LiveProc1()
        {
            do
            {
            } while (this._isLive1);
        }

        private void btnLive2_Click(object sender, EventArgs e)
        {
        }

        private void StopLive2(ICamera camera)
        {
        }

        private void LiveProc2()
        {
            do
            {
            } while (this._isLive2);
        }

        /// <summary>
        /// Live view 1 is tied to camera 0 and live view 2 to camera 1 of the shared collection.
        /// Each camera is fetched only when its flag is set.
        /// </summary>
        public void Close()
        {
            if (_isLive1)
            {
                StopLive1(CameraCollection.Instance[0]);
            }
            if (_isLive2)
            {
                StopLive2(CameraCollection.Instance[1]);
            }
        }

        private void btnFit1_Click(object sender, EventArgs e)
        {
        }

        private void btnFit2_Click(object sender, EventArgs e)
        {
        }

        private void hWindowControl1_DoubleClick(object sender, EventArgs e)
        {
        }

        private void hWindowControl1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        #region Designer

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 600);
            this.panel1.TabIndex = 0;
            // 
            // MainDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "MainDisplay";
            this.Size = new System.Drawing.Size(800, 600);
            this.Load += new System.EventHandler(this.MainDisplay_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
