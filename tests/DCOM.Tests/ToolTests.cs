/*
 * Drives the gateway window's operator tools and checks what each one leaves behind: the lock
 * dialog, the audit-log viewer, the about box, the help topic, the monitor TCP port, the file
 * manager and the local password change. Most tests share the one form from Gateway.Form, so a
 * value one command writes, such as CGlobalDefine.strChmIndex, is read by the same test right
 * after the command. Handlers and controls are reached through the Ui helpers by their names as
 * strings, so renaming a control or handler breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.Log;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>Lock, audit log, about, help, monitor server and the hidden forms.</summary>
    public class ToolTests
    {
        [Fact]
        public void LockOpensOnlyWithTheOperatorsPassword()
        {
            frmDCOM form = Gateway.Form;
            Ui.MessageBoxTexts.Clear();
            bool stillLocked = false;
            // The answer is registered before the lock command opens the dialog. It tries a wrong
            // password first, records whether the dialog is still visible, and then enters the
            // logged-in operator's real password.
            Ui.AnswerForm(f => f.Text == "D-COM通信网关已被锁定", f =>
            {
                // The dialog's text box and button sit inside its first container control, so they
                // are looked up there and the first of each type is taken.
                TextBox password = f.Controls[0].Controls.OfType<TextBox>().First();
                Button unlock = f.Controls[0].Controls.OfType<Button>().First();
                password.Text = "wrong";
                unlock.PerformClick();
                stillLocked = f.Visible;
                // The correct password is taken from the locally logged-in user in GlobalBuffer,
                // so the test works with whichever operator is logged in.
                password.Text = GlobalBuffer.GetInstance().LocalLoginUserInfo.PassWord;
                unlock.PerformClick();
            });
            Ui.Run(() => Ui.Call(form, "锁屏ToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.True(stillLocked);
            // Exactly one message box is expected, the one for the wrong password. The correct
            // password closes the dialog without showing another.
            Assert.Equal(new[] { "密码错误，无法解锁" }, Ui.MessageBoxTexts);
            // Locking also sets the help-topic key, which the help test later looks up in the help
            // file.
            Assert.Equal("锁定", CGlobalDefine.strChmIndex);
        }

        [Fact]
        public void AuditLogListsOperatorActionsOfTheChosenDay()
        {
            // Two entries are logged at different levels. The audit list is expected to show the
            // Message-level configuration-save entry and to leave out the Info entry.
            objectFactory.GetInstance().CreateLoggerObject().PublishMsg(LogLevel.Message, "admin用户修改并已经保存了配置信息");
            objectFactory.GetInstance().CreateLoggerObject().PublishMsg(LogLevel.Info, "不是审计记录");
            string[] today = Ui.Run(() =>
            {
                frmReviewLog review = new frmReviewLog();
                review.Show();
                // The second column of each row holds the entry text.
                string[] rows = Ui.Field<ListView>(review, "lvItems").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                // Setting the date picker to a day with no log reloads the list, which then holds
                // one placeholder row whose second column says so.
                Ui.Field<DateTimePicker>(review, "dtpDate").Value = new DateTime(2000, 1, 1);
                string none = Ui.Field<ListView>(review, "lvItems").Items[0].SubItems[1].Text;
                review.Close();
                // The placeholder is appended last, so the final assertion can pick it with
                // Last().
                return rows.Concat(new[] { none }).ToArray();
            });
            Assert.Contains("admin用户修改并已经保存了配置信息", today);
            Assert.DoesNotContain("不是审计记录", today);
            Assert.Equal("2000-01-01没有日志", today.Last());
        }

        [Fact]
        public void AboutShowsNameVersionAndLinkState()
        {
            // The label has three lines: the name, the version and the link state. With no ISCP
            // login in this test, the last line reads as not connected.
            string text = Ui.Run(() => new frmAbout(ctlDCOM.GetInstance()).Controls.OfType<Label>().First().Text);
            Assert.Equal("D-COM通信网关\r\n版本:1.0.0.0\r\n未连接ISCP主站", text);
        }

        [Fact]
        public void HelpFileHasTheTopicTheCommandsSet()
        {
            frmDCOM form = Gateway.Form;
            // Logging out sets strChmIndex, and the help command then uses it. The assertion
            // checks that the help file has an element whose id equals that key.
            Ui.Run(() => Ui.Call(form, "退出登录ToolStripMenuItem_Click", null, EventArgs.Empty));
            Ui.Run(() => Ui.Call(form, "tsmiLoadCHM_Click", null, EventArgs.Empty));
            Assert.Contains("id=\"" + CGlobalDefine.strChmIndex + "\"", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CGlobalDefine.HELP_FILE_NAME)));
        }

        [Fact]
        public void MonitorAnswersOneLineOfLinkAndThreadState()
        {
            frmDCOM form = Gateway.Form;
            // Connecting alone is the whole request: the monitor writes one line and closes, so
            // the second ReadLine returns null.
            using (TcpClient client = new TcpClient("127.0.0.1", ConfigInfoXML.GetInstance().MonitorPort))
            using (StreamReader reader = new StreamReader(client.GetStream()))
            {
                string line = reader.ReadLine();
                Assert.StartsWith("链路:COMMUNICATION_STATUS_RD_SESSION_CLOSED,接收线程:", line);
                Assert.Null(reader.ReadLine());
            }
        }

        [Fact]
        public void FileManagerListsTheDaysFilesAndUserFormChangesPassword()
        {
            frmDCOM form = Gateway.Form;
            // The file manager lists the folder under BizFileBaseDir that is named after today's
            // date in the configured short-date format.
            string dir = Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, DateTime.Today.ToString(ConfigInfoXML.GetInstance().DateTimeFormatShortDate));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "DATA01.TXT"), "abc");
            string[] files = Ui.Run(() =>
            {
                frmFileManager manager = new frmFileManager();
                manager.Show();
                string[] names = Ui.Field<ListView>(manager, "lvItems").Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
                manager.Close();
                return names;
            });
            // Each row is joined as name|size. "abc" is 3 bytes, so the expected row is
            // DATA01.TXT|3.
            Assert.Contains("DATA01.TXT|3", files);

            string accounts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Account.ACCOUNT_FILE_NAME);
            // Account lines take the form name=password. Appending one lets a new Account log in
            // as oper3 without touching the shipped users.
            File.AppendAllText(accounts, "oper3=x\n");
            Account account = new Account();
            Assert.True(account.Login("oper3", "x"));
            Ui.Run(() =>
            {
                frmManageLocalUser user = new frmManageLocalUser(account);
                user.Show();
                Ui.Field<TextBox>(user, "txtOld").Text = "x";
                Ui.Field<TextBox>(user, "txtNew").Text = "y";
                Ui.Field<TextBox>(user, "txtConfirm").Text = "y";
                Ui.Click(user, "确定");
                user.Close();
            });
            // The password change rewrites the account line in the file, and a fresh Account
            // reading the file accepts the new password.
            Assert.Contains("oper3=y", File.ReadAllLines(accounts));
            Assert.True(new Account().Login("oper3", "y"));
        }
    }
}
