/*
 * Checks the XML stream server through XmlUser clients that log in over TCP and trade one line per
 * request. Without an ISCP link, a request is refused, and the refusal is counted on the XMLSX
 * record file and on the user's session. A separate test checks that an ISFFile's counts survive
 * reopening. With a link, requests are forwarded, answered, counted and logged, and losing the
 * link disconnects the user. The server, record files and config are shared singletons, so counts
 * are compared against snapshots taken first.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using MISAREN.DCOM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.XMLStreamUI;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>The XML stream server.</summary>
    public class XmlStreamTests
    {
        /// <summary>
        /// The login line is written in the constructor, so a caller's first ReadLine returns the
        /// login answer.
        /// </summary>
        private sealed class XmlUser : IDisposable
        {
            private readonly TcpClient client;
            public readonly StreamReader Reader;
            public readonly StreamWriter Writer;

            public XmlUser(string _loginLine)
            {
                client = new TcpClient("127.0.0.1", ConfigInfoXML.GetInstance().XMLStreamPort);
                Reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                // UTF8Encoding(false) writes no byte-order mark, so the login line starts at the
                // first byte. AutoFlush sends each line at once, and lines end with a single \n.
                Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                Writer.WriteLine(_loginLine);
            }

            /// <summary>
            /// Sends one request and blocks until the single reply line arrives.
            /// </summary>
            public string Ask(string _line)
            {
                Writer.WriteLine(_line);
                return Reader.ReadLine();
            }

            public void Dispose()
            {
                // Closing the client ends the session. The server then drops the user from
                // UserSessDataSet, which the first test waits for.
                client.Close();
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndMessagesWithoutLinkAreAnsweredBad()
        {
            frmDCOM form = Gateway.Form;
            using (XmlUser bad = new XmlUser("LOGIN XMLUSER1 nope"))
            {
                Assert.Equal("FAIL 用户名或密码错误", bad.Reader.ReadLine());
                // After FAIL the server closes the connection, so the next read returns null.
                Assert.Null(bad.Reader.ReadLine());
            }
            ISFFile sx = ManageInstTran.GetInstance().XMLSXISF_File;
            // The counts are snapshotted first because the shared record file keeps counting
            // across tests.
            ulong records = sx.RecNum, badCount = sx.BadRecNum;
            long sentCount = sx.SentRecNum;
            using (XmlUser user = new XmlUser("LOGIN XMLUSER1 123456"))
            {
                Assert.Equal("OK", user.Reader.ReadLine());
                Assert.True(Wait.Until(() => XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey("XMLUSER1")));
                // With no ISCP link, the request is answered at once with a Fail result.
                Assert.Equal("<XmlMsgResult Result=\"Fail\" Reason=\"未与ISCP主站连接\" />", user.Ask("<Query />"));
                Assert.Equal(records + 1, sx.RecNum);
                Assert.Equal(badCount + 1, sx.BadRecNum);
                // refused: failed, not waiting
                Assert.Equal(sentCount + 1, sx.SentRecNum);
                // Nothing reached ISCP, so the session's forwarded count stays at zero.
                Assert.Equal(0UL, XMLStreamServer.GetInstance().UserSessDataSet["XMLUSER1"].SentToISCPCount);
            }
            Assert.True(Wait.Until(() => !XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey("XMLUSER1")));
        }

        [Fact]
        public void CountsOfTheDaysRecordFileAreReadBackByTheNextRun()
        {
            // A GUID-named temp folder keeps each run's record file separate.
            string path = Path.Combine(Path.GetTempPath(), "dcom-isf-" + Guid.NewGuid().ToString("N"), "XMLSX.isf");
            ISFFile run = new ISFFile();
            run.Open(path);
            // Record returns the new record's index, which is also its line in the file.
            int answered = run.Record("XMLUSER1\t<查询 />", ManageInstTran.STATUS_NEW);
            int failed = run.Record("XMLUSER1\tnot xml", ManageInstTran.STATUS_NEW);
            int waiting = run.Record("XMLUSER1\t<Query />", ManageInstTran.STATUS_NEW);
            int refused = run.Record("XMLUSER1\t<Query />", ManageInstTran.STATUS_NEW);
            run.Record("XMLUSER1\t<Query />", ManageInstTran.STATUS_NEW);
            foreach (int sent in new[] { answered, failed, waiting }) run.SetState(sent, ManageInstTran.STATUS_SENT);
            run.SetState(answered, ManageInstTran.STATUS_OK);
            run.SetState(failed, ManageInstTran.STATUS_BAD);
            run.SetState(refused, ManageInstTran.STATUS_BAD);
            // Trace: five records. Three go to SENT, then answered moves to OK, failed to BAD, and
            // refused goes straight from NEW to BAD, while the fifth stays NEW. That gives RecNum
            // 5, SentRecNum 4 (every record that left NEW), OKRecNum 1 and BadRecNum 2.
            Assert.Equal(new object[] { 5UL, 4L, 1UL, 2UL }, new object[] { run.RecNum, run.SentRecNum, run.OKRecNum, run.BadRecNum });

            ISFFile next = new ISFFile();
            next.Open(path);
            // A second ISFFile opened on the same path must rebuild the same four counts from the
            // file alone.
            Assert.Equal(new object[] { 5UL, 4L, 1UL, 2UL }, new object[] { next.RecNum, next.SentRecNum, next.OKRecNum, next.BadRecNum });
            // Each line starts with the record's state number, followed by the tab-separated user
            // and text.
            Assert.Equal("3\tXMLUSER1\t<Query />", File.ReadAllLines(path)[refused]);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void MessagesAreForwardedAnsweredCountedLoggedAndLinkLossKicksUsersOut()
        {
            frmDCOM form = Gateway.Form;
            using (IscpStandIn server = new IscpStandIn())
            using (XmlUser user = new XmlUser("LOGIN XMLUSER1 123456"))
            {
                Assert.Equal("OK", user.Reader.ReadLine());
                LinkTests.Login(form, server);
                Assert.True(Wait.Until(() => GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.Connected));
                // IsLogXMLData makes forwarded text appear in the log file. It is reset in finally
                // because the config is shared.
                ConfigInfoXML.GetInstance().IsLogXMLData = true;
                // XMLXXISF_File counts answers coming back from ISCP, so its count is snapshotted
                // before the requests.
                ISFFile xx = ManageInstTran.GetInstance().XMLXXISF_File;
                ulong answers = xx.RecNum;
                try
                {
                    string answer = user.Ask("<Query><Item /><Item /></Query>");
                    Assert.StartsWith("<XmlMsgResult Id=", answer);
                    Assert.Contains("Result=\"OK\" Body=\"&lt;Reply To=&quot;Query&quot; Items=&quot;2&quot; /&gt;\"", answer);
                    Assert.Contains("Result=\"Fail\" Reason=\"报文格式错误", user.Ask("<Broken"));
                    EtyUserSessionData counts = XMLStreamServer.GetInstance().UserSessDataSet["XMLUSER1"];
                    // Both requests count as forwarded and answered, the malformed one included.
                    Assert.Equal(2UL, counts.SentToISCPCount);
                    Assert.Equal(2UL, counts.SentToUserCount);
                    Assert.Equal(answers + 2, xx.RecNum);
                    Assert.Contains("XML流数据(XMLUSER1→ISCP):<Query><Item /><Item /></Query>", File.ReadAllText(ConfigInfoXML.GetInstance().LogFilePath));
                }
                finally
                {
                    ConfigInfoXML.GetInstance().IsLogXMLData = false;
                }
                server.Stop();
                Assert.Null(user.Reader.ReadLine());
                Assert.True(Wait.Until(() => LinkTests.LoginEnabled(form)));
            }
        }
    }
}
