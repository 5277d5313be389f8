using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Configuration;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>上传配置 and 下载配置 (USERCONFIG.ZIP).</summary>
    public class UserConfigTests
    {
        /// <summary>The file's text, or null while it is missing or being written.</summary>
        private static string read(string _path)
        {
            // IOException covers both a missing file and one still held open by the download, so
            // Wait.Until can keep polling through either case.
            try
            {
                return File.ReadAllText(_path);
            }
            catch (IOException)
            {
                return null;
            }
        }

        [Fact]
        public void NotLoggedInBothCommandsSaySo()
        {
            frmDCOM form = Gateway.Form;
            Ui.MessageBoxTexts.Clear();
            Ui.Run(() => Ui.Call(form, "UploadUserConfig", null, EventArgs.Empty));
            Ui.Run(() => Ui.Call(form, "DnloadUserConfig_Click", null, EventArgs.Empty));
            // Both messages are expected, in the order the two commands ran.
            Assert.Equal(new[] { "尚未登录ISCP主站，未能上传终端配置文件", "尚未登录ISCP主站，未能下载终端配置文件" }, Ui.MessageBoxTexts);
        }

        [Fact]
        public void UploadedConfigurationComesBackOnDownload()
        {
            frmDCOM form = Gateway.Form;
            string dir = ConfigInfoXML.GetInstance().UserConfigDir;
            // The folder is wiped first so the zip holds only the two files written here.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.cfg"), "A=1");
            File.WriteAllText(Path.Combine(dir, "sub", "b.cfg"), "B=2");
            using (IscpStandIn server = new IscpStandIn())
            {
                LinkTests.Login(form, server);
                Assert.True(Wait.Until(() => MISAREN.DCOM.Common.GlobalBuffer.GetInstance().CommStatus == MISAREN.DCOM.Entity.COMMSTATUS.Connected));
                Ui.MessageBoxAnswer = DialogResult.Yes;
                Ui.Run(() => Ui.Call(form, "UploadUserConfig", null, EventArgs.Empty));
                Assert.True(server.WaitFor("UPLOADED USERCONFIG.ZIP"));
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(server.UploadDir, "USERCONFIG.ZIP")))
                {
                    // Separators are normalised and the names sorted, so the check ignores the
                    // zip's slash style and entry order.
                    Assert.Equal(new[] { "a.cfg", "sub/b.cfg" }, zip.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n));
                }

                // Changing a.cfg and adding extra.cfg lets the download prove that it overwrites
                // changed files and deletes ones that were not uploaded.
                File.WriteAllText(Path.Combine(dir, "a.cfg"), "changed");
                File.WriteAllText(Path.Combine(dir, "extra.cfg"), "x");
                Ui.Run(() => Ui.Call(form, "DnloadUserConfig_Click", null, EventArgs.Empty));
                // The folder is polled until the download has restored it, using read() to
                // tolerate a file that is mid-write.
                Assert.True(Wait.Until(() => !File.Exists(Path.Combine(dir, "extra.cfg")) && read(Path.Combine(dir, "a.cfg")) == "A=1"));
                Assert.Equal("B=2", File.ReadAllText(Path.Combine(dir, "sub", "b.cfg")));
                Ui.MessageBoxAnswer = DialogResult.OK;
                LinkTests.Logoff(form);
            }
        }

        [Fact]
        public void UploadIsPacedBySendRate()
        {
            frmDCOM form = Gateway.Form;
            string dir = ConfigInfoXML.GetInstance().UserConfigDir;
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // Bytes from seeded random data barely compress, so the zip stays a little over
            // 196,608 bytes, which is three 64 KB blocks, and therefore needs a fourth block.
            byte[] noise = new byte[200000];
            new Random(1).NextBytes(noise);
            File.WriteAllBytes(Path.Combine(dir, "noise.cfg"), noise);
            // 800 Kb/s: a 64 KB block each 655 ms, so the four blocks take three pauses
            ConfigInfoXML.GetInstance().SendRate = 800;
            try
            {
                using (IscpStandIn server = new IscpStandIn())
                {
                    LinkTests.Login(form, server);
                    Assert.True(Wait.Until(() => MISAREN.DCOM.Common.GlobalBuffer.GetInstance().CommStatus == MISAREN.DCOM.Entity.COMMSTATUS.Connected));
                    Ui.MessageBoxAnswer = DialogResult.Yes;
                    DateTime start = DateTime.Now;
                    Ui.Run(() => Ui.Call(form, "UploadUserConfig", null, EventArgs.Empty));
                    Assert.True(server.WaitFor("UPLOADED USERCONFIG.ZIP"));
                    // Three pauses of 655 ms add up to 1,965 ms, so an upload quicker than 1,900
                    // ms means the rate was not applied.
                    Assert.True((DateTime.Now - start).TotalMilliseconds > 1900, "not paced");
                    Ui.MessageBoxAnswer = DialogResult.OK;
                    LinkTests.Logoff(form);
                }
            }
            finally
            {
                // SendRate is restored to 0 in finally so other tests send without pacing even if
                // this one fails.
                ConfigInfoXML.GetInstance().SendRate = 0;
            }
        }
    }
}
