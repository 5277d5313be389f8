/*
 * Holds process-wide runtime state read and changed by the gateway's modules: communication
 * status, the gateway's own XML user status, connected terminals, the local operator, the main
 * window's logger and a set of last-run timestamps. GetInstance creates one instance on first call
 * and returns it afterwards. Most state has private setters and changes only through the matching
 * Change methods, while HasRequireLogin and Logger can be assigned directly. ISCPMsgFormatList
 * supplies the format for ISCP call failure messages.
 */
using System;
using System.Collections.Generic;
using MISAREN.Log;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.Common
{
    /// <summary>
    /// 本地登录用户
    /// </summary>
    public class LocalUserInfo
    {
        public string UserName = "";
        public string PassWord = "";
    }

    /// <summary>
    /// 全局共享的运行状态
    /// </summary>
    public class GlobalBuffer
    {
        private static GlobalBuffer instance;

        /// <summary>
        /// Runs once, on the first GetInstance call. The session starts marked closed, with an
        /// empty terminal dictionary and a blank local operator. Logger is assigned here from
        /// objectFactory.
        /// </summary>
        private GlobalBuffer()
        {
            CommStatus = COMMSTATUS.COMMUNICATION_STATUS_RD_SESSION_CLOSED;
            ISTUserLogin = new Dictionary<string, EtyISTUserInfo>();
            LocalLoginUserInfo = new LocalUserInfo();
            Logger = objectFactory.GetInstance().CreateLoggerObject();
        }

        public static GlobalBuffer GetInstance()
        {
            if (instance == null)
            {
                instance = new GlobalBuffer();
            }
            return instance;
        }

        /// <summary>
        /// 用户已要求登录ISCP主站(登录中或已登录)
        /// </summary>
        public bool HasRequireLogin { get; set; }
        /// <summary>
        /// Read-only outside this class, so all status changes pass through ChangeCommStatus.
        /// </summary>
        public COMMSTATUS CommStatus { get; private set; }
        /// <summary>
        /// 系统定义的XML用户(网关自身)是否与主站连通
        /// </summary>
        public bool SysDefXMLUserLoginStatus { get; private set; }
        /// <summary>
        /// Each LastTime value stays DateTime.MinValue until its Change method is first called, so
        /// an elapsed-time test against it reports a very large interval until then.
        /// </summary>
        public DateTime LastTimeInst { get; private set; }
        public DateTime LastTimeFileTask { get; private set; }
        public DateTime LastTimeFileData { get; private set; }
        public DateTime LastTimeReconnect { get; private set; }
        public DateTime LastTimeMarketInfo { get; private set; }
        public DateTime LastTimeGC { get; private set; }
        /// <summary>
        /// 已接入的终端，按终端用户名索引
        /// </summary>
        public Dictionary<string, EtyISTUserInfo> ISTUserLogin { get; private set; }
        public LocalUserInfo LocalLoginUserInfo { get; private set; }
        /// <summary>
        /// 主窗体的日志对象，经它输出的信息显示在主窗体上
        /// </summary>
        public ILog Logger { get; set; }

        /// <summary>
        /// These one-line setters do no validation and raise no notification; readers see the new
        /// value only on their next read.
        /// </summary>
        public void ChangeCommStatus(COMMSTATUS _status) { CommStatus = _status; }
        public void ChangeSysDefXMLUserLoginStatus(bool _status) { SysDefXMLUserLoginStatus = _status; }
        public void ChangeLastTimeInst(DateTime _time) { LastTimeInst = _time; }
        public void ChangeLastTimeFileTask(DateTime _time) { LastTimeFileTask = _time; }
        public void ChangeLastTimeFileData(DateTime _time) { LastTimeFileData = _time; }
        public void ChangeLastTimeReconnect(DateTime _time) { LastTimeReconnect = _time; }
        public void ChangeLastTimeMarketInfo(DateTime _time) { LastTimeMarketInfo = _time; }
        public void ChangeLastTimeGC(DateTime _time) { LastTimeGC = _time; }
    }

    /// <summary>
    /// 与ISCP主站交互时的提示信息格式，{0}为调用名，{1}为原因
    /// </summary>
    public static class ISCPMsgFormatList
    {
        /// <summary>
        /// Both arguments are ignored: every language and message type gets the same format string,
        /// ready for string.Format with a call name and a reason.
        /// </summary>
        public static string GetMsgFormat(string _language, MSGTYPE _type)
        {
            return "调用{0}失败，原因:{1}";
        }
    }
}
