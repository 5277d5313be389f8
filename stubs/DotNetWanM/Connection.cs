// Stand-in for the misaren.WanM.DotNetWanM transport library of another maker, which cannot be
// had here. A Connection carries one message a frame over TCP: a 4-byte big-endian length, then
// that many bytes of UTF-8 text. When it closes, from either side, the close callback gets an
// ErrorCode and a reason.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace misaren.WanM.DotNetWanM
{
    public enum ErrorCode
    {
        OK,
        ConnectFailed,
        ClosedByPeer,
        ClosedByLocal,
        IOError
    }

    public class Connection
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();
        private int closed;

        /// <summary>Raised once when the connection ends, from either side.</summary>
        public event Action<Connection, ErrorCode, string> Closed;

        public Connection(TcpClient _client)
        {
            client = _client;
            stream = client.GetStream();
        }

        public static Connection Connect(string _ip, ushort _port, int _timeoutMilliseconds)
        {
            TcpClient tcp = new TcpClient();
            IAsyncResult ar = tcp.BeginConnect(_ip, _port, null, null);
            if (!ar.AsyncWaitHandle.WaitOne(_timeoutMilliseconds))
            {
                tcp.Close();
                throw new TimeoutException("连接" + _ip + ":" + _port + "超时");
            }
            tcp.EndConnect(ar);
            return new Connection(tcp);
        }

        public bool IsOpen
        {
            get { return closed == 0; }
        }

        public void Send(string _message)
        {
            byte[] body = Encoding.UTF8.GetBytes(_message);
            byte[] head = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(body.Length));
            try
            {
                lock (sendLock)
                {
                    stream.Write(head, 0, 4);
                    stream.Write(body, 0, body.Length);
                }
            }
            catch (Exception ex)
            {
                Close(ErrorCode.IOError, ex.Message);
                throw new IOException("发送失败:" + ex.Message, ex);
            }
        }

        /// <summary>Blocks for the next message; null when the connection has closed.</summary>
        public string Receive()
        {
            try
            {
                byte[] head = ReadExactly(4);
                if (head == null)
                {
                    Close(ErrorCode.ClosedByPeer, "对方关闭了连接");
                    return null;
                }
                int length = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 0));
                byte[] body = ReadExactly(length);
                if (body == null)
                {
                    Close(ErrorCode.ClosedByPeer, "对方关闭了连接");
                    return null;
                }
                return Encoding.UTF8.GetString(body);
            }
            catch (Exception ex)
            {
                Close(closed != 0 ? ErrorCode.ClosedByLocal : ErrorCode.IOError, ex.Message);
                return null;
            }
        }

        private byte[] ReadExactly(int _count)
        {
            byte[] buffer = new byte[_count];
            int read = 0;
            while (read < _count)
            {
                int n = stream.Read(buffer, read, _count - read);
                if (n <= 0) return null;
                read += n;
            }
            return buffer;
        }

        public void Close()
        {
            Close(ErrorCode.ClosedByLocal, "本地关闭连接");
        }

        private void Close(ErrorCode _code, string _reason)
        {
            if (Interlocked.Exchange(ref closed, 1) != 0) return;
            client.Close();
            Action<Connection, ErrorCode, string> handler = Closed;
            if (handler != null) handler(this, _code, _reason);
        }
    }
}
