namespace MISAREN.DCOM
{
    partial class frmManageConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmManageConfig));
            this.panelTree = new System.Windows.Forms.Panel();
            this.tvwConfig = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.splitterTree = new System.Windows.Forms.Splitter();
            this.panelPage = new System.Windows.Forms.Panel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.tabConfig = new System.Windows.Forms.TabControl();
            this.pageInst = new System.Windows.Forms.TabPage();
            this.btDeleteGroup = new System.Windows.Forms.Button();
            this.c1fgInstGroup = new MISAREN.DCOM.DCOMFlexGrid();
            this.btNewGroup = new System.Windows.Forms.Button();
            this.pageBizFile = new System.Windows.Forms.TabPage();
            this.c1fgBizFile = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pageAnnounce = new System.Windows.Forms.TabPage();
            this.c1fgAnnounce = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pageConfigNet = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbIPAddress = new System.Windows.Forms.ListBox();
            this.btRemoveIP = new System.Windows.Forms.Button();
            this.btAddIP = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSendSpeed = new System.Windows.Forms.TextBox();
            this.txtRecvSpeed = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.pageXMLUI = new System.Windows.Forms.TabPage();
            this.lvXMLUser = new System.Windows.Forms.ListView();
            this.columnUsername = new System.Windows.Forms.ColumnHeader();
            this.columnComment = new System.Windows.Forms.ColumnHeader();
            this.btDelXMLUser = new System.Windows.Forms.Button();
            this.btCreateXMLUser = new System.Windows.Forms.Button();
            this.btChangePassword = new System.Windows.Forms.Button();
            this.c1fgOther = new System.Windows.Forms.TabPage();
            this.cbIsLogXMLData = new System.Windows.Forms.CheckBox();
            this.cbUserEKey = new System.Windows.Forms.CheckBox();
            this.cbAutoBackup = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbFJYLSNum = new System.Windows.Forms.ComboBox();
            this.nudStoreDate = new System.Windows.Forms.NumericUpDown();
            this.cbStoreTime = new System.Windows.Forms.CheckBox();
            this.btAutoUploadFileDir = new System.Windows.Forms.Button();
            this.txtAutoUploadFileDir = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbAutoDnldManualMDTypeFile = new System.Windows.Forms.CheckBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.gbDateTime_Format = new System.Windows.Forms.GroupBox();
            this.rbDateTimeYYYYMMDD2 = new System.Windows.Forms.RadioButton();
            this.rbDateTimeYYYYMMDD = new System.Windows.Forms.RadioButton();
            this.rbDateTimeYYYYMD = new System.Windows.Forms.RadioButton();
            this.richInfo = new System.Windows.Forms.RichTextBox();
            this.panelButton = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.pageServer = new System.Windows.Forms.TabPage();
            this.gridServer = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.panelTree.SuspendLayout();
            this.panelPage.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.tabConfig.SuspendLayout();
            this.pageInst.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).BeginInit();
            this.pageBizFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgBizFile)).BeginInit();
            this.pageAnnounce.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgAnnounce)).BeginInit();
            this.pageConfigNet.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.pageXMLUI.SuspendLayout();
            this.c1fgOther.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudStoreDate)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.gbDateTime_Format.SuspendLayout();
            this.panelButton.SuspendLayout();
            this.pageServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridServer)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTree
            // 
            this.panelTree.Controls.Add(this.tvwConfig);
            this.panelTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTree.Location = new System.Drawing.Point(9, 9);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(144, 350);
            this.panelTree.TabIndex = 0;
            // 
            // tvwConfig
            // 
            this.tvwConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwConfig.ImageIndex = 0;
            this.tvwConfig.ImageList = this.imageList;
            this.tvwConfig.Location = new System.Drawing.Point(0, 0);
            this.tvwConfig.Name = "tvwConfig";
            this.tvwConfig.SelectedImageIndex = 0;
            this.tvwConfig.ShowRootLines = false;
            this.tvwConfig.Size = new System.Drawing.Size(144, 350);
            this.tvwConfig.TabIndex = 0;
            this.tvwConfig.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwConfig_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            // 
            // splitterTree
            // 
            this.splitterTree.Location = new System.Drawing.Point(153, 9);
            this.splitterTree.Name = "splitterTree";
            this.splitterTree.Size = new System.Drawing.Size(3, 350);
            this.splitterTree.TabIndex = 1;
            this.splitterTree.TabStop = false;
            // 
            // panelPage
            // 
            this.panelPage.Controls.Add(this.panelTop);
            this.panelPage.Controls.Add(this.panelBottom);
            this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPage.Location = new System.Drawing.Point(156, 9);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(628, 350);
            this.panelPage.TabIndex = 2;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.tabConfig);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(628, 262);
            this.panelTop.TabIndex = 2;
            // 
            // tabConfig
            // 
            this.tabConfig.Controls.Add(this.pageInst);
            this.tabConfig.Controls.Add(this.pageBizFile);
            this.tabConfig.Controls.Add(this.pageAnnounce);
            this.tabConfig.Controls.Add(this.pageConfigNet);
            this.tabConfig.Controls.Add(this.pageXMLUI);
            this.tabConfig.Controls.Add(this.c1fgOther);
            this.tabConfig.Location = new System.Drawing.Point(0, 0);
            this.tabConfig.Multiline = true;
            this.tabConfig.Name = "tabConfig";
            this.tabConfig.SelectedIndex = 0;
            this.tabConfig.Size = new System.Drawing.Size(625, 262);
            this.tabConfig.TabIndex = 0;
            this.tabConfig.SelectedIndexChanged += new System.EventHandler(this.tabConfig_SelectedIndexChanged);
            // 
            // pageInst
            // 
            this.pageInst.Controls.Add(this.btDeleteGroup);
            this.pageInst.Controls.Add(this.c1fgInstGroup);
            this.pageInst.Controls.Add(this.btNewGroup);
            this.pageInst.Location = new System.Drawing.Point(4, 22);
            this.pageInst.Name = "pageInst";
            this.pageInst.Size = new System.Drawing.Size(617, 236);
            this.pageInst.TabIndex = 2;
            this.pageInst.Text = "分组接口";
            this.pageInst.UseVisualStyleBackColor = true;
            // 
            // btDeleteGroup
            // 
            this.btDeleteGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDeleteGroup.BackgroundImage")));
            this.btDeleteGroup.Location = new System.Drawing.Point(539, 211);
            this.btDeleteGroup.Name = "btDeleteGroup";
            this.btDeleteGroup.Size = new System.Drawing.Size(75, 23);
            this.btDeleteGroup.TabIndex = 1;
            this.btDeleteGroup.Text = "删  除";
            this.btDeleteGroup.Click += new System.EventHandler(this.btDeleteGroup_Click);
            // 
            // c1fgInstGroup
            // 
            this.c1fgInstGroup.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgInstGroup.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgInstGroup.ColumnInfo = resources.GetString("c1fgInstGroup.ColumnInfo");
            this.c1fgInstGroup.Dock = System.Windows.Forms.DockStyle.Top;
            this.c1fgInstGroup.ExtendLastCol = true;
            this.c1fgInstGroup.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.Solid;
            this.c1fgInstGroup.Location = new System.Drawing.Point(0, 0);
            this.c1fgInstGroup.Name = "c1fgInstGroup";
            this.c1fgInstGroup.Rows.Count = 1;
            this.c1fgInstGroup.Rows.DefaultSize = 17;
            this.c1fgInstGroup.ShowCursor = true;
            this.c1fgInstGroup.Size = new System.Drawing.Size(617, 208);
            this.c1fgInstGroup.StyleInfo = resources.GetString("c1fgInstGroup.StyleInfo");
            this.c1fgInstGroup.TabIndex = 13;
            this.c1fgInstGroup.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgInstGroup.BeforeRowColChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.c1fgInstGroup_BeforeRowColChange);
            this.c1fgInstGroup.BeforeSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.c1fgInstGroup_BeforeSelChange);
            this.c1fgInstGroup.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.gridLocal_AfterSelChange);
            this.c1fgInstGroup.RowColChange += new System.EventHandler(this.c1fgInstGroup_RowColChange);
            this.c1fgInstGroup.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_BeforeEdit);
            this.c1fgInstGroup.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridLocal_AfterEdit);
            this.c1fgInstGroup.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_CellButtonClick);
            this.c1fgInstGroup.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.gridLocal_ValidateEdit);
            this.c1fgInstGroup.ChangeEdit += new System.EventHandler(this.c1fgInstGroup_ChangeEdit);
            this.c1fgInstGroup.CellChanged += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_CellChanged);
            this.c1fgInstGroup.DoubleClick += new System.EventHandler(this.c1fgInstGroup_DoubleClick);
            this.c1fgInstGroup.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.c1fgInstGroup_MouseDoubleClick);
            // 
            // btNewGroup
            // 
            this.btNewGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btNewGroup.BackgroundImage")));
            this.btNewGroup.Location = new System.Drawing.Point(458, 212);
            this.btNewGroup.Name = "btNewGroup";
            this.btNewGroup.Size = new System.Drawing.Size(75, 23);
            this.btNewGroup.TabIndex = 0;
            this.btNewGroup.Text = "新  建";
            this.btNewGroup.Click += new System.EventHandler(this.btNewGroup_Click);
            // 
            // pageBizFile
            // 
            this.pageBizFile.Controls.Add(this.c1fgBizFile);
            this.pageBizFile.Location = new System.Drawing.Point(4, 22);
            this.pageBizFile.Name = "pageBizFile";
            this.pageBizFile.Size = new System.Drawing.Size(617, 236);
            this.pageBizFile.TabIndex = 5;
            this.pageBizFile.Text = "数据文件";
            this.pageBizFile.UseVisualStyleBackColor = true;
            // 
            // c1fgBizFile
            // 
            this.c1fgBizFile.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgBizFile.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgBizFile.ColumnInfo = "1,0,0,0,0,75,Columns:0{Width:506;Caption:\"数据文件目录\";}\t";
            this.c1fgBizFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgBizFile.ExtendLastCol = true;
            this.c1fgBizFile.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgBizFile.Location = new System.Drawing.Point(0, 0);
            this.c1fgBizFile.Name = "c1fgBizFile";
            this.c1fgBizFile.Rows.Count = 2;
            this.c1fgBizFile.Rows.DefaultSize = 17;
            this.c1fgBizFile.Size = new System.Drawing.Size(617, 236);
            this.c1fgBizFile.StyleInfo = resources.GetString("c1fgBizFile.StyleInfo");
            this.c1fgBizFile.TabIndex = 14;
            this.c1fgBizFile.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgBizFile.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_BeforeEdit);
            this.c1fgBizFile.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_AfterEdit);
            this.c1fgBizFile.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_CellButtonClick);
            this.c1fgBizFile.Click += new System.EventHandler(this.c1fgBizFile_Click);
            // 
            // pageAnnounce
            // 
            this.pageAnnounce.Controls.Add(this.c1fgAnnounce);
            this.pageAnnounce.Location = new System.Drawing.Point(4, 22);
            this.pageAnnounce.Name = "pageAnnounce";
            this.pageAnnounce.Size = new System.Drawing.Size(617, 236);
            this.pageAnnounce.TabIndex = 1;
            this.pageAnnounce.Text = "公告文件";
            this.pageAnnounce.UseVisualStyleBackColor = true;
            // 
            // c1fgAnnounce
            // 
            this.c1fgAnnounce.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgAnnounce.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgAnnounce.ColumnInfo = "1,0,0,0,0,75,Columns:0{Width:505;Caption:\"公告文件目录\";}\t";
            this.c1fgAnnounce.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgAnnounce.ExtendLastCol = true;
            this.c1fgAnnounce.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgAnnounce.Location = new System.Drawing.Point(0, 0);
            this.c1fgAnnounce.Name = "c1fgAnnounce";
            this.c1fgAnnounce.Rows.Count = 2;
            this.c1fgAnnounce.Rows.DefaultSize = 17;
            this.c1fgAnnounce.Size = new System.Drawing.Size(617, 236);
            this.c1fgAnnounce.StyleInfo = resources.GetString("c1fgAnnounce.StyleInfo");
            this.c1fgAnnounce.TabIndex = 14;
            this.c1fgAnnounce.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgAnnounce.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_BeforeEdit);
            this.c1fgAnnounce.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_AfterEdit);
            this.c1fgAnnounce.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_CellButtonClick);
            // 
            // pageConfigNet
            // 
            this.pageConfigNet.Controls.Add(this.label4);
            this.pageConfigNet.Controls.Add(this.groupBox3);
            this.pageConfigNet.Controls.Add(this.label3);
            this.pageConfigNet.Controls.Add(this.txtSendSpeed);
            this.pageConfigNet.Controls.Add(this.txtRecvSpeed);
            this.pageConfigNet.Controls.Add(this.label5);
            this.pageConfigNet.Controls.Add(this.label6);
            this.pageConfigNet.Location = new System.Drawing.Point(4, 22);
            this.pageConfigNet.Name = "pageConfigNet";
            this.pageConfigNet.Size = new System.Drawing.Size(617, 236);
            this.pageConfigNet.TabIndex = 7;
            this.pageConfigNet.Text = "网络配置";
            this.pageConfigNet.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(345, 47);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 9;
            this.label4.Text = "接收速率：";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbIPAddress);
            this.groupBox3.Controls.Add(this.btRemoveIP);
            this.groupBox3.Controls.Add(this.btAddIP);
            this.groupBox3.Location = new System.Drawing.Point(15, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(312, 220);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "D-COM主站服务器IP配置";
            // 
            // lbIPAddress
            // 
            this.lbIPAddress.FormattingEnabled = true;
            this.lbIPAddress.ItemHeight = 12;
            this.lbIPAddress.Location = new System.Drawing.Point(16, 20);
            this.lbIPAddress.Name = "lbIPAddress";
            this.lbIPAddress.Size = new System.Drawing.Size(275, 148);
            this.lbIPAddress.TabIndex = 4;
            // 
            // btRemoveIP
            // 
            this.btRemoveIP.Location = new System.Drawing.Point(216, 181);
            this.btRemoveIP.Name = "btRemoveIP";
            this.btRemoveIP.Size = new System.Drawing.Size(75, 23);
            this.btRemoveIP.TabIndex = 7;
            this.btRemoveIP.Text = "删除IP";
            this.btRemoveIP.UseVisualStyleBackColor = true;
            this.btRemoveIP.Click += new System.EventHandler(this.btRemoveIP_Click);
            // 
            // btAddIP
            // 
            this.btAddIP.Location = new System.Drawing.Point(135, 181);
            this.btAddIP.Name = "btAddIP";
            this.btAddIP.Size = new System.Drawing.Size(75, 23);
            this.btAddIP.TabIndex = 6;
            this.btAddIP.Text = "增加IP";
            this.btAddIP.UseVisualStyleBackColor = true;
            this.btAddIP.Click += new System.EventHandler(this.btAddIP_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(345, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 8;
            this.label3.Text = "发送速率：";
            // 
            // txtSendSpeed
            // 
            this.txtSendSpeed.Location = new System.Drawing.Point(416, 10);
            this.txtSendSpeed.MaxLength = 8;
            this.txtSendSpeed.Name = "txtSendSpeed";
            this.txtSendSpeed.Size = new System.Drawing.Size(44, 21);
            this.txtSendSpeed.TabIndex = 10;
            this.txtSendSpeed.TextChanged += new System.EventHandler(this.txtSendSpeed_TextChanged);
            this.txtSendSpeed.Validated += new System.EventHandler(this.SpeedSettingsValidated);
            // 
            // txtRecvSpeed
            // 
            this.txtRecvSpeed.Location = new System.Drawing.Point(416, 44);
            this.txtRecvSpeed.MaxLength = 8;
            this.txtRecvSpeed.Name = "txtRecvSpeed";
            this.txtRecvSpeed.Size = new System.Drawing.Size(44, 21);
            this.txtRecvSpeed.TabIndex = 11;
            this.txtRecvSpeed.Validated += new System.EventHandler(this.SpeedSettingsValidated);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(466, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(131, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "Kb/s（0，表示不限速）";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(466, 47);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(131, 12);
            this.label6.TabIndex = 13;
            this.label6.Text = "Kb/s（0，表示不限速）";
            // 
            // pageXMLUI
            // 
            this.pageXMLUI.Controls.Add(this.lvXMLUser);
            this.pageXMLUI.Controls.Add(this.btDelXMLUser);
            this.pageXMLUI.Controls.Add(this.btCreateXMLUser);
            this.pageXMLUI.Controls.Add(this.btChangePassword);
            this.pageXMLUI.Location = new System.Drawing.Point(4, 22);
            this.pageXMLUI.Name = "pageXMLUI";
            this.pageXMLUI.Padding = new System.Windows.Forms.Padding(3);
            this.pageXMLUI.Size = new System.Drawing.Size(617, 236);
            this.pageXMLUI.TabIndex = 8;
            this.pageXMLUI.Text = "XML流接口配置";
            this.pageXMLUI.UseVisualStyleBackColor = true;
            // 
            // lvXMLUser
            // 
            this.lvXMLUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvXMLUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnUsername,
            this.columnComment});
            this.lvXMLUser.FullRowSelect = true;
            this.lvXMLUser.Location = new System.Drawing.Point(3, 6);
            this.lvXMLUser.MultiSelect = false;
            this.lvXMLUser.Name = "lvXMLUser";
            this.lvXMLUser.Size = new System.Drawing.Size(608, 196);
            this.lvXMLUser.TabIndex = 18;
            this.lvXMLUser.UseCompatibleStateImageBehavior = false;
            this.lvXMLUser.View = System.Windows.Forms.View.Details;
            // 
            // columnUsername
            // 
            this.columnUsername.Text = "用户系统标识(AppIdr)";
            this.columnUsername.Width = 176;
            // 
            // columnComment
            // 
            this.columnComment.Text = "描述";
            this.columnComment.Width = 219;
            // 
            // btDelXMLUser
            // 
            this.btDelXMLUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDelXMLUser.BackgroundImage")));
            this.btDelXMLUser.Location = new System.Drawing.Point(536, 208);
            this.btDelXMLUser.Name = "btDelXMLUser";
            this.btDelXMLUser.Size = new System.Drawing.Size(75, 23);
            this.btDelXMLUser.TabIndex = 17;
            this.btDelXMLUser.Text = "删  除";
            this.btDelXMLUser.Click += new System.EventHandler(this.btDelXMLUser_Click);
            // 
            // btCreateXMLUser
            // 
            this.btCreateXMLUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCreateXMLUser.BackgroundImage")));
            this.btCreateXMLUser.Location = new System.Drawing.Point(374, 208);
            this.btCreateXMLUser.Name = "btCreateXMLUser";
            this.btCreateXMLUser.Size = new System.Drawing.Size(75, 23);
            this.btCreateXMLUser.TabIndex = 16;
            this.btCreateXMLUser.Text = "新  建";
            this.btCreateXMLUser.Click += new System.EventHandler(this.CreateXMLUser_Click);
            // 
            // btChangePassword
            // 
            this.btChangePassword.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btChangePassword.BackgroundImage")));
            this.btChangePassword.Location = new System.Drawing.Point(455, 208);
            this.btChangePassword.Name = "btChangePassword";
            this.btChangePassword.Size = new System.Drawing.Size(75, 23);
            this.btChangePassword.TabIndex = 19;
            this.btChangePassword.Text = "重置密码";
            this.btChangePassword.Click += new System.EventHandler(this.btChangePassword_Click);
            // 
            // c1fgOther
            // 
            this.c1fgOther.Controls.Add(this.cbIsLogXMLData);
            this.c1fgOther.Controls.Add(this.cbUserEKey);
            this.c1fgOther.Controls.Add(this.cbAutoBackup);
            this.c1fgOther.Controls.Add(this.groupBox1);
            this.c1fgOther.Controls.Add(this.btAutoUploadFileDir);
            this.c1fgOther.Controls.Add(this.txtAutoUploadFileDir);
            this.c1fgOther.Controls.Add(this.label1);
            this.c1fgOther.Controls.Add(this.cbAutoDnldManualMDTypeFile);
            this.c1fgOther.Location = new System.Drawing.Point(4, 22);
            this.c1fgOther.Name = "c1fgOther";
            this.c1fgOther.Padding = new System.Windows.Forms.Padding(3);
            this.c1fgOther.Size = new System.Drawing.Size(617, 236);
            this.c1fgOther.TabIndex = 6;
            this.c1fgOther.Text = "其他配置";
            this.c1fgOther.UseVisualStyleBackColor = true;
            this.c1fgOther.Click += new System.EventHandler(this.c1fgOther_Click);
            // 
            // cbIsLogXMLData
            // 
            this.cbIsLogXMLData.AutoSize = true;
            this.cbIsLogXMLData.Location = new System.Drawing.Point(302, 14);
            this.cbIsLogXMLData.Name = "cbIsLogXMLData";
            this.cbIsLogXMLData.Size = new System.Drawing.Size(102, 16);
            this.cbIsLogXMLData.TabIndex = 11;
            this.cbIsLogXMLData.Text = "记录XML流数据";
            this.cbIsLogXMLData.UseVisualStyleBackColor = true;
            this.cbIsLogXMLData.CheckedChanged += new System.EventHandler(this.cbIsLogXMLData_CheckedChanged);
            // 
            // cbUserEKey
            // 
            this.cbUserEKey.AutoSize = true;
            this.cbUserEKey.Location = new System.Drawing.Point(55, 14);
            this.cbUserEKey.Name = "cbUserEKey";
            this.cbUserEKey.Size = new System.Drawing.Size(72, 16);
            this.cbUserEKey.TabIndex = 10;
            this.cbUserEKey.Text = "使用EKey";
            this.cbUserEKey.UseVisualStyleBackColor = true;
            this.cbUserEKey.CheckedChanged += new System.EventHandler(this.cbUserEKey_CheckedChanged);
            // 
            // cbAutoBackup
            // 
            this.cbAutoBackup.AutoSize = true;
            this.cbAutoBackup.Location = new System.Drawing.Point(55, 150);
            this.cbAutoBackup.Name = "cbAutoBackup";
            this.cbAutoBackup.Size = new System.Drawing.Size(72, 16);
            this.cbAutoBackup.TabIndex = 9;
            this.cbAutoBackup.Text = "自动备份";
            this.cbAutoBackup.UseVisualStyleBackColor = true;
            this.cbAutoBackup.CheckedChanged += new System.EventHandler(this.cbAutoBackup_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbFJYLSNum);
            this.groupBox1.Controls.Add(this.nudStoreDate);
            this.groupBox1.Controls.Add(this.cbStoreTime);
            this.groupBox1.Location = new System.Drawing.Point(6, 51);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(605, 91);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "历史文件保留天数";
            // 
            // cbFJYLSNum
            // 
            this.cbFJYLSNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFJYLSNum.FormattingEnabled = true;
            this.cbFJYLSNum.Location = new System.Drawing.Point(121, 26);
            this.cbFJYLSNum.Name = "cbFJYLSNum";
            this.cbFJYLSNum.Size = new System.Drawing.Size(121, 20);
            this.cbFJYLSNum.TabIndex = 5;
            this.cbFJYLSNum.Visible = false;
            this.cbFJYLSNum.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cbFJYLSNum_MouseDoubleClick);
            // 
            // nudStoreDate
            // 
            this.nudStoreDate.Location = new System.Drawing.Point(49, 27);
            this.nudStoreDate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudStoreDate.Name = "nudStoreDate";
            this.nudStoreDate.Size = new System.Drawing.Size(50, 21);
            this.nudStoreDate.TabIndex = 2;
            this.nudStoreDate.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nudStoreDate.Leave += new System.EventHandler(this.nudStoreDate_Leave);
            // 
            // cbStoreTime
            // 
            this.cbStoreTime.AutoSize = true;
            this.cbStoreTime.Location = new System.Drawing.Point(49, 58);
            this.cbStoreTime.Name = "cbStoreTime";
            this.cbStoreTime.Size = new System.Drawing.Size(60, 16);
            this.cbStoreTime.TabIndex = 3;
            this.cbStoreTime.Text = "不限制";
            this.cbStoreTime.UseVisualStyleBackColor = true;
            this.cbStoreTime.CheckedChanged += new System.EventHandler(this.cbStoreTime_CheckedChanged);
            // 
            // btAutoUploadFileDir
            // 
            this.btAutoUploadFileDir.Location = new System.Drawing.Point(532, 197);
            this.btAutoUploadFileDir.Name = "btAutoUploadFileDir";
            this.btAutoUploadFileDir.Size = new System.Drawing.Size(32, 23);
            this.btAutoUploadFileDir.TabIndex = 8;
            this.btAutoUploadFileDir.Text = "...";
            this.btAutoUploadFileDir.UseVisualStyleBackColor = true;
            this.btAutoUploadFileDir.Click += new System.EventHandler(this.btAutoUploadFileDir_Click);
            // 
            // txtAutoUploadFileDir
            // 
            this.txtAutoUploadFileDir.Location = new System.Drawing.Point(166, 198);
            this.txtAutoUploadFileDir.Name = "txtAutoUploadFileDir";
            this.txtAutoUploadFileDir.Size = new System.Drawing.Size(356, 21);
            this.txtAutoUploadFileDir.TabIndex = 7;
            this.txtAutoUploadFileDir.Enter += new System.EventHandler(this.txtAutoUploadFileDir_Enter);
            this.txtAutoUploadFileDir.Validated += new System.EventHandler(this.txtAutoUploadFileDir_Validated);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(53, 201);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "自动上传文件目录:";
            // 
            // cbAutoDnldManualMDTypeFile
            // 
            this.cbAutoDnldManualMDTypeFile.AutoSize = true;
            this.cbAutoDnldManualMDTypeFile.Location = new System.Drawing.Point(55, 174);
            this.cbAutoDnldManualMDTypeFile.Name = "cbAutoDnldManualMDTypeFile";
            this.cbAutoDnldManualMDTypeFile.Size = new System.Drawing.Size(252, 16);
            this.cbAutoDnldManualMDTypeFile.TabIndex = 0;
            this.cbAutoDnldManualMDTypeFile.Text = "自动下载所有文件(包括手动下载类型文件)";
            this.cbAutoDnldManualMDTypeFile.UseVisualStyleBackColor = true;
            this.cbAutoDnldManualMDTypeFile.CheckedChanged += new System.EventHandler(this.cbAutoDnldManualMDTypeFile_CheckedChanged);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.gbDateTime_Format);
            this.panelBottom.Controls.Add(this.richInfo);
            this.panelBottom.Controls.Add(this.panelButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 262);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(628, 88);
            this.panelBottom.TabIndex = 1;
            // 
            // gbDateTime_Format
            // 
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMMDD2);
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMMDD);
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMD);
            this.gbDateTime_Format.Location = new System.Drawing.Point(0, 18);
            this.gbDateTime_Format.Name = "gbDateTime_Format";
            this.gbDateTime_Format.Size = new System.Drawing.Size(628, 30);
            this.gbDateTime_Format.TabIndex = 3;
            this.gbDateTime_Format.TabStop = false;
            this.gbDateTime_Format.Visible = false;
            // 
            // rbDateTimeYYYYMMDD2
            // 
            this.rbDateTimeYYYYMMDD2.AutoSize = true;
            this.rbDateTimeYYYYMMDD2.Location = new System.Drawing.Point(454, 11);
            this.rbDateTimeYYYYMMDD2.Name = "rbDateTimeYYYYMMDD2";
            this.rbDateTimeYYYYMMDD2.Size = new System.Drawing.Size(71, 16);
            this.rbDateTimeYYYYMMDD2.TabIndex = 2;
            this.rbDateTimeYYYYMMDD2.Text = "YYYYMMDD";
            this.rbDateTimeYYYYMMDD2.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMMDD2.Click += new System.EventHandler(this.rbDateTimeYYYYMMDD2_Click);
            // 
            // rbDateTimeYYYYMMDD
            // 
            this.rbDateTimeYYYYMMDD.AutoSize = true;
            this.rbDateTimeYYYYMMDD.Location = new System.Drawing.Point(274, 11);
            this.rbDateTimeYYYYMMDD.Name = "rbDateTimeYYYYMMDD";
            this.rbDateTimeYYYYMMDD.Size = new System.Drawing.Size(83, 16);
            this.rbDateTimeYYYYMMDD.TabIndex = 1;
            this.rbDateTimeYYYYMMDD.Text = "YYYY-MM-DD";
            this.rbDateTimeYYYYMMDD.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMMDD.Click += new System.EventHandler(this.rbDateTimeYYYYMMDD_Click);
            // 
            // rbDateTimeYYYYMD
            // 
            this.rbDateTimeYYYYMD.AutoSize = true;
            this.rbDateTimeYYYYMD.Location = new System.Drawing.Point(113, 11);
            this.rbDateTimeYYYYMD.Name = "rbDateTimeYYYYMD";
            this.rbDateTimeYYYYMD.Size = new System.Drawing.Size(71, 16);
            this.rbDateTimeYYYYMD.TabIndex = 0;
            this.rbDateTimeYYYYMD.Text = "YYYY-M-D";
            this.rbDateTimeYYYYMD.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMD.Click += new System.EventHandler(this.rbDateTimeYYYYMD_Click);
            // 
            // richInfo
            // 
            this.richInfo.BackColor = System.Drawing.SystemColors.Info;
            this.richInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richInfo.Location = new System.Drawing.Point(0, 0);
            this.richInfo.Name = "richInfo";
            this.richInfo.ReadOnly = true;
            this.richInfo.Size = new System.Drawing.Size(628, 48);
            this.richInfo.TabIndex = 1;
            this.richInfo.Text = "提示信息";
            // 
            // panelButton
            // 
            this.panelButton.Controls.Add(this.btnCancel);
            this.panelButton.Controls.Add(this.btnOk);
            this.panelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButton.Location = new System.Drawing.Point(0, 48);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new System.Drawing.Size(628, 40);
            this.panelButton.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(377, 16);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取  消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOk.BackgroundImage")));
            this.btnOk.Location = new System.Drawing.Point(177, 16);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "确  定";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pageServer
            // 
            this.pageServer.Controls.Add(this.gridServer);
            this.pageServer.Location = new System.Drawing.Point(4, 21);
            this.pageServer.Name = "pageServer";
            this.pageServer.Size = new System.Drawing.Size(561, 192);
            this.pageServer.TabIndex = 3;
            this.pageServer.Text = "服务器配置";
            // 
            // gridServer
            // 
            this.gridServer.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.gridServer.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.gridServer.ColumnInfo = "10,1,0,0,0,75,Columns:";
            this.gridServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridServer.ExtendLastCol = true;
            this.gridServer.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.gridServer.Location = new System.Drawing.Point(0, 0);
            this.gridServer.Name = "gridServer";
            this.gridServer.Rows.DefaultSize = 17;
            this.gridServer.Size = new System.Drawing.Size(561, 192);
            this.gridServer.StyleInfo = resources.GetString("gridServer.StyleInfo");
            this.gridServer.TabIndex = 0;
            this.gridServer.Tree.LineColor = System.Drawing.Color.Transparent;
            this.gridServer.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.gridServer_AfterSelChange);
            this.gridServer.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridServer_BeforeEdit);
            this.gridServer.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridServer_AfterEdit);
            this.gridServer.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.gridServer_ValidateEdit);
            // 
            // frmManageConfig
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(793, 368);
            this.Controls.Add(this.panelPage);
            this.Controls.Add(this.splitterTree);
            this.Controls.Add(this.panelTree);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmManageConfig";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "配置";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfigDialog_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmManageConfigNew_FormClosing);
            this.Load += new System.EventHandler(this.frmManageConfig_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmManageConfig_KeyDown);
            this.panelTree.ResumeLayout(false);
            this.panelPage.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.tabConfig.ResumeLayout(false);
            this.pageInst.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).EndInit();
            this.pageBizFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgBizFile)).EndInit();
            this.pageAnnounce.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgAnnounce)).EndInit();
            this.pageConfigNet.ResumeLayout(false);
            this.pageConfigNet.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.pageXMLUI.ResumeLayout(false);
            this.c1fgOther.ResumeLayout(false);
            this.c1fgOther.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudStoreDate)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.gbDateTime_Format.ResumeLayout(false);
            this.gbDateTime_Format.PerformLayout();
            this.panelButton.ResumeLayout(false);
            this.pageServer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridServer)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public const int LVITEM_COL_INSTGROUPNAME_IDX = 0;
        public const int LVITEM_COL_INSTGROUPPATH_IDX = 1;
        public const int LVITEM_COL_INSTFJYLSBS_IDX = 2;
        public const int LVITEM_COL_INSTCHECKFJYLSNUM_IDX = 3;
        public const int LVITEM_COL_INSTGROUPDESC_IDX = 4;
        public const int LVITEM_COL_INSTDBF_IDX = 5;
        private System.Windows.Forms.Panel panelTree;
        private System.Windows.Forms.Splitter splitterTree;
        private System.Windows.Forms.Panel panelPage;
        private System.Windows.Forms.TabControl tabConfig;
        private System.Windows.Forms.TabPage pageAnnounce;
        private System.Windows.Forms.TabPage pageInst;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.TreeView tvwConfig;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.RichTextBox richInfo;
        private System.Windows.Forms.TabPage pageServer;
        private C1.Win.C1FlexGrid.C1FlexGrid gridServer;
        private System.Windows.Forms.ImageList imageList;

        private DCOMFlexGrid c1fgInstGroup;

        private System.Windows.Forms.Panel panelButton;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private Account account;
        private bool isDirty;
        private MISAREN.DCOM.Configuration.ConfigInfoXML config = MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance();

        private System.Windows.Forms.FolderBrowserDialog selectFolder = new System.Windows.Forms.FolderBrowserDialog();
        private System.Collections.Generic.List<string> ipAddress = new System.Collections.Generic.List<string>();
        private bool isLogXMLData = true;

        private string UserCertificatePath;
        private string Temp_File_Dir;
        private System.Windows.Forms.TabPage pageBizFile;
        private System.Windows.Forms.Button btDeleteGroup;
        private System.Windows.Forms.Button btNewGroup;
        private C1.Win.C1FlexGrid.C1FlexGrid c1fgBizFile;
        private C1.Win.C1FlexGrid.C1FlexGrid c1fgAnnounce;


        /// <summary>
        /// 配置的指令分组信息
        /// </summary>
        System.Collections.Generic.Dictionary<string, MISAREN.DCOM.Entity.EtyInstGroupInfo> instGroupInfo;
        System.Collections.Generic.List<MISAREN.DCOM.Entity.XMLStreamUI.EtyXMLSTRMUIUser> xmlStrmUIUsers;
        string bizFileDir;
        string announceFileDir;
        bool autoDnldMDTypeFile;
        int storeFileDateCount;
        string istUploadFileDir;
        int recvRate;
        int sendRate;
        bool userEKey;
        bool autoBackup;
        string autoUploadFileDir;

        System.Windows.Forms.TabPage c1fgOther;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown nudStoreDate;
        private System.Windows.Forms.CheckBox cbStoreTime;
        private System.Windows.Forms.Button btAutoUploadFileDir;
        private System.Windows.Forms.TextBox txtAutoUploadFileDir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbAutoDnldManualMDTypeFile;
        private System.Windows.Forms.ComboBox cbFJYLSNum;
        private System.Windows.Forms.CheckBox cbAutoBackup;
        private System.Windows.Forms.TabPage pageConfigNet;
        private System.Windows.Forms.Button btRemoveIP;
        private System.Windows.Forms.Button btAddIP;
        private System.Windows.Forms.ListBox lbIPAddress;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSendSpeed;
        private System.Windows.Forms.TextBox txtRecvSpeed;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox cbUserEKey;
        private System.Windows.Forms.CheckBox cbIsLogXMLData;
        private System.Windows.Forms.TabPage pageXMLUI;
        private System.Windows.Forms.Button btDelXMLUser;
        private System.Windows.Forms.Button btCreateXMLUser;
        private System.Windows.Forms.ListView lvXMLUser;
        private System.Windows.Forms.ColumnHeader columnUsername;
        private System.Windows.Forms.ColumnHeader columnComment;
        private System.Windows.Forms.Button btChangePassword;
        private System.Windows.Forms.GroupBox gbDateTime_Format;
        private System.Windows.Forms.RadioButton rbDateTimeYYYYMMDD;
        private System.Windows.Forms.RadioButton rbDateTimeYYYYMD;
        private System.Windows.Forms.RadioButton rbDateTimeYYYYMMDD2;

        string oldBizFileDir = "";
        string oldAnnoFileDir = "";
        string oldAutoUploadFileDir = "";
        private string dateTimeFormatShortDate = MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().DateTimeFormatShortDate;

        MISAREN.DCOM.ControlerInterface.CTLInterface ctlInterface;
        frmDCOM parentWin;
    }
}
