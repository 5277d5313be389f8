using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using C1.Win.C1FlexGrid;
using MISAREN.DCOM;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTUserManagement;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>The files the server hands out.</summary>
    public class FileTests
    {
        /// <summary>
        /// Waits until the name shows in the manager's transferring or finished lists, or in the
        /// grid, then reads the task from the grid row's node key. It returns null if the name does
        /// not show within the wait.
        /// </summary>
        private static ClientFileTask task(string _name)
        {
            return Wait.Until(() => FileTaskManager.GetInstance().TransferingTasks.Concat(FileTaskManager.GetInstance().FinishTargetFile).Any(t => t.CFTInfo.FileName == _name) || row(_name) != null)
                ? (ClientFileTask)Ui.Run(() => row(_name).Node.Key) : null;
        }

        /// <summary>
        /// Level 1 rows are group titles and level 2 rows are files. LastOrDefault picks the newest
        /// row when the same name is listed more than once.
        /// </summary>
        private static Row row(string _name)
        {
            return Ui.Run(() => Ui.Field<NoMouseWheelGrid>(Gateway.Form, "c1fgFileTask").Rows.LastOrDefault(r => r.IsNode && r.Node.Level == 2 && (string)r[0] == _name && r.Node.Key is ClientFileTask));
        }

        /// <summary>
        /// The context menu handlers act on the grid's selected row, so a row is selected before
        /// each menu call.
        /// </summary>
        private static void select(string _name)
        {
            Ui.Run(() => Ui.Field<NoMouseWheelGrid>(Gateway.Form, "c1fgFileTask").Select(row(_name).Index, 0));
        }

        /// <summary>
        /// Downloads are stored in a folder named after today's date in the configured short date
        /// format, under each base folder.
        /// </summary>
        private static string dateDir(string _baseDir)
        {
            return Path.GetFullPath(Path.Combine(_baseDir, DateTime.Today.ToString(ConfigInfoXML.GetInstance().DateTimeFormatShortDate)));
        }

        [Fact]
        public void ServedFilesDownloadByTypeAndManualOnesWaitForStart()
        {
            frmDCOM form = Gateway.Form;
            // types.txt maps names to download types. BIG.DAT has no entry, and the test expects
            // it to land in the data file folder.
            using (IscpStandIn server = new IscpStandIn("", dir =>
            {
                // Casting i * 7 to a byte gives varied content, so the byte comparison below would
                // catch shifted or missing blocks.
                File.WriteAllBytes(Path.Combine(dir, "BIG.DAT"), Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray());
                File.WriteAllText(Path.Combine(dir, "NOTICE.TXT"), "公告");
                File.WriteAllText(Path.Combine(dir, "MAN.DAT"), "manual");
                File.WriteAllText(Path.Combine(dir, "AuthList.dat"), "term1=tp1\n");
                File.WriteAllText(Path.Combine(dir, "types.txt"), "NOTICE.TXT=ANNOUNCE\nMAN.DAT=MANUAL\n");
                File.SetLastWriteTime(Path.Combine(dir, "BIG.DAT"), new DateTime(2020, 5, 6, 7, 8, 9));
            }))
            {
                LinkTests.Login(form, server);
                // MAN.DAT is left out because a manual file must wait for a start.
                foreach (string name in new[] { "BIG.DAT", "NOTICE.TXT", "AuthList.dat" })
                {
                    Assert.True(Wait.Until(() => task(name) != null && task(name).CFTInfo.Status == FileTaskStatus.TransferHasFinished), name);
                }
                string big = Path.Combine(dateDir(ConfigInfoXML.GetInstance().BizFileBaseDir), "BIG.DAT");
                Assert.Equal(File.ReadAllBytes(Path.Combine(server.FilesDir, "BIG.DAT")), File.ReadAllBytes(big));
                Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), File.GetLastWriteTime(big));
                Assert.Equal("公告", File.ReadAllText(Path.Combine(dateDir(ConfigInfoXML.GetInstance().AnnounceFileBaseDir), "NOTICE.TXT")));
                string[] titles = Ui.Run(() => Ui.Field<NoMouseWheelGrid>(form, "c1fgFileTask").Rows.Where(r => r.IsNode && r.Node.Level == 1).Select(r => (string)r[0]).ToArray());
                // Every group title shown must be one of the three, and the placeholder row for an
                // empty list must be gone.
                Assert.Superset(new HashSet<string> { "数据文件", "公告文件", "手动下载文件" }, new HashSet<string>(titles));
                Assert.DoesNotContain("目前没有文件", titles);
                Assert.Equal("tp1", ISTUserCfg.AuthList["term1"]);
                // The authorisation list is read into ISTUserCfg and then dropped from the
                // finished list.
                Assert.True(Wait.Until(() => !FileTaskManager.GetInstance().FinishTargetFile.Any(t => t.CFTInfo.FileName == "AuthList.dat")));

                // The pause gives a manual file time to start on its own, so the status check
                // below means something.
                Thread.Sleep(1000);
                Assert.Equal(FileTaskStatus.WaitTransfering, task("MAN.DAT").CFTInfo.Status);
                select("MAN.DAT");
                Ui.Run(() => Ui.Call(form, "itemStart_Click", null, EventArgs.Empty));
                Assert.True(Wait.Until(() => task("MAN.DAT").CFTInfo.Status == FileTaskStatus.TransferHasFinished));
                // Column 4 holds the progress text.
                Assert.True(Wait.Until(() => Ui.Run(() => (string)row("MAN.DAT")[4]) == "100 %"));
                LinkTests.Logoff(form);
            }
        }

        [Fact]
        public void StopOnATransferringFileSendsFileStopOnce()
        {
            frmDCOM form = Gateway.Form;
            // Limiting the receive rate keeps the 3,000,000-byte file in Transfering long enough
            // to stop it. The finally block sets the shared setting back to 0.
            ConfigInfoXML.GetInstance().RecvRate = 800;
            try
            {
                using (IscpStandIn server = new IscpStandIn("", dir => File.WriteAllBytes(Path.Combine(dir, "SLOW.DAT"), new byte[3000000])))
                {
                    LinkTests.Login(form, server);
                    Assert.True(Wait.Until(() => task("SLOW.DAT") != null && task("SLOW.DAT").CFTInfo.Status == FileTaskStatus.Transfering));
                    select("SLOW.DAT");
                    Ui.Run(() => Ui.Call(form, "itemStop_Click", null, EventArgs.Empty));
                    Ui.Run(() => Ui.Call(form, "itemStop_Click", null, EventArgs.Empty));
                    Assert.True(server.WaitFor("FILESTOP"));
                    // The pause leaves time for a second FILESTOP to arrive if one were sent.
                    Thread.Sleep(1000);
                    Assert.Equal(1, server.Lines.Count(l => l.StartsWith("FILESTOP")));
                    Assert.Equal(FileTaskStatus.TransferError, task("SLOW.DAT").CFTInfo.Status);
                    Assert.Empty(FileTaskManager.GetInstance().TransferingTasks);
                    LinkTests.Logoff(form);
                }
            }
            finally
            {
                ConfigInfoXML.GetInstance().RecvRate = 0;
            }
        }

        [Fact]
        public void ContextMenuActsOnFileRowsOnlyAndExplorerShowsTheFolder()
        {
            frmDCOM form = Gateway.Form;
            foreach (string name in new[] { "USERCONFIG.ZIP", "OTHER.DAT" })
            {
                // Notices are fed straight into the manager, without a server. The FileIds are 914
                // and 909, taken from the name lengths 14 and 9, so the two stay distinct.
                XmlElement notice = new XmlDocument().CreateElement("FileNotice");
                notice.SetAttribute("FileId", (900 + name.Length).ToString());
                notice.SetAttribute("Name", name);
                notice.SetAttribute("Length", "10");
                notice.SetAttribute("Time", "2026-01-02 03:04:05");
                notice.SetAttribute("Type", "MANUAL");
                notice.SetAttribute("Date", DateTime.Today.ToString("yyyy-MM-dd"));
                FileTaskManager.GetInstance().OnFileNotice(notice);
            }
            // Raises the menu's Opening handler, then reports the start item's text and the
            // enabled states of start and folder, joined by "|".
            Func<string> opening = () => Ui.Run(() =>
            {
                Ui.Call(form, "contextMenuStrip1_Opening", null, new CancelEventArgs());
                return Ui.Field<ToolStripMenuItem>(form, "itemStart").Text + "|" + Ui.Field<ToolStripMenuItem>(form, "itemStart").Enabled + "|" + Ui.Field<ToolStripMenuItem>(form, "itemDir").Enabled;
            });
            Assert.True(Wait.Until(() => row("OTHER.DAT") != null));
            select("USERCONFIG.ZIP");
            Assert.Equal("开始传输并同步配置|True|True", opening());
            select("OTHER.DAT");
            Assert.Equal("开始传输|True|True", opening());
            // Row 1 is the first row below the header. The test expects it not to be a file row,
            // so both items are disabled.
            Ui.Run(() => Ui.Field<NoMouseWheelGrid>(form, "c1fgFileTask").Select(1, 0));
            Assert.EndsWith("|False|False", opening());

            string bin = Path.Combine(Path.GetTempPath(), "explorer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            string record = Path.Combine(bin, "opened.txt");
            // A fake explorer.exe shell script, put first on PATH, writes its first argument to a
            // file, so the folder command can be checked without a real Explorer.
            File.WriteAllText(Path.Combine(bin, "explorer.exe"), "#!/bin/sh\necho \"$1\" > " + record + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "explorer.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                select("OTHER.DAT");
                Ui.Run(() => Ui.Call(form, "itemDir_Click", null, EventArgs.Empty));
                Assert.True(Wait.Until(() => File.Exists(record) && File.ReadAllText(record).Length > 0));
                Assert.Equal("/e,/select," + Path.Combine(dateDir(ConfigInfoXML.GetInstance().BizFileBaseDir), "OTHER.DAT"), File.ReadAllText(record).Trim());
            }
            finally
            {
                // PATH is restored even if the wait fails, because later tests start processes.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void StatusBarReadsTheRemainingTimeInMilliseconds()
        {
            frmDCOM form = Gateway.Form;
            ClientFileTask transferring = new ClientFileTask();
            transferring.CFTInfo.FileName = "T.DAT";
            transferring.CFTInfo.FileLength = 10000000;
            transferring.CFTInfo.CurrentPosition = 100000;
            List<ClientFileTask> tasks = FileTaskManager.GetInstance().TransferingTasks;
            lock (tasks) tasks.Add(transferring);
            try
            {
                string text = Ui.Run(() => { Ui.Call(form, "setFileTranTaskInfoBar"); return Ui.Field<ToolStripStatusLabel>(form, "toolStripStatusLabel3").Text; });
                // The remaining 9,900,000 bytes at 100,000 bytes per 1000 ms take 99,000 ms, which
                // is 99 s, shown as 1分钟39秒.
                Assert.Equal("正在传输T.DAT, 每1000毫秒传输100,000字节, 已传输100,000字节, 剩余1分钟39秒.", text);
            }
            finally
            {
                // The finally block removes the fake task, since other tests expect
                // TransferingTasks to be empty.
                lock (tasks) tasks.Remove(transferring);
            }
        }

        [Fact]
        public void KeepDaysRemovesOlderDateFoldersAndZeroKeepsAll()
        {
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            // One folder is 10 days old under the data base folder and one is 2 days old under the
            // announcement base folder.
            string old = Path.Combine(config.BizFileBaseDir, DateTime.Today.AddDays(-10).ToString(config.DateTimeFormatShortDate));
            string recent = Path.Combine(config.AnnounceFileBaseDir, DateTime.Today.AddDays(-2).ToString(config.DateTimeFormatShortDate));
            Directory.CreateDirectory(old);
            Directory.CreateDirectory(recent);
            int keep = config.StoreFileDateCount;
            try
            {
                // A keep count of 0 must delete nothing. A count of 5 must delete the 10-day
                // folder but keep the 2-day one.
                config.StoreFileDateCount = 0;
                FileTaskManager.GetInstance().ClearHistoricFile();
                Assert.True(Directory.Exists(old));
                config.StoreFileDateCount = 5;
                FileTaskManager.GetInstance().ClearHistoricFile();
                Assert.False(Directory.Exists(old));
                Assert.True(Directory.Exists(recent));
            }
            finally
            {
                config.StoreFileDateCount = keep;
            }
        }
    }
}
