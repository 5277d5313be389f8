/*
 * Keeps each configured group's fund-transfer instructions in two DBF tables. Terminals write new
 * instructions to the upstream table, and the send thread forwards them and marks them sent.
 * Master-station answers are appended to the downstream table, and the matching upstream row takes
 * the final status. All table access goes through one lock on the singleton, and each access opens
 * the table anew from the group's path. Flow numbers come from a counter seeded from the largest
 * number already stored, and line-per-record ISF files count the XML stream's messages and
 * answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using MISAREN.Log;
using MISAREN.DCOM.Business.XMLMessageHandling;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.WanM;

namespace MISAREN.DCOM.InstTran
{
    /// <summary>
    /// XML流接口的报文(上行)或应答(下行)记录文件：每条记录一行；RecNum为文件中的记录数，
    /// 其余为文件中已发送、成功、失败的记录数
    /// </summary>
    public class ISFFile
    {
        private string path;
        /// <summary>
        /// Byte offset of each line's first character, indexed by record number; SetState seeks
        /// here to overwrite the status byte.
        /// </summary>
        private readonly List<long> starts = new List<long>();
        public ulong RecNum;
        public long SentRecNum;
        public ulong OKRecNum;
        public ulong BadRecNum;

        /// <summary>
        /// 打开(没有时建立)记录文件。每行以状态开头(同上行库的ZT)，记录数和各状态的计数从文件读取
        /// </summary>
        public void Open(string _path)
        {
            path = _path;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The old content is read before the append below creates an empty file when none
            // exists, so a missing file starts with no records.
            byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            File.AppendAllText(path, "");
            for (int i = 0; i < data.Length; i++)
            {
                // A record starts at offset 0 and after every '\n', and a trailing newline adds no
                // record. Its first byte is the status, counted as if it moved from new to that
                // status, so a line starting "2" adds one to sent and one to OK.
                if (i == 0 || data[i - 1] == '\n')
                {
                    starts.Add(i);
                    RecNum++;
                    count(ManageInstTran.STATUS_NEW, ((char)data[i]).ToString());
                }
            }
        }

        /// <summary>
        /// 记下一行及其状态，返回记录号
        /// </summary>
        public int Record(string _line, string _state)
        {
            lock (this)
            {
                // The offset is the file length before the append, which is where the new line
                // begins; the lock keeps offset and append together when several threads record.
                starts.Add(new FileInfo(path).Length);
                // Newlines inside the text become spaces so each record stays on one line, which
                // Open relies on when it rebuilds the offsets.
                File.AppendAllText(path, _state + "\t" + _line.Replace("\n", " ") + "\n");
                RecNum++;
                count(ManageInstTran.STATUS_NEW, _state);
                // Record numbers are zero-based indexes into starts, and records loaded by Open
                // come first.
                return starts.Count - 1;
            }
        }

        /// <summary>
        /// 改写一条记录的状态
        /// </summary>
        public void SetState(int _record, string _state)
        {
            lock (this)
            {
                using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    file.Position = starts[_record];
                    string old = ((char)file.ReadByte()).ToString();
                    file.Position = starts[_record];
                    // Only the first character of the state is written, replacing exactly one
                    // byte, so line lengths and all other offsets stay valid.
                    file.WriteByte((byte)_state[0]);
                    count(old, _state);
                }
            }
        }

        /// <summary>
        /// 离开新记录状态的算已发送(未与主站连接而拒绝的也算)，成功、失败各自计数
        /// </summary>
        private void count(string _old, string _new)
        {
            // For example, a line recorded as "0" and later set to "2" adds nothing at Record,
            // then one to sent and one to OK at SetState.
            if (_old == ManageInstTran.STATUS_NEW && _new != ManageInstTran.STATUS_NEW) SentRecNum++;
            if (_new == ManageInstTran.STATUS_OK) OKRecNum++;
            if (_new == ManageInstTran.STATUS_BAD) BadRecNum++;
        }
    }

    /// <summary>
    /// 资金划拨指令的管理：各分组目录下有上行库&lt;DBF&gt;SX.DBF(终端写入的指令)和下行库&lt;DBF&gt;XX.DBF
    /// (网关写入的主站应答)，XML流接口的记录文件，以及界面上的统计
    /// </summary>
    public class ManageInstTran
    {
        private static ManageInstTran instance;
        /// <summary>
        /// Guards every read and write of the DBF tables across the send thread, the receive thread
        /// and the statistics getters.
        /// </summary>
        private readonly object dbfLock = new object();
        /// <summary>
        /// Highest flow number issued or found so far: ReadMaxLSNum raises it and GetAvailableLSNum
        /// increments it, so it only grows.
        /// </summary>
        private long maxLSNum;

        /// <summary>
        /// 上行库：流水号、指令内容、状态(0新指令 1已发送 2成功 3失败)、日期(yyyyMMdd)
        /// </summary>
        public static readonly DbfField[] SX_FIELDS = { new DbfField("LSH", 12), new DbfField("ZLNR", 200), new DbfField("ZT", 1), new DbfField("RQ", 8) };
        /// <summary>
        /// 下行库：流水号、结果(2成功 3失败)、原因、日期(yyyyMMdd)
        /// </summary>
        public static readonly DbfField[] XX_FIELDS = { new DbfField("LSH", 12), new DbfField("JG", 1), new DbfField("YY", 100), new DbfField("RQ", 8) };
        public const string STATUS_NEW = "0", STATUS_SENT = "1", STATUS_OK = "2", STATUS_BAD = "3";

        public CTLInterface CtlInterface { get; set; }
        public ISFFile XMLSXISF_File { get; private set; }
        public ISFFile XMLXXISF_File { get; private set; }

        private ManageInstTran()
        {
            XMLSXISF_File = new ISFFile();
            XMLXXISF_File = new ISFFile();
        }

        public static ManageInstTran GetInstance()
        {
            if (instance == null)
            {
                instance = new ManageInstTran();
            }
            return instance;
        }

        private static IEnumerable<EtyInstGroupInfo> groups()
        {
            return ConfigInfoXML.GetInstance().Get_InstGroupInfoConfigValue().Values;
        }

        private static EtyInstGroupInfo group(string _groupName)
        {
            foreach (EtyInstGroupInfo one in groups())
            {
                if (one.GroupName == _groupName) return one;
            }
            return null;
        }

        public static DbfFile SXFile(EtyInstGroupInfo _group)
        {
            // The table object is built anew on each call rather than kept; the file name is the
            // group's DBF prefix followed by SX.DBF.
            return new DbfFile(Path.Combine(_group.GroupPath, _group.DBF + "SX.DBF"), SX_FIELDS);
        }

        public static DbfFile XXFile(EtyInstGroupInfo _group)
        {
            return new DbfFile(Path.Combine(_group.GroupPath, _group.DBF + "XX.DBF"), XX_FIELDS);
        }

        /// <summary>
        /// 打开各分组的上行、下行库，没有时建立空库
        /// </summary>
        public void InitialDBFDatabase()
        {
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    Directory.CreateDirectory(one.GroupPath);
                    // Constructing the two table objects is the whole step; they are discarded at
                    // once.
                    SXFile(one);
                    XXFile(one);
                }
            }
        }

        /// <summary>
        /// 打开当天的XML流上行、下行记录文件
        /// </summary>
        public void InitialISFDatabase()
        {
            string day = DateTime.Today.ToString("yyyyMMdd");
            XMLSXISF_File.Open(Path.Combine("isf", "XMLSX" + day + ".isf"));
            XMLXXISF_File.Open(Path.Combine("isf", "XMLXX" + day + ".isf"));
        }

        /// <summary>
        /// 设置了自动备份时，每天一次把各分组的库复制到backup/&lt;yyyyMMdd&gt;/&lt;分组名&gt;/
        /// </summary>
        public void AutoBackupDBF()
        {
            if (!ConfigInfoXML.GetInstance().AutoBackup)
            {
                return;
            }
            string dir = Path.Combine("backup", DateTime.Today.ToString("yyyyMMdd"));
            // An existing folder for today means the backup already ran, so at most one backup is
            // taken per day; copies overwrite files of the same name.
            if (Directory.Exists(dir))
            {
                return;
            }
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    string target = Path.Combine(dir, one.GroupName);
                    Directory.CreateDirectory(target);
                    foreach (DbfFile file in new DbfFile[] { SXFile(one), XXFile(one) })
                    {
                        File.Copy(file.FilePath, Path.Combine(target, Path.GetFileName(file.FilePath)), true);
                    }
                }
            }
        }

        /// <summary>
        /// 清除各下行库中以前日期的应答
        /// </summary>
        public void CheckOtherDateHBOfXXDBF()
        {
            string today = DateTime.Today.ToString("yyyyMMdd");
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    DbfFile xx = XXFile(one);
                    // Keeps only answers whose RQ equals today's date and writes them back, so
                    // older answers and answers with an empty date are dropped.
                    xx.Write(xx.ReadAll().FindAll(delegate (DbfRecord record) { return record["RQ"] == today; }));
                }
            }
        }

        private static long lsNumber(string _lsh)
        {
            long number;
            // The first character is the prefix and the rest must parse as a whole number, so
            // "A00000000042" gives 42, while "A", "" or "A12X" give 0.
            return _lsh.Length > 1 && long.TryParse(_lsh.Substring(1), out number) ? number : 0;
        }

        /// <summary>
        /// 读取各上行库中最大的流水号(首位之后的数字)
        /// </summary>
        public void ReadMaxLSNum()
        {
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    foreach (DbfRecord record in SXFile(one).ReadAll())
                    {
                        // Math.Max keeps any higher value already held, so a second read never
                        // lowers the counter.
                        maxLSNum = Math.Max(maxLSNum, lsNumber(record["LSH"]));
                    }
                }
            }
        }

        /// <summary>
        /// 下一个可用的流水号：系统分组的首位加上接着已用最大号的11位数字
        /// </summary>
        public string GetAvailableLSNum(DCOM_DB_TYPE _dbType)
        {
            EtyInstGroupInfo system = group("00");
            // The prefix comes from group "00", not from the group the instruction belongs to;
            // without that group it is "0".
            string prefix = system == null ? "0" : EtyLSNumPrefix.ConvertLSValueToString(system.LSPrefix);
            // Interlocked.Increment gives concurrent callers distinct numbers. With maxLSNum at 41
            // and prefix "0", the result is "000000000042", twelve characters. D11 only pads, so a
            // number above eleven digits makes a longer string.
            return prefix + Interlocked.Increment(ref maxLSNum).ToString("D11");
        }

        /// <summary>
        /// 发送指令线程的一步：把各分组的新指令发往主站；检查流水号首位时，首位不符的指令不发送，记为失败。
        /// 返回是否空闲。
        /// </summary>
        public bool SendNewInstructions()
        {
            bool idle = true;
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    DbfFile sx = SXFile(one);
                    List<DbfRecord> records = sx.ReadAll();
                    bool changed = false;
                    string prefix = EtyLSNumPrefix.ConvertLSValueToString(one.LSPrefix);
                    foreach (DbfRecord record in records)
                    {
                        // Only rows still in state 0 are handled, so a row already marked sent, OK
                        // or bad is never sent again.
                        if (record.Deleted || record["ZT"] != STATUS_NEW)
                        {
                            continue;
                        }
                        // This is set for rejected rows too, so their new bad state is also
                        // written back.
                        changed = true;
                        // With checking on, an instruction whose LSH does not start with its own
                        // group's prefix is marked bad without being sent, and it does not make
                        // the pass busy.
                        if (one.IsCheckInst && !record["LSH"].StartsWith(prefix))
                        {
                            record["ZT"] = STATUS_BAD;
                            GlobalBuffer.GetInstance().Logger.PublishMsg(LogLevel.Warning, true, one.GroupName + "分组的指令" + record["LSH"] + "流水号首位不是" + prefix + "，不发送");
                            continue;
                        }
                        WanMCommProxy.GetInstance().Send(IscpMessage.Build("Inst", "Group", one.GroupName, "LSNum", record["LSH"], "Text", record["ZLNR"]));
                        // The row is marked sent only after Send returns.
                        record["ZT"] = STATUS_SENT;
                        idle = false;
                    }
                    if (changed)
                    {
                        // The whole table is rewritten once per group, and only when a row
                        // changed, so a pass with no new rows writes nothing.
                        sx.Write(records);
                    }
                }
            }
            // 控制类限制回收的频度(至多每30秒一次)
            CtlInterface.ExeGC();
            // True when nothing was sent in this pass, including when rows were only rejected.
            return idle;
        }

        /// <summary>
        /// 主站对指令的应答：写入下行库，更新上行库中该指令的状态
        /// </summary>
        public void OnInstResult(XmlElement _result)
        {
            EtyInstGroupInfo one = group(_result.GetAttribute("Group"));
            if (one == null)
            {
                // An answer for an unknown group is dropped without being recorded.
                return;
            }
            // Any Result other than "OK", including a missing attribute, counts as failure.
            string status = _result.GetAttribute("Result") == "OK" ? STATUS_OK : STATUS_BAD;
            string lsh = _result.GetAttribute("LSNum");
            lock (dbfLock)
            {
                DbfRecord answer = new DbfRecord();
                answer["LSH"] = lsh;
                answer["JG"] = status;
                answer["YY"] = _result.GetAttribute("Reason");
                answer["RQ"] = DateTime.Today.ToString("yyyyMMdd");
                // The answer is appended to the downstream table even when no matching sent row
                // exists.
                XXFile(one).Append(answer);
                DbfFile sx = SXFile(one);
                List<DbfRecord> records = sx.ReadAll();
                foreach (DbfRecord record in records)
                {
                    // Only rows in the sent state change, so a repeated answer, or one for a
                    // rejected instruction, leaves the upstream status as it is; every sent row
                    // with that LSH takes the status.
                    if (record["LSH"] == lsh && record["ZT"] == STATUS_SENT)
                    {
                        record["ZT"] = status;
                    }
                }
                sx.Write(records);
            }
        }

        /// <summary>
        /// 一个分组(或全部分组)上行库中某状态的指令数，状态为null时为全部指令
        /// </summary>
        private ulong countSX(string _groupName, params string[] _statuses)
        {
            ulong count = 0;
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    // A null group name means all groups.
                    if (_groupName != null && one.GroupName != _groupName) continue;
                    foreach (DbfRecord record in SXFile(one).ReadAll())
                    {
                        // An empty status list counts every non-deleted row; otherwise a row
                        // counts when its ZT is one of the listed statuses.
                        if (!record.Deleted && (_statuses.Length == 0 || Array.IndexOf(_statuses, record["ZT"]) >= 0)) count++;
                    }
                }
            }
            return count;
        }

        private ulong countXX(string _groupName)
        {
            ulong count = 0;
            lock (dbfLock)
            {
                foreach (EtyInstGroupInfo one in groups())
                {
                    if (_groupName != null && one.GroupName != _groupName) continue;
                    foreach (DbfRecord record in XXFile(one).ReadAll())
                    {
                        if (!record.Deleted) count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Each getter rereads every table under the lock, so each read is a full scan of all
        /// groups.
        /// </summary>
        public ulong ISTSXNumTotal { get { return countSX(null); } }
        /// <summary>
        /// Here sent covers states 1, 2 and 3, so it includes rows rejected for a wrong prefix that
        /// were never sent.
        /// </summary>
        public ulong ISTSXNumSent { get { return countSX(null, STATUS_SENT, STATUS_OK, STATUS_BAD); } }
        public ulong ISTSXNumOK { get { return countSX(null, STATUS_OK); } }
        public ulong ISTSXNumBad { get { return countSX(null, STATUS_BAD); } }
        public ulong ISTXXNumTotal { get { return countXX(null); } }
        public ulong GetISTSXNumTotal(string _group) { return countSX(_group); }
        public ulong GetISTSXNumSent(string _group) { return countSX(_group, STATUS_SENT, STATUS_OK, STATUS_BAD); }
        public ulong GetISTSXNumOK(string _group) { return countSX(_group, STATUS_OK); }
        public ulong GetISTSXNumBad(string _group) { return countSX(_group, STATUS_BAD); }
        public ulong GetISTXXNumTotal(string _group) { return countXX(_group); }
    }
}
