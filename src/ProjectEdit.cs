/*
 * Edits one cleaning-machine project: its list of vision jobs, shown as a tree, and its nozzle and
 * photo poses. Images come from the camera picked in cmbSelectCamera (a single grab or a live
 * stream) or from a file, and are kept in _view. When a job is added or run, _view becomes its
 * input, and the job's TestResult is drawn on the Halcon window wrapper and written to lblMsg. The
 * fields _project, _selectedVisionJob, _view and _selectedCamera are shared by every handler, and
 * _isLive and _isBusy are also read by the live background task. Load sets up the combos and
 * buttons, UpdateProject reloads after the application's current project changes, and Close stops
 * live acquisition.
 */
using HorizonVisionLib;
using HorizonVisionLib.Basic;
using HorizonVisionLib.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using horizon.CleaningMachineLib.Camera;

namespace horizon.CleaningMachineLib {
    public partial class ProjectEdit : UserControl {
        private Project _project;  // 此时的专案
        /// <summary>
        /// True when there was no project at load or a blank one was started with 新增专案;
        /// InitButtonEnable uses it to disable every editing button.
        /// </summary>
        private bool _isAddNew;
        /// <summary>
        /// Volatile because LiveProc reads it on a thread-pool thread while the UI thread clears it
        /// in StopLive; the loop ends once it is false.
        /// </summary>
        private volatile bool _isLive;
        /// <summary>
        /// Guard used in ShowImage; a frame that arrives while it is set is dropped rather than
        /// queued.
        /// </summary>
        private volatile bool _isBusy;
        /// <summary>
        /// The task running LiveProc; StopLive sets it to null only when the task ends within its 2
        /// s wait.
        /// </summary>
        private Task _liveTask;
        /// <summary>
        /// Order matters: cmbSelectCamera index 0 picks the T1 job names, and
        /// UpdateUiBySelectedTool maps camera digit n to index n-1.
        /// </summary>
        private readonly string[] _cameraNames;
        /// <summary>
        /// Key into CameraCollection.Instance, copied from the combo text each time the camera
        /// selection changes.
        /// </summary>
        private string _selectedCamera;

        /// <summary>
        /// Wraps hWindowControl1 for image display, overlay graphics, fitting, and pixel and zoom
        /// events.
        /// </summary>
        private CeWindowControl _windowControl;
        /// <summary>
        /// The last grabbed or loaded image; btnAdd requires it, and btnRunOnce feeds it to the
        /// selected job.
        /// </summary>
        private CeImage _view;
        /// <summary>
        /// The job of the selected tree node; UpdateTreeView uses it to select the same job again
        /// after a rebuild.
        /// </summary>
        private VisionJob _selectedVisionJob;

        public ProjectEdit() {
            InitializeComponent();
            // The project is read here, before Load runs, so Load can tell an empty start (null)
            // from an existing project.
            _project = CleaningVisionFunctions._App.CurrentProject;
            _cameraNames = new[]{ "T1", "T2" };

            _windowControl = new CeWindowControl(hWindowControl1);
            _windowControl.PixelInfoUpdated += _windowControl_PixelInfoUpdated;
            _windowControl.ImageRatioUpdated += _windowControl_ImageRatioUpdated;
        }
        private void _windowControl_ImageRatioUpdated(object sender, double e) {
            if (InvokeRequired) {
                // The wrapper can raise this off the UI thread, so the call is posted back to the
                // UI thread with the same arguments before any label is touched.
                BeginInvoke(new EventHandler<double>(_windowControl_ImageRatioUpdated), sender, e);
                return;
            }

            // The ratio is a fraction; for example 0.5 is shown as "Image ratio 50.00%".
            lblImageRatio.Text = string.Format("Image ratio {0:0.00}%", e * 100.0);
        }
        private void _windowControl_PixelInfoUpdated(object sender, PixelInfo e) {
            if (InvokeRequired) {
                BeginInvoke(new EventHandler<PixelInfo>(_windowControl_PixelInfoUpdated), sender, e);
                return;
            }
            lblPixelInfo.Text = e.ToString();
        }

        /// <summary>
        /// ProjectEditUserControl 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProjectEdit_Load(object sender, EventArgs e) {
            // Both flags start cleared so that the first Live click starts streaming and ShowImage
            // accepts frames.
            lblMsg.Text = "";
            _isLive = false;
            _isBusy = false;
            if (_project == null) {
                _isAddNew = true;
            }
            else {
                _isAddNew = false;
                UpdateUIByProduct();
            }
            // Setting SelectedIndex inside this call raises cmbSelectCamera_SelectedIndexChanged,
            // which fills cmbStep and sets numExposure.
            InitCmbSelectCamera();
            InitButtonEnable();

            // Subscribed last so that the exposure values written during setup are not sent to a
            // camera; later programmatic changes (selecting a camera or job) do send them.
            numExposure.ValueChanged += numExposure_ValueChanged;
        }
        /// <summary>
        /// 更新控件界面
        /// </summary>
        public void UpdateProject() {
            // Public entry point for when the application's current project changes. When the new
            // project is null, the controls keep their old content.
            _project = CleaningVisionFunctions._App.CurrentProject;
            _selectedVisionJob = null;  // The previous project's job is not in the new one.
            if (_project != null) {
                UpdateUIByProduct();                
            }           
        }
        /// <summary>
        /// 按当前专案更新界面
        /// </summary>
        private void UpdateUIByProduct() {
            // Requires a non-null _project; both callers check for that first.
            txtProjectName.Text = _project.Name;
            UpdateTreeView();
            UpdatePositions();
        }
        private void UpdateTreeView() {
            // With no jobs the tree is only emptied, so no node of the previous project stays.
            if (_project.VisionJobs.Count == 0) {
                treeView1.Nodes.Clear();
                return;
            }
            // BeginUpdate and EndUpdate suppress repainting while the tree is rebuilt. The rebuild
            // has one "Tasks" root with one child per job, in list order.
            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();
            var root = new TreeNode("Tasks");
            treeView1.Nodes.Add(root);
            for (int i = 0; i < _project.VisionJobs.Count; i++) {
                var node = new VisionJobNode(_project.VisionJobs[i]);
                node.ForeColor = Color.Black;
                root.Nodes.Add(node);
            }
            treeView1.ExpandAll();
            treeView1.EndUpdate();
            if (_selectedVisionJob != null) {
                // Relies on child index matching the job's index in VisionJobs, which the loop
                // above sets up.
                treeView1.SelectedNode = root.Nodes[_project.VisionJobs.IndexOf(_selectedVisionJob)];
                HighLightSelectedTask();
            }
        }
        private void UpdatePositions() {
            // The boxes accept -1000 to 1000 with three decimals (set in the designer);
            // NumericUpDown throws ArgumentOutOfRangeException if a pose value falls outside that
            // range.
            numNozzlePositionX.Value = (decimal)_project.NozzlePosition.X;
            numNozzlePositionY.Value = (decimal)_project.NozzlePosition.Y;
            numNozzlePositionRotation.Value = (decimal)_project.NozzlePosition.Rotation;

            numPhotoPositionX.Value = (decimal)_project.PhotoPosition.X;
            numPhotoPositionY.Value = (decimal)_project.PhotoPosition.Y;
            numPhotoPositionRotation.Value = (decimal)_project.PhotoPosition.Rotation;
        }

        /// <summary>
        /// 高亮显示一个节点
        /// </summary>
        private void HighLightSelectedTask() {
            // Assumes a node is selected; the only caller has just assigned SelectedNode.
            treeView1.SelectedNode.BackColor = SystemColors.Highlight;
            treeView1.SelectedNode.ForeColor = Color.White;
        }

        private void InitCmbSelectCamera() {
            // Replaces the designer's items with _cameraNames. _selectedCamera is set again after
            // the index change, from the same combo text.
            cmbSelectCamera.Items.Clear();
            cmbSelectCamera.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (var cam in _cameraNames) {
                cmbSelectCamera.Items.Add(cam);
            }
            cmbSelectCamera.SelectedIndex = 0;
            _selectedCamera = cmbSelectCamera.Text;
        }
        private void InitButtonEnable() {
            // The name box and Confirm stay disabled in both cases, until 新增专案 is clicked.
            btnConfirm.Enabled = false;
            txtProjectName.Enabled = false;

            btnSave.Enabled = !_isAddNew;
            btnLive.Enabled = !_isAddNew;
            btnGrab.Enabled = !_isAddNew;
            btnDelete.Enabled = !_isAddNew;
            btnAdd.Enabled = !_isAddNew;
            btnRunOnce.Enabled = !_isAddNew;
            btnOpenImageFile.Enabled = !_isAddNew;
            btnSaveImage.Enabled = !_isAddNew;
            cmbSelectCamera.Enabled = !_isAddNew;
            cmbStep.Enabled = !_isAddNew;
            btnSetExposure.Enabled = !_isAddNew;
        }
        /// <summary>
        /// Raised by user edits and by code that writes numExposure.Value, so selecting a camera or
        /// a job also pushes that exposure to the hardware.
        /// </summary>
        private void numExposure_ValueChanged(object sender, EventArgs e) {
            try {
                var camera = GetSelectedCamera();
                if (camera == null) {
                    throw new Exception( "相机未选中");
                }
                // The box minimum is 0.1 (decimal bits 1 with scale 1), so values from 0.1 to 0.19
                // are accepted in the UI but not sent to the camera.
                if ((double)numExposure.Value < 0.2)
                    return;//避免出现exposure段错误               
                        
                camera.SetExposure((double)numExposure.Value);
            }
            catch (Exception exception) {
                MessageBox.Show(exception.Message);
            }
        }
        //根据combox选择的相机名称返回一个相机
        private ICamera GetSelectedCamera() {
            // Looks the camera up by the combo's name; numExposure_ValueChanged treats a null
            // result as "no camera selected".
            return CameraCollection.Instance[_selectedCamera];
        }
        /// <summary>
        /// 点击“新增专案”按钮，新建专案，此时为空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddNew_Click(object sender, EventArgs e) {
            txtProjectName.Enabled = true;
            txtProjectName.Focus();
            AddNewProduct();
        }
        /// <summary>
        /// Offers to save a dirty project before replacing it. The new blank Project exists only in
        /// this control and is not given to the application.
        /// </summary>
        private void AddNewProduct() {
            CheckAndSaveProduct();
            _isAddNew = true;
            _project = new Project();
            AddNewProductClickedButtonEnable();
            treeView1.Nodes.Clear();  //清空树
        }
        private void CheckAndSaveProduct() {
            //检查当前的专案，提醒保存
            if (_project != null) {
                if (_project.IsDirty) {
                    DialogResult rr = MessageBox.Show("是否保存当前专案？", "询问", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (rr == DialogResult.OK) {
                        // Saves to App.ProductFolder and clears IsDirty. Cancel only clears the
                        // flag, and the object is then discarded by AddNewProduct.
                        SaveProduct();
                    }
                    else {
                        _project.IsDirty = false;
                    }
                }
            }
        }
        private void AddNewProductClickedButtonEnable() {
            // Adding jobs stays blocked until a name is confirmed, because btnConfirm_Click is
            // what enables btnAdd again.
            btnConfirm.Enabled = true;
            txtProjectName.Text = "";
            btnAdd.Enabled = false;
        }
        /// <summary>
        /// 新建专案确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfirm_Click(object sender, EventArgs e) {
            try {
                // Names shorter than two characters are rejected: "A" fails and "AB" passes. The
                // exception goes to the catch below.
                if (txtProjectName.Text.Length < 2) {
                    throw new Exception("名称必须不得少于2个字符");
                }
                txtProjectName.Enabled = false;
                btnConfirm.Enabled = false;
                string projectName = txtProjectName.Text;
                // Names are checked against folder names under App.ProductFolder, ignoring case as
                // the Windows file system does, since each project is stored in its own folder.
                if (ProjectsContains(projectName)) {
                    MessageBox.Show(string.Format("已包含此专案\r\n{0}", projectName));
                    // On a duplicate the box is reset to the current project's name, which for a
                    // fresh Project may be empty, and the name box and Confirm are enabled again.
                    txtProjectName.Text = _project.Name;
                    txtProjectName.Enabled = true;
                    btnConfirm.Enabled = true;
                    return;
                } else {
                    // Only the in-memory name is set; nothing is written to disk until Save.
                    _project.Name = projectName;
                    ConfirmedButtonEnable();
                    treeView1.Nodes.Clear();  //清空树
                }
            }
            catch (Exception exception) {
                ShowException(exception);
            }
        }
        private bool ProjectsContains(string name) {
            Boolean result = false;
            //一个文件夹代表一个专案folder
            string[] folders = Directory.GetDirectories(App.ProductFolder);
            foreach (var folder in folders) {
                //截取路径最后一个分割符后面的文件夹名字
                int lastIndex = folder.LastIndexOf(Path.DirectorySeparatorChar);
                int vfolderLength = folder.Length;
                string projectfolder = folder.Substring(lastIndex + 1, vfolderLength - lastIndex - 1);
                if (string.Compare(name, projectfolder, StringComparison.OrdinalIgnoreCase) == 0) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 专案名确认后，使能工具树、相机
        /// </summary>
        private void ConfirmedButtonEnable() {
            btnSave.Enabled = true;
            btnAdd.Enabled = true;
            btnDelete.Enabled = true;
            btnRunOnce.Enabled = true;
            btnGrab.Enabled = true;
            btnSaveImage.Enabled = true;
            btnOpenImageFile.Enabled = true;
            btnLive.Enabled = true;

            btnSetExposure.Enabled = true;
            cmbStep.Enabled = true;
            cmbSelectCamera.Enabled = true;
            // Writing numExposure here raises ValueChanged, which writes the camera's own exposure
            // back to it.
            UpdateExposureByCamera();
        }
        private void UpdateExposureByCamera() {
            var camera = GetSelectedCamera();
            // Reads the live camera object's Exposure, not the stored CameraSetting read in
            // cmbSelectCamera_SelectedIndexChanged.
            numExposure.Value = (decimal)camera.Exposure;
        }

        private static void ShowException(Exception exception) {
            // The caption is the exception's type name, for example "ArgumentNullException".
            MessageBox.Show(exception.Message, exception.GetType().Name);
        }

        private void btnSetExposure_Click(object sender, EventArgs e) {
            var node = treeView1.SelectedNode as VisionJobNode;
            if (node == null) {
                MessageBox.Show("未选中任务");
                return;
            }
            // CameraSetting is rebuilt with only the exposure changed and the other five values
            // copied. This changes the job's stored setting; the physical camera is updated
            // through numExposure_ValueChanged.
            var cameraSetting = new CameraSetting((double)numExposure.Value, node.VisionJob.Camera.Sn, node.VisionJob.Camera.No,
                node.VisionJob.Camera.TriggerMode, node.VisionJob.Camera.MirrorX, node.VisionJob.Camera.MirrorY);
            node.VisionJob.Camera = cameraSetting;
        }

        private void btnGrab_Click(object sender, EventArgs e) {
            try {
                //导示线Graphics需要清除
                _windowControl.ClearGraphics();
                _view = GetSelectedCamera().Acquire();
                if (_view == null)
                    throw new Exception("图像为空");
                ShowImage(_view);
                // Fits again because ShowImage fits only when no image was shown before.
                _windowControl.Fit(); //适应窗体	
            }
            catch (Exception exception) {
                MessageBox.Show(exception.Message);
            }
        }
        
        private void ShowImage(CeImage view) {
            ShowImage(view.Image);
        }
        private void ShowImage(HalconDotNet.HImage image) {
            if (InvokeRequired) {
                // LiveProc calls this from a pool thread, so the call is posted to the UI thread
                // and the caller does not wait.
                BeginInvoke(new Action<HalconDotNet.HImage>(ShowImage), image);
                return;
            }

            if (image == null) {
                return;
            }
            //防止快速调用导致的死机
            if (!_isBusy) {
                _isBusy = true;
                // Only the first image is fitted, so a live stream keeps the user's current zoom
                // and pan.
                bool fit = _windowControl.Image == null;
                _windowControl.Image = image;
                if (fit) _windowControl.Fit();
                _isBusy = false;
            }
        }

        private void btnLive_Click(object sender, EventArgs e) {
            var camera = GetSelectedCamera();
            if (_isLive) {
                //停止Live采集
                StopLive(camera);
                btnGrab.Enabled = true;
                btnRunOnce.Enabled = true;
                btnSave.Enabled = true;
                cmbSelectCamera.Enabled = true;
                btnLive.BackColor = SystemColors.Control;
            }
            else {
                _isLive = true;
                // Free-run mode and StartAcquire come before the task starts, so LiveProc finds
                // frames in ImageQ. Camera selection is locked because LiveProc looks the camera
                // up again on each pass.
                camera.SetTriggerMode(horizon.CleaningMachineLib.Camera.TriggerMode.Freerun);
                camera.StartAcquire();
                _liveTask = Task.Run(() => LiveProc());
                btnGrab.Enabled = false;
                btnRunOnce.Enabled = false;
                btnSave.Enabled = false;
                cmbSelectCamera.Enabled = false;
                btnLive.BackColor = Color.Cyan;
            }
        }
        /// <summary>
        /// Order: stop the camera, switch back to software trigger, then clear the flag and wait up
        /// to 2 s for LiveProc to exit. The wait does not deadlock, because LiveProc only posts
        /// frames with BeginInvoke.
        /// </summary>
        private void StopLive(ICamera camera) {           
            camera.StopAcquire();
            camera.SetTriggerMode(horizon.CleaningMachineLib.Camera.TriggerMode.Software);
            _isLive = false;
            if (_liveTask != null && _liveTask.Wait(2000)) {
                _liveTask = null;
            }
        }
        /// <summary>
        /// Polls the selected camera's ImageQ and sleeps 20 ms when it is empty. Each frame goes to
        /// ShowImage, which may drop it if the UI is still drawing.
        /// </summary>
        private void LiveProc() {
            CeImage view;
            while (_isLive) {
                var camera = GetSelectedCamera();
                if (camera.ImageQ.TryDequeue(out view)) {
                    ShowImage(view.Image);
                } else {
                    Thread.Sleep(20);
                }
            }
        }

        private void btnOpenImageFile_Click(object sender, EventArgs e) {
            string filename = string.Empty;
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog()) {
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    filename = openFileDialog1.FileName;
            }
            if (string.IsNullOrEmpty(filename))
                return;

            // A read failure is shown and leaves _view and the display unchanged.
            HalconDotNet.HImage hobject_image = new HalconDotNet.HImage();
            try {
                hobject_image.ReadImage(filename);
            }
            catch (Exception exception) {
                ShowException(exception);
                return;
            }
            _windowControl.ClearGraphics();
            // The file image is wrapped as if it came from the selected camera, with index 0 and
            // the camera name passed for both text arguments.
            _view = new CeImage(hobject_image, 0, cmbSelectCamera.Text, cmbSelectCamera.Text);
            ShowImage(_view); //显示图像，并使图像适应resultWindow大小            
            _windowControl.Fit(); //适应窗体

            var node = treeView1.SelectedNode as VisionJobNode;
            if (node == null) return;
            // When a job node is selected, the loaded image also becomes that job's input.
            node.VisionJob.InputImage = _view;
        }

        private void btnSaveImage_Click(object sender, EventArgs e) {
            if (_windowControl.Image == null)
                return;
            using (SaveFileDialog saveFileDialog1 = new SaveFileDialog()) {
                saveFileDialog1.Filter = "*.tif|*.tif";
                saveFileDialog1.DefaultExt = "tif";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                    string filename = saveFileDialog1.FileName;
                    // Saves whatever is displayed (a grab, a live frame or a result image) as
                    // TIFF.
                    HalconDotNet.HImage hobject_image = _windowControl.Image;
                    hobject_image.WriteImage("tiff", 0, filename);
                }
            }
        }
        #region Vision Tools
        //添加工具
        private void btnAdd_Click(object sender, EventArgs e) {
            try {
                // The job name is the camera name followed by the step name, for example "T1" plus
                // the first T1 job name; a name already in the project is rejected.
                string name = cmbSelectCamera.Text + cmbStep.Text;
                if (_project.Contains(name)) {
                    throw new Exception(name + " 已添加");
                }

                var setting = CameraCollection.Instance.GetCameraSetting(cmbSelectCamera.Text);
                if (string.IsNullOrEmpty(setting.No))
                    throw new ArgumentNullException("camSetting");
                if (_view == null)
                    throw new ArgumentNullException("输入图像为空");

                // The tool group is chosen by the job's TriggerCommand and starts on _view. The
                // job joins the project only if the editor closes with OK, and the tree is rebuilt
                // either way.
                var job = VisionJobFactory.Create(name, setting);
                var tg = ToolGroupFactory.CreateToolGroup(job.TriggerCommand);
                tg.InputImage = _view;
                job.ToolGroup = tg;
                using (FormToolGroup f = new FormToolGroup(job.ToolGroup)) {
                    if (f.ShowDialog() == DialogResult.OK) {
                        _project.Add(job);
                        _selectedVisionJob = job;
                    }
                }
            
                UpdateTreeView();
            }
            catch (Exception ex) {
                ShowException(ex);
            }
        }
        /// <summary>
        /// 编辑参数
        /// </summary>
        private void treeView1_DoubleClick(object sender, EventArgs e) {
            try {
                var node = treeView1.SelectedNode as VisionJobNode;
                if (node == null) {
                    return;
                }

                // Edits the job's tool group in place; only OK marks the project dirty.
                using (FormToolGroup f = new FormToolGroup(node.VisionJob.ToolGroup)) {
                    if (f.ShowDialog() == DialogResult.OK) {
                        _project.IsDirty = true;
                    }
                }
            }
            catch (Exception ex) {
                ShowException(ex);
            }
        }
        private void treeView1_Validating(object sender, CancelEventArgs e) {
            if (treeView1.SelectedNode == null) {
                return;
            }
            // Validating fires when focus leaves the tree, so the selected node is repainted in
            // highlight colours and stays visible.
            treeView1.SelectedNode.BackColor = SystemColors.Highlight;
            treeView1.SelectedNode.ForeColor = Color.White;
        }
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e) {
            try {
                var node = e.Node as VisionJobNode;
                if (node == null) {
                    // The "Tasks" root carries no job, so selecting it clears the current job.
                    _selectedVisionJob = null;
                    return;
                }
                // Resets the colours of the root and its direct children, undoing any earlier
                // highlight before the new job is shown.
                foreach (TreeNode root in treeView1.Nodes) {
                    root.BackColor = treeView1.BackColor;
                    root.ForeColor = treeView1.ForeColor;
                    foreach (TreeNode item in root.Nodes) {
                        item.BackColor = treeView1.BackColor;
                        item.ForeColor = treeView1.ForeColor;
                    }
                }

                _selectedVisionJob = node.VisionJob;
                if (_selectedVisionJob == null)
                    return;
                UpdateUiBySelectedTool();
            }
            catch (Exception ex) {
                ShowException(ex);
            }
        }
        /// <summary>
        /// 按选中的Step显示相应界面
        /// </summary>
        private void UpdateUiBySelectedTool() {
            if (_selectedVisionJob == null) {
                return;
            }
            try {
                // The second character of TriggerCommand is the camera digit: "T2…" gives "2", so
                // index 1, which is T2.
                string cameraNumber = _selectedVisionJob.TriggerCommand.Substring(1, 1);
                // A changed index raises cmbSelectCamera_SelectedIndexChanged, which sets the
                // camera's stored exposure; the next line then replaces it with the job's
                // exposure, and each write reaches the camera.
                cmbSelectCamera.SelectedIndex = Convert.ToInt32(cameraNumber) - 1;
                numExposure.Value = (decimal)_selectedVisionJob.Camera.ExposureTime;
                UpdateTestResult(_selectedVisionJob.TestResult);
                btnLive.Enabled = true;
                btnGrab.Enabled = true;
                btnRunOnce.Enabled = true;
            }
            catch (Exception e) {
                ShowException(e);
            }
        }

    private void UpdateTestResult(TestResult testResult) {
      if (testResult == null) {
        return;
      }
      // A result without an output image shows nothing, so the previous display and message stay.
      if (testResult.OutputImage == null) {
        return;
      }
      ClearDisplayGraphics();
      ShowImage(testResult.OutputImage);
      StringBuilder sb = new StringBuilder();
      // One line per data value, then a summary line such as "Name: <command> OK, Message <text>".
      for (int i = 0; i < testResult.Data.Count; i++) {
        sb.Append(testResult.Data[i]);
        sb.Append(Environment.NewLine);
      }
      sb.Append($"Name: {testResult.Command} {(testResult.TotalResult?"OK":"NG")}, Message {testResult.Message}\r\n");
      // The nozzle pose is only computed for the T2 nozzle position task; the command must equal
      // "T2" plus that name exactly.
      if (testResult.Command == "T2"+CleaningVisionFunctions.T2VisionJobNames[(int)CleaningVisionFunctions.T2VisionJobType.NozzlePosition]) {
        //计算吸嘴在机械坐标下的位置和旋转角度
        var s = GetNozzlePose(testResult);
        sb.Append(s);
        sb.Append(Environment.NewLine);
      }         
      lblMsg.Text = sb.ToString();
      ShowResultGraphics();
    }

    private string GetNozzlePose(TestResult testResult) {
      string s = string.Empty;
      //标定板校正后的吸嘴平台上两个mark点的坐标。
      //data[0] :Nozzle_Platform_Top_T20_X,
      //data[1] :Nozzle_Platform_Top_T20_Y,
      //data[2] :Nozzle_Platform_Bottom_T20_X,
      //data[3] :Nozzle_Platform_Bottom_T20_Y
      double x0 = (double)testResult.Data[0];
      double y0 = (double)testResult.Data[1];
      double x1 = (double)testResult.Data[2];
      double y1 = (double)testResult.Data[3];
      // Without calibration the pose is not computed and an empty line is appended.
      if (App.StationaryCameraCalib.Calibrated) {
        PointD p0;
        App.StationaryCameraCalib.Transform(x0, y0, out p0);
        PointD p1;
        App.StationaryCameraCalib.Transform(x1, y1, out p1);
        //计算吸嘴在机械台上坐标。
        //设圆心坐标为(0,0) 一个点坐标为(0,r)，实际吸嘴坐标为(dx,dy),
        //另一点坐标为P2,吸嘴平台的角度a
        //则asin(a)=x2/r.  a=asin(x2/r)=atan2(x,y)
        double a = Math.Atan2(p0.X - p1.X, p0.Y - p1.Y);
        s = string.Format("{0:F3}, {1:F3}, {2:F3}", p0.X, p0.Y, a*180/Math.PI);
      }
      return s;
    }

    private void ClearDisplayGraphics() {
            _windowControl.ClearGraphics();
        }

        private void ShowResultGraphics() {
            try {
                // Draws the selected job's overlays. Both callers of UpdateTestResult run with
                // _selectedVisionJob set.
                for (int i = 0; i < _selectedVisionJob.ToolGroup.Graphics.Count; i++) {
                    _windowControl.AddGraphic(_selectedVisionJob.ToolGroup.Graphics[i]);
                }
               _windowControl.Repaint();
            }
            catch (Exception e) {
                ShowException(e);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e) {
            if (treeView1.SelectedNode == null) {
                return;
            }
            // The "Tasks" root is not a job and cannot be deleted.
            if (treeView1.SelectedNode.Parent == null) //root has no parent
            {
                return;
            }
            var node = treeView1.SelectedNode as VisionJobNode;
            if (node == null) {
                return;
            }
            // Removes the job from the project list and its node from the tree, so the two stay
            // matched index for index.
            _project.VisionJobs.Remove(node.VisionJob);
            treeView1.SelectedNode.Parent.Nodes.Remove(node);
            if (treeView1.Nodes[0].GetNodeCount(false) > 0) {
                treeView1.SelectedNode = treeView1.Nodes[0].FirstNode; //如果有兄弟节点，选中第一个兄弟节点
            }
            // With no job remembered, the rebuild that follows selects no node. Removing the last
            // job also removes the root.
            _selectedVisionJob = null;

            UpdateTreeView();
            if (treeView1.SelectedNode == null) {
                return;
            }
            if (treeView1.SelectedNode.Parent == null) //Root Task Node
            {
                InitUI();
            }
        }

        private void InitUI() {
            // Disables the actions that need a selected job.
            btnRunOnce.Enabled = false;
            btnGrab.Enabled = false;
            btnLive.Enabled = false;
        }

        private void btnRunOnce_Click(object sender, EventArgs e) {
            try {
                // Disabled while the job runs on the UI thread. The finally block enables it
                // again, including after the early return.
                btnRunOnce.Enabled = false;
                if (_selectedVisionJob == null) {
                    MessageBox.Show("未选中任务");
                    return;
                }
                ClearDisplayGraphics();
                // The job runs on _view, the latest grab, file image or live frame kept by btnGrab
                // or btnOpenImageFile.
                _selectedVisionJob.InputImage = _view;
                _selectedVisionJob.Run();
                UpdateTestResult(_selectedVisionJob.TestResult);
            }
            catch (Exception exception) {
                ShowException(exception);
            }
            finally {
                btnRunOnce.Enabled = true;
            }
        }
        #endregion
        //保存专案
        private void btnSave_Click(object sender, EventArgs e) {
            try {
                // If Save throws, the button is enabled again after the message, for another try.
                btnSave.Enabled = false;
                SaveProduct();
                btnSave.Enabled = true;
            }
            catch (Exception exception) {
                ShowException(exception);
                btnSave.Enabled = true;
            }
        }
        private void SaveProduct() {
            //保存到专案目录
            _project.Save(App.ProductFolder);
            // Cleared only after Save returns; if Save throws, the project stays dirty.
            _project.IsDirty = false;
        }
        /// <summary>
        /// 选择相机时改变训练Step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbSelectCamera_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                // Index 0 (T1) lists the T1 job names; any other index lists the T2 names. The
                // first step is then selected.
                string[] visionJobs = cmbSelectCamera.SelectedIndex == 0 ?
              CleaningVisionFunctions.T1VisionJobNames : CleaningVisionFunctions.T2VisionJobNames;
                cmbStep.Items.Clear();
                foreach (var name in visionJobs) {
                    cmbStep.Items.Add(name);
                }
                cmbStep.SelectedIndex = 0;
                _selectedCamera = cmbSelectCamera.Text;
                // The stored setting's exposure goes into numExposure; once Load has subscribed,
                // this also sends it to the camera.
                numExposure.Value = (decimal)CameraCollection.Instance.GetCameraSetting(_selectedCamera).ExposureTime;
            }
            catch (Exception exception) {
                ShowException(exception);
            }
        }

        public void Close() {
            if (_isLive) {
                // Stops a running live stream before the pause below.
                StopLive(GetSelectedCamera());
            }
            Thread.Sleep(100);
        }

        private void btnNozzlePositionSet_Click(object sender, EventArgs e) {
            if (_project == null)
                return;
            // Copies the three nozzle boxes into a new Pose2D on the project; does nothing when no
            // project is loaded.
            _project.NozzlePosition = new Pose2D((double)numNozzlePositionX.Value, (double)numNozzlePositionY.Value, (double)numNozzlePositionRotation.Value);
        }

        private void btnPhotoPositionSet_Click(object sender, EventArgs e) {
            if (_project == null)
                return;
            // Same as the nozzle pose, for the photo position boxes.
            _project.PhotoPosition = new Pose2D((double)numPhotoPositionX.Value, (double)numPhotoPositionY.Value, (double)numPhotoPositionRotation.Value);
        }
    }
}
