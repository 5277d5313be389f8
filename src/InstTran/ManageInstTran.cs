using System;
using System.Collections.Generic;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.InstTran
{
    /// <summary>
    /// XML流接口的指令(上行)或应答(下行)记录文件的计数
    /// </summary>
    public class ISFFile
    {
        public ulong RecNum;
        public long SentRecNum;
        public ulong OKRecNum;
        public ulong BadRecNum;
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

        public void InitialISFDatabase()
        {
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
