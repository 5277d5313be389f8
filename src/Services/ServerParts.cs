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

        public static void UpdateConfigFile()
        {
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
    /// XML流服务：本地XML用户经它与ISCP主站交换XML报文
    /// </summary>
    public class XMLStreamServer
    {
        private static XMLStreamServer instance;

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

        public void Start()
        {
        }

        public void Quit()
        {
        }

        public void KickOutAllUser()
        {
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
            TcpListener current = new TcpListener(IPAddress.Loopback, ConfigInfoXML.GetInstance().MonitorPort);
            current.Start();
            listener = current;
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = current.AcceptTcpClient())
                        {
                            byte[] line = Encoding.UTF8.GetBytes(StateLine() + "\r\n");
                            client.GetStream().Write(line, 0, line.Length);
                        }
                    }
                }
                catch (SocketException)
                {
                    // Quit停止了监听
                }
            });
            thread.IsBackground = true;
            thread.Start();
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
    }
}
