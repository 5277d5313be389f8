using System;
using System.Collections.Generic;
using System.IO;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.InstTran
{
    /// <summary>
    /// XML流接口的报文(上行)或应答(下行)记录文件：每条记录一行；RecNum为文件中的记录数，
    /// 其余为本次运行的计数
    /// </summary>
    public class ISFFile
    {
        private string path;
        public ulong RecNum;
        public long SentRecNum;
        public ulong OKRecNum;
        public ulong BadRecNum;

        /// <summary>
        /// 打开(没有时建立)记录文件，记录数从文件读取
        /// </summary>
        public void Open(string _path)
        {
            path = _path;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "");
            }
            RecNum = (ulong)File.ReadAllLines(path).Length;
        }

        public void Record(string _line)
        {
            lock (this)
            {
                File.AppendAllText(path, _line.Replace("\n", " ") + "\n");
                RecNum++;
            }
        }
    }

    /// <summary>
    /// 资金划拨指令的管理：各分组的上行、下行DBF库，XML流接口的记录文件和统计
    /// </summary>
    public class ManageInstTran
    {
        private static ManageInstTran instance;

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

        public void InitialDBFDatabase()
        {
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

        public void AutoBackupDBF()
        {
        }

        public void CheckOtherDateHBOfXXDBF()
        {
        }

        public string GetAvailableLSNum(DCOM_DB_TYPE _dbType)
        {
            return "";
        }

        public ulong ISTSXNumTotal { get { return 0; } }
        public ulong ISTSXNumSent { get { return 0; } }
        public ulong ISTSXNumOK { get { return 0; } }
        public ulong ISTSXNumBad { get { return 0; } }
        public ulong ISTXXNumTotal { get { return 0; } }
        public ulong GetISTSXNumTotal(string _group) { return 0; }
        public ulong GetISTSXNumSent(string _group) { return 0; }
        public ulong GetISTSXNumOK(string _group) { return 0; }
        public ulong GetISTSXNumBad(string _group) { return 0; }
        public ulong GetISTXXNumTotal(string _group) { return 0; }
    }
}

namespace MISAREN.DCOM.DBFile
{
}
