/*
 * Drives the MainDisplay and ProjectEdit controls inside real forms on the UI thread, the way an
 * operator would. Machine.Show places a drawn image in front of a camera. A button is then clicked
 * by name, and the result is read back from labels, the tree, numeric boxes, saved files, or
 * private HALCON window state reached by reflection. Windows.Forms timers, started on the same
 * thread, answer or close any dialog a click opens, so clicks do not wait on a person. The helpers
 * at the end find controls by name or type anywhere under a root and click them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HalconDotNet;
using HorizonVisionLib.Tools;
using Xunit;

namespace horizon.CleaningMachineLib.Tests
{
    /// <summary>
    /// MainDisplay and ProjectEdit in a form under Xvfb.
    /// </summary>
    [Collection("Machine")]
    public class UiTests
    {
        /// <summary>
        /// Each test gets a new instance, so the shared machine is set up before every test.
        /// </summary>
        public UiTests()
        {
            Machine.Use();
        }

        [Fact]
        public void ResultOfAT2JobShowsInTheSecondWindowWithItsGraphics()
        {
            // Two discs on the T2 image, as the nozzle job expects to find them.
            Machine.Show(Machine.T2, new Img().Disc(60, 150, 8).Disc(180, 170, 8));
            Machine.OnUiThread(() =>
            {
                using (var form = new Form { Width = 800, Height = 400 })
                {
                    var display = new MainDisplay { Dock = DockStyle.Fill };
                    form.Controls.Add(display);
                    form.Show();
                    // Lets the new form process its pending messages before the display is handed
                    // to the vision code.
                    Application.DoEvents();
                    CleaningVisionFunctions.SetMainForm(display);
                    try
                    {
                        CleaningVisionFunctions.GetNozzlePosition(0, 0, out _, out _, out _);
                    }
                    finally
                    {
                        // The display is unhooked before the form is disposed, so later jobs do
                        // not draw into a dead control.
                        CleaningVisionFunctions.SetMainForm(null);
                    }
                    var first = Window(display, "_hSmartWindowControl1");
                    var second = Window(display, "_hSmartWindowControl2");
                    // A T2 job draws only into the second window, so the first window must still
                    // hold no image.
                    Assert.Null(Shown(first, "Image"));
                    // The second window keeps the grabbed image, 320 pixels wide, and two
                    // contours, one per disc.
                    Assert.Equal(320, ((HImage)Shown(second, "Image")).Width);
                    Assert.Equal(2, ((System.Collections.ICollection)Shown(second, "Contours")).Count);
                    // Layout = Horizontal: the second window stands right of the first.
                    Assert.True(second.PointToScreen(Point.Empty).X >= first.PointToScreen(new Point(first.Width, 0)).X);
                }
            });
        }

        [Fact]
        public void ProjectEditMakesARecipeThatLoadsAgain()
        {
            // The recipe folder is removed first, so "btnAddNew" creates EditTest from scratch and
            // the final checks see only this run's files.
            string folder = Path.Combine(App.ProductFolder, "EditTest");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Machine.OnUiThread(() =>
            {
                using (var form = new Form { Width = 900, Height = 700 })
                using (var timer = new Timer { Interval = 100 })
                {
                    var edit = ShowEdit(form);
                    string tools = "";
                    // Each tick answers every open FormToolGroup dialog by writing the current
                    // tools value as a ToolGroup document and pressing OK. This lets the click on
                    // "btnAdd" return.
                    timer.Tick += (s, e) =>
                    {
                        foreach (var dialog in Application.OpenForms.OfType<FormToolGroup>().ToList())
                        {
                            Find<TextBox>(dialog, null).Text = "<ToolGroup>" + tools + "</ToolGroup>";
                            Find<Button>(dialog, null, "OK").PerformClick();
                        }
                    };
                    timer.Start();

                    Click(edit, "btnAddNew");
                    Find<TextBox>(edit, "txtProjectName").Text = "EditTest";
                    Click(edit, "btnConfirm");
                    Machine.Show(Machine.T1, new Img().Disc(90, 250, 8));
                    Find<ComboBox>(edit, "cmbStep").SelectedIndex = 6;
                    Click(edit, "btnGrab");
                    // tools is captured by the tick handler, so setting it just before "btnAdd"
                    // decides which job's tools the dialog receives.
                    tools = Machine.Jobs["T1上料载具mark定位"];
                    Click(edit, "btnAdd");
                    Click(edit, "btnRunOnce");
                    // lblMsg reports the job's name and OK after one run with the T1 image in
                    // place.
                    Assert.Contains("Name: T1上料载具mark定位 OK", Find<Label>(edit, "lblMsg").Text);

                    Machine.Show(Machine.T2, new Img().Disc(60, 150, 8).Disc(180, 170, 8));
                    // Index 1 picks the second camera, whose image now shows the two T2 discs.
                    Find<ComboBox>(edit, "cmbSelectCamera").SelectedIndex = 1;
                    Find<ComboBox>(edit, "cmbStep").SelectedIndex = 20;
                    Click(edit, "btnGrab");
                    tools = Machine.Jobs["T2吸嘴盘位置"];
                    Click(edit, "btnAdd");
                    Click(edit, "btnRunOnce");
                    // The nozzle pose: the first mark through the stationary calibration and the plate's angle.
                    Assert.Contains(string.Format("{0:F3}, {1:F3}, {2:F3}", 199.6, 102.4, Math.Atan2(-0.8, 4.8) * 180 / Math.PI), Find<Label>(edit, "lblMsg").Text);
                    Find<NumericUpDown>(edit, "numExposure").Value = 7;
                    Click(edit, "btnSetExposure");
                    Find<NumericUpDown>(edit, "numNozzlePositionX").Value = 1.5m;
                    Click(edit, "btnNozzlePositionSet");
                    Click(edit, "btnSave");
                    // The timer stops before the reload checks, so nothing closes dialogs while
                    // they run.
                    timer.Stop();

                    // A job picked, then a recipe loaded: the control shows that recipe whole, and the
                    // photo position left in its box from TestProduct (200) gives way to the recipe's.
                    var tree = Find<TreeView>(edit, "treeView1");
                    // A job node stays selected across the reload. This checks that UpdateProject
                    // still rebuilds the whole tree and every box.
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    CleaningVisionFunctions.LoadProject("EditTest");
                    edit.UpdateProject();
                    Assert.Equal(2, tree.Nodes[0].Nodes.Count);
                    Assert.Equal(1.5m, Find<NumericUpDown>(edit, "numNozzlePositionX").Value);
                    // The photo position is 0 in the reloaded recipe, replacing the 200 that
                    // TestProduct had left in the box.
                    Assert.Equal(0m, Find<NumericUpDown>(edit, "numPhotoPositionX").Value);
                }
            });

            // Loads the saved recipe outside the UI, so the asserts below check what reached disk
            // and not what the control still holds.
            CleaningVisionFunctions.LoadProject("EditTest");
            Project project = CleaningVisionFunctions._App.CurrentProject;
            // Jobs keep the order in which they were added.
            Assert.Equal(new[] { "T1上料载具mark定位", "T2吸嘴盘位置" }, project.VisionJobs.Select(j => j.TriggerCommand));
            Assert.Equal(7, project["T2吸嘴盘位置"].Camera.ExposureTime);
            Assert.Equal(1.5, project.NozzlePosition.X);
            Assert.True(File.Exists(Path.Combine(folder, "T1上料载具mark定位.job")));
        }

        [Fact]
        public void ProjectEditRecoversFromARefusedNameAndAFailedSave()
        {
            // A file where the recipe "SaveFails" would have its folder, and a recipe with no jobs.
            File.WriteAllText(Path.Combine(App.ProductFolder, "SaveFails"), "");
            // A recipe saved with a name but no jobs, which the edit control must be able to show.
            new Project { Name = "NoJobs" }.Save(App.ProductFolder);
            try
            {
                Machine.OnUiThread(() =>
                {
                    using (var form = new Form { Width = 900, Height = 700 })
                    using (var timer = new Timer { Interval = 100 })
                    {
                        var edit = ShowEdit(form);
                        int messages = 0;
                        // Each tick closes every form other than the host and counts it. messages
                        // is therefore the number of dialogs that were opened.
                        timer.Tick += (s, e) =>
                        {
                            foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                            {
                                messages++;
                                dialog.Close();
                            }
                        };
                        timer.Start();

                        CleaningVisionFunctions.LoadProject("NoJobs");
                        edit.UpdateProject();
                        // A recipe without jobs leaves the tree with no nodes at all.
                        Assert.Empty(Find<TreeView>(edit, "treeView1").Nodes);

                        // "TestProduct" is there already: a new name that differs only in case is refused.
                        Click(edit, "btnAddNew");
                        Find<TextBox>(edit, "txtProjectName").Text = "testproduct";
                        Click(edit, "btnConfirm");
                        // Exactly one dialog was shown for the refused name.
                        Assert.Equal(1, messages);
                        // "btnAdd" stays disabled, so no job can be added to a recipe that was
                        // never accepted.
                        Assert.False(Find<Button>(edit, "btnAdd").Enabled);

                        Find<TextBox>(edit, "txtProjectName").Text = "SaveFails";
                        Click(edit, "btnConfirm");
                        Click(edit, "btnSave");
                        timer.Stop();
                        // The name SaveFails is accepted without a dialog. Only the failed save,
                        // blocked by the file of that name, adds the second message.
                        Assert.Equal(2, messages);
                        // "btnSave" stays enabled after the failure, so the operator can try to
                        // save again.
                        Assert.True(Find<Button>(edit, "btnSave").Enabled);
                    }
                });
            }
            finally
            {
                // Removes the blocking file and the NoJobs recipe, even after a failure, so other
                // tests that list recipes do not see them.
                File.Delete(Path.Combine(App.ProductFolder, "SaveFails"));
                Directory.Delete(Path.Combine(App.ProductFolder, "NoJobs"), true);
            }
        }

        /// <summary>
        /// Docks a new ProjectEdit into the form and shows it. It then lets pending messages run,
        /// so the control is on screen before the first click.
        /// </summary>
        private static ProjectEdit ShowEdit(Form form)
        {
            var edit = new ProjectEdit { Dock = DockStyle.Fill };
            form.Controls.Add(edit);
            form.Show();
            Application.DoEvents();
            return edit;
        }

        /// <summary>
        /// Reads a non-public MainDisplay field by name. If no field has that name, GetField
        /// returns null and the call throws.
        /// </summary>
        private static HSmartWindowControl Window(MainDisplay display, string field)
        {
            return (HSmartWindowControl)typeof(MainDisplay).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(display);
        }

        /// <summary>
        /// Reads a non-public instance property of the control's HalconWindow, by name, to see what
        /// that window holds.
        /// </summary>
        private static object Shown(HWindowControl window, string property)
        {
            return typeof(HWindow).GetProperty(property, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.HalconWindow);
        }

        private static T Find<T>(Control root, string name, string text = null) where T : Control
        {
            // With a null name, every descendant is searched. Otherwise Controls.Find searches by
            // name through all levels. The first match of type T, and of the given text when one
            // is given, is returned; with no match, First throws.
            return (name == null ? All(root) : root.Controls.Find(name, true)).OfType<T>().First(c => text == null || c.Text == text);
        }

        private static Control[] All(Control root)
        {
            // Depth-first: each control comes before its own children, so the first match is the
            // outermost one in control order.
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
        }

        private static void Click(Control root, string name)
        {
            // Finds the button by name and clicks it, then lets the messages that the click queued
            // run before the test goes on.
            Find<Button>(root, name).PerformClick();
            Application.DoEvents();
        }
    }
}
