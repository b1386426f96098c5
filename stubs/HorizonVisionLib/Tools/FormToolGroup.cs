// Stand-in for the vendor's tool-group editor (it can't be had here): the group's XML in a text
// box; OK parses it back into the group, Cancel leaves the group as it was.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

namespace HorizonVisionLib.Tools
{
    public class FormToolGroup : Form
    {
        private readonly ToolGroup _toolGroup;
        private readonly TextBox _text;

        public FormToolGroup(ToolGroup toolGroup)
        {
            _toolGroup = toolGroup;
            Text = "Tool group " + toolGroup.Name;
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            _text = new TextBox
            {
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9),
                Text = toolGroup.ToXml().ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine)
            };
            var ok = new Button { Text = "OK" };
            ok.Click += Ok_Click;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton = cancel;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(_text);
            Controls.Add(buttons);
        }

        /// <summary>
        /// A bad text shows the error and keeps the dialog open.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            try
            {
                _toolGroup.FromXml(XElement.Parse(_text.Text));
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text);
            }
        }
    }
}
