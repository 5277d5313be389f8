// Example IST terminal, a stand-in for the terminals of the gateway's maker: it logs in to the
// gateway's remoting server, calls each terminal method once and prints the answers, beats every
// 10 seconds for the given number of beats, then logs out.
//   ISTClient <port> <user> <password> [beats]
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;

namespace ISTClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            RemotingServer server = (RemotingServer)Activator.GetObject(typeof(RemotingServer), "tcp://127.0.0.1:" + args[0] + "/RemotingServer.rem");
            string user = args[1];
            if (!server.Login(user, args[2], "127.0.0.1"))
            {
                Console.WriteLine("LOGIN REFUSED");
                return 1;
            }
            Console.WriteLine("LOGIN OK");
            Dictionary<string, ISCPFileInfo> files;
            Console.WriteLine("GetBizFileList: " + server.GetBizFileList(DateTime.Today, out files) + " " + string.Join(",", files.Keys));
            Dictionary<int, ISCPFileInfo> status;
            Console.WriteLine("SnapshotFileStatusInfo: " + server.SnapshotFileStatusInfo(out status) + " " + status.Count + " tasks");
            foreach (ISCPFileInfo info in status.Values)
            {
                Console.WriteLine("  " + info.FileId + " " + info.FileName + " " + info.Status + " " + server.GetFileTransPercent(info.FileId) + "%");
            }
            Console.WriteLine("DownloadManualDnldTypeFile(1): " + server.DownloadManualDnldTypeFile(1));
            Console.WriteLine("DownloadOutdatedFile: " + server.DownloadOutdatedFile(DateTime.Today.AddDays(-1), "OLD.DAT", -1));
            Console.WriteLine("GetLSNum: " + server.GetLSNum(DCOM_DB_TYPE.DCOM_DB_IST));
            server.UploadLogToISCP(user, "终端日志测试");
            Console.WriteLine("UploadLogToISCP: done");
            int beats = args.Length > 3 ? int.Parse(args[3]) : 0;
            for (int i = 0; i < beats; i++)
            {
                Thread.Sleep(10000);
                Console.WriteLine("Heartbeat: " + server.Heartbeat(user));
            }
            server.Logout(user);
            Console.WriteLine("LOGOUT");
            return 0;
        }
    }
}
