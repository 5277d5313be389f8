/*
 * Lets a user view and change the program's configuration: instruction groups, data and
 * announcement folders, server IP addresses and transfer rates, XML stream users, and a few
 * switches. The constructor reads every value from ctlInterface into a field and then into a
 * control. After that, handlers compare each control with its field, raise isDirty, and put back
 * invalid folder edits. On OK with changes, validateData rejects duplicate group folders and
 * handleExistProg offers a restart; on yes, updateData copies the controls back into the fields,
 * saveConfigData writes them through ctlInterface, and parentWin is told to force quit. The tree
 * on the left and the tab control follow each other's selection, and closing with isDirty set asks
 * before discarding.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;

using MISAREN.Log;
using MISAREN.DCOM.Entity.XMLStreamUI;
namespace MISAREN.DCOM
{
    public partial class frmManageConfig : Form
    {
        /// <summary>
        /// globalAccount, the controller interface and the main window are all stored here. Only
        /// ctlInterface is used while the form is being built.
        /// </summary>
        public frmManageConfig(Account globalAccount, 
            MISAREN.DCOM.ControlerInterface.CTLInterface _ctlInterface, frmDCOM _parentWin)
        {
            // InitializeComponent has to come first, because the init methods fill controls it
            // creates and rely on event handlers it has already wired.
            InitializeComponent();
            account = globalAccount;
            ctlInterface = _ctlInterface;

            // Every init method below reads from ctlInterface, so ctlInterface must be assigned
            // before these calls. Selecting the first tree node here also raises
            // tvwConfig_AfterSelect, which sets the hint text and the help index.
            initConfigTreeForm();
            initInstTag();
            initBizFileTag();
            initAnnounceFileTag();
            initNetTag();
            initOtherConfigTag();
            initXMLTag();
            
            // pageInst is already the first tab, so this keeps the current selection and raises no
            // change event.
            tabConfig.SelectedTab = pageInst;

            ctlInterface = _ctlInterface;
            parentWin = _parentWin;
        }

        private void initConfigTreeForm()
        {
            tvwConfig.Nodes.Clear();
            // The root uses image 2 whether selected or not. Each child uses image 0 normally and
            // image 1 when selected.
            TreeNode node = new TreeNode("系统配置",2,2);
            tvwConfig.Nodes.Add(node);
            node.Nodes.Add(new TreeNode("分组接口",0,1));
            node.Nodes.Add(new TreeNode("数据文件",0,1));
            node.Nodes.Add(new TreeNode("公告文件",0,1));
            // The child texts must match the case labels in tvwConfig_AfterSelect. Their order
            // must match the Nodes[0].Nodes[i] indices that tabConfig_SelectedIndexChanged uses
            // for each tab.
            node.Nodes.Add(new TreeNode("网络配置", 0, 1));             
            node.Nodes.Add(new TreeNode("XML流接口配置", 0, 1));
            node.Nodes.Add(new TreeNode("其他配置", 0, 1));

            tvwConfig.ExpandAll();
            // Selecting a node in code raises AfterSelect just as a click does.
            tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[0];
        }

        /// <summary>
        /// Fills the group grid from ctlInterface. cbFJYLSNum becomes the editor for the prefix
        /// column, and c1fgInstGroup_BeforeEdit refills it before each edit.
        /// </summary>
        private void initInstTag()
        {
            c1fgInstGroup.SetColEditor(this.cbFJYLSNum, LVITEM_COL_INSTFJYLSBS_IDX);

            instGroupInfo = ctlInterface.GetInstFileDires();

            int rowIndex = 1;
            C1.Win.C1FlexGrid.TreeStyleFlags eTreeStyle = C1.Win.C1FlexGrid.TreeStyleFlags.Symbols | C1.Win.C1FlexGrid.TreeStyleFlags.Lines;
            c1fgInstGroup.Tree.Style = eTreeStyle;
            c1fgInstGroup.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Nodes;
            foreach (KeyValuePair<string, EtyInstGroupInfo> pair in instGroupInfo)
            {
                EtyInstGroupInfo groupInfo = pair.Value;
                C1.Win.C1FlexGrid.Row row = null;
                // Group "00" is always inserted at row 1, directly under the header, and every
                // other group is appended. For a dictionary in the order A1, 00, B2: A1 goes to
                // row 1, 00 is then inserted at row 1 and pushes A1 to row 2, and B2 is appended
                // at row 3.
                if (groupInfo.GroupName == "00")
                {
                    rowIndex = 1;
                }
                else
                {
                    rowIndex = c1fgInstGroup.Rows.Count;
                }
                row = c1fgInstGroup.Rows.Insert(rowIndex);
                row[LVITEM_COL_INSTGROUPPATH_IDX] = groupInfo.GroupPath;
                row[LVITEM_COL_INSTGROUPDESC_IDX] = groupInfo.Description;
                row[LVITEM_COL_INSTGROUPNAME_IDX] = groupInfo.GroupName;
                row[LVITEM_COL_INSTDBF_IDX] = groupInfo.DBF;
                row[LVITEM_COL_INSTFJYLSBS_IDX] = EtyLSNumPrefix.ConvertLSValueToString(groupInfo.LSPrefix);
                row[LVITEM_COL_INSTCHECKFJYLSNUM_IDX] = groupInfo.IsCheckInst;

                row.UserData = groupInfo;

                C1.Win.C1FlexGrid.CellRange range = default(C1.Win.C1FlexGrid.CellRange);
                if (groupInfo.GroupName == "00")
                {
                    // 固定第2行、2列样式
                    range = c1fgInstGroup.GetCellRange(rowIndex, LVITEM_COL_INSTGROUPNAME_IDX);
                    range.Style = c1fgInstGroup.Styles["Frozen"];
                    range = c1fgInstGroup.GetCellRange(rowIndex, LVITEM_COL_INSTGROUPDESC_IDX);
                    range.Style = c1fgInstGroup.Styles["Frozen"];
                }
                // The DBF cell gets the Frozen style in every row. c1fgInstGroup_BeforeEdit also
                // refuses edits in that column.
                range = c1fgInstGroup.GetCellRange(rowIndex, LVITEM_COL_INSTDBF_IDX);
                range.Style = c1fgInstGroup.Styles["Frozen"];
            }
            c1fgInstGroup.Focus();
        }

        private void initBizFileTag()
        {
            bizFileDir = ctlInterface.GetBizFileBaseDir();
            // The grid has a header plus one data row. updateData later reads the folder back from
            // the same cell, row 1, column 0.
            c1fgBizFile.Rows[1][0] = bizFileDir;
        }

        private void initAnnounceFileTag()
        {

            announceFileDir = ctlInterface.GetAnnounceFileBaseDir();
            c1fgAnnounce.Rows[1][0] = announceFileDir;
        }

        private void initXMLTag()
        {
            // Each item's Tag keeps the user entity. updateData rebuilds xmlStrmUIUsers from these
            // Tags, so the list view holds the current set of users.
            List<EtyXMLSTRMUIUser> xmlUsers = ctlInterface.GetXMLStrmUIUser();
            foreach (EtyXMLSTRMUIUser value in xmlUsers)
            {
                ListViewItem item = new ListViewItem(new string[] { value.UserName, value.Description });
                item.Tag = value;
                lvXMLUser.Items.Add(item);
            }
        }


        private void initOtherConfigTag()
        {
            // Each setting is copied into its field before its control. The CheckedChanged
            // handlers raised by the assignment then compare equal and leave isDirty unset.
            autoDnldMDTypeFile = ctlInterface.GetAutoDnldMDTypeFile();
            cbAutoDnldManualMDTypeFile.Checked = autoDnldMDTypeFile;

            storeFileDateCount = ctlInterface.GetStoreFileDateCount();
            // A count of zero or less means unlimited: the box is ticked and the number box is
            // disabled, keeping its designer value of 60. A negative stored count becomes 0 in
            // cbStoreTime_CheckedChanged's comparison, so it marks the dialog dirty at once.
            if (storeFileDateCount > 0)
            {
                nudStoreDate.Enabled = true;
                // The count has to lie within nudStoreDate's range: a minimum of 1 and the
                // control's default maximum of 100. Assigning a Value outside that range throws.
                nudStoreDate.Value = storeFileDateCount;
                cbStoreTime.Checked = false;
            }
            else
            {
                nudStoreDate.Enabled = false;
                cbStoreTime.Checked = true;
            }

            // This folder has no control on the form. It is held only so that saveConfigData can
            // write it back unchanged.
            istUploadFileDir = ctlInterface.GetISTUploadFileDir();

            autoUploadFileDir = ctlInterface.GetAutoUploadFileDir();
            txtAutoUploadFileDir.Text = autoUploadFileDir;

            autoBackup = ctlInterface.GetAutoBackup();
            cbAutoBackup.Checked = autoBackup;

            userEKey = ctlInterface.GetUseEKey();
            cbUserEKey.Checked = userEKey;

            isLogXMLData = ctlInterface.GetIsLogXMLData();
            cbIsLogXMLData.Checked = isLogXMLData;
        }

        private void initNetTag()
        {
            // The list box is filled in the order ctlInterface returns the addresses. updateData
            // reads them back in the same order.
            ipAddress = ctlInterface.GetServerAddress();
            lbIPAddress.Items.Clear();
            foreach (string ip in ipAddress)
            {
                lbIPAddress.Items.Add(ip);
            }
            // Selecting index 0 needs at least one address; on an empty list this assignment
            // throws. btRemoveIP_Click never lets the list drop below one entry.
            lbIPAddress.SelectedIndex = 0;

            recvRate = ctlInterface.GetRecvRate();
            sendRate = ctlInterface.GetSendRate();
            
            // The rates are shown as plain integers. SpeedSettingsValidated resets non-digit text
            // to "0", which keeps updateData's int.Parse working.
            this.txtRecvSpeed.Text = this.recvRate.ToString();
            this.txtSendSpeed.Text = this.sendRate.ToString();
        }

        private void frmManageConfig_Load(object sender, EventArgs e)
        {
            // With KeyPreview on, the form sees key presses before the focused control does, so
            // frmManageConfig_KeyDown catches F1 on every page.
            this.KeyPreview = true;
        }

        private void tvwConfig_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Matches the node text. The root "系统配置" matches no case, so selecting it changes
            // nothing. The XML page does not set CGlobalDefine.strChmIndex, so that index keeps
            // whatever the previous page set.
            switch (e.Node.Text)
            {
                case "分组接口":
                    tabConfig.SelectedTab = pageInst;
                    richInfo.Text = "配置分组接口目录";
                    this.gbDateTime_Format.Visible = false;

                    CGlobalDefine.strChmIndex = "分组接口";

                    break;
                case "数据文件":
                    tabConfig.SelectedTab = pageBizFile;
                    richInfo.Text = "配置数据文件目录";
                    // Only the data and announcement pages show the date format group. Its radio
                    // buttons are checked from the shared config's current format, not from the
                    // dateTimeFormatShortDate field.
                    rbDateTimeFocus();
                    this.gbDateTime_Format.Visible = true;

                    CGlobalDefine.strChmIndex = "数据文件";

                    break;
                case "公告文件":
                    tabConfig.SelectedTab = pageAnnounce;
                    richInfo.Text = "配置公告文件目录";
                    rbDateTimeFocus();
                    this.gbDateTime_Format.Visible = true;

                    CGlobalDefine.strChmIndex = "公告文件";
                    break;
                case "网络配置":
                    tabConfig.SelectedTab = pageConfigNet;
                    richInfo.Text = "D-COM主站服务器IP地址";
                    this.gbDateTime_Format.Visible = false;

                    CGlobalDefine.strChmIndex = "网络配置";
                    break;
                case "XML流接口配置":
                    tabConfig.SelectedTab = pageXMLUI;
                    richInfo.Text = "XML接口用户系统标识(AppIdr)配置";
                    this.gbDateTime_Format.Visible = false;

                    break;
                case "其他配置":
                    tabConfig.SelectedTab = c1fgOther;
                    richInfo.Text = "其他配置";
                    this.gbDateTime_Format.Visible = false;

                    CGlobalDefine.strChmIndex = "其他配置";
                    break;
            }
        }

        private void gridBCOM_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridBCOM_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridBCOM_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Picks the hint text from the first row of the new selection. Rows 1 to 4 have their
            // own text, and any other row shows the default hint.
            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "目录配置";
                    break;
                case 2:
                    richInfo.Text = "设置存放深交所指令库的目录";
                    break;
                case 3:
                    richInfo.Text = "设置存放深交所状态库的目录";
                    break;
                case 4:
                    richInfo.Text = "设置存放B-COM业务其他文件的目录";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridServer_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

            // ComboList belongs to the whole column. Row 2 gets the two-mode drop-down, and every
            // other row clears the list so the drop-down does not carry over to it.
            if (e.Row == 2)
            {
                gridServer.Cols[e.Col].ComboList = "正常模式|测试模式";
                return;
            }
            
            gridServer.Cols[e.Col].ComboList = null;
        }

        private void gridServer_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {

            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "连接服务器的模式";
                    break;
                case 2:
                    richInfo.Text = "选择正式模式或测试模式";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }

            // Widths are refitted after each selection change so the text in the cells is not cut
            // off.
            gridServer.AutoSizeCols();
        }

        private void gridFJY_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridFJY_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridLocal_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // In C1FlexGrid, "..." gives a cell only an ellipsis button, "|..." gives editable
            // text plus the button, and null gives a plain text editor. The choice depends on the
            // row being edited.
            switch (e.Row)
            {
                case 2:
                    c1fgInstGroup.Cols[e.Col].ComboList = "...";
                    break;

                case 5:
                    c1fgInstGroup.Cols[e.Col].ComboList = "|...";
                    break;

                case 6:
                    c1fgInstGroup.Cols[e.Col].ComboList = "|...";
                    break;

                default:
                    c1fgInstGroup.Cols[e.Col].ComboList = null;
                    break;
            }
        }

        private void gridLocal_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
        }

        private void gridFJY_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {

            // Maps rows 1 to 5 of the selection's top edge to hint texts, and any other row to the
            // default hint.
            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "文件配置";
                    break;
                case 2:
                    richInfo.Text = "设置非交易委托库目录，文件名为自动添加！";
                    break;
                case 3:
                    richInfo.Text = "设置非交易回报库文件，文件名为自动添加！";
                    break;
                case 4:
                    richInfo.Text = "目录配置";
                    break;
                case 5:
                    richInfo.Text = "设置存放非交易业务其他文件的目录";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridServer_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridServer_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }

        private int getGridLine(string name, C1.Win.C1FlexGrid.C1FlexGrid grid)
        {
            // Only the rows currently visible, TopRow to BottomRow, are searched in column 0. The
            // first exact match is returned, and -1 means not found among them.
            for (int i = grid.TopRow; i <= grid.BottomRow; i++)
            {
                if (name.Equals((string)grid[i, 0]))
                {
                    return i;
                }
            }
            return -1;
        }

        private void gridMainJSSJ_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Rows 1 to 7 each have their own hint, and anything else falls back to "提示信息".
            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "目录配置";
                    break;
                case 2:
                    richInfo.Text = "设置存放深交所对帐库的目录";
                    break;
                case 3:
                    richInfo.Text = "设置存放深交所资金库的目录";
                    break;
                case 4:
                    richInfo.Text = "设置存放深交所股份库的目录";
                    break;
                case 5:
                    richInfo.Text = "设置存放深交所统计库的目录";
                    break;
                case 6:
                    richInfo.Text = "功能配置";
                    break;
                case 7:
                    richInfo.Text = "设置是否自动上传文件";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridMainJSSJ_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridMainJSSJ_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void tabConfig_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps the tree in step with the tab. The AfterSelect this raises sets SelectedTab
            // back to the same tab, which changes no index, so the two handlers do not call each
            // other in a loop.
            if (tabConfig.SelectedTab == pageInst)
                tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[0];
            if (tabConfig.SelectedTab == pageBizFile)
                tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[1];
            if (tabConfig.SelectedTab == pageAnnounce)
                tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[2];
            if (tabConfig.SelectedTab == pageConfigNet)
                tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[3];
            if (tabConfig.SelectedTab == pageXMLUI)
                tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[4];
            if (tabConfig.SelectedTab == c1fgOther)
                tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[5];
        }

        private void gridBCOM_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }

        private void gridBCOM_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridFJY_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridFJY_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }

        private void gridMainJSSJ_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridMainJSSJ_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }


        private void addXMLUserToXMLUserTag(EtyXMLSTRMUIUser _xmlUser)
        {
            // Builds the item the same way initXMLTag does, with the entity in Tag so that
            // updateData picks it up.
            ListViewItem item = new ListViewItem(new string[] { _xmlUser.UserName, _xmlUser.Description });
            item.Tag = _xmlUser;
            lvXMLUser.Items.Add(item);
        }

        private int addInstGroupToInstTag(EtyInstGroupInfo _instGroupValue)
        {
            // The row count before Add is the index of the new row; with a header and three groups
            // it is 4. The group is appended at the bottom, with no special place for "00", and
            // only its DBF cell is styled Frozen. The method always returns 0.
            int count = c1fgInstGroup.Rows.Count;
            c1fgInstGroup.Rows.Add();
            c1fgInstGroup.Rows[count][LVITEM_COL_INSTGROUPNAME_IDX] = _instGroupValue.GroupName;
            c1fgInstGroup.Rows[count][LVITEM_COL_INSTGROUPPATH_IDX] = _instGroupValue.GroupPath;
            c1fgInstGroup.Rows[count][LVITEM_COL_INSTGROUPDESC_IDX] = _instGroupValue.Description;
            c1fgInstGroup.Rows[count][LVITEM_COL_INSTDBF_IDX] = _instGroupValue.DBF;
            c1fgInstGroup.Rows[count][LVITEM_COL_INSTFJYLSBS_IDX] = EtyLSNumPrefix.ConvertLSValueToString(_instGroupValue.LSPrefix);
            c1fgInstGroup.Rows[count][LVITEM_COL_INSTCHECKFJYLSNUM_IDX] = _instGroupValue.IsCheckInst;

            c1fgInstGroup.Rows[count].UserData = _instGroupValue;
            C1.Win.C1FlexGrid.CellRange range = c1fgInstGroup.GetCellRange(count, LVITEM_COL_INSTDBF_IDX);
            range.Style = c1fgInstGroup.Styles["Frozen"];
            return 0;
        }

        private void updateData()
        {
            // Every field is rebuilt from the controls. This runs before saving, and before the
            // group and XML-user dialogs open so they see this session's edits.
            xmlStrmUIUsers = new List<EtyXMLSTRMUIUser>();
            foreach (ListViewItem item in lvXMLUser.Items)
            {
                xmlStrmUIUsers.Add(item.Tag as EtyXMLSTRMUIUser);
            }

            instGroupInfo = new Dictionary<string, EtyInstGroupInfo>();
            var instGroupInfoRows = c1fgInstGroup.Rows;
            int rowCount = instGroupInfoRows.Count;
            // Row 0 is the header and is skipped. Each group entity is built fresh from the cell
            // values, not taken from the row's UserData.
            for (int row = 1; row < rowCount; row++)
            {
                EtyInstGroupInfo groupInfo = new EtyInstGroupInfo();
                groupInfo.GroupName = instGroupInfoRows[row][LVITEM_COL_INSTGROUPNAME_IDX] as string;
                // Every path cell must hold a string, because folderPathOf calls TrimEnd on it and
                // throws on null.
                groupInfo.GroupPath = folderPathOf(instGroupInfoRows[row][LVITEM_COL_INSTGROUPPATH_IDX] as string);
                groupInfo.Description = instGroupInfoRows[row][LVITEM_COL_INSTGROUPDESC_IDX] as string;
                groupInfo.DBF = instGroupInfoRows[row][LVITEM_COL_INSTDBF_IDX] as string;
                groupInfo.LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue(instGroupInfoRows[row][LVITEM_COL_INSTFJYLSBS_IDX] as string);
                // Unboxing needs a bool in every row's check cell; an empty cell would throw here.
                groupInfo.IsCheckInst = (bool)instGroupInfoRows[row][LVITEM_COL_INSTCHECKFJYLSNUM_IDX];

                // Rows whose paths reduce to the same folder share a key, so the later row
                // overwrites the earlier one. validateData stops such pairs before OK saves.
                instGroupInfo[groupInfo.GroupPath] = groupInfo;
            }

            // The data, announce and auto-upload folders are stored in the same form as the group
            // folders, so "E:\biz\" and "E:\biz" are stored the same way.
            bizFileDir = folderPathOf(c1fgBizFile.Rows[1][0] as string);

            announceFileDir = folderPathOf(c1fgAnnounce.Rows[1][0] as string);

            autoDnldMDTypeFile = cbAutoDnldManualMDTypeFile.Checked;

            // A ticked "不限制" box is stored as 0, which initOtherConfigTag reads back as unlimited.
            if (cbStoreTime.Checked == true)
            {
                storeFileDateCount = 0;
            }
            else
            {
                storeFileDateCount = (int)nudStoreDate.Value;
            }

            autoUploadFileDir = folderPathOf(txtAutoUploadFileDir.Text);
            autoBackup = cbAutoBackup.Checked;
            userEKey = cbUserEKey.Checked;

            // MaxLength 8 caps the text at 99999999, which fits in an int. Empty or non-digit text
            // would make Parse throw.
            sendRate = int.Parse(this.txtSendSpeed.Text);
            recvRate = int.Parse(this.txtRecvSpeed.Text);
            
            // The address list is refilled in the list box's display order, which becomes the
            // saved order.
            ipAddress.Clear();
            foreach (object item in lbIPAddress.Items)
            {
                ipAddress.Add(item.ToString());
            }

            isLogXMLData = cbIsLogXMLData.Checked;
        }

        private void handleExistProg()
        {

            // With no changes, or when the user answers No, nothing is saved and the dialog stays
            // open with its edits intact.
            if (isDirty)
            {
                string text = "您修改了配置，需要重新启动程序才能生效！现在就退出程序吗？";
                string caption = "退出程序确认！";
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    // updateData must run first. saveConfigData only writes the fields, and they
                    // still hold the values read at construction until updateData copies the
                    // controls into them.
                    updateData();
                    saveConfigData();
                    // The dialog closes itself without the unsaved-changes question; the main window
                    // closes once ShowDialog returns with the force flag set.
                    parentWin.ForceQuitSystem = true;
                    isDirty = false;
                    this.Close();
                }
            }
        }

        private void saveConfigData()
        {
            // Each setter gets the field that updateData filled. SaveConfig is called only once,
            // after all of them, so any new setting must be set before it.
            ctlInterface.SetInstGroupInfo(instGroupInfo);
            ctlInterface.SetBizFileBaseDir(bizFileDir);
            ctlInterface.SetAnnounceFileBaseDir(announceFileDir);
            ctlInterface.SetAutoDnldMDTypeFile(autoDnldMDTypeFile);
            ctlInterface.SetStoreFileDateCount(storeFileDateCount);
            ctlInterface.SetISTUploadFileDir(istUploadFileDir);
            ctlInterface.SetAutoUploadFileDir(autoUploadFileDir);
            ctlInterface.SetAutoBackup(autoBackup);
            ctlInterface.SetUseEKey(userEKey);
            // The EKey flag goes to ISTUserCfg as well as to ctlInterface.
            MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdateISTEkeyCfg(userEKey);
            ctlInterface.SetServerAddress(ipAddress);
            ctlInterface.SetSendRate(sendRate);
            ctlInterface.SetRecvRate(recvRate);
            ctlInterface.SetIsLogXMLData(isLogXMLData);
            // The date format skips ctlInterface and is written straight onto the shared
            // ConfigInfoXML instance, before SaveConfig runs.
            config.DateTimeFormatShortDate = dateTimeFormatShortDate;
            ctlInterface.SetXMLStrmUIUserInfo(xmlStrmUIUsers);

            ctlInterface.SaveConfig();

            // The log lines come after the save and sit inside a catch that discards every
            // exception. A logging failure ends the log early but leaves the saved configuration
            // as it is.
            try
            {
                MISAREN.Log.ILog logger = MISAREN.DCOM.FileTranTask.FileTaskManager.GetInstance().Logger;
                logger.PublishMsg(LogLevel.Message, config.DisplayUserName + "用户修改并已经保存了配置信息");
                logger.PublishMsg(LogLevel.Message, "新的配置信息输出如下:----------------------------");
                // Group details are read back from the shared config rather than from
                // instGroupInfo.
                Dictionary<string, EtyInstGroupInfo> savedGroupInfo = config.Get_InstGroupInfoConfigValue();

                foreach (KeyValuePair<string, EtyInstGroupInfo> value in savedGroupInfo)
                {
                    EtyInstGroupInfo groupInfo = value.Value;
                    logger.PublishMsg(LogLevel.Message, groupInfo.GroupName + "分组,路径:" + groupInfo.GroupPath + ",描述:" + groupInfo.Description + ",DBF数据库:" + groupInfo.DBF + ",流水号首位标识符:" + EtyLSNumPrefix.ConvertLSValueToString(groupInfo.LSPrefix) + ",是否检查流水号首位标识符:" + groupInfo.IsCheckInst);
                }
                foreach (EtyXMLSTRMUIUser item in xmlStrmUIUsers)
                {
                    logger.PublishMsg(LogLevel.Message, "XML流接口用户:" + item.UserName + ",描述:" + item.Description);
                }
                logger.PublishMsg(LogLevel.Message, "可用IP地址列表:");
                foreach (object item in ipAddress)
                {
                    logger.PublishMsg(LogLevel.Message, item.ToString());
                }
                logger.PublishMsg(LogLevel.Message, "数据文件目录:" + bizFileDir);
                logger.PublishMsg(LogLevel.Message, "公告文件目录:" + announceFileDir);
                logger.PublishMsg(LogLevel.Message, "是否自动下载所有文件:" + autoDnldMDTypeFile);
                logger.PublishMsg(LogLevel.Message, "历史文件保留天数:" + storeFileDateCount);
                logger.PublishMsg(LogLevel.Message, "业务终端上传文件目录:" + istUploadFileDir);
                logger.PublishMsg(LogLevel.Message, "自动上传文件目录:" + autoUploadFileDir);
                logger.PublishMsg(LogLevel.Message, "是否自动备份:" + autoBackup);
                logger.PublishMsg(LogLevel.Message, "是否使用UseEKey:" + userEKey);
                logger.PublishMsg(LogLevel.Message, "发送速率:" + sendRate);
                logger.PublishMsg(LogLevel.Message, "接收速率:" + recvRate);
                logger.PublishMsg(LogLevel.Message, "记录XML流数据日志:" + isLogXMLData);
                logger.PublishMsg(LogLevel.Message, "新的配置信息输出结束------------------------------");
            }
            catch (Exception)
            {
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Without changes, OK just closes; nothing is validated or saved.
            if (isDirty == false)
            {
                this.Close();
                return;
            }
            // A duplicate group folder keeps the dialog open so the user can correct it.
            bool result = this.validateData();
            if (result == false)
            {
                return;
            }

            handleExistProg();
        }

        private bool validateData()
        {
            // Every row is compared with every row, the header included. A pair is reported only
            // when the names differ and the paths are equal as updateData stores them, so a row
            // never matches itself.
            foreach (C1.Win.C1FlexGrid.Row row in this.c1fgInstGroup.Rows)
            {
                foreach (C1.Win.C1FlexGrid.Row checkRow in this.c1fgInstGroup.Rows)
                {
                    // Rows "01" at "D:\inst\" and "02" at "D:\inst" have different names, but both
                    // paths become "D:\inst". The first such pair found shows one message and
                    // returns false.
                    if (string.Compare(checkRow[LVITEM_COL_INSTGROUPNAME_IDX] as string, row[LVITEM_COL_INSTGROUPNAME_IDX] as string) != 0
                        && string.Compare(folderPathOf(checkRow[LVITEM_COL_INSTGROUPPATH_IDX] as string), folderPathOf(row[LVITEM_COL_INSTGROUPPATH_IDX] as string)) == 0)
                    {
                        MessageBox.Show(checkRow[LVITEM_COL_INSTGROUPNAME_IDX] + "分组与"
                        + row[LVITEM_COL_INSTGROUPNAME_IDX] + "分组的分组目录重复，请重新选择一个不同的分组目录。"
                        , "分组目录重复"
                        , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 目录按updateData保存的形式：只去掉末尾的分隔符（开头的分隔符属于绝对路径，保留），
        /// 再取虚设文件"\xx.xx"的所在目录，如"D:\inst\"与"D:\inst"都成为"D:\inst"，"/data/inst/"成为"/data/inst"。
        /// </summary>
        private static string folderPathOf(string _path)
        {
            // A drive root keeps its separator: "D:\" trims to "D:", and "D:\xx.xx" gives back
            // "D:\". A null path throws in TrimEnd.
            return System.IO.Path.GetDirectoryName(_path.TrimEnd(new char[] { '\\', '/' }) + @"\xx.xx");
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ConfigDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void gridSSKH_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridSSKH_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Hint texts for rows 1 to 5, with the default text for any other row.
            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "文件配置";
                    break;
                case 2:
                    richInfo.Text = "设置实时开户委托库目录，文件名为自动添加！";
                    break;
                case 3:
                    richInfo.Text = "设置实时开户回报库目录，文件名为自动添加！";
                    break;
                case 4:
                    richInfo.Text = "目录配置";
                    break;
                case 5:
                    richInfo.Text = "设置存放实时开户业务其他文件的目录";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridSSKH_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridSSKH_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridSSKH_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }

        private void gridJSSJ3_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridJSSJ3_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {

            // Rows 1 to 8 each have their own hint, and other rows fall back to the default.
            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "目录配置";
                    break;
                case 2:
                    richInfo.Text = "设置存放代办股份转让STBDZ库的目录";
                    break;
                case 3:
                    richInfo.Text = "设置存放代办股份转让STBGF库的目录";
                    break;
                case 4:
                    richInfo.Text = "设置存放代办股份转让STBTJ库的目录";
                    break;
                case 5:
                    richInfo.Text = "设置存放代办股份转让STBDZZ库的目录";
                    break;
                case 6:
                    richInfo.Text = "设置存放代办股份转让STBGFZ库的目录";
                    break;
                case 7:
                    richInfo.Text = "设置存放代办股份转让STBTJZ库的目录";
                    break;
                case 8:
                    richInfo.Text = "设置存放代办股份转让STBBP库的目录";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridJSSJ3_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridJSSJ3_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridJSSJ3_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }

        private void gridIST_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridIST_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {

            // Rows 1 to 5 have their own hint, and everything else shows "提示信息".
            switch (e.NewRange.r1)
            {
                case 1:
                    richInfo.Text = "文件配置";
                    break;
                case 2:
                    richInfo.Text = "设置资金交收上行库目录，文件名为自动添加！";
                    break;
                case 3:
                    richInfo.Text = "设置资金交收下行库文件，文件名为自动添加！";
                    break;
                case 4:
                    richInfo.Text = "目录配置";
                    break;
                case 5:
                    richInfo.Text = "设置存放资金交收业务其他文件的目录";
                    break;
                default:
                    richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridIST_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridIST_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridIST_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
        }

        private string editTemp="";
        private void gridLocal_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // editTemp holds the text saved by c1fgInstGroup_BeforeEdit, and every rejected value
            // is put back to it. A name must be exactly two characters after trimming, so "A" is
            // reverted, and it must also pass HelpTool.AllLetterDigitString.
            if (e.Col == LVITEM_COL_INSTGROUPNAME_IDX)
            {
                string currInsGroupName = this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim();
                if (currInsGroupName.Length != 2)
                {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp;//即把单元格的值设置为原来的值,若有的话
                    MessageBox.Show("分组名必须为2个字符(字符可以是数字或英文)", "提示",
                                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (false == HelpTool.AllLetterDigitString(currInsGroupName))
                {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp;//即把单元格的值设置为原来的值,若有的话
                    MessageBox.Show("组名必须是数字或者英文字母", "提示",
                                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // The new name is compared with every other row, header included. The first
                    // clash reverts the cell and stops the loop.
                    foreach (C1.Win.C1FlexGrid.Row row in this.c1fgInstGroup.Rows)
                    {
                        if (row.Index != e.Row)
                        {
                            if (string.Compare(row[LVITEM_COL_INSTGROUPNAME_IDX] as string, currInsGroupName) == 0)
                            {
                                this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp;//即把单元格的值设置为原来的值,若有的话

                                MessageBox.Show(
                                    currInsGroupName + "分组名重复，请输入一个不同的分组名。"
                                    , "分组名重复"
                                    , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                break;
                            }
                        }
                    }
                }
            }
            else if (LVITEM_COL_INSTGROUPPATH_IDX == e.Col)
            {
                // Trim is used only for the checks. The cell itself keeps any spaces the user
                // typed around the path.
                string groupPath = this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim();
                if (false == System.IO.Directory.Exists(groupPath))
                {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp;//即把单元格的值设置为原来的值,若有的话
                    MessageBox.Show("分组目录不存在，请重新选择分组目录", "分组目录错误",
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    foreach (C1.Win.C1FlexGrid.Row row in this.c1fgInstGroup.Rows)
                    {
                        if (row.Index != e.Row)
                        {
                            // Paths are compared in folderPathOf form, so "D:\inst\" clashes with
                            // an existing "D:\inst".
                            if (string.Compare(folderPathOf(row[LVITEM_COL_INSTGROUPPATH_IDX] as string), folderPathOf(groupPath)) == 0)
                            {
                                this.c1fgInstGroup.Rows[e.Row][e.Col] = editTemp;//即把单元格的值设置为原来的值,若有的话

                                MessageBox.Show(
                                    groupPath + "分组目录重复，请重新选择一个不同的分组目录。"
                                    , "分组目录重复"
                                    , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                break;
                            }
                        }
                    }
                }
            }

            // Every column reaches this check, not only the two above. For the check column
            // editTemp is null, because BeforeEdit reads a bool with as string, so any toggle
            // compares unequal and marks the dialog dirty.
            if (string.Compare(editTemp, this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim()) != 0)
            {
                isDirty = true;
            }
        }

        private void gridLocal_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {
            // This runs while the editor is still open and checks the editor's text. Path rows
            // other than 5 and 6 are left to gridLocal_AfterEdit, which checks them after the
            // value is stored.
            if (e.Col != LVITEM_COL_INSTGROUPPATH_IDX)
            {
                return;
            }


            switch (e.Row)
            {
                case 5:
                    // Rows 5 and 6 of the path column must name existing folders. Otherwise the edit
                    // is cancelled and the editor stays open.
                    if (false == System.IO.Directory.Exists(c1fgInstGroup.Editor.Text))
                    {
                        MessageBox.Show("该目录不存在！");
                        e.Cancel = true;

                        return;
                    }
                    break;
                case 6:
                    if (false == System.IO.Directory.Exists(c1fgInstGroup.Editor.Text))
                    {
                        MessageBox.Show("该目录不存在！");
                        e.Cancel = true;

                        return;
                    }
                    break;

                default:
                    break;
            }
        }

        private void c1fgBizFile_Click(object sender, EventArgs e)
        {

        }

        private void c1fgInstGroup_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // Data rows of the path column get editable text plus an ellipsis button. Clicking the
            // button reaches c1fgInstGroup_CellButtonClick.
            if (e.Row != 0 && LVITEM_COL_INSTGROUPPATH_IDX == e.Col)
            {
                c1fgInstGroup.Cols[e.Col].ComboList = "|...";
            }

            // The locks go by cell content, not by column: any cell holding "00" or "系统分组" refuses
            // editing wherever it sits. The DBF and prefix checks below apply only to other cells.
            if (c1fgInstGroup.Rows[e.Row][e.Col] as string == "00")
            {
                richInfo.Text = "不能修改系统分组名";
                e.Cancel = true;
            }
            else if (c1fgInstGroup.Rows[e.Row][e.Col] as string == "系统分组")
            {
                richInfo.Text = "不能修改系统分组的注释";
                e.Cancel = true;
            }
            else if (LVITEM_COL_INSTDBF_IDX == e.Col)
            {
                richInfo.Text = "不能修改分组的数据库";
                e.Cancel = true;
            }
            else if (LVITEM_COL_INSTFJYLSBS_IDX == e.Col)
            {
                try
                {
                    // The prefix list is built from the other rows' values. If rows use A, B and C
                    // and the edited row holds B, B is removed before GetNonSelectedLSValue is
                    // asked, and B is then selected in the combo. List.Remove drops only the first
                    // match.
                    var selectedLSNums = this.GetSelectedLSNum();
                    LS_VALUE_TYPE currentLSNum = EtyLSNumPrefix.ConvertStringToLSValue(c1fgInstGroup.Rows[e.Row][e.Col] as string);
                    selectedLSNums.Remove(currentLSNum);

                    var nonSelectedLSNums = EtyLSNumPrefix.GetNonSelectedLSValue(selectedLSNums);

                    cbFJYLSNum.Items.Clear();
                    foreach (string strLSNum in nonSelectedLSNums)
                    {
                        cbFJYLSNum.Items.Add(strLSNum);
                    }

                    this.cbFJYLSNum.SelectedItem = EtyLSNumPrefix.ConvertLSValueToString(currentLSNum);
                }
                catch (Exception)
                {
                    // A failed conversion is only logged. The edit still goes ahead with whatever
                    // items the combo holds.
                    FileTaskManager.GetInstance().Logger.PublishMsg(LogLevel.Error, "流水号错误，流水号值:" + c1fgInstGroup.Rows[e.Row][e.Col]);
                }
            }
            else
            {
                richInfo.Text = "配置分组接口目录";
            }

            // This is recorded even for cancelled edits. gridLocal_AfterEdit uses it both to
            // revert a rejected value and to decide whether anything changed.
            editTemp = c1fgInstGroup.Rows[e.Row][e.Col] as string;
        }

        private List<LS_VALUE_TYPE> GetSelectedLSNum()
        {
            List<LS_VALUE_TYPE> selectedLSNum = new List<LS_VALUE_TYPE>();
            // There is one entry per data row, from row 1 down in grid order, and repeated values
            // are kept.
            for (int i = 1; i < c1fgInstGroup.Rows.Count; i++)
            {
                selectedLSNum.Add(EtyLSNumPrefix.ConvertStringToLSValue(c1fgInstGroup.Rows[i][LVITEM_COL_INSTFJYLSBS_IDX] as string));
            }

            return selectedLSNum;
        }

        private void c1fgInstGroup_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // The dialog's result is not read. A non-empty SelectedPath that differs from the cell
            // text is taken as the choice and marks the dialog dirty.
            this.folderBrowserDialog.ShowDialog();
            if (this.folderBrowserDialog.SelectedPath != ""
                && c1fgInstGroup[e.Row, e.Col] as string != this.folderBrowserDialog.SelectedPath)
            {
                this.isDirty = true;
                c1fgInstGroup[e.Row, e.Col] = folderBrowserDialog.SelectedPath;
            }
        }

        private void c1fgBizFile_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // Gives the folder cell editable text plus a button, and remembers the old value so
            // c1fgBizFile_AfterEdit can put it back.
            c1fgBizFile.Cols[e.Col].ComboList = "|...";
            oldBizFileDir = c1fgBizFile.Rows[e.Row][e.Col] as string;
        }

        private void c1fgAnnounce_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // Same as for the data folder: the old announcement folder is kept for
            // c1fgAnnounce_AfterEdit.
            c1fgAnnounce.Cols[e.Col].ComboList = "|...";
            oldAnnoFileDir = c1fgAnnounce.Rows[e.Row][e.Col] as string;
        }

        private void c1fgBizFile_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            this.folderBrowserDialog.ShowDialog();
            // A folder picked here is written straight into the cell without an existence check,
            // since it comes from the browser.
            if (this.folderBrowserDialog.SelectedPath != ""
                && c1fgBizFile[e.Row, e.Col] as string != this.folderBrowserDialog.SelectedPath)
            {
                this.isDirty = true;
                c1fgBizFile[e.Row, e.Col] = folderBrowserDialog.SelectedPath;
            }
        }

        private void c1fgAnnounce_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            this.folderBrowserDialog.ShowDialog();
            if (this.folderBrowserDialog.SelectedPath != ""
                && c1fgAnnounce[e.Row, e.Col] as string != this.folderBrowserDialog.SelectedPath)
            {
                this.isDirty = true;
                c1fgAnnounce[e.Row, e.Col] = folderBrowserDialog.SelectedPath;
            }
        }

        private void frmManageConfigNew_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This runs on every close, including Cancel and the title-bar button. With changes
            // pending, OK closes and drops them, and Cancel keeps the dialog open.
            if (isDirty)
            {
                string text = "您对配置做了修改，不保存就退出吗？";
                string caption = "请确认";
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
                DialogResult result = MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign);
                if (result == DialogResult.Cancel)
                    e.Cancel = true;
            }
        }

        private void btNewGroup_Click(object sender, EventArgs e)
        {

            // updateData runs first, so the dialog gets the groups keyed by normalized path and
            // the prefixes currently in use, unsaved edits included.
            this.updateData();
            frmAddInstGroup dialog = new frmAddInstGroup();
            //更新弹出窗口的值
            dialog.InstGroupInfo = instGroupInfo;
            dialog.SelectedLSNum = GetSelectedLSNum();
    
            dialog.ShowDialog();
            if (dialog.SelectedResult)
            {
                addInstGroupToInstTag(dialog.InstGroupValue);
                isDirty = true;
            }
            dialog.Dispose();
        }

        private void btDeleteGroup_Click(object sender, EventArgs e)
        {
            C1.Win.C1FlexGrid.CellRange selectedRange = default(C1.Win.C1FlexGrid.CellRange);
            selectedRange = this.c1fgInstGroup.Selection;
            // Only the selection's top row r1 is considered, so a selection over several rows
            // deletes just that one row.
            if (selectedRange.IsValid == false)
            {
                MessageBox.Show("请选择要删除的实时指令分组行", "提示");
                return;
            }
            if (this.c1fgInstGroup.Rows[selectedRange.r1][LVITEM_COL_INSTGROUPNAME_IDX] as string == "00")
            {
                MessageBox.Show("不能删除系统默认分组", "提示");
                return;
            }
            string text = "您确定要删除" + this.c1fgInstGroup.Rows[selectedRange.r1][LVITEM_COL_INSTGROUPNAME_IDX] + "分组接口？";
            string caption = "删除指令分组！";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result = MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                this.c1fgInstGroup.Rows.Remove(selectedRange.r1);
                isDirty = true;
            }
        }

        private void cbAutoDnldManualMDTypeFile_CheckedChanged(object sender, EventArgs e)
        {
            // A change against the value loaded at start marks the dialog dirty; a flag set by
            // another control stays.
            this.isDirty |= cbAutoDnldManualMDTypeFile.Checked == autoDnldMDTypeFile ? false : true;
        }

        private void c1fgOther_Click(object sender, EventArgs e)
        {

        }

        private void cbStoreTime_CheckedChanged(object sender, EventArgs e)
        {
            // The effective count is 0 when the box is ticked. For example, with 30 loaded,
            // ticking compares 0 with 30 and marks dirty. Unticking again compares 30 with 30 but
            // does not clear the flag.
            int value = 0;
            if (cbStoreTime.Checked)
            {
                nudStoreDate.Enabled = false;
                value = 0;
            }
            else
            {
                nudStoreDate.Enabled = true;
                value = (int)nudStoreDate.Value;
            }

            if (value != storeFileDateCount)
            {
                isDirty = true;
            }
        }

        private void nudStoreDate_Leave(object sender, EventArgs e)
        {
            // Changes in the number box are noticed only when focus leaves it. The decimal Value
            // is compared with the loaded int, so 60 against 60 leaves isDirty alone.
            if (nudStoreDate.Value != storeFileDateCount)
            {
                isDirty = true;
            }
        }

        private void btAutoUploadFileDir_Click(object sender, EventArgs e)
        {
            // This uses its own FolderBrowserDialog, separate from the one the grids share.
            this.selectFolder.ShowDialog();
            if (!string.IsNullOrEmpty(selectFolder.SelectedPath)
                && string.Compare(txtAutoUploadFileDir.Text.Trim(), selectFolder.SelectedPath, true) != 0)
            {
                isDirty = true;
                txtAutoUploadFileDir.Text = selectFolder.SelectedPath;
            }
        }

        private void c1fgInstGroup_CellChanged(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void c1fgInstGroup_ChangeEdit(object sender, EventArgs e)
        {
        }

        private void c1fgInstGroup_BeforeRowColChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
        }

        private void c1fgInstGroup_RowColChange(object sender, EventArgs e)
        {
        }

        private void c1fgInstGroup_BeforeSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
        }

        private void c1fgInstGroup_DoubleClick(object sender, EventArgs e)
        {
        }

        private void c1fgInstGroup_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void cbFJYLSNum_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        private void c1fgBizFile_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // This local variable hides the field of the same name; only updateData sets the
            // field, from the cell. For example, with "D:\biz" as the old value and a missing
            // "D:\none" typed, the cell is reverted, the two compare equal, and the dialog is not
            // marked dirty.
            string bizFileDir = this.c1fgBizFile.Rows[e.Row][e.Col].ToString().Trim();
            if (false == System.IO.Directory.Exists(bizFileDir))
            {
                this.c1fgBizFile.Rows[e.Row][e.Col] = oldBizFileDir;
                bizFileDir = oldBizFileDir;
                MessageBox.Show("数据文件目录不存在，请重新选择数据文件目录", "数据文件目录错误",
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (string.Compare(oldBizFileDir, bizFileDir) != 0)
            {
                isDirty = true;
            }
        }

        private void c1fgAnnounce_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            // Same rule as for the data folder: a missing folder reverts to the value saved in
            // c1fgAnnounce_BeforeEdit, and only a real change marks the dialog dirty.
            string announceDir = this.c1fgAnnounce.Rows[e.Row][e.Col].ToString().Trim();
            if (false == System.IO.Directory.Exists(announceDir))
            {
                this.c1fgAnnounce.Rows[e.Row][e.Col] = oldAnnoFileDir;
                announceDir = oldAnnoFileDir;
                MessageBox.Show("公告文件目录不存在，请重新选择公告文件目录", "公告文件目录错误",
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (string.Compare(oldAnnoFileDir, announceDir) != 0)
            {
                isDirty = true;
            }
        }

        private void txtAutoUploadFileDir_Enter(object sender, EventArgs e)
        {
            // Saves the text on entry so a rejected value can be put back when focus leaves.
            oldAutoUploadFileDir = txtAutoUploadFileDir.Text;
        }

        private void txtAutoUploadFileDir_Validated(object sender, EventArgs e)
        {
            // A missing folder, including an empty box, restores the text from entry. A valid
            // folder is compared case-sensitively with the value loaded at start, not with the
            // text on entry.
            string text = txtAutoUploadFileDir.Text.Trim();
            if (false == System.IO.Directory.Exists(text))
            {
                txtAutoUploadFileDir.Text = oldAutoUploadFileDir;
                MessageBox.Show("手动上传文件目录不存在，请重新选择数据文件目录", "手动上传文件目录错误",
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (string.Compare(autoUploadFileDir, text) != 0)
            {
                isDirty = true;
            }
        }

        private void cbAutoBackup_CheckedChanged(object sender, EventArgs e)
        {
            isDirty |= !(cbAutoBackup.Checked == autoBackup);
        }

        private void btAddIP_Click(object sender, EventArgs e)
        {
            // The address is taken only when the dialog's Action is true. It is appended and
            // selected, and the dialog is disposed either way.
            frmAddIPAddress ipDialog = new frmAddIPAddress();
            ipDialog.ShowDialog();
            if (ipDialog.Action)
            {
                this.lbIPAddress.Items.Add(ipDialog.IPAddress);
                this.lbIPAddress.SelectedIndex = this.lbIPAddress.Items.Count - 1;
                this.isDirty = true;
            }
            ipDialog.Dispose();
        }

        private void btRemoveIP_Click(object sender, EventArgs e)
        {
            // Refusing to remove the last address keeps initNetTag's SelectedIndex = 0 valid on
            // the next load.
            if (this.lbIPAddress.Items.Count <= 1)
            {
                MessageBox.Show("D-COM通信网关系统至少需要有一个IP地址", "禁止删除IP地址",
                            MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            this.lbIPAddress.Items.Remove(this.lbIPAddress.SelectedItem);
            // At least one entry remains after the removal, so selecting index 0 always succeeds.
            this.lbIPAddress.SelectedIndex = 0;
            this.isDirty = true;
        }

        private void txtSendSpeed_TextChanged(object sender, EventArgs e)
        {

        }

        private void SpeedSettingsValidated(object sender, System.EventArgs e)
        {
            // Shared by txtSendSpeed and txtRecvSpeed. Non-digit text such as "12a" becomes "0"
            // and focus goes back to the box. That pass marks nothing; the next Validated compares
            // the 0 with the loaded rate.
            TextBox tb = sender as TextBox;
            if (false == HelpTool.AllDigitString(tb.Text.Trim()))
            {
                System.Windows.Forms.MessageBox.Show("速率必须由数字组成", "提示",
                                 System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                tb.Text = "0";
                tb.Focus();
                return;
            }

            // MaxLength 8 keeps any digit string within int, so Parse cannot overflow. For
            // example, a loaded send rate of 512 with 256 typed marks the dialog dirty.
            int speedValue = Int32.Parse(tb.Text);
            int currentRate = (tb == this.txtRecvSpeed) ? this.recvRate : this.sendRate;
            // A rate other than the loaded one marks the dialog dirty; the loaded rate leaves a flag
            // set by another control as it is.
            this.isDirty |= !(currentRate == speedValue);
        }

        private void cbUserEKey_CheckedChanged(object sender, EventArgs e)
        {
            // Like the other check boxes, this only ever raises isDirty. Setting the box back to
            // its loaded state does not clear a flag that is already set.
            this.isDirty |= !(this.cbUserEKey.Checked == this.userEKey);
        }

        private void cbIsLogXMLData_CheckedChanged(object sender, EventArgs e)
        {
            this.isDirty |= !(this.cbIsLogXMLData.Checked == this.isLogXMLData);
        }

        private void CreateXMLUser_Click(object sender, EventArgs e)
        {
            // updateData refreshes xmlStrmUIUsers from the list view first, so the dialog sees
            // users added or removed in this session.
            this.updateData();
            frmAddXMLUser dialog = new frmAddXMLUser();
            dialog.XMLSTRMUIUsers = this.xmlStrmUIUsers;
            dialog.ShowDialog();
            if (dialog.SelectedResult)
            {
                this.addXMLUserToXMLUserTag(dialog.XmlStrmUIUser);
                isDirty = true;
            }
            dialog.Dispose();
        }

        private void btDelXMLUser_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected and only items[0] is used.
            ListView.SelectedListViewItemCollection items = this.lvXMLUser.SelectedItems;
            if (items.Count <= 0)
            {
                MessageBox.Show("请选择要删除的用户", "提示");
                return;
            }
            string text = "您确定要删除" + items[0].SubItems[0].Text + "用户？";
            string caption = "删除用户！";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            DialogResult result = MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                this.lvXMLUser.Items.Remove(items[0]);
                isDirty = true;
            }
        }

        private void btChangePassword_Click(object sender, EventArgs e)
        {
            // The current users are handed to the dialog before the selection is checked.
            this.updateData();
            frmAddXMLUser dialog = new frmAddXMLUser();
            dialog.XMLSTRMUIUsers = this.xmlStrmUIUsers;

            ListView.SelectedListViewItemCollection items = this.lvXMLUser.SelectedItems;
            if (items.Count <= 0)
            {
                MessageBox.Show("请选择要重置密码的用户", "提示");
                return;
            }
            string userName = items[0].SubItems[0].Text;
            dialog.UserChanging = userName;
            dialog.IsChangingPassword = true;
            dialog.ShowDialog();
            if (dialog.SelectedResult)
            {
                // The old item is removed and the returned entity appended, so the changed user
                // moves to the bottom of the list.
                this.lvXMLUser.Items.Remove(items[0]);
                this.addXMLUserToXMLUserTag(dialog.XmlStrmUIUser);
                isDirty = true;
            }
            dialog.Dispose();
        }

        private void rbDateTimeFocus()
        {
            // Reads the format from the shared config. An unrecognized pattern checks the yyyy-M-d
            // button.
            string dateTimeShortDate = MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
            switch (dateTimeShortDate)
            {
                case "yyyy-M-d":
                    rbDateTimeYYYYMD.Checked = true;
                    break;
                case "yyyy-MM-dd":
                    rbDateTimeYYYYMMDD.Checked = true;
                    break;
                case "yyyyMMdd":
                    rbDateTimeYYYYMMDD2.Checked = true;
                    break;
                default:  //默认yyyy-M-d格式
                    rbDateTimeYYYYMD.Checked = true;
                    break;
            }
        }

        private void rbDateTimeYYYYMD_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-M-D(如：2016-3-1)";
            // The format is kept here and reaches the shared config only through saveConfigData.
            dateTimeFormatShortDate = "yyyy-M-d";
            isDirty = true;
        }

        private void rbDateTimeYYYYMMDD_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-MM-DD(如：2016-03-01)";
            dateTimeFormatShortDate = "yyyy-MM-dd";
            isDirty = true;
        }

        private void rbDateTimeYYYYMMDD2_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYYMMD(如：20160301)";
            dateTimeFormatShortDate = "yyyyMMdd";
            isDirty = true;
        }

        private void frmManageConfig_KeyDown(object sender, KeyEventArgs e)
        {
            // Because KeyPreview is set in frmManageConfig_Load, F1 reaches this handler whichever
            // control has focus.
            if (e.KeyData == Keys.F1)
            {
                CGlobalDefine.ChmHelpSet(this);
            }
        }
    }
}
