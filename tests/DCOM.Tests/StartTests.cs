/*
 * Tests starting the gateway, its main window and closing it. Some tests launch the program as its
 * own process through GatewayProcess, type into it with Keys, and read its log and files. The
 * others use the shared in-process form from Gateway and call its handlers through Ui. Message
 * boxes in that form are answered from Ui.MessageBoxAnswer and recorded in Ui.MessageBoxTexts, so
 * a test that changes the answer resets it. The last test fills the log directory with dated files
 * to check that the clean-up keeps 30.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>Start, main window, 重新登录, closing, 查看日志.</summary>
    public class StartTests
    {
        [Fact]
        public void StartRefusesWrongPasswordThenOpensMainWindow()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            {
                gateway.WaitForLoginDialog();
                // The wrong password goes first; a second later the log must still lack the
                // welcome line, so the main window has not opened.
                GatewayProcess.Keys("=admin", "Tab", "=bad", "Return");
                Thread.Sleep(1000);
                Assert.DoesNotContain("欢迎使用D-COM通信网关", gateway.LogText);
                // Return comes before the right password is typed; the welcome line appearing then
                // shows the main window opened.
                GatewayProcess.Keys("Return", "=123456", "Return");
                Assert.True(gateway.WaitForLog("欢迎使用D-COM通信网关"));
                // A started gateway creates files/biz under its directory, and within 2.5 seconds
                // ThreadState.log has at least two lines.
                Assert.True(Directory.Exists(Path.Combine(gateway.Dir, "files", "biz")));
                Thread.Sleep(2500);
                Assert.True(File.ReadAllLines(Path.Combine(gateway.Dir, "log", "ThreadState.log")).Length >= 2);
            }
        }

        [Fact]
        public void CancelBeforeAnyLoginEndsTheProgram()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            {
                gateway.WaitForLoginDialog();
                // Escape in the first login dialog, before any successful login, ends the process.
                GatewayProcess.Keys("Escape");
                Assert.True(gateway.Process.WaitForExit(15000));
            }
        }

        [Fact]
        public void ClosingCancelledKeepsTheWindow()
        {
            frmDCOM second = Gateway.SecondWindow();
            try
            {
                Ui.MessageBoxTexts.Clear();
                // Cancel is the answer to the exit confirmation, so the form must still be
                // undisposed after Close.
                Ui.MessageBoxAnswer = DialogResult.Cancel;
                Ui.Run(() => second.Close());
                Assert.Equal(new[] { "确定要退出程序吗？（提示：程序退出时需进行一些关闭工作，请耐心等候！）" }, Ui.MessageBoxTexts);
                Assert.False(second.IsDisposed);
            }
            finally
            {
                // Restores the default answer and the main window for the tests that follow.
                Ui.MessageBoxAnswer = DialogResult.OK;
                Gateway.RestoreMain(false);
            }
        }

        [Fact]
        public void ClosingAsksThenSavesConfigurationAndEnds()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            {
                gateway.LoginShippedOperator();
                string configFile = Path.Combine(gateway.Dir, ConfigInfoXML.CONFIG_FILE_NAME);
                // The shipped write time is the baseline; a later time after quitting shows the
                // configuration was saved.
                DateTime shipped = File.GetLastWriteTime(configFile);
                gateway.OpenWithKey("ctrl+shift+x", "退出程序", "Return");
                Assert.True(gateway.Process.WaitForExit(20000), "still running");
                Assert.True(File.GetLastWriteTime(configFile) > shipped, "not saved");
                // The saved file keeps a StoreFileDateCount of 30.
                Assert.Contains("<StoreFileDateCount>30</StoreFileDateCount>", File.ReadAllText(configFile));
            }
        }

        [Fact]
        public void MainWindowShowsGroupsXmlUsersAndEmptyFileTree()
        {
            frmDCOM form = Gateway.Form;
            Assert.Equal(0, Gateway.InitResult);
            Assert.True(form.InitOK);
            // The pause lets the grid fill after start-up.
            Thread.Sleep(1500);
            // Skips the header row; each remaining row gives its column 0 text and whether column
            // 1 holds a value.
            string[] statRows = Ui.Run(() => ((NoMouseWheelGrid)Ui.Field(form, "c1fgInstGroup")).Rows.Skip(1).Select(r => r[0] + "|" + (r[1] != null)).ToArray());
            Assert.Equal(new[] { "资金划拨|True", "00分组(系统分组)|True", "XML接口|True", "DCOM终端|True", "XMLUSER1|True" }, statRows);
            // Column 5 of the last row, the XMLUSER1 row, shows the not-connected text.
            Assert.Equal("未连接", Ui.Run(() => ((NoMouseWheelGrid)Ui.Field(form, "c1fgInstGroup")).Rows.Last()[5]));
            Assert.Equal(new[] { "结算公司文件", "目前没有文件" }, Gateway.InitialFileRows);
            string[] messages = Ui.Run(() => ((ListView)Ui.Field(form, "listViewMessage")).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
            Assert.Contains("欢迎使用D-COM通信网关,程序版本日期是20180315", messages);
        }

        [Fact]
        public void RelogInSwitchesOperatorAndCancelKeepsIt()
        {
            frmDCOM form = Gateway.Form;
            // Adds oper2 with password abc to the local account file, so the relogin dialog
            // accepts it.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Account.ACCOUNT_FILE_NAME), "oper2=abc\n");
            Ui.Answer<frmLocalUserLogin>(f => Ui.LocalLogin(f, "oper2", "abc"));
            // The first relogin switches to oper2. The second is cancelled, and the title rebuilt
            // afterwards still shows oper2.
            Ui.Run(() => Ui.Call(form, "更换当前用户ToolStripMenuItem_Click", null, EventArgs.Empty));
            Ui.Answer<frmLocalUserLogin>(f => Ui.Click(f, "取消"));
            Ui.Run(() => Ui.Call(form, "更换当前用户ToolStripMenuItem_Click", null, EventArgs.Empty));
            Ui.Run(() => Ui.Call(form, "setWindowsTitle"));
            Assert.Contains("本地用户名： oper2", Ui.Run(() => form.Text));
        }

        [Fact]
        public void ViewLogOpensTodaysLogInNotepad()
        {
            string bin = Path.Combine(Path.GetTempPath(), "notepad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            string record = Path.Combine(bin, "opened.txt");
            // A shell script named notepad.exe writes its first argument to opened.txt, so the
            // test can see which file the gateway opened.
            File.WriteAllText(Path.Combine(bin, "notepad.exe"), "#!/bin/sh\necho \"$1\" > " + record + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "notepad.exe")).WaitForExit();
            using (GatewayProcess gateway = new GatewayProcess(bin))
            {
                gateway.LoginShippedOperator();
                GatewayProcess.Keys("ctrl+shift+k");
                // Polls up to 50 times at 100 ms, about five seconds, for the script to run.
                for (int i = 0; i < 50 && !File.Exists(record); i++) Thread.Sleep(100);
                string opened = File.ReadAllText(record).Trim();
                // The opened file must be today's log, log/yyyy-MM-dd.log under the gateway
                // directory, and must contain the welcome line.
                Assert.Equal(Path.Combine(gateway.Dir, "log", DateTime.Now.ToString("yyyy-MM-dd") + ".log"), Path.GetFullPath(opened));
                Assert.Contains("欢迎使用D-COM通信网关", File.ReadAllText(opened));
            }
        }

        [Fact]
        public void OnlyTheNewest30DailyLogsAreKept()
        {
            string dir = ConfigInfoXML.GetInstance().LogFileDir;
            Directory.CreateDirectory(dir);
            for (int day = 1; day <= 40; day++)
            {
                // Days 1 to 27 give the 2nd to the 28th of the first month. From day 28 the day
                // wraps to 1 and the month moves on, so day 40 is the 13th of the second month.
                // All 40 names are distinct.
                File.WriteAllText(Path.Combine(dir, new DateTime(2001, 1, day % 28 + 1).AddMonths(day / 28).ToString("yyyy-MM-dd") + ".log"), "");
            }
            // Today's log is created if missing, making it a 41st file beside the 40 old ones.
            File.AppendAllText(ConfigInfoXML.GetInstance().LogFilePath, "");
            // deleteOutdateLog is called with a limit of 30 and must leave exactly 30 files, with
            // today's log among them.
            Ui.Call(ctlDCOM.GetInstance(), "deleteOutdateLog", 30);
            string[] kept = Directory.GetFiles(dir, ConfigInfoXML.IscpLogWildName);
            Assert.Equal(30, kept.Length);
            Assert.Contains(Path.GetFullPath(ConfigInfoXML.GetInstance().LogFilePath), kept.Select(Path.GetFullPath));
        }
    }
}
