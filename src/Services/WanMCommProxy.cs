using System;
using System.Security.Cryptography.X509Certificates;
using MISAREN.Log;
using misaren.WanM.DotNetWanM;

namespace MISAREN.DCOM.WanM
{
    /// <summary>
    /// 与ISCP主站的通信代理，持有一个连接
    /// </summary>
    public class WanMCommProxy
    {
        private static WanMCommProxy instance;
        /// <summary>
        /// EKey登录时载入的证书
        /// </summary>
        private static X509Certificate2 eKeyCertificate;
        private Connection connection;

        public delegate void ConnectionCloseDgt(Connection _connection, ErrorCode _errCode, string _errInfo);
        public delegate void BeforeConnectionDgt(string _ip, ushort _port, string _thumbprint);
        public event ConnectionCloseDgt ConnectionCloseEvent;
        public event BeforeConnectionDgt BeforeConnectionEvent;

        public ILog Logger { get; set; }

        public static WanMCommProxy GetInstance()
        {
            if (instance == null)
            {
                instance = new WanMCommProxy();
            }
            return instance;
        }

        public void Init()
        {
            connection = null;
        }

        public void Uninit()
        {
            Close();
        }

        /// <summary>
        /// 忘记为EKey登录载入的证书，下次登录重新载入
        /// </summary>
        public static void ResetEKeyBuffer()
        {
            eKeyCertificate = null;
        }

        /// <summary>
        /// 从当前用户的证书库载入指纹对应的证书
        /// </summary>
        public static X509Certificate2 LoadEKeyCertificate(string _thumbprint)
        {
            if (eKeyCertificate == null || eKeyCertificate.Thumbprint != _thumbprint)
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, _thumbprint, false);
                store.Close();
                eKeyCertificate = found.Count > 0 ? found[0] : null;
            }
            return eKeyCertificate;
        }

        public bool Connected
        {
            get { return connection != null && connection.IsOpen; }
        }

        public void Connect(string _ip, ushort _port, string _thumbprint)
        {
            BeforeConnectionDgt before = BeforeConnectionEvent;
            if (before != null)
            {
                before(_ip, _port, _thumbprint);
            }
            Connection newConnection = Connection.Connect(_ip, _port, 5000);
            newConnection.Closed += connection_Closed;
            connection = newConnection;
        }

        private void connection_Closed(Connection _connection, ErrorCode _errCode, string _errInfo)
        {
            if (Logger != null)
            {
                Logger.PublishMsg(LogLevel.Info, "与ISCP主站的连接关闭:" + _errInfo);
            }
            ConnectionCloseDgt handler = ConnectionCloseEvent;
            if (handler != null)
            {
                handler(_connection, _errCode, _errInfo);
            }
        }

        public void Send(string _message)
        {
            Connection current = connection;
            if (current == null)
            {
                throw new InvalidOperationException("尚未连接ISCP主站");
            }
            current.Send(_message);
        }

        /// <summary>
        /// 等待下一个报文，连接关闭时返回null
        /// </summary>
        public string Receive()
        {
            Connection current = connection;
            return current == null ? null : current.Receive();
        }

        public void Close()
        {
            Connection current = connection;
            if (current != null)
            {
                current.Close();
            }
        }
    }
}
