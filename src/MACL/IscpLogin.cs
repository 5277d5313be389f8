/*
 * Logs in to and out of the master station and tracks the link state. Login tries each known
 * address in turn, sends the credentials and waits for the reply. On success it stores the user,
 * loads service times, updates the UI and starts the receive, instruction and file-data threads.
 * Every login failure goes through one path that closes the connection and restores the login
 * button. The controller, UI and main window properties of the singleton must be set before these
 * methods run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using MISAREN.Log;
using MISAREN.DCOM.Business.XMLMessageHandling;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.XMLStreamUI;

namespace MISAREN.DCOM.MACL
{
    /// <summary>
    /// 登录和退出ISCP主站
    /// </summary>
    public class IscpLogin
    {
        private static IscpLogin instance;
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();

        public CTLInterface CtlInterface { get; set; }
        public UIInterface UiInterface { get; set; }
        public Form MainWindow { get; set; }

        private ILog logger
        {
            get { return GlobalBuffer.GetInstance().Logger; }
        }

        public static IscpLogin GetInstance()
        {
            if (instance == null)
            {
                instance = new IscpLogin();
            }
            return instance;
        }

        /// <summary>
        /// 先连当前地址，不通再依次连其他地址
        /// </summary>
        private List<string> addressesToTry()
        {
            // The current address comes first, then configured ones not already listed: a current
            // address B with configured A, B, C gives B, A, C.
            List<string> addresses = new List<string>();
            addresses.Add(config.CurrentIPAddress);
            foreach (string ip in config.Get_ServerIPAddressConfigValue())
            {
                if (!addresses.Contains(ip))
                {
                    addresses.Add(ip);
                }
            }
            return addresses;
        }

        /// <summary>
        /// 登录失败：关闭连接，恢复登录按钮
        /// </summary>
        private bool loginFailed(string _reason)
        {
            // Clearing this flag stops the receive thread from reporting a broken link when the
            // connection closes after a failed login.
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            logger.PublishMsg(LogLevel.Error, true, "登录ISCP主站失败，原因:" + _reason);
            WanMCommProxy.GetInstance().Close();
            SetCommStatus(COMMSTATUS.COMMUNICATION_STATUS_RD_SESSION_CLOSED, false);
            UiInterface.ChangeCommunicationButtonStatus(true, false);
            // Always false, so callers can return its result directly.
            return false;
        }

        public bool DoLogin(string _userName, string _passWord, string _thumbprint)
        {
            WanMCommProxy proxy = WanMCommProxy.GetInstance();
            string connectError = "没有可用的ISCP主站地址";
            bool connected = false;
            foreach (string ip in addressesToTry())
            {
                try
                {
                    logger.PublishMsg(LogLevel.Info, true, "连接ISCP主站" + ip + ":" + config.ServerPort + " ...");
                    proxy.Connect(ip, (ushort)config.ServerPort, _thumbprint);
                    // Remembering the address that worked puts it first on the next login.
                    config.CurrentIPAddress = ip;
                    connected = true;
                    break;
                }
                catch (Exception ex)
                {
                    // Only the last failure's message is kept for the final error.
                    connectError = ex.Message;
                    logger.PublishMsg(LogLevel.Warning, true, "连接ISCP主站" + ip + "失败，原因:" + ex.Message);
                }
            }
            if (!connected)
            {
                return loginFailed(connectError);
            }

            string certificate = "";
            if (config.UseEKey)
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = WanMCommProxy.LoadEKeyCertificate(_thumbprint);
                if (cert == null)
                {
                    return loginFailed("找不到EKey证书" + _thumbprint);
                }
                // Without an EKey, the certificate field is sent as an empty string.
                certificate = Convert.ToBase64String(cert.RawData);
            }
            string reply;
            try
            {
                logger.PublishMsg(LogLevel.Info, true, "发送登录请求，用户:" + _userName);
                proxy.Send(IscpMessage.Build("Login", "User", _userName, "Password", _passWord, "Certificate", certificate));
                // The reply is read here, synchronously, because the receive thread starts only at
                // the end of a successful login and would otherwise take it.
                reply = proxy.Receive();
            }
            catch (Exception ex)
            {
                return loginFailed(ex.Message);
            }
            if (reply == null)
            {
                // A null reply is treated as the station closing the connection.
                return loginFailed("ISCP主站关闭了连接");
            }
            XmlElement result = IscpMessage.Parse(reply);
            // Both the element name and Result must match; a missing Reason gives an empty failure
            // reason.
            if (result.Name != "LoginResult" || result.GetAttribute("Result") != "OK")
            {
                return loginFailed(result.GetAttribute("Reason"));
            }

            config.UserName = _userName;
            config.DisplayUserName = _userName;
            MarketServiceTimeCfg.Load(result);
            SetCommStatus(COMMSTATUS.Connected, true);
            logger.PublishMsg(LogLevel.Info, true, "登录ISCP主站成功");
            CtlInterface.OnLinkOK();
            CtlInterface.ServiceTimeUpdate();
            UiInterface.ChangeCommunicationButtonStatus(false, true);
            GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(true);
            // The threads start last, after the state and UI updates above.
            RecvMsgThread.StartThread();
            SendInstDataThread.StartThread();
            SendFileDataThread.StartThread();
            return true;
        }

        /// <summary>
        /// 通知主站退出并关闭连接
        /// </summary>
        public void DoLogOff()
        {
            WanMCommProxy proxy = WanMCommProxy.GetInstance();
            // Logoff is sent only on a live connection; a send failure is logged, and the
            // connection is closed anyway.
            if (proxy.Connected)
            {
                try
                {
                    proxy.Send(IscpMessage.Build("Logoff", "User", config.UserName));
                    logger.PublishMsg(LogLevel.Info, true, "已退出ISCP主站");
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.Warning, true, "发送退出请求失败，原因:" + ex.Message);
                }
            }
            proxy.Close();
            SetCommStatus(COMMSTATUS.COMMUNICATION_STATUS_RD_SESSION_CLOSED, false);
        }

        public void SetCommStatus(COMMSTATUS _status, bool _linkOK)
        {
            GlobalBuffer.GetInstance().ChangeCommStatus(_status);
            // UiInterface may be null here, so the icon update is skipped when no UI is attached.
            if (UiInterface != null)
            {
                UiInterface.ChangeCommunicationStateIcon(_linkOK);
            }
        }

        /// <summary>
        /// 连接意外断开：停止发送线程，恢复登录按钮
        /// </summary>
        public void OnLinkBroken()
        {
            GlobalBuffer.GetInstance().HasRequireLogin = false;
            // Only the instruction sender is stopped here; the receive thread stops itself when
            // Receive returns null.
            SendInstDataThread.StopThread();
            logger.PublishMsg(LogLevel.Error, true, "与ISCP主站的连接断开，请重新登录");
            UiInterface.ChangeCommunicationButtonStatus(true, false);
        }

        /// <summary>
        /// 把日志上传到主站
        /// </summary>
        public void SendLogMsgToISCP(string _format, params object[] _list)
        {
            // Exceptions from Send are not caught here and reach the caller.
            WanMCommProxy.GetInstance().Send(IscpMessage.Build("Log", "User", config.UserName, "Text", string.Format(_format, _list)));
        }

        /// <summary>
        /// 清零各XML用户的会话计数
        /// </summary>
        public void ResetXMLMsgOfUserCount()
        {
            foreach (EtyUserSessionData data in XMLStreamServer.GetInstance().UserSessDataSet.Values)
            {
                data.SentToISCPCount = 0;
                data.SentToUserCount = 0;
            }
        }

        /// <summary>
        /// 从各上行库读取已用的最大流水号，以后的流水号接着它分配
        /// </summary>
        public void GetMaxLSNum()
        {
            // Since ReadMaxLSNum only raises the counter, calling this again cannot make later
            // numbers repeat ones already issued.
            MISAREN.DCOM.InstTran.ManageInstTran.GetInstance().ReadMaxLSNum();
        }
    }
}
