/*
 * Plain data types shared by the file-transfer and serial-number code: status and result enums,
 * configuration records and serializable structures. The only logic is EtyLSNumPrefix. It maps the
 * 36 LS_VALUE_TYPE members to and from their one-character suffix by string handling on the member
 * names, so renaming a member changes the character it stands for.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 与ISCP主站的通信状态
    /// </summary>
    public enum COMMSTATUS
    {
        COMMUNICATION_STATUS_RD_SESSION_CLOSED,
        /// <summary>
        /// FileTaskManager sends to the main station and starts downloads only in this state.
        /// </summary>
        Connected
    }

    /// <summary>
    /// Remoting服务(终端调用)的返回值
    /// </summary>
    public enum RSERV_ERR_TYPE
    {
        REMOTING_SERVER_ERR_OK,
        REMOTING_SERVER_ERR_UNKNOWN,
        REMOTING_SERVER_ERR_FILE_TASK
    }

    /// <summary>
    /// 取流水号的数据库类型
    /// </summary>
    public enum DCOM_DB_TYPE
    {
        DCOM_DB_IST
    }

    /// <summary>
    /// 业务请求的来源标识
    /// </summary>
    public enum DCOMSystemBizFlag
    {
        QUERYID_DCOM
    }

    public enum MSGTYPE
    {
        MSGTYPE_ERROR
    }

    /// <summary>
    /// 流水号首位可取的字符
    /// </summary>
    public enum LS_VALUE_TYPE
    {
        LS_0, LS_1, LS_2, LS_3, LS_4, LS_5, LS_6, LS_7, LS_8, LS_9,
        LS_A, LS_B, LS_C, LS_D, LS_E, LS_F, LS_G, LS_H, LS_I, LS_J, LS_K, LS_L, LS_M,
        LS_N, LS_O, LS_P, LS_Q, LS_R, LS_S, LS_T, LS_U, LS_V, LS_W, LS_X, LS_Y, LS_Z
    }

    public static class EtyLSNumPrefix
    {
        public static string ConvertLSValueToString(LS_VALUE_TYPE _value)
        {
            // Drops the three-character LS_ prefix, so LS_A gives "A" and LS_7 gives "7".
            return _value.ToString().Substring(3);
        }

        public static LS_VALUE_TYPE ConvertStringToLSValue(string _value)
        {
            // The reverse mapping. Enum.Parse is case-sensitive here and throws ArgumentException
            // for a string that names no member, such as "a".
            return (LS_VALUE_TYPE)Enum.Parse(typeof(LS_VALUE_TYPE), "LS_" + _value);
        }

        /// <summary>
        /// 取未被其他分组占用的流水号首位
        /// </summary>
        public static List<string> GetNonSelectedLSValue(List<LS_VALUE_TYPE> _selected)
        {
            // Walks the members in declaration order, digits before letters. With LS_0 and LS_A
            // selected it returns the other 34 characters, starting with "1".
            List<string> result = new List<string>();
            foreach (LS_VALUE_TYPE value in Enum.GetValues(typeof(LS_VALUE_TYPE)))
            {
                if (!_selected.Contains(value))
                {
                    result.Add(ConvertLSValueToString(value));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 资金划拨指令分组
    /// </summary>
    public class EtyInstGroupInfo
    {
        public string GroupName;
        public string GroupPath;
        public string Description;
        public string DBF;
        /// <summary>
        /// The serial-number first character for this group, one of the 36 LS_VALUE_TYPE members.
        /// </summary>
        public LS_VALUE_TYPE LSPrefix;
        public bool IsCheckInst;
    }

    [Serializable]
    public class ISTUserBaseInfo
    {
        public string name;
    }

    /// <summary>
    /// 接入网关的IST终端
    /// </summary>
    [Serializable]
    public class EtyISTUserInfo
    {
        public ISTUserBaseInfo UserBaseInfo = new ISTUserBaseInfo();
        public string MachineIP;
        public DateTime LastOnline;
    }

    /// <summary>
    /// 交给终端的文件信息
    /// </summary>
    [Serializable]
    public class ISCPFileInfo
    {
        public int FileId;
        public string FileName;
        public string FilePath;
        public long FileLength;
        public DateTime FileTime;
        /// <summary>
        /// FileTaskManager fills this with a FileTaskStatus name and fills Percent with a value
        /// from 0 to 100.
        /// </summary>
        public string Status;
        public int Percent;
    }

    /// <summary>
    /// 一种文件类型的配置
    /// </summary>
    public class FileTypeItem
    {
        public string Code;
        public string Title;
        public bool IsAnnounce;
        public bool IsAutoDownload;
    }

    /// <summary>
    /// 文件类型配置，按类型代码索引
    /// </summary>
    public class TypeInfo
    {
        /// <summary>
        /// FileTaskManager.OnFileNotice looks up a notice's Type attribute here. A code that is not
        /// present is treated as an auto-download data file titled by the code.
        /// </summary>
        public Dictionary<string, FileTypeItem> Types = new Dictionary<string, FileTypeItem>();
    }

    /// <summary>
    /// 一个XML流用户的会话计数
    /// </summary>
    public class EtyUserSessionData
    {
        public ulong SentToISCPCount;
        public ulong SentToUserCount;
    }
}

namespace MISAREN.DCOM.Entity.XMLStreamUI
{
    /// <summary>
    /// XML流接口用户
    /// </summary>
    public class EtyXMLSTRMUIUser
    {
        public string UserName;
        public string Description;
        public string Password;
    }
}
