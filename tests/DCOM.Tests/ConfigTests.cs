/*
 * Tests the parameter configuration dialog frmManageConfig and the helper dialogs frmAddInstGroup,
 * frmAddXMLUser and frmAddIPAddress. Most tests open frmManageConfig over the shared main window
 * Gateway.Form. They work its controls and event handlers by name and check grid cells, help
 * texts, message-box texts and the isDirty flag. They close the dialog in a finally block so the
 * next test does not find it open. The helper dialogs are checked through CheckInput, which
 * returns null for good input and otherwise the message to show. OkAsksToRestartAndSavesOnYes
 * changes the shared config file and writes the shipped text back afterwards, and the last test
 * starts the gateway as its own process and works it through its windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.Monitor;
using MISAREN.DCOM.XMLStreamUI;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>The parameter configuration dialog.</summary>
    public class ConfigTests
    {
        /// <summary>
        /// Builds the dialog from the parent's account manager and the controller's interface and
        /// shows it modeless with Show, so the call returns at once and the test can keep working
        /// the open dialog; ShowDialog would block until it closed.
        /// </summary>
        private static frmManageConfig open(frmDCOM _parent)
        {
            return Ui.Run(() =>
            {
                frmManageConfig dialog = new frmManageConfig(_parent.accountManager, ctlDCOM.GetInstance().CtlInterface, _parent);
                dialog.Show();
                return dialog;
            });
        }

        /// <summary>
        /// The OK answer is set before closing because a dialog holding unsaved edits asks
        /// "不保存就退出吗" first and stays open on Cancel (see OkAsksToRestartAndSavesOnYes); with OK the
        /// close goes through whatever a test left changed.
        /// </summary>
        private static void close(frmManageConfig _dialog)
        {
            Ui.MessageBoxAnswer = DialogResult.OK;
            Ui.Run(() => _dialog.Close());
        }

        /// <summary>
        /// A new folder per call, named by a GUID in "N" form (32 hex digits, no dashes) so calls
        /// do not collide; it is created because the group checks below refuse a folder that does
        /// not exist.
        /// </summary>
        private static string tempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dcom-group-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void TreeAndTabsStayInStepAndDateFormatFollowsConfig()
        {
            frmManageConfig dialog = open(Gateway.Form);
            try
            {
                // Picking the second child of the first tree node must bring up the business-file
                // page, so the tab follows the tree; the second half checks the other way, the
                // tree following the tab.
                Ui.Run(() => { TreeView tree = Ui.Field<TreeView>(dialog, "tvwConfig"); tree.SelectedNode = tree.Nodes[0].Nodes[1]; });
                Assert.Same(Ui.Field(dialog, "pageBizFile"), Ui.Run(() => Ui.Field<TabControl>(dialog, "tabConfig").SelectedTab));
                Assert.Equal("配置数据文件目录", Ui.Run(() => Ui.Field<RichTextBox>(dialog, "richInfo").Text));
                Assert.True(Ui.Run(() => Ui.Field<GroupBox>(dialog, "gbDateTime_Format").Visible));
                // The date-format group is shown on this page and hidden on the XML page (checked
                // below), and its YYYYMMDD choice is expected checked from the date format of the
                // loaded configuration.
                Assert.True(Ui.Run(() => Ui.Field<RadioButton>(dialog, "rbDateTimeYYYYMMDD").Checked));
                Ui.Run(() => Ui.Field<TabControl>(dialog, "tabConfig").SelectedTab = Ui.Field<TabPage>(dialog, "pageXMLUI"));
                Assert.Equal("XML流接口配置", Ui.Run(() => Ui.Field<TreeView>(dialog, "tvwConfig").SelectedNode.Text));
                Assert.False(Ui.Run(() => Ui.Field<GroupBox>(dialog, "gbDateTime_Format").Visible));
            }
            finally
            {
                close(dialog);
            }
        }

        [Fact]
        public void GroupGridKeepsSystemGroupFirstAndFrozen()
        {
            frmManageConfig dialog = open(Gateway.Form);
            try
            {
                DCOMFlexGrid grid = Ui.Field<DCOMFlexGrid>(dialog, "c1fgInstGroup");
                // Row 1, column 0 must hold the system group 00, with the cell style named
                // "Frozen".
                Assert.Equal("00", Ui.Run(() => grid[1, 0]));
                Assert.Equal("Frozen", Ui.Run(() => grid.GetCellRange(1, 0).Style.Name));
                // Starting an edit on the frozen cell must open no editor (Editor stays null) and
                // put the refusal into the help box.
                Ui.Run(() => grid.StartEditing(1, 0));
                Assert.Null(Ui.Run(() => grid.Editor));
                Assert.Equal("不能修改系统分组名", Ui.Run(() => Ui.Field<RichTextBox>(dialog, "richInfo").Text));
                // Message texts are cleared so the assertion sees only what the delete handler
                // shows.
                Ui.MessageBoxTexts.Clear();
                Ui.Run(() => Ui.Call(dialog, "btDeleteGroup_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "不能删除系统默认分组" }, Ui.MessageBoxTexts);
            }
            finally
            {
                close(dialog);
            }
        }

        [Fact]
        public void GroupCellEditsRefuseBadNamesAndOfferOnlyFreePrefixes()
        {
            frmManageConfig dialog = open(Gateway.Form);
            try
            {
                DCOMFlexGrid grid = Ui.Field<DCOMFlexGrid>(dialog, "c1fgInstGroup");
                // The group's folder is a fresh temp folder so it passes the existence check, and
                // prefix LS_5 is the value the prefix combo must still offer below.
                EtyInstGroupInfo group = new EtyInstGroupInfo { GroupName = "01", GroupPath = tempDir(), Description = "", DBF = "IST01", LSPrefix = LS_VALUE_TYPE.LS_5 };
                // The add method puts the group into the grid; the test takes the last row index
                // as that group's row.
                int row = Ui.Run(() => { Ui.Call(dialog, "addInstGroupToInstTag", group); return grid.Rows.Count - 1; });
                Ui.MessageBoxTexts.Clear();
                // Each bad name is tried in turn and must leave the cell at "01": "1" is one
                // character, "0#" has a sign that is neither letter nor digit, and "00" is the
                // system group's name; the three messages are expected in that order.
                foreach (string bad in new[] { "1", "0#", "00" })
                {
                    Ui.Run(() => { grid.StartEditing(row, 0); grid.Editor.Text = bad; grid.FinishEditing(true); });
                    Assert.Equal("01", Ui.Run(() => grid[row, 0]));
                }
                Assert.Equal(new[] { "分组名必须为2个字符(字符可以是数字或英文)", "组名必须是数字或者英文字母", "00分组名重复，请输入一个不同的分组名。" }, Ui.MessageBoxTexts);
                // A free two-character name is taken and must set isDirty.
                Ui.Run(() => { grid.StartEditing(row, 0); grid.Editor.Text = "02"; grid.FinishEditing(true); });
                Assert.Equal("02", Ui.Run(() => grid[row, 0]));
                Assert.True(Ui.Field<bool>(dialog, "isDirty"));

                // Column 2 edits the serial-number prefix through a combo box of prefix digits;
                // the row's own 5 must be offered, while 0, expected in use by another group, must
                // not.
                Ui.Run(() => grid.StartEditing(row, 2));
                List<string> offered = Ui.Run(() => ((ComboBox)grid.Editor).Items.Cast<string>().ToList());
                Assert.Contains("5", offered);
                Assert.DoesNotContain("0", offered);
                Ui.Run(() => { ((ComboBox)grid.Editor).SelectedItem = "7"; grid.FinishEditing(true); });
                Assert.Equal("7", Ui.Run(() => grid[row, 2]));

                Ui.MessageBoxTexts.Clear();
                // A folder that does not exist is refused with a message and the cell keeps the
                // group's temp folder.
                Ui.Run(() => { grid.StartEditing(row, 1); grid.Editor.Text = "/no/such/folder"; grid.FinishEditing(true); });
                Assert.Equal(group.GroupPath, Ui.Run(() => grid[row, 1]));
                Assert.Equal(new[] { "分组目录不存在，请重新选择分组目录" }, Ui.MessageBoxTexts);
            }
            finally
            {
                close(dialog);
            }
        }

        /// <summary>
        /// The dialog knows the folder already used by group 00 through InstGroupInfo and the taken
        /// prefix LS_0 through SelectedLSNum; CheckInput(name, folder, prefix) gives the problem it
        /// finds or null.
        /// </summary>
        [Fact]
        public void NewGroupDialogChecksNameFolderAndPrefix()
        {
            string used = tempDir();
            frmAddInstGroup dialog = new frmAddInstGroup
            {
                InstGroupInfo = new Dictionary<string, EtyInstGroupInfo> { { used, new EtyInstGroupInfo { GroupName = "00", GroupPath = used } } },
                SelectedLSNum = new List<LS_VALUE_TYPE> { LS_VALUE_TYPE.LS_0 }
            };
            string free = tempDir();
            Assert.Equal("分组名必须为2个字符(字符可以是数字或英文)", dialog.CheckInput("0", free, "1"));
            // Unlike the grid edit, which answers "0#" with the letters-only message, this dialog
            // answers "0_" with the two-character message.
            Assert.Equal("分组名必须为2个字符(字符可以是数字或英文)", dialog.CheckInput("0_", free, "1"));
            Assert.Equal("分组目录不存在，请重新选择分组目录", dialog.CheckInput("01", free + "x", "1"));
            Assert.Equal("00分组名重复，请输入一个不同的分组名。", dialog.CheckInput("00", free, "1"));
            Assert.Equal(used + "分组目录重复，请重新选择一个不同的分组目录。", dialog.CheckInput("01", used, "1"));
            // The same folder with a trailing "/" still counts as taken, and the message repeats
            // the folder as typed, slash included.
            Assert.Equal(used + "/分组目录重复，请重新选择一个不同的分组目录。", dialog.CheckInput("01", used + "/", "1"));
            // A null prefix means none chosen; with name and folder fine, it is the only problem
            // left.
            Assert.Equal("请选择流水号首位", dialog.CheckInput("01", free, null));
            Assert.Null(dialog.CheckInput("01", free, "1"));
            // The prefix list for new groups leaves out 0, the one in SelectedLSNum.
            Assert.DoesNotContain("0", EtyLSNumPrefix.GetNonSelectedLSValue(dialog.SelectedLSNum));
        }

        [Fact]
        public void OneFolderWrittenTwoWaysIsRefusedForASecondGroup()
        {
            frmManageConfig dialog = open(Gateway.Form);
            try
            {
                DCOMFlexGrid grid = Ui.Field<DCOMFlexGrid>(dialog, "c1fgInstGroup");
                // The system group's own folder with a "/" added: the same folder written another
                // way.
                string sameFolder = Ui.Run(() => (string)grid[1, 1]) + "/";
                EtyInstGroupInfo group = new EtyInstGroupInfo { GroupName = "01", GroupPath = tempDir(), Description = "", DBF = "IST01", LSPrefix = LS_VALUE_TYPE.LS_5 };
                int row = Ui.Run(() => { Ui.Call(dialog, "addInstGroupToInstTag", group); return grid.Rows.Count - 1; });
                Ui.MessageBoxTexts.Clear();
                // Typing it into the new row's folder cell is refused, and the message names the
                // folder as typed.
                Ui.Run(() => { grid.StartEditing(row, 1); grid.Editor.Text = sameFolder; grid.FinishEditing(true); });
                Assert.Equal(group.GroupPath, Ui.Run(() => grid[row, 1]));
                Assert.Equal(new[] { sameFolder + "分组目录重复，请重新选择一个不同的分组目录。" }, Ui.MessageBoxTexts);

                // a group that reaches the grid with such a folder stops OK
                Ui.Run(() => { grid.Rows[row][1] = sameFolder; Ui.Field<CheckBox>(dialog, "cbAutoBackup").Checked ^= true; });
                Ui.MessageBoxTexts.Clear();
                // OK compares the groups' folders itself, so its message names both groups, 01
                // then 00, and the dialog stays visible.
                Ui.Run(() => Ui.Call(dialog, "btnOk_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "01分组与00分组的分组目录重复，请重新选择一个不同的分组目录。" }, Ui.MessageBoxTexts);
                Assert.True(Ui.Run(() => dialog.Visible), "closed");
            }
            finally
            {
                close(dialog);
            }
        }

        [Fact]
        public void LaterControlsKeepTheDirtyFlagAndAddingAGroupAppliesNoSetting()
        {
            string ekeyFile = Path.Combine(ConfigInfoXML.GetInstance().UserConfigDir, ISTUserCfg.EKEY_CFG_FILE_NAME);
            Directory.CreateDirectory(Path.GetDirectoryName(ekeyFile));
            // A marker text: saving the settings would overwrite it (OkAsksToRestartAndSavesOnYes
            // expects "UseEKey=True" there), so finding it unchanged shows no setting was applied.
            File.WriteAllText(ekeyFile, "unchanged");
            frmManageConfig dialog = open(Gateway.Form);
            try
            {
                string folder = tempDir();
                // A folder typed by hand goes through the box's Enter and Validated handlers in
                // that order, as focus changes would, and must mark the dialog dirty.
                Ui.Run(() =>
                {
                    // a folder typed by hand into the auto-upload box
                    Ui.Call(dialog, "txtAutoUploadFileDir_Enter", null, EventArgs.Empty);
                    Ui.Field<TextBox>(dialog, "txtAutoUploadFileDir").Text = folder;
                    Ui.Call(dialog, "txtAutoUploadFileDir_Validated", null, EventArgs.Empty);
                });
                Assert.True(Ui.Field<bool>(dialog, "isDirty"), "typed folder");
                Ui.Run(() =>
                {
                    CheckBox backup = Ui.Field<CheckBox>(dialog, "cbAutoBackup");
                    // Flipping the backup box twice leaves it as loaded, and validating an
                    // untouched rate box changes nothing; neither may clear the dirty flag that
                    // the typed folder set.
                    backup.Checked ^= true;
                    backup.Checked ^= true;
                    Ui.Call(dialog, "SpeedSettingsValidated", Ui.Field<TextBox>(dialog, "txtRecvSpeed"), EventArgs.Empty);
                });
                Assert.True(Ui.Field<bool>(dialog, "isDirty"), "cleared by a control left as loaded");

                // The new-group dialog opened below is closed unanswered, so no group is added.
                Ui.Answer<frmAddInstGroup>(f => f.Close());
                Ui.Run(() =>
                {
                    // The EKey box is flipped first so there is an unsaved setting, which the
                    // new-group click must leave unsaved.
                    Ui.Field<CheckBox>(dialog, "cbUserEKey").Checked ^= true;
                    Ui.Call(dialog, "btNewGroup_Click", null, EventArgs.Empty);
                });
                Assert.Equal("unchanged", File.ReadAllText(ekeyFile));
            }
            finally
            {
                close(dialog);
                // The EKey file was made by this test and is removed after it.
                File.Delete(ekeyFile);
            }
        }

        [Fact]
        public void NetworkPageAcceptsOnlyIPv4AndKeepsTheLastAddress()
        {
            // Only a dotted address of four parts counts: three parts, an IPv6 loopback and a host
            // name are refused.
            Assert.True(frmAddIPAddress.IsIPv4Address("127.0.0.1"));
            Assert.False(frmAddIPAddress.IsIPv4Address("1.2.3"));
            Assert.False(frmAddIPAddress.IsIPv4Address("::1"));
            Assert.False(frmAddIPAddress.IsIPv4Address("host"));
            frmManageConfig dialog = open(Gateway.Form);
            try
            {
                Ui.MessageBoxTexts.Clear();
                // The list is expected to hold one address; removing it is refused with a message
                // and the count stays 1.
                Ui.Run(() => Ui.Call(dialog, "btRemoveIP_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "D-COM通信网关系统至少需要有一个IP地址" }, Ui.MessageBoxTexts);
                Assert.Equal(1, Ui.Run(() => Ui.Field<ListBox>(dialog, "lbIPAddress").Items.Count));
                // A rate that is not a number is reset to "0" when the box validates.
                Ui.Run(() => { TextBox box = Ui.Field<TextBox>(dialog, "txtSendSpeed"); box.Text = "12a"; Ui.Call(dialog, "SpeedSettingsValidated", box, EventArgs.Empty); });
                Assert.Equal("0", Ui.Run(() => Ui.Field<TextBox>(dialog, "txtSendSpeed").Text));
            }
            finally
            {
                close(dialog);
            }
        }

        [Fact]
        public void XmlUserDialogWantsUniqueNameAndEqualPasswords()
        {
            List<EtyXMLSTRMUIUser> users = new List<EtyXMLSTRMUIUser> { new EtyXMLSTRMUIUser { UserName = "XMLUSER1", Description = "d" } };
            frmAddXMLUser dialog = new frmAddXMLUser { XMLSTRMUIUsers = users };
            // CheckInput(name, password, confirmation): a taken name, unequal passwords and an
            // empty password each give their own message.
            Assert.Equal("XMLUSER1用户已存在，请输入一个不同的用户系统标识", dialog.CheckInput("XMLUSER1", "a", "a"));
            Assert.Equal("两次输入的密码不一致", dialog.CheckInput("XMLUSER2", "a", "b"));
            Assert.Equal("请输入密码", dialog.CheckInput("XMLUSER2", "", ""));
            Assert.Null(dialog.CheckInput("XMLUSER2", "a", "a"));
            // When the password of an existing user is being changed, that user's own name passes
            // the duplicate check.
            frmAddXMLUser reset = new frmAddXMLUser { XMLSTRMUIUsers = users, UserChanging = "XMLUSER1", IsChangingPassword = true };
            Assert.Null(reset.CheckInput("XMLUSER1", "new", "new"));
        }

        [Fact]
        public void OkAsksToRestartAndSavesOnYes()
        {
            string configFile = ConfigInfoXML.GetInstance().ConfigFilePath;
            string shipped = File.ReadAllText(configFile);
            string absoluteFolder = tempDir();
            // A second main window is the parent because Yes marks the parent for quitting
            // (ForceQuitSystem, asserted below); the finally block puts the main window back with
            // RestoreMain.
            frmDCOM parent = Gateway.SecondWindow();
            frmManageConfig dialog = open(parent);
            try
            {
                Ui.Run(() =>
                {
                    // Four kinds of change: UseEKey, a new XML user, a group whose absolute folder
                    // ends in "/", and both rates set to 5.
                    Ui.Field<CheckBox>(dialog, "cbUserEKey").Checked = true;
                    Ui.Call(dialog, "addXMLUserToXMLUserTag", new EtyXMLSTRMUIUser { UserName = "XMLUSER2", Description = "新用户", Password = "pw" });
                    Ui.Call(dialog, "addInstGroupToInstTag", new EtyInstGroupInfo { GroupName = "01", GroupPath = absoluteFolder + "/", Description = "", DBF = "IST01", LSPrefix = LS_VALUE_TYPE.LS_5 });
                    // the rate boxes validate again when the dialog closes
                    foreach (string name in new[] { "txtSendSpeed", "txtRecvSpeed" })
                    {
                        TextBox rate = Ui.Field<TextBox>(dialog, name);
                        rate.Text = "5";
                        Ui.Call(dialog, "SpeedSettingsValidated", rate, EventArgs.Empty);
                    }
                });
                // Three answers in turn, each with the message it must see: Cancel to the close
                // prompt keeps the dialog, No to the restart prompt keeps it and writes nothing,
                // and Yes saves and closes.
                Ui.MessageBoxTexts.Clear();
                Ui.MessageBoxAnswer = DialogResult.Cancel;
                Ui.Run(() => dialog.Close());
                Assert.True(Ui.Run(() => dialog.Visible), "closed on cancel");
                Ui.MessageBoxAnswer = DialogResult.No;
                Ui.Run(() => Ui.Call(dialog, "btnOk_Click", null, EventArgs.Empty));
                Assert.True(Ui.Run(() => dialog.Visible), "closed on no");
                // No must leave the config file exactly as shipped.
                Assert.Equal(shipped, File.ReadAllText(configFile));
                Ui.MessageBoxAnswer = DialogResult.Yes;
                Ui.Run(() => Ui.Call(dialog, "btnOk_Click", null, EventArgs.Empty));
                // the dialog closes itself without asking again; the main window closes after ShowDialog
                Assert.Equal(new[] { "您对配置做了修改，不保存就退出吗？", "您修改了配置，需要重新启动程序才能生效！现在就退出程序吗？", "您修改了配置，需要重新启动程序才能生效！现在就退出程序吗？" }, Ui.MessageBoxTexts);
                Assert.False(Ui.Run(() => dialog.Visible), "dialog open");
                Assert.True(parent.ForceQuitSystem);

                // The saved file is loaded again into the shared config object, so the checks read
                // what was written rather than the dialog's state.
                string error = "";
                Assert.True(ConfigInfoXML.GetInstance().LoadEx(ref error));
                Assert.True(ConfigInfoXML.GetInstance().UseEKey);
                Assert.Equal(5, ConfigInfoXML.GetInstance().SendRate);
                Assert.Contains(ConfigInfoXML.GetInstance().Get_XMLSTRMUIUserInfo(), u => u.UserName == "XMLUSER2" && u.Password == "pw");
                // an absolute folder keeps its leading separator and loses the trailing one
                Assert.Contains(ConfigInfoXML.GetInstance().Get_InstGroupInfoConfigValue().Values, g => g.GroupName == "01" && g.GroupPath == absoluteFolder);
                // The EKey setting also goes to its own file under the user config folder, written
                // as "UseEKey=True".
                Assert.Equal("UseEKey=True", File.ReadAllText(Path.Combine(ConfigInfoXML.GetInstance().UserConfigDir, ISTUserCfg.EKEY_CFG_FILE_NAME)));
            }
            finally
            {
                // The shipped text is written back and loaded, so later tests see the shipped
                // settings again, before the main window is restored and the dialog closed.
                File.WriteAllText(configFile, shipped);
                string error = "";
                ConfigInfoXML.GetInstance().LoadEx(ref error);
                Gateway.RestoreMain(false);
                close(dialog);
            }
        }

        [Fact]
        public void YesToRestartEndsTheProgramStartedByTheReadme()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            {
                // Logs in the shipped operator and opens the configuration window with
                // Ctrl+Shift+P.
                gateway.LoginShippedOperator();
                gateway.OpenWithKey("ctrl+shift+p", "配置");
                // The clicks go to fixed points inside the "配置" window, named by the trailing
                // comments, so moving those controls means changing these numbers.
                GatewayProcess.ClickIn("配置", 509, 20);   // 其他配置
                GatewayProcess.ClickIn("配置", 223, 53);   // 使用EKey
                GatewayProcess.ClickIn("配置", 370, 346);  // 确定
                // Return answers the exit confirmation, after which the process must end within 20
                // seconds.
                GatewayProcess.KeysIn("退出程序确认！", "Return");
                Assert.True(gateway.Process.WaitForExit(20000), "still running");
                // The EKey setting must have reached the config file in the process's folder, and
                // the log must show the user's exit.
                Assert.Contains("<UseEKey>True</UseEKey>", File.ReadAllText(Path.Combine(gateway.Dir, ConfigInfoXML.CONFIG_FILE_NAME)));
                Assert.Contains("用户退出D-COM通信网关系统", gateway.LogText);
            }
        }
    }
}
