namespace horizon.CleaningMachineLib {
    partial class ProjectEdit {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent() {
            this.btnSaveImage = new System.Windows.Forms.Button();
            this.btnRunOnce = new System.Windows.Forms.Button();
            this.btnOpenImageFile = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbSelectCamera = new System.Windows.Forms.ComboBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.btnAddNew = new System.Windows.Forms.Button();
            this.txtProjectName = new System.Windows.Forms.TextBox();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.btnSetExposure = new System.Windows.Forms.Button();
            this.btnGrab = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.hWindowControl1 = new HalconDotNet.HWindowControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblPixelInfo = new System.Windows.Forms.Label();
            this.lblImageRatio = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblMsg = new System.Windows.Forms.Label();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.gpPhotoPosition = new System.Windows.Forms.GroupBox();
            this.btnPhotoPositionSet = new System.Windows.Forms.Button();
            this.numPhotoPositionRotation = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.numPhotoPositionY = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.numPhotoPositionX = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.gpNozzlePosition = new System.Windows.Forms.GroupBox();
            this.btnNozzlePositionSet = new System.Windows.Forms.Button();
            this.numNozzlePositionRotation = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numNozzlePositionY = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numNozzlePositionX = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbStep = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnLive = new System.Windows.Forms.Button();
            this.numExposure = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.gpPhotoPosition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoPositionRotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoPositionY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoPositionX)).BeginInit();
            this.gpNozzlePosition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNozzlePositionRotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNozzlePositionY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNozzlePositionX)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numExposure)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSaveImage
            // 
            this.btnSaveImage.Location = new System.Drawing.Point(230, 101);
            this.btnSaveImage.Name = "btnSaveImage";
            this.btnSaveImage.Size = new System.Drawing.Size(51, 26);
            this.btnSaveImage.TabIndex = 43;
            this.btnSaveImage.Text = "存图";
            this.btnSaveImage.UseVisualStyleBackColor = true;
            this.btnSaveImage.Click += new System.EventHandler(this.btnSaveImage_Click);
            // 
            // btnRunOnce
            // 
            this.btnRunOnce.Location = new System.Drawing.Point(206, 398);
            this.btnRunOnce.Name = "btnRunOnce";
            this.btnRunOnce.Size = new System.Drawing.Size(75, 37);
            this.btnRunOnce.TabIndex = 36;
            this.btnRunOnce.Text = "运行一次";
            this.btnRunOnce.UseVisualStyleBackColor = true;
            this.btnRunOnce.Click += new System.EventHandler(this.btnRunOnce_Click);
            // 
            // btnOpenImageFile
            // 
            this.btnOpenImageFile.Location = new System.Drawing.Point(230, 62);
            this.btnOpenImageFile.Name = "btnOpenImageFile";
            this.btnOpenImageFile.Size = new System.Drawing.Size(51, 26);
            this.btnOpenImageFile.TabIndex = 42;
            this.btnOpenImageFile.Text = "...";
            this.btnOpenImageFile.UseVisualStyleBackColor = true;
            this.btnOpenImageFile.Click += new System.EventHandler(this.btnOpenImageFile_Click);
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.label7.Location = new System.Drawing.Point(28, 134);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(60, 20);
            this.label7.TabIndex = 35;
            this.label7.Text = "相机序号:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbSelectCamera
            // 
            this.cmbSelectCamera.BackColor = System.Drawing.SystemColors.Control;
            this.cmbSelectCamera.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectCamera.FormattingEnabled = true;
            this.cmbSelectCamera.Items.AddRange(new object[] {
            "T1",
            "T2"});
            this.cmbSelectCamera.Location = new System.Drawing.Point(92, 134);
            this.cmbSelectCamera.Name = "cmbSelectCamera";
            this.cmbSelectCamera.Size = new System.Drawing.Size(138, 20);
            this.cmbSelectCamera.TabIndex = 34;
            this.cmbSelectCamera.SelectedIndexChanged += new System.EventHandler(this.cmbSelectCamera_SelectedIndexChanged);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(30, 187);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 6;
            this.btnAdd.Text = "添加";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(205, 187);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 9;
            this.btnDelete.Text = "删除";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSave.Location = new System.Drawing.Point(209, 469);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 60);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // treeView1
            // 
            this.treeView1.Location = new System.Drawing.Point(28, 216);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(253, 158);
            this.treeView1.TabIndex = 7;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
            this.treeView1.Validating += new System.ComponentModel.CancelEventHandler(this.treeView1_Validating);
            // 
            // btnAddNew
            // 
            this.btnAddNew.Location = new System.Drawing.Point(26, 10);
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(75, 23);
            this.btnAddNew.TabIndex = 2;
            this.btnAddNew.Text = "新增专案";
            this.btnAddNew.UseVisualStyleBackColor = true;
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // txtProjectName
            // 
            this.txtProjectName.Location = new System.Drawing.Point(113, 12);
            this.txtProjectName.Name = "txtProjectName";
            this.txtProjectName.Size = new System.Drawing.Size(100, 21);
            this.txtProjectName.TabIndex = 4;
            // 
            // btnConfirm
            // 
            this.btnConfirm.Location = new System.Drawing.Point(223, 10);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(61, 23);
            this.btnConfirm.TabIndex = 3;
            this.btnConfirm.Text = "确认";
            this.btnConfirm.UseVisualStyleBackColor = true;
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
            // 
            // btnSetExposure
            // 
            this.btnSetExposure.Location = new System.Drawing.Point(154, 20);
            this.btnSetExposure.Name = "btnSetExposure";
            this.btnSetExposure.Size = new System.Drawing.Size(33, 25);
            this.btnSetExposure.TabIndex = 10;
            this.btnSetExposure.Text = "Set";
            this.btnSetExposure.UseVisualStyleBackColor = true;
            this.btnSetExposure.Click += new System.EventHandler(this.btnSetExposure_Click);
            // 
            // btnGrab
            // 
            this.btnGrab.Location = new System.Drawing.Point(98, 55);
            this.btnGrab.Name = "btnGrab";
            this.btnGrab.Size = new System.Drawing.Size(75, 30);
            this.btnGrab.TabIndex = 8;
            this.btnGrab.Text = "取像";
            this.btnGrab.UseVisualStyleBackColor = true;
            this.btnGrab.Click += new System.EventHandler(this.btnGrab_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 300F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlControls, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(750, 600);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel4, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(303, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 72F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(444, 594);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(438, 516);
            this.panel1.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.hWindowControl1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(438, 486);
            this.panel3.TabIndex = 1;
            // 
            // hWindowControl1
            // 
            this.hWindowControl1.BackColor = System.Drawing.Color.Black;
            this.hWindowControl1.BorderColor = System.Drawing.Color.Black;
            this.hWindowControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hWindowControl1.ImagePart = new System.Drawing.Rectangle(0, 0, 640, 480);
            this.hWindowControl1.Location = new System.Drawing.Point(0, 0);
            this.hWindowControl1.MinimumSize = new System.Drawing.Size(1, 1);
            this.hWindowControl1.Name = "hWindowControl1";
            this.hWindowControl1.Size = new System.Drawing.Size(438, 486);
            this.hWindowControl1.TabIndex = 0;
            this.hWindowControl1.WindowSize = new System.Drawing.Size(438, 486);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblPixelInfo);
            this.panel2.Controls.Add(this.lblImageRatio);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 486);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(438, 30);
            this.panel2.TabIndex = 0;
            // 
            // lblPixelInfo
            // 
            this.lblPixelInfo.AutoSize = true;
            this.lblPixelInfo.Location = new System.Drawing.Point(18, 10);
            this.lblPixelInfo.Name = "lblPixelInfo";
            this.lblPixelInfo.Size = new System.Drawing.Size(65, 12);
            this.lblPixelInfo.TabIndex = 9;
            this.lblPixelInfo.Text = "pixel info";
            // 
            // lblImageRatio
            // 
            this.lblImageRatio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblImageRatio.AutoSize = true;
            this.lblImageRatio.Location = new System.Drawing.Point(155, 11);
            this.lblImageRatio.Name = "lblImageRatio";
            this.lblImageRatio.Size = new System.Drawing.Size(35, 12);
            this.lblImageRatio.TabIndex = 8;
            this.lblImageRatio.Text = "Ratio";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.lblMsg);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(3, 525);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(438, 66);
            this.panel4.TabIndex = 1;
            // 
            // lblMsg
            // 
            this.lblMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMsg.Location = new System.Drawing.Point(0, 0);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(438, 66);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.Text = "label1";
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.gpPhotoPosition);
            this.pnlControls.Controls.Add(this.gpNozzlePosition);
            this.pnlControls.Controls.Add(this.cmbStep);
            this.pnlControls.Controls.Add(this.label4);
            this.pnlControls.Controls.Add(this.groupBox1);
            this.pnlControls.Controls.Add(this.btnSaveImage);
            this.pnlControls.Controls.Add(this.btnRunOnce);
            this.pnlControls.Controls.Add(this.btnOpenImageFile);
            this.pnlControls.Controls.Add(this.label7);
            this.pnlControls.Controls.Add(this.cmbSelectCamera);
            this.pnlControls.Controls.Add(this.btnAdd);
            this.pnlControls.Controls.Add(this.btnDelete);
            this.pnlControls.Controls.Add(this.btnSave);
            this.pnlControls.Controls.Add(this.treeView1);
            this.pnlControls.Controls.Add(this.btnAddNew);
            this.pnlControls.Controls.Add(this.txtProjectName);
            this.pnlControls.Controls.Add(this.btnConfirm);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlControls.Location = new System.Drawing.Point(3, 3);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(294, 594);
            this.pnlControls.TabIndex = 1;
            // 
            // gpPhotoPosition
            // 
            this.gpPhotoPosition.Controls.Add(this.btnPhotoPositionSet);
            this.gpPhotoPosition.Controls.Add(this.numPhotoPositionRotation);
            this.gpPhotoPosition.Controls.Add(this.label8);
            this.gpPhotoPosition.Controls.Add(this.numPhotoPositionY);
            this.gpPhotoPosition.Controls.Add(this.label3);
            this.gpPhotoPosition.Controls.Add(this.numPhotoPositionX);
            this.gpPhotoPosition.Controls.Add(this.label5);
            this.gpPhotoPosition.Location = new System.Drawing.Point(22, 487);
            this.gpPhotoPosition.Name = "gpPhotoPosition";
            this.gpPhotoPosition.Size = new System.Drawing.Size(171, 103);
            this.gpPhotoPosition.TabIndex = 47;
            this.gpPhotoPosition.TabStop = false;
            this.gpPhotoPosition.Text = "拍照位置";
            // 
            // btnPhotoPositionSet
            // 
            this.btnPhotoPositionSet.Location = new System.Drawing.Point(129, 40);
            this.btnPhotoPositionSet.Name = "btnPhotoPositionSet";
            this.btnPhotoPositionSet.Size = new System.Drawing.Size(36, 37);
            this.btnPhotoPositionSet.TabIndex = 2;
            this.btnPhotoPositionSet.Text = "Set";
            this.btnPhotoPositionSet.UseVisualStyleBackColor = true;
            this.btnPhotoPositionSet.Click += new System.EventHandler(this.btnPhotoPositionSet_Click);
            // 
            // numPhotoPositionRotation
            // 
            this.numPhotoPositionRotation.DecimalPlaces = 3;
            this.numPhotoPositionRotation.Location = new System.Drawing.Point(36, 75);
            this.numPhotoPositionRotation.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numPhotoPositionRotation.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numPhotoPositionRotation.Name = "numPhotoPositionRotation";
            this.numPhotoPositionRotation.Size = new System.Drawing.Size(88, 21);
            this.numPhotoPositionRotation.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(15, 79);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(17, 12);
            this.label8.TabIndex = 0;
            this.label8.Text = "θ";
            // 
            // numPhotoPositionY
            // 
            this.numPhotoPositionY.DecimalPlaces = 3;
            this.numPhotoPositionY.Location = new System.Drawing.Point(36, 48);
            this.numPhotoPositionY.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numPhotoPositionY.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numPhotoPositionY.Name = "numPhotoPositionY";
            this.numPhotoPositionY.Size = new System.Drawing.Size(88, 21);
            this.numPhotoPositionY.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(11, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "Y";
            // 
            // numPhotoPositionX
            // 
            this.numPhotoPositionX.DecimalPlaces = 3;
            this.numPhotoPositionX.Location = new System.Drawing.Point(36, 20);
            this.numPhotoPositionX.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numPhotoPositionX.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numPhotoPositionX.Name = "numPhotoPositionX";
            this.numPhotoPositionX.Size = new System.Drawing.Size(88, 21);
            this.numPhotoPositionX.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(11, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "X";
            // 
            // gpNozzlePosition
            // 
            this.gpNozzlePosition.Controls.Add(this.btnNozzlePositionSet);
            this.gpNozzlePosition.Controls.Add(this.numNozzlePositionRotation);
            this.gpNozzlePosition.Controls.Add(this.label6);
            this.gpNozzlePosition.Controls.Add(this.numNozzlePositionY);
            this.gpNozzlePosition.Controls.Add(this.label2);
            this.gpNozzlePosition.Controls.Add(this.numNozzlePositionX);
            this.gpNozzlePosition.Controls.Add(this.label1);
            this.gpNozzlePosition.Location = new System.Drawing.Point(22, 380);
            this.gpNozzlePosition.Name = "gpNozzlePosition";
            this.gpNozzlePosition.Size = new System.Drawing.Size(171, 104);
            this.gpNozzlePosition.TabIndex = 47;
            this.gpNozzlePosition.TabStop = false;
            this.gpNozzlePosition.Text = "吸嘴凹口位置";
            // 
            // btnNozzlePositionSet
            // 
            this.btnNozzlePositionSet.Location = new System.Drawing.Point(129, 40);
            this.btnNozzlePositionSet.Name = "btnNozzlePositionSet";
            this.btnNozzlePositionSet.Size = new System.Drawing.Size(36, 37);
            this.btnNozzlePositionSet.TabIndex = 2;
            this.btnNozzlePositionSet.Text = "Set";
            this.btnNozzlePositionSet.UseVisualStyleBackColor = true;
            this.btnNozzlePositionSet.Click += new System.EventHandler(this.btnNozzlePositionSet_Click);
            // 
            // numNozzlePositionRotation
            // 
            this.numNozzlePositionRotation.DecimalPlaces = 3;
            this.numNozzlePositionRotation.Location = new System.Drawing.Point(36, 75);
            this.numNozzlePositionRotation.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numNozzlePositionRotation.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numNozzlePositionRotation.Name = "numNozzlePositionRotation";
            this.numNozzlePositionRotation.Size = new System.Drawing.Size(88, 21);
            this.numNozzlePositionRotation.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 79);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "θ";
            // 
            // numNozzlePositionY
            // 
            this.numNozzlePositionY.DecimalPlaces = 3;
            this.numNozzlePositionY.Location = new System.Drawing.Point(36, 48);
            this.numNozzlePositionY.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numNozzlePositionY.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numNozzlePositionY.Name = "numNozzlePositionY";
            this.numNozzlePositionY.Size = new System.Drawing.Size(88, 21);
            this.numNozzlePositionY.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "Y";
            // 
            // numNozzlePositionX
            // 
            this.numNozzlePositionX.DecimalPlaces = 3;
            this.numNozzlePositionX.Location = new System.Drawing.Point(36, 20);
            this.numNozzlePositionX.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numNozzlePositionX.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numNozzlePositionX.Name = "numNozzlePositionX";
            this.numNozzlePositionX.Size = new System.Drawing.Size(88, 21);
            this.numNozzlePositionX.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(11, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "X";
            // 
            // cmbStep
            // 
            this.cmbStep.BackColor = System.Drawing.SystemColors.Control;
            this.cmbStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStep.FormattingEnabled = true;
            this.cmbStep.Items.AddRange(new object[] {
            "1",
            "2"});
            this.cmbStep.Location = new System.Drawing.Point(92, 157);
            this.cmbStep.Name = "cmbStep";
            this.cmbStep.Size = new System.Drawing.Size(138, 20);
            this.cmbStep.TabIndex = 46;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.label4.Location = new System.Drawing.Point(37, 157);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 20);
            this.label4.TabIndex = 45;
            this.label4.Text = "任务名:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnSetExposure);
            this.groupBox1.Controls.Add(this.btnGrab);
            this.groupBox1.Controls.Add(this.btnLive);
            this.groupBox1.Controls.Add(this.numExposure);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Location = new System.Drawing.Point(26, 35);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(192, 96);
            this.groupBox1.TabIndex = 44;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Camera";
            // 
            // btnLive
            // 
            this.btnLive.Location = new System.Drawing.Point(12, 55);
            this.btnLive.Name = "btnLive";
            this.btnLive.Size = new System.Drawing.Size(75, 30);
            this.btnLive.TabIndex = 9;
            this.btnLive.Text = "实时";
            this.btnLive.UseVisualStyleBackColor = true;
            this.btnLive.Click += new System.EventHandler(this.btnLive_Click);
            // 
            // numExposure
            // 
            this.numExposure.DecimalPlaces = 2;
            this.numExposure.Location = new System.Drawing.Point(62, 23);
            this.numExposure.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numExposure.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numExposure.Name = "numExposure";
            this.numExposure.Size = new System.Drawing.Size(66, 21);
            this.numExposure.TabIndex = 7;
            this.numExposure.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(131, 29);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(17, 12);
            this.label16.TabIndex = 5;
            this.label16.Text = "ms";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(5, 26);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(53, 12);
            this.label15.TabIndex = 6;
            this.label15.Text = "Exposure";
            // 
            // ProjectEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ProjectEdit";
            this.Size = new System.Drawing.Size(750, 600);
            this.Load += new System.EventHandler(this.ProjectEdit_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.gpPhotoPosition.ResumeLayout(false);
            this.gpPhotoPosition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoPositionRotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoPositionY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPhotoPositionX)).EndInit();
            this.gpNozzlePosition.ResumeLayout(false);
            this.gpNozzlePosition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numNozzlePositionRotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNozzlePositionY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNozzlePositionX)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numExposure)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnSaveImage;
        private System.Windows.Forms.Button btnRunOnce;
        private System.Windows.Forms.Button btnOpenImageFile;
        internal System.Windows.Forms.Label label7;
        internal System.Windows.Forms.ComboBox cmbSelectCamera;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Button btnAddNew;
        private System.Windows.Forms.TextBox txtProjectName;
        private System.Windows.Forms.Button btnConfirm;
        private System.Windows.Forms.Button btnSetExposure;
        private System.Windows.Forms.Button btnGrab;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private HalconDotNet.HWindowControl hWindowControl1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblPixelInfo;
        private System.Windows.Forms.Label lblImageRatio;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Panel pnlControls;
        internal System.Windows.Forms.ComboBox cmbStep;
        internal System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnLive;
        private System.Windows.Forms.NumericUpDown numExposure;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.GroupBox gpNozzlePosition;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numNozzlePositionX;
        private System.Windows.Forms.NumericUpDown numNozzlePositionY;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gpPhotoPosition;
        private System.Windows.Forms.NumericUpDown numPhotoPositionY;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numPhotoPositionX;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnNozzlePositionSet;
        private System.Windows.Forms.Button btnPhotoPositionSet;
        private System.Windows.Forms.NumericUpDown numPhotoPositionRotation;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown numNozzlePositionRotation;
        private System.Windows.Forms.Label label6;
    }
}
