/*
 * Checks online updating in two ways. Against the shared form, it checks that the update menu
 * turns on only for a manifest version newer than the running one and that declining is reported.
 * Against separate GatewayProcess instances driven by keystrokes, it checks that accepted, forced
 * and server-announced updates copy NEW.txt into the program folder and restart the program, which
 * shows as a second login-window log entry. prepareUpdate builds each update folder and points
 * OnlineUpdate.cfg at it.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.OnlineUpdate;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>Online update and the server's system-update notice.</summary>
    public class UpdateTests
    {
        /// <summary>An update folder with a manifest and one new file, named in OnlineUpdate.cfg of _programDir.</summary>
        private static string prepareUpdate(string _programDir, string _version, bool _force)
        {
            // A GUID-named folder gives each call a fresh update folder. OnlineUpdate.cfg is
            // rewritten to point at the newest one.
            string dir = Path.Combine(_programDir, "update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The manifest holds Version, Force and Explanation lines as key=value pairs.
            // bool.ToString writes Force as True or False.
            File.WriteAllText(Path.Combine(dir, "version.txt"), "Version=" + _version + "\nForce=" + _force + "\nExplanation=修正若干问题\n");
            // NEW.txt exists only in the update folder, so its appearance in the program folder is
            // what the tests wait for as proof that files were copied.
            File.WriteAllText(Path.Combine(dir, "NEW.txt"), _version);
            // The config names the folder only by its name, relative to the program folder.
            File.WriteAllText(Path.Combine(_programDir, "OnlineUpdate.cfg"), "UpdateDir=" + Path.GetFileName(dir) + "\n");
            return dir;
        }

        [Fact]
        public void MenuEnablesOnlyForANewerVersionAndDeclineSaysSo()
        {
            frmDCOM form = Gateway.Form;
            string programDir = AppDomain.CurrentDomain.BaseDirectory;
            IOnlineUpdate update = ManageOnlineUpdating.GetIOnlineUpdate();
            try
            {
                prepareUpdate(programDir, "0.0.1", false);
                Ui.Run(() => Ui.Call(form, "frmDCOM_Load", null, EventArgs.Empty));
                Thread.Sleep(2500);
                Assert.False(Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "tsmiOnlineUpdate").Enabled));
                update.UnInit();

                prepareUpdate(programDir, "99.0.0", false);
                Ui.Run(() => Ui.Call(form, "frmDCOM_Load", null, EventArgs.Empty));
                // The enabled state is polled rather than slept for, since it turns on some time
                // after the load.
                Assert.True(Wait.Until(() => Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "tsmiOnlineUpdate").Enabled)));
                Assert.True(Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "tsmiHasNewVersion").Available));
                Ui.MessageBoxTexts.Clear();
                // The version-explanation form is answered with its decline button, and the
                // resulting message names the declined version.
                Ui.AnswerForm(f => f is MISAREN.OnlineUpgrade.frmVersionExplanation, f => Ui.Click(f, "暂不升级"));
                Ui.Run(() => Ui.Call(form, "tsmiOnlineUpdate_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "用户取消升级版本99.0.0程序" }, Ui.MessageBoxTexts);
            }
            finally
            {
                update.UnInit();
                // The config is deleted after the test so that later runs in the same program
                // folder don't find an update.
                File.Delete(Path.Combine(programDir, "OnlineUpdate.cfg"));
            }
        }

        [Fact]
        public void AcceptedUpdateCopiesTheNewFilesAndStartsAgain()
        {
            // Each GatewayProcess runs the gateway from its own folder, gateway.Dir, which is
            // where the update files are prepared.
            using (GatewayProcess gateway = new GatewayProcess())
            {
                prepareUpdate(gateway.Dir, "99.0.0", false);
                gateway.LoginShippedOperator();
                Thread.Sleep(2000);
                // Ctrl+Shift+U opens the update explanation window, and Return accepts the update.
                gateway.OpenWithKey("ctrl+shift+u", "版本更新说明", "Return");
                Assert.True(Wait.Until(() => File.Exists(Path.Combine(gateway.Dir, "NEW.txt")), 30));
                // A count of two means the login window was shown once at the first start and once
                // after the restart that follows the update.
                Assert.True(Wait.Until(() => gateway.LogCount("开始显示本地用户登录窗体") == 2, 30));
            }
        }

        [Fact]
        public void ForcedUpdateRunsAtOnce()
        {
            using (GatewayProcess gateway = new GatewayProcess())
            {
                prepareUpdate(gateway.Dir, "99.0.0", true);
                gateway.LoginShippedOperator();
                // With Force=True, the update runs without any menu action, and the log line names
                // the version being installed.
                Assert.True(gateway.WaitForLog("收到强制更新事件，系统执行强制更新，更新文件名是99.0.0"));
                Assert.True(Wait.Until(() => File.Exists(Path.Combine(gateway.Dir, "NEW.txt")), 30));
                Assert.True(Wait.Until(() => gateway.LogCount("开始显示本地用户登录窗体") == 2, 30));
            }
        }

        [Fact]
        public void ServerNoticeRunsTheUpdaterAndClosesTheWindow()
        {
            using (IscpStandIn server = new IscpStandIn("--update UPD"))
            using (GatewayProcess gateway = new GatewayProcess())
            {
                Directory.CreateDirectory(Path.Combine(gateway.Dir, "UPD"));
                File.WriteAllText(Path.Combine(gateway.Dir, "UPD", "NEW.txt"), "notice");
                string config = Path.Combine(gateway.Dir, "DCOMConfig.xml");
                File.WriteAllText(config, File.ReadAllText(config).Replace("<ServerPort>9100</ServerPort>", "<ServerPort>" + server.Port + "</ServerPort>"));
                gateway.LoginShippedOperator();
                gateway.OpenWithKey("ctrl+shift+d", "登录ISCP主站", "=user1", "Tab", "=pw1", "Return");
                Assert.True(gateway.WaitForLog("登录ISCP主站成功"));
                // After the pause, Return is sent, then Return again in the window titled 退出程序.
                // The update is expected to have copied the file and restarted the program.
                Thread.Sleep(1500);
                GatewayProcess.Keys("Return");
                GatewayProcess.KeysIn("退出程序", "Return");
                Assert.True(Wait.Until(() => File.Exists(Path.Combine(gateway.Dir, "NEW.txt")), 30));
                Assert.True(Wait.Until(() => gateway.LogCount("开始显示本地用户登录窗体") == 2, 30));
            }
        }
    }
}
