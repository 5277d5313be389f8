/*
 * Drives logging in to and out of an IscpStandIn server through the main window's handlers and the
 * login dialog. It checks the link status, toolbar, status labels, message list and worker
 * threads. Login, Logoff and LoginEnabled are also used by the other test classes. Login points
 * ConfigInfoXML at the server's port and registers how the login dialog is to be answered. Only
 * then does it call the menu handler that opens the dialog. Most checks poll with Wait.Until,
 * because connecting, failing and disconnecting finish on other threads.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.MACL;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>Log in to and out of the ISCP server, and the link's state.</summary>
    public class LinkTests
    {
        /// <summary>
        /// The default account is the one the success test shows the server accepting; a test
        /// passes another password to see the refusal.
        /// </summary>
        public static void Login(frmDCOM _form, IscpStandIn _server, string _user = "user1", string _password = "pw1")
        {
            ConfigInfoXML.GetInstance().ServerPort = _server.Port;
            // The answer has to be registered before the handler runs, since the handler opens the
            // dialog it fills in.
            Ui.Answer<frmLoginToISCP>(f =>
            {
                Ui.Field<TextBox>(f, "txtUserName").Text = _user;
                Ui.Field<TextBox>(f, "txtPassword").Text = _password;
                Ui.Click(f, "确定");
            });
            // Ui.Call invokes the private click handler by name on the UI thread, passing a null
            // sender and EventArgs.Empty.
            Ui.Run(() => Ui.Call(_form, "登录服务器ToolStripMenuItem_Click", null, EventArgs.Empty));
        }

        public static void Logoff(frmDCOM _form)
        {
            Ui.Run(() => Ui.Call(_form, "退出登录ToolStripMenuItem_Click", null, EventArgs.Empty));
            // Log-off counts as finished once the status has left Connected and both login
            // controls are enabled again.
            Assert.True(Wait.Until(() => GlobalBuffer.GetInstance().CommStatus != COMMSTATUS.Connected && LoginEnabled(_form)));
        }

        public static bool LoginEnabled(frmDCOM _form)
        {
            // Login counts as available only when both the toolbar button and the menu item are
            // enabled.
            return Ui.Run(() => Ui.Field<ToolStripButton>(_form, "tsbtLoginToIscp").Enabled && Ui.Field<ToolStripMenuItem>(_form, "tsmiLoginToIscp").Enabled);
        }

        private static string[] messages(frmDCOM _form)
        {
            // Reads sub-item 1 of each message row, which is the message text, on the UI thread.
            return Ui.Run(() => Ui.Field<ListView>(_form, "listViewMessage").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
        }

        [Fact]
        public void LoginDialogRefusesEmptyUserAndCancelRestoresButtons()
        {
            frmDCOM form = Gateway.Form;
            Ui.MessageBoxTexts.Clear();
            Ui.Answer<frmLoginToISCP>(f =>
            {
                // A single space is refused like an empty name: OK brings up the prompt, then
                // Cancel closes the dialog.
                Ui.Field<TextBox>(f, "txtUserName").Text = " ";
                Ui.Click(f, "确定");
                Ui.Click(f, "取消");
            });
            Ui.Run(() => Ui.Call(form, "登录服务器ToolStripMenuItem_Click", null, EventArgs.Empty));
            // Exactly one message box appears, and the cancelled attempt leaves no pending login
            // and leaves login enabled.
            Assert.Equal(new[] { "请输入用户名" }, Ui.MessageBoxTexts);
            Assert.False(GlobalBuffer.GetInstance().HasRequireLogin);
            Assert.True(LoginEnabled(form));
        }

        [Fact]
        public void RightPasswordConnectsShowsServiceTimesAndRunsThreadsLogoffDisconnects()
        {
            frmDCOM form = Gateway.Form;
            using (IscpStandIn server = new IscpStandIn())
            {
                Login(form, server);
                // A finished login shows all of these together: Connected status, enabled logout,
                // upload and download buttons, disabled login, and the connected label showing.
                Assert.True(Wait.Until(() => GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.Connected));
                Assert.True(Wait.Until(() => Ui.Run(() => Ui.Field<ToolStripButton>(form, "tsbtLogoutFromIscp").Enabled)));
                Assert.True(Ui.Run(() => Ui.Field<ToolStripButton>(form, "tsbUploadUserConfig").Enabled && Ui.Field<ToolStripButton>(form, "tsbDnloadUserConfig").Enabled));
                Assert.False(LoginEnabled(form));
                Assert.True(Ui.Run(() => Ui.Field<ToolStripLabel>(form, "tslConnect").Available && !Ui.Field<ToolStripLabel>(form, "tslDisconnect").Available));
                // The service-time text arrives from the server after login, so it is polled
                // rather than read once.
                Assert.True(Wait.Until(() => Ui.Field<string>(form, "strServiceTime").Contains("资金结算系统( 9:30-15:00 )")));
                Assert.Contains("登录ISCP主站成功", messages(form));
                // None of the three worker threads reports a Stopped state while connected.
                Assert.DoesNotContain("Stopped", RecvMsgThread.GetThreadState() + SendInstDataThread.GetThreadState() + SendFileDataThread.GetThreadState());
                Assert.NotEqual("已停止", SendInstDataThread.RunningPosition);

                Logoff(form);
                // The server has to receive the LOGOFF line; after that, the receive and send
                // threads must reach their stopped position.
                Assert.True(server.WaitFor("LOGOFF user1"));
                Assert.True(Ui.Run(() => Ui.Field<ToolStripLabel>(form, "tslDisconnect").Available));
                Assert.True(Wait.Until(() => RecvMsgThread.RunningPosition == "已停止" && SendInstDataThread.RunningPosition == "已停止"));
            }
        }

        [Fact]
        public void WrongPasswordOrNoServerIsShownAndLoginComesBack()
        {
            frmDCOM form = Gateway.Form;
            using (IscpStandIn server = new IscpStandIn())
            {
                // A wrong password yields the refusal text in the message list, and login comes
                // back without connecting.
                Login(form, server, "user1", "bad");
                Assert.True(Wait.Until(() => messages(form).Contains("登录ISCP主站失败，原因:用户名或密码错误")));
                Assert.True(Wait.Until(() => LoginEnabled(form)));
                Assert.NotEqual(COMMSTATUS.Connected, GlobalBuffer.GetInstance().CommStatus);
                // With the server stopped, the second attempt fails too. The wait requires exactly
                // two failure lines, one for each attempt.
                server.Stop();
                Login(form, server);
                Assert.True(Wait.Until(() => messages(form).Any(m => m.StartsWith("登录ISCP主站失败"))  && messages(form).Count(m => m.StartsWith("登录ISCP主站失败")) == 2));
                Assert.True(Wait.Until(() => LoginEnabled(form)));
            }
        }

        [Fact]
        public void ServerGoneWhileLoggedInBringsBackTheDisconnectedState()
        {
            frmDCOM form = Gateway.Form;
            using (IscpStandIn server = new IscpStandIn())
            {
                Login(form, server);
                Assert.True(Wait.Until(() => GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.Connected));
                // Losing the server while connected must be noticed without any user action. Login
                // comes back, the pending-login flag clears, all three threads stop and the
                // disconnect message is posted.
                server.Stop();
                Assert.True(Wait.Until(() => LoginEnabled(form)));
                Assert.NotEqual(COMMSTATUS.Connected, GlobalBuffer.GetInstance().CommStatus);
                Assert.False(GlobalBuffer.GetInstance().HasRequireLogin);
                Assert.True(Wait.Until(() => RecvMsgThread.RunningPosition == "已停止" && SendInstDataThread.RunningPosition == "已停止" && SendFileDataThread.RunningPosition == "已停止"));
                Assert.Contains("与ISCP主站的连接断开，请重新登录", messages(form));
            }
        }

        [Fact]
        public void SystemUpdateNoticeReachesTheUserInterface()
        {
            frmDCOM form = Gateway.Form;
            // The form's interface is kept so the finally block can put it back; meanwhile a fresh
            // UIInterface captures the update notice.
            UIInterface formUi = IscpLogin.GetInstance().UiInterface;
            UIInterface ui = new UIInterface();
            string notice = null;
            ui.OnSystemUpdateEvent += (main, update) => notice = main + "|" + update;
            IscpLogin.GetInstance().UiInterface = ui;
            try
            {
                // This server is started with an update argument naming the package it announces.
                using (IscpStandIn server = new IscpStandIn("--update DCOM_1.1.zip"))
                {
                    ConfigInfoXML.GetInstance().ServerPort = server.Port;
                    // HasRequireLogin is set around the direct LoginToISCP and LogOffFromISCP
                    // calls, which bypass the menu handlers and the dialog.
                    GlobalBuffer.GetInstance().HasRequireLogin = true;
                    ctlDCOM.GetInstance().CtlInterface.LoginToISCP("user1", "pw1", "");
                    Assert.True(Wait.Until(() => notice != null));
                    // The notice joins the two event arguments with '|': first the main program
                    // name, then the package name.
                    Assert.Equal("DCOM.exe|DCOM_1.1.zip", notice);
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    ctlDCOM.GetInstance().CtlInterface.LogOffFromISCP(true);
                }
            }
            finally
            {
                IscpLogin.GetInstance().UiInterface = formUi;
            }
        }

        [Fact]
        public void QuittingWhileLoggedInLogsOffFirst()
        {
            using (IscpStandIn server = new IscpStandIn())
            using (GatewayProcess gateway = new GatewayProcess())
            {
                string config = System.IO.Path.Combine(gateway.Dir, ConfigInfoXML.CONFIG_FILE_NAME);
                // The separate gateway's shipped config names port 9100; rewriting that element
                // sends it to this server instead.
                System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("<ServerPort>9100</ServerPort>", "<ServerPort>" + server.Port + "</ServerPort>"));
                gateway.LoginShippedOperator();
                // The key strings open the ISCP login dialog, type user1 and pw1 and press Return;
                // the same pattern then asks to quit and confirms.
                gateway.OpenWithKey("ctrl+shift+d", "登录ISCP主站", "=user1", "Tab", "=pw1", "Return");
                Assert.True(gateway.WaitForLog("登录ISCP主站成功"));
                gateway.OpenWithKey("ctrl+shift+x", "退出程序", "Return");
                // Quitting while connected has to send LOGOFF, and the process must exit within 20
                // seconds.
                Assert.True(server.WaitFor("LOGOFF user1"));
                Assert.True(gateway.Process.WaitForExit(20000));
            }
        }
    }
}
