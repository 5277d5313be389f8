// Stand-in for the central ISCP server, which cannot be had here. A console program that answers
// the gateway's messages from its own data (see the README's "ISCP stand-in" section):
//   ISCPServer <port> <users file> <files folder> <upload folder> [--times IST=93000-150000,...] [--update <name>]
// The users file holds "user=password" lines; the files folder holds the files to hand out, and
// types.txt beside them ("name=TYPE" lines; other files are DATA); older files lie in <date>/ subfolders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using misaren.WanM.DotNetWanM;

namespace ISCPServer
{
    internal class Session
    {
        public Connection Connection;
        public string User;
        public readonly Dictionary<int, string> Files = new Dictionary<int, string>();
        public readonly Dictionary<int, FileStream> Uploads = new Dictionary<int, FileStream>();
        public readonly Dictionary<int, string> UploadNames = new Dictionary<int, string>();
    }

    public static class Program
    {
        private static Dictionary<string, string> users;
        private static string filesDir;
        private static string uploadDir;
        private static string times = "IST=93000-150000";
        private static string update;
        private static int nextFileId = 1;

        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ISCPServer <port> <users file> <files folder> <upload folder> [--times IST=93000-150000,...] [--update <name>]");
                return 2;
            }
            users = readPairs(args[1]);
            filesDir = args[2];
            uploadDir = args[3];
            Directory.CreateDirectory(uploadDir);
            for (int i = 4; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--times") times = args[i + 1];
                if (args[i] == "--update") update = args[i + 1];
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("LISTENING " + args[0]);
            while (true)
            {
                Connection connection = new Connection(listener.AcceptTcpClient());
                Thread thread = new Thread(delegate () { serve(new Session { Connection = connection }); });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private static Dictionary<string, string> readPairs(string _file)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            if (!File.Exists(_file)) return pairs;
            foreach (string line in File.ReadAllLines(_file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) pairs[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return pairs;
        }

        private static string build(string _name, params object[] _fields)
        {
            XmlElement element = new XmlDocument().CreateElement(_name);
            for (int i = 0; i + 1 < _fields.Length; i += 2) element.SetAttribute(_fields[i].ToString(), Convert.ToString(_fields[i + 1], CultureInfo.InvariantCulture));
            return element.OuterXml;
        }

        private static void send(Session _session, string _message)
        {
            Console.WriteLine("SENT " + (_message.Length > 200 ? _message.Substring(0, 200) + "..." : _message));
            _session.Connection.Send(_message);
        }

        private static void serve(Session _session)
        {
            string message;
            while ((message = _session.Connection.Receive()) != null)
            {
                XmlElement request;
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(message);
                    request = doc.DocumentElement;
                }
                catch (XmlException)
                {
                    Console.WriteLine("BAD " + message);
                    continue;
                }
                Console.WriteLine("RECV " + request.Name + (request.Name == "Login" ? " " + request.GetAttribute("User") : ""));
                try
                {
                    handle(_session, request);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR " + ex.Message);
                }
            }
            Console.WriteLine("CLOSED " + _session.User);
        }

        private static void handle(Session _session, XmlElement _request)
        {
            switch (_request.Name)
            {
                case "Login":
                    login(_session, _request);
                    break;
                case "Logoff":
                    Console.WriteLine("LOGOFF " + _session.User);
                    _session.Connection.Close();
                    break;
                case "Log":
                    Console.WriteLine("LOG " + _session.User + ": " + _request.GetAttribute("Text"));
                    break;
                case "FileDataReq":
                    fileData(_session, _request);
                    break;
                case "FileStop":
                    Console.WriteLine("FILESTOP " + _request.GetAttribute("FileId"));
                    break;
                case "FileReq":
                    fileReq(_session, _request);
                    break;
                case "XmlMsg":
                    xmlMsg(_session, _request);
                    break;
                case "Inst":
                    inst(_session, _request);
                    break;
                case "UploadBegin":
                    int id = int.Parse(_request.GetAttribute("FileId"));
                    _session.UploadNames[id] = Path.GetFileName(_request.GetAttribute("Name"));
                    _session.Uploads[id] = new FileStream(Path.Combine(uploadDir, _session.UploadNames[id] + ".part"), FileMode.Create);
                    break;
                case "UploadData":
                    FileStream part = _session.Uploads[int.Parse(_request.GetAttribute("FileId"))];
                    byte[] data = Convert.FromBase64String(_request.GetAttribute("Data"));
                    part.Position = long.Parse(_request.GetAttribute("Offset"));
                    part.Write(data, 0, data.Length);
                    break;
                case "UploadEnd":
                    uploadEnd(_session, int.Parse(_request.GetAttribute("FileId")));
                    break;
                default:
                    Console.WriteLine("UNKNOWN " + _request.Name);
                    break;
            }
        }

        private static void login(Session _session, XmlElement _request)
        {
            string user = _request.GetAttribute("User");
            string password;
            if (!users.TryGetValue(user, out password) || password != _request.GetAttribute("Password"))
            {
                send(_session, build("LoginResult", "Result", "Fail", "Reason", "用户名或密码错误"));
                return;
            }
            _session.User = user;
            XmlDocument doc = new XmlDocument();
            XmlElement result = doc.CreateElement("LoginResult");
            result.SetAttribute("Result", "OK");
            foreach (string market in times.Split(','))
            {
                string[] parts = market.Split('=', '-');
                XmlElement time = doc.CreateElement("ServiceTime");
                time.SetAttribute("Market", parts[0]);
                time.SetAttribute("Open", parts[1]);
                time.SetAttribute("Close", parts[2]);
                result.AppendChild(time);
            }
            send(_session, result.OuterXml);
            if (update != null)
            {
                send(_session, build("SystemUpdate", "Main", "DCOM.exe", "Update", update));
            }
            foreach (string file in Directory.GetFiles(filesDir))
            {
                if (Path.GetFileName(file) != "types.txt") notice(_session, file, DateTime.Today);
            }
        }

        /// <summary>
        /// Answers an instruction from itself: its text must be "key=value" pairs separated by ';'
        /// and its serial number must not be empty, or it is refused.
        /// </summary>
        private static void inst(Session _session, XmlElement _request)
        {
            string text = _request.GetAttribute("Text");
            bool ok = _request.GetAttribute("LSNum").Length > 0 && text.Length > 0;
            foreach (string pair in text.Split(';'))
            {
                ok &= pair.Length == 0 || (pair.IndexOf('=') > 0 && pair.IndexOf('=') < pair.Length - 1);
            }
            Console.WriteLine("INST " + _request.GetAttribute("Group") + " " + _request.GetAttribute("LSNum") + " " + (ok ? "OK" : "Fail"));
            send(_session, build("InstResult", "Group", _request.GetAttribute("Group"), "LSNum", _request.GetAttribute("LSNum"),
                "Result", ok ? "OK" : "Fail", "Reason", ok ? "" : "指令格式错误"));
        }

        /// <summary>Stores a finished upload under its name in the upload folder and answers it.</summary>
        private static void uploadEnd(Session _session, int _id)
        {
            string name = _session.UploadNames[_id];
            long length = _session.Uploads[_id].Length;
            _session.Uploads[_id].Close();
            string target = Path.Combine(uploadDir, name);
            File.Delete(target);
            File.Move(target + ".part", target);
            Console.WriteLine("UPLOADED " + name + " " + length);
            send(_session, build("UploadResult", "FileId", _id, "Result", "OK"));
        }

        /// <summary>Answers an XML message from its content: its root name and number of children, or a refusal.</summary>
        private static void xmlMsg(Session _session, XmlElement _request)
        {
            XmlDocument body = new XmlDocument();
            try
            {
                body.LoadXml(_request.GetAttribute("Body"));
            }
            catch (XmlException ex)
            {
                send(_session, build("XmlMsgResult", "Id", _request.GetAttribute("Id"), "Result", "Fail", "Reason", "报文格式错误:" + ex.Message));
                return;
            }
            send(_session, build("XmlMsgResult", "Id", _request.GetAttribute("Id"), "Result", "OK",
                "Body", build("Reply", "To", body.DocumentElement.Name, "Items", body.DocumentElement.ChildNodes.Count)));
        }

        /// <summary>A FileNotice for a file, its type from types.txt (DATA when it is not named there).</summary>
        private static void notice(Session _session, string _file, DateTime _date)
        {
            string type;
            if (!readPairs(Path.Combine(filesDir, "types.txt")).TryGetValue(Path.GetFileName(_file), out type)) type = "DATA";
            int id = Interlocked.Increment(ref nextFileId);
            lock (_session.Files) _session.Files[id] = _file;
            FileInfo info = new FileInfo(_file);
            send(_session, build("FileNotice", "FileId", id, "Name", info.Name, "Length", info.Length,
                "Time", info.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"), "Type", type, "Date", _date.ToString("yyyy-MM-dd")));
        }

        private static void fileData(Session _session, XmlElement _request)
        {
            string file;
            lock (_session.Files) file = _session.Files[int.Parse(_request.GetAttribute("FileId"))];
            long offset = long.Parse(_request.GetAttribute("Offset"));
            byte[] buffer = new byte[int.Parse(_request.GetAttribute("Length"))];
            int read;
            long length;
            using (FileStream stream = File.OpenRead(file))
            {
                stream.Position = offset;
                read = stream.Read(buffer, 0, buffer.Length);
                length = stream.Length;
            }
            send(_session, build("FileData", "FileId", _request.GetAttribute("FileId"), "Offset", offset,
                "Last", offset + read >= length ? "true" : "false", "Data", Convert.ToBase64String(buffer, 0, read)));
        }

        /// <summary>
        /// A file asked for by name: one of an earlier date from its date folder, USERCONFIG.ZIP from
        /// the uploads, any other from the files folder.
        /// </summary>
        private static void fileReq(Session _session, XmlElement _request)
        {
            string name = Path.GetFileName(_request.GetAttribute("Name"));
            string date = _request.GetAttribute("Date");
            string file = date.Length > 0 ? Path.Combine(Path.Combine(filesDir, date), name)
                : name == "USERCONFIG.ZIP" ? Path.Combine(uploadDir, name) : Path.Combine(filesDir, name);
            if (!File.Exists(file))
            {
                send(_session, build("FileReqResult", "Name", name, "Result", "Fail", "Reason", "没有该文件"));
                return;
            }
            notice(_session, file, date.Length > 0 ? DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.Today);
        }
    }
}
