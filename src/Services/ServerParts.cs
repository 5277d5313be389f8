using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.MACL;
using System.Xml;
using MISAREN.DCOM.Business.XMLMessageHandling;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.ISTUserManagement;

namespace MISAREN.DCOM.Common
{
    /// <summary>
    /// 本机(127.0.0.1)端口上的监听，XML流服务和监控服务共用
    /// </summary>
    public static class LoopbackListener
    {
        /// <summary>
        /// 开始监听，每个连接在监听线程上交给_accepted；TcpListener.Stop结束监听
        /// </summary>
        public static TcpListener Start(int _port, Action<TcpClient> _accepted)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, _port);
            listener.Start();
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    while (true)
                    {
                        _accepted(listener.AcceptTcpClient());
                    }
                }
                catch (SocketException)
                {
                    // 监听已结束
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }
    }
}

namespace MISAREN.DCOM.ISTUserManagement
{
    /// <summary>
    /// 终端的权限和配置
    /// </summary>
    public static class ISTUserCfg
    {
        public static CTLInterface CtlInterface;

        /// <summary>
        /// 终端权限表：终端用户名到密码，来自主站下发的AuthList.dat("用户名=密码"每行一个)
        /// </summary>
        public static Dictionary<string, string> AuthList = new Dictionary<string, string>();

        /// <summary>
        /// 从当天收到的AuthList.dat重新读取终端权限表
        /// </summary>
        public static void UpdateAuthList()
        {
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            string file = Path.Combine(Path.Combine(config.BizFileBaseDir, DateTime.Today.ToString(config.DateTimeFormatShortDate)), FileTaskManager.AUTHLIST_FILE_NAME);
            Dictionary<string, string> list = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    list[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            AuthList = list;
            GlobalBuffer.GetInstance().Logger.PublishMsg(LogLevel.Info, true, "D-COM终端权限更新完成，共" + list.Count + "个终端");
        }

        /// <summary>
        /// 用当天收到的USERCONFIG.ZIP替换终端配置目录的内容
        /// </summary>
        public static void UpdateConfigFile()
        {
            ConfigInfoXML config = ConfigInfoXML.GetInstance();
            string zip = Path.Combine(Path.Combine(config.BizFileBaseDir, DateTime.Today.ToString(config.DateTimeFormatShortDate)), FileTaskManager.USERCONFIG_FILE_NAME);
            if (Directory.Exists(config.UserConfigDir))
            {
                Directory.Delete(config.UserConfigDir, true);
            }
            System.IO.Compression.ZipFile.ExtractToDirectory(zip, config.UserConfigDir);
            GlobalBuffer.GetInstance().Logger.PublishMsg(LogLevel.Info, true, "网关上的终端用户配置文件已更新");
        }

        public const string EKEY_CFG_FILE_NAME = "EKey.cfg";

        /// <summary>
        /// 把是否使用EKey写入终端配置目录，终端从那里读取
        /// </summary>
        public static void UpdateISTEkeyCfg(bool _useEKey)
        {
            string dir = ConfigInfoXML.GetInstance().UserConfigDir;
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, EKEY_CFG_FILE_NAME), "UseEKey=" + _useEKey);
        }
    }
}

namespace MISAREN.DCOM.XMLStreamUI
{
    /// <summary>
    /// XML流服务：本地XML用户经它与ISCP主站交换XML报文。用户连上后第一行为"LOGIN 用户名 密码"，
    /// 网关回答"OK"或"FAIL 原因"(并断开)；之后每行一个XML报文，网关每行回答一个XML报文。
    /// </summary>
    public class XMLStreamServer
    {
        private class Session
        {
            public string User;
            public TcpClient Client;
            public StreamWriter Writer;
        }

        private static XMLStreamServer instance;
        private TcpListener listener;
        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<int, Session> waitingAnswers = new Dictionary<int, Session>();

        /// <summary>
        /// 已登录XML用户的会话计数，按用户名索引
        /// </summary>
        public Dictionary<string, EtyUserSessionData> UserSessDataSet { get; private set; }

        private XMLStreamServer()
        {
            UserSessDataSet = new Dictionary<string, EtyUserSessionData>();
        }

        public static XMLStreamServer GetInstance()
        {
            if (instance == null)
            {
                instance = new XMLStreamServer();
            }
            return instance;
        }

        private static ILog logger
        {
            get { return GlobalBuffer.GetInstance().Logger; }
        }

        public void Start()
        {
            listener = LoopbackListener.Start(ConfigInfoXML.GetInstance().XMLStreamPort, delegate (TcpClient _client)
            {
                Thread serve = new Thread(delegate () { serveClient(_client); });
                serve.IsBackground = true;
                serve.Start();
            });
        }

        public void Quit()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            KickOutAllUser();
        }

        /// <summary>
        /// 断开所有XML用户
        /// </summary>
        public void KickOutAllUser()
        {
            List<Session> all;
            lock (sessions)
            {
                all = new List<Session>(sessions);
            }
            foreach (Session session in all)
            {
                session.Client.Close();
            }
        }

        private static EtyXMLSTRMUIUser findUser(string _name)
        {
            return ConfigInfoXML.GetInstance().Get_XMLSTRMUIUserInfo().Find(delegate (EtyXMLSTRMUIUser user) { return user.UserName == _name; });
        }

        private void serveClient(TcpClient _client)
        {
            Session session = new Session { Client = _client };
            try
            {
                StreamReader reader = new StreamReader(_client.GetStream(), new UTF8Encoding(false));
                session.Writer = new StreamWriter(_client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                string[] login = (reader.ReadLine() ?? "").Split(' ');
                EtyXMLSTRMUIUser user = login.Length == 3 && login[0] == "LOGIN" ? findUser(login[1]) : null;
                if (user == null || user.Password != login[2])
                {
                    session.Writer.WriteLine("FAIL 用户名或密码错误");
                    logger.PublishMsg(LogLevel.Warning, true, "XML流用户登录失败:" + (login.Length > 1 ? login[1] : ""));
                    return;
                }
                session.User = user.UserName;
                lock (sessions)
                {
                    sessions.Add(session);
                    UserSessDataSet[user.UserName] = new EtyUserSessionData();
                }
                session.Writer.WriteLine("OK");
                logger.PublishMsg(LogLevel.Info, true, "XML流用户" + user.UserName + "登录");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    onUserMessage(session, line);
                }
            }
            catch (IOException)
            {
                // 连接断开
            }
            catch (ObjectDisposedException)
            {
                // 连接被关闭
            }
            finally
            {
                _client.Close();
                if (session.User != null)
                {
                    lock (sessions)
                    {
                        sessions.Remove(session);
                        UserSessDataSet.Remove(session.User);
                    }
                    logger.PublishMsg(LogLevel.Info, true, "XML流用户" + session.User + "断开");
                }
            }
        }

        /// <summary>
        /// 用户的一个报文：记入上行记录文件，转发主站；未与主站连接时回答错误，记为失败
        /// </summary>
        private void onUserMessage(Session _session, string _message)
        {
            ManageInstTran inst = ManageInstTran.GetInstance();
            if (ConfigInfoXML.GetInstance().IsLogXMLData)
            {
                logger.PublishMsg(LogLevel.Debug, "XML流数据(" + _session.User + "→ISCP):" + _message);
            }
            // 报文的记录号即发往主站的Id
            int id = inst.XMLSXISF_File.Record(_session.User + "\t" + _message, ManageInstTran.STATUS_NEW);
            bool sent = false;
            if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.Connected)
            {
                lock (waitingAnswers)
                {
                    waitingAnswers[id] = _session;
                }
                // 先计数，应答可能在发送返回前就到了
                inst.XMLSXISF_File.SetState(id, ManageInstTran.STATUS_SENT);
                UserSessDataSet[_session.User].SentToISCPCount++;
                try
                {
                    WanMCommProxy.GetInstance().Send(IscpMessage.Build("XmlMsg", "Id", id, "User", _session.User, "Body", _message));
                    sent = true;
                }
                catch (IOException)
                {
                    UserSessDataSet[_session.User].SentToISCPCount--;
                }
            }
            if (!sent)
            {
                lock (waitingAnswers)
                {
                    waitingAnswers.Remove(id);
                }
                inst.XMLSXISF_File.SetState(id, ManageInstTran.STATUS_BAD);
                _session.Writer.WriteLine(IscpMessage.Build("XmlMsgResult", "Result", "Fail", "Reason", "未与ISCP主站连接"));
            }
        }

        /// <summary>
        /// 主站对XML报文的应答：记入下行记录文件，返回给发出该报文的用户
        /// </summary>
        public void OnXmlMsgResult(XmlElement _result)
        {
            Session session;
            int id = int.Parse(_result.GetAttribute("Id"));
            lock (waitingAnswers)
            {
                if (!waitingAnswers.TryGetValue(id, out session))
                {
                    return;
                }
                waitingAnswers.Remove(id);
            }
            ManageInstTran inst = ManageInstTran.GetInstance();
            string state = _result.GetAttribute("Result") == "OK" ? ManageInstTran.STATUS_OK : ManageInstTran.STATUS_BAD;
            inst.XMLSXISF_File.SetState(id, state);
            string answer = _result.OuterXml;
            inst.XMLXXISF_File.Record(session.User + "\t" + answer, state);
            if (ConfigInfoXML.GetInstance().IsLogXMLData)
            {
                logger.PublishMsg(LogLevel.Debug, "XML流数据(ISCP→" + session.User + "):" + answer);
            }
            try
            {
                UserSessDataSet[session.User].SentToUserCount++;
                session.Writer.WriteLine(answer);
            }
            catch (IOException)
            {
                // 用户已断开
            }
            catch (KeyNotFoundException)
            {
                // 用户已断开
            }
        }
    }
}

namespace MISAREN.DCOM.Monitor
{
    /// <summary>
    /// 监控服务：对每个连接回答一行网关状态(链路和各线程的状态、位置)后关闭
    /// </summary>
    public class MonitorServer
    {
        private static MonitorServer instance;
        private TcpListener listener;

        public static MonitorServer GetInstance()
        {
            if (instance == null)
            {
                instance = new MonitorServer();
            }
            return instance;
        }

        /// <summary>
        /// 网关状态：链路状态，各线程的状态和运行位置
        /// </summary>
        public static string StateLine()
        {
            return "链路:" + GlobalBuffer.GetInstance().CommStatus
                + ",接收线程:" + RecvMsgThread.GetThreadState() + "/" + RecvMsgThread.RunningPosition
                + ",发送指令线程:" + SendInstDataThread.GetThreadState() + "/" + SendInstDataThread.RunningPosition
                + ",发送文件数据线程:" + SendFileDataThread.GetThreadState() + "/" + SendFileDataThread.RunningPosition;
        }

        public void Start()
        {
            listener = LoopbackListener.Start(ConfigInfoXML.GetInstance().MonitorPort, delegate (TcpClient _client)
            {
                using (_client)
                {
                    byte[] line = Encoding.UTF8.GetBytes(StateLine() + "\r\n");
                    _client.GetStream().Write(line, 0, line.Length);
                }
            });
        }

        public void Quit()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
        }
    }
}

namespace MISAREN.DCOM.Remoting
{
    /// <summary>
    /// IST终端通过.NET Remoting调用的服务，由D-COM.Config注册
    /// </summary>
    public class RemotingServer : MarshalByRefObject
    {
        public static CTLInterface CtlInterface;
        public static IWorkerEvt WorkerEvt;

        /// <summary>
        /// 单例服务对象一直有效
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// 终端登录：用户名和密码须在终端权限表中
        /// </summary>
        public bool Login(string _user, string _password, string _machineIP)
        {
            string password;
            if (!ISTUserCfg.AuthList.TryGetValue(_user, out password) || password != _password)
            {
                WorkerEvt.NewMessage(LogLevel.Warning, "终端" + _user + "(机器IP:" + _machineIP + ")登录被拒绝");
                return false;
            }
            EtyISTUserInfo info = new EtyISTUserInfo { MachineIP = _machineIP, LastOnline = DateTime.Now };
            info.UserBaseInfo.name = _user;
            lock (GlobalBuffer.GetInstance().ISTUserLogin)
            {
                GlobalBuffer.GetInstance().ISTUserLogin[_user] = info;
            }
            WorkerEvt.NewMessage(LogLevel.Info, "终端" + _user + "(机器IP:" + _machineIP + ")登录");
            return true;
        }

        /// <summary>
        /// 终端心跳，已不在线时返回false
        /// </summary>
        public bool Heartbeat(string _user)
        {
            EtyISTUserInfo info;
            lock (GlobalBuffer.GetInstance().ISTUserLogin)
            {
                if (!GlobalBuffer.GetInstance().ISTUserLogin.TryGetValue(_user, out info))
                {
                    return false;
                }
                info.LastOnline = DateTime.Now;
            }
            return true;
        }

        public void Logout(string _user)
        {
            lock (GlobalBuffer.GetInstance().ISTUserLogin)
            {
                GlobalBuffer.GetInstance().ISTUserLogin.Remove(_user);
            }
            WorkerEvt.NewMessage(LogLevel.Info, "终端" + _user + "退出");
        }

        public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            return CtlInterface.GetBizFileList(_date, out _fileInfo);
        }

        public RSERV_ERR_TYPE DownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID)
        {
            return CtlInterface.DownloadOutdatedFile(_date, _fileFullName, _fileID);
        }

        public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            return CtlInterface.SnapshotFileStatusInfo(out _fileStatusInfos);
        }

        public int GetFileTransPercent(int _fileID)
        {
            return CtlInterface.GetFileTransPercent(_fileID);
        }

        public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
        {
            return CtlInterface.DownloadManualDnldTypeFile(_fileID);
        }

        public string GetLSNum(DCOM_DB_TYPE _dbType)
        {
            return CtlInterface.GetLSNum(_dbType);
        }

        /// <summary>
        /// 终端的一行日志上传到主站
        /// </summary>
        public void UploadLogToISCP(string _user, string _text)
        {
            CtlInterface.UploadLogToISCP("{0}:{1}", _user, _text);
        }
    }
}
