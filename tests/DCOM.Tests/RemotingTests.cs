/*
 * Calls the gateway's RemotingServer the way an IST terminal does, through a .NET Remoting proxy
 * on local TCP port 9102. Terminal login is checked against ISTUserCfg.AuthList, along with
 * heartbeats and the 30-second drop of silent terminals. The file and log calls are checked once
 * the gateway has logged in to an IscpStandIn server. The count of connected terminals is read by
 * having the form refresh its status label. ISTUserLogin is shared with the gateway, so the tests
 * clear it while holding a lock on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.Remoting;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>The remoting server for the IST terminals.</summary>
    public class RemotingTests
    {
        private static RemotingServer terminal()
        {
            frmDCOM form = Gateway.Form;
            // Activator.GetObject only builds a proxy; the first method call on it is what reaches
            // the server.
            return (RemotingServer)Activator.GetObject(typeof(RemotingServer), "tcp://127.0.0.1:9102/RemotingServer.rem");
        }

        private static string connectedInfo()
        {
            // setISTConnectedInfo rebuilds the terminal count text, so running it on the UI thread
            // and then reading the label returns the current count.
            return Ui.Run(() => { Ui.Call(Gateway.Form, "setISTConnectedInfo"); return Ui.Field<ToolStripStatusLabel>(Gateway.Form, "toolStripStatusLabel2").Text; });
        }

        [Fact]
        public void PermittedTerminalLogsInAndIsCountedOthersAreRefused()
        {
            RemotingServer server = terminal();
            lock (GlobalBuffer.GetInstance().ISTUserLogin) GlobalBuffer.GetInstance().ISTUserLogin.Clear();
            ISTUserCfg.AuthList = new Dictionary<string, string> { { "term9", "p9" } };
            // A wrong password and an unknown name with a listed password are both refused, and
            // neither is counted.
            Assert.False(server.Login("term9", "bad", "127.0.0.1"));
            Assert.False(server.Login("stranger", "p9", "127.0.0.1"));
            Assert.Equal("共有0个终端接入D-COM通信网关", connectedInfo());
            Assert.True(server.Login("term9", "p9", "127.0.0.1"));
            // Heartbeat answers true while the terminal is logged in and false after Logout.
            Assert.True(server.Heartbeat("term9"));
            Assert.Equal("共有1个终端接入D-COM通信网关", connectedInfo());
            server.Logout("term9");
            Assert.False(server.Heartbeat("term9"));
        }

        [Fact]
        public void TerminalWithoutHeartbeatFor30SecondsIsDroppedAndLogged()
        {
            frmDCOM form = Gateway.Form;
            Dictionary<string, EtyISTUserInfo> online = GlobalBuffer.GetInstance().ISTUserLogin;
            lock (online)
            {
                online.Clear();
                // Two entries, last seen 31 and 5 seconds ago, each keyed by its name.
                foreach (int age in new[] { 31, 5 })
                {
                    EtyISTUserInfo info = new EtyISTUserInfo { MachineIP = "127.0.0.1", LastOnline = DateTime.Now.AddSeconds(-age) };
                    info.UserBaseInfo.name = "silent" + age;
                    online[info.UserBaseInfo.name] = info;
                }
            }
            // The refresh drops the entry past the 30-second limit, keeps the other, and writes
            // the dropped name and its IP to the log file.
            Assert.Equal("共有1个终端接入D-COM通信网关", connectedInfo());
            Assert.True(online.ContainsKey("silent5"));
            Assert.Contains("silent31用户(机器IP:127.0.0.1", File.ReadAllText(ConfigInfoXML.GetInstance().LogFilePath));
            lock (online) online.Clear();
        }

        [Fact]
        public void TerminalCallsAnswerFromTheGatewayState()
        {
            frmDCOM form = Gateway.Form;
            RemotingServer server = terminal();
            string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            // The setup callback fills the server's file directory with TODAY.DAT holding 5 bytes,
            // and with OLD.DAT under a folder named for yesterday as yyyy-MM-dd.
            using (IscpStandIn iscp = new IscpStandIn("", dir =>
            {
                File.WriteAllText(Path.Combine(dir, "TODAY.DAT"), "today");
                Directory.CreateDirectory(Path.Combine(dir, yesterday));
                File.WriteAllText(Path.Combine(dir, yesterday, "OLD.DAT"), "old");
            }))
            {
                LinkTests.Login(form, iscp);
                Dictionary<int, ISCPFileInfo> status = null;
                // The snapshot is polled until the download of TODAY.DAT shows as finished; Last
                // then picks the newest entry with that name.
                Assert.True(Wait.Until(() => server.SnapshotFileStatusInfo(out status) == RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK
                    && status.Values.Any(f => f.FileName == "TODAY.DAT" && f.Status == "TransferHasFinished")));
                ISCPFileInfo today = status.Values.Last(f => f.FileName == "TODAY.DAT");
                Dictionary<string, ISCPFileInfo> files;
                Assert.Equal(RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK, server.GetBizFileList(DateTime.Today, out files));
                Assert.Equal(5, files["TODAY.DAT"].FileLength);
                // A finished file reports 100 percent. An unknown id such as -5 gives -1, and the
                // manual download call for it returns the file-task error.
                Assert.Equal(100, server.GetFileTransPercent(today.FileId));
                Assert.Equal(-1, server.GetFileTransPercent(-5));
                Assert.Equal(RSERV_ERR_TYPE.REMOTING_SERVER_ERR_FILE_TASK, server.DownloadManualDnldTypeFile(-5));
                Assert.Equal(RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK, server.DownloadOutdatedFile(DateTime.Today.AddDays(-1), "OLD.DAT", -1));
                // The outdated file lands under BizFileBaseDir, in a folder named with the
                // configured short-date format.
                string old = Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, DateTime.Today.AddDays(-1).ToString(ConfigInfoXML.GetInstance().DateTimeFormatShortDate), "OLD.DAT");
                Assert.True(Wait.Until(() => server.SnapshotFileStatusInfo(out status) == RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK
                    && status.Values.Any(f => f.FileName == "OLD.DAT" && f.Status == "TransferHasFinished")));
                Assert.Equal("old", File.ReadAllText(old));
                server.UploadLogToISCP("term9", "终端日志");
                // The terminal's log text reaches the server prefixed with the logged-in ISCP user
                // and the terminal name.
                Assert.True(iscp.WaitFor("LOG user1: term9:终端日志"));
                LinkTests.Logoff(form);
            }
        }
    }
}
