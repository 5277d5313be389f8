/*
 * Tests the DBF file layer and the fund-transfer instruction flow of group 00. The first test
 * writes two records through DbfFile and checks the raw header bytes, the record length, the
 * deletion flags and the closing end mark. It then reads the file back without a field list. The
 * second test seeds the group's SX and XX files and logs in to an IscpStandIn server. It then
 * checks the statuses, answers and counters that ManageInstTran produces, followed by the next
 * serial number and the daily backup; the finally block puts back the settings it changed on the
 * shared singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MISAREN.DCOM;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.InstTran;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>Fund-transfer instructions in the groups' DBF files.</summary>
    public class InstructionTests
    {
        /// <summary>
        /// Builds an SX instruction row from a serial number (LSH) and an instruction text (ZLNR),
        /// with the new status and today's date as yyyyMMdd.
        /// </summary>
        private static DbfRecord sx(string _lsh, string _text)
        {
            DbfRecord record = new DbfRecord();
            record["LSH"] = _lsh;
            record["ZLNR"] = _text;
            record["ZT"] = ManageInstTran.STATUS_NEW;
            record["RQ"] = DateTime.Today.ToString("yyyyMMdd");
            return record;
        }

        [Fact]
        public void DbfKeepsFieldWidthsDeletedFlagsAndEndMark()
        {
            // A random six-hex-digit name in the temp directory keeps runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".DBF");
            DbfFile file = new DbfFile(path, ManageInstTran.SX_FIELDS);
            DbfRecord deleted = sx("000000000001", "转账=一百元");
            deleted.Deleted = true;
            // The second record's 16-character LSH and 250-character ZLNR are longer than their
            // fields, so the read-back checks that they are cut to 12 and 200.
            file.Write(new List<DbfRecord> { deleted, sx("0000000000029999", new string('x', 250)) });
            byte[] bytes = File.ReadAllBytes(path);
            // Offset 0 holds the dBASE version byte, and offset 4 holds the 32-bit record count.
            Assert.Equal(3, bytes[0]);
            Assert.Equal(2, BitConverter.ToInt32(bytes, 4));
            // Header length is 32 bytes of file header, plus 32 per field descriptor for the four
            // fields, plus 1 terminator byte: 161 in all.
            Assert.Equal(32 + 4 * 32 + 1, BitConverter.ToUInt16(bytes, 8));
            // Record length is 1 deletion-flag byte, plus field widths 12 and 200, plus 9 more for
            // the last two fields: 222 in all.
            Assert.Equal(1 + 12 + 200 + 1 + 8, BitConverter.ToUInt16(bytes, 10));
            Assert.Equal(0x1A, bytes[bytes.Length - 1]);
            // The whole file is the 161 header bytes, two 222-byte records and the final 0x1A
            // mark: 606 bytes.
            Assert.Equal(bytes.Length, 32 + 4 * 32 + 1 + 2 * 222 + 1);
            // An empty field list makes the reader take the layout from the header written above.
            List<DbfRecord> read = new DbfFile(path, new DbfField[0]).ReadAll();
            Assert.True(read[0].Deleted);
            Assert.Equal("转账=一百元", read[0]["ZLNR"]);
            Assert.False(read[1].Deleted);
            Assert.Equal("000000000002", read[1]["LSH"]);
            Assert.Equal(200, read[1]["ZLNR"].Length);
        }

        [Fact]
        public void NewInstructionsAreSentAnsweredCountedAndBackedUp()
        {
            frmDCOM form = Gateway.Form;
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            EtyInstGroupInfo group = config.Get_InstGroupInfoConfigValue().Values.First(g => g.GroupName == "00");
            ManageInstTran inst = ManageInstTran.GetInstance();
            DbfFile sxFile = ManageInstTran.SXFile(group);
            DbfFile xxFile = ManageInstTran.XXFile(group);
            DbfRecord old = new DbfRecord();
            old["LSH"] = "000000000050";
            old["JG"] = "2";
            old["YY"] = "";
            old["RQ"] = "20000101";
            xxFile.Write(new List<DbfRecord> { old });
            // The XX answer carries a date other than today's, so this check removes it and leaves
            // the file empty.
            inst.CheckOtherDateHBOfXXDBF();
            Assert.Empty(xxFile.ReadAll());
            // Three instructions: 101 is well formed, 102 has a serial number starting with 1, and
            // 103 has text the gateway rejects.
            sxFile.Write(new List<DbfRecord> { sx("000000000101", "ZH=1;JE=2"), sx("100000000102", "ZH=1;JE=2"), sx("000000000103", "bad") });
            group.IsCheckInst = true;
            config.AutoBackup = true;
            try
            {
                using (IscpStandIn server = new IscpStandIn())
                {
                    LinkTests.Login(form, server);
                    // The waits poll the files until the send thread has handled every SX row,
                    // because sending and answering run on other threads.
                    Assert.True(Wait.Until(() => xxFile.ReadAll().Count == 2));
                    Assert.True(Wait.Until(() => sxFile.ReadAll().All(r => r["ZT"] == "2" || r["ZT"] == "3")));
                    // In file order, 101 ends with status 2, while 102 and 103 both end with
                    // status 3.
                    Assert.Equal(new[] { "2", "3", "3" }, sxFile.ReadAll().Select(r => r["ZT"]));
                    // The serial number starting with 1 never shows up among the lines the server
                    // received.
                    Assert.False(server.Lines.Any(l => l.Contains("100000000102")));
                    Assert.Equal("指令格式错误", xxFile.ReadAll().First(r => r["LSH"] == "000000000103")["YY"]);
                    // The group 00 counters, in order, are SX total 3, sent 3, OK 1, bad 2 and XX
                    // total 2.
                    Assert.Equal(new ulong[] { 3, 3, 1, 2, 2 }, new[] { inst.GetISTSXNumTotal("00"), inst.GetISTSXNumSent("00"), inst.GetISTSXNumOK("00"), inst.GetISTSXNumBad("00"), inst.GetISTXXNumTotal("00") });
                    LinkTests.Logoff(form);
                }
                // After a rescan, the next IST serial number is 12 characters, starts with 0 and
                // lies past 103. Each further call adds 1.
                inst.ReadMaxLSNum();
                string next = inst.GetAvailableLSNum(DCOM_DB_TYPE.DCOM_DB_IST);
                Assert.Equal(12, next.Length);
                Assert.StartsWith("0", next);
                Assert.True(long.Parse(next.Substring(1)) >= 104);
                Assert.Equal(long.Parse(next.Substring(1)) + 1, long.Parse(inst.GetAvailableLSNum(DCOM_DB_TYPE.DCOM_DB_IST).Substring(1)));
                // The SX file is copied to backup, then today's yyyyMMdd folder, then
                // 00/IST00SX.DBF, relative to the working directory.
                inst.AutoBackupDBF();
                Assert.True(File.Exists(Path.Combine("backup", DateTime.Today.ToString("yyyyMMdd"), "00", "IST00SX.DBF")));
            }
            finally
            {
                // These flags live on shared group and config objects, so they are turned off
                // again for the tests that follow.
                group.IsCheckInst = false;
                config.AutoBackup = false;
            }
        }
    }
}
