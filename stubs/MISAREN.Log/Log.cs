// Stand-in for the MISAREN.Log logging library of another maker, which cannot be had here.
// Every logger writes each message to log/<yyyy-MM-dd>.log under the program folder; the
// overloads taking "true" also raise PublishMsgEvent, which the main window shows.
using System;
using System.IO;
using System.Text;

namespace MISAREN.Log
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Message,
        LOGLEVEL_DEBUG = Debug,
        LOGLEVEL_INFO = Info,
        LOGLEVEL_WARN = Warning,
        LOGLEVEL_ERROR = Error
    }

    public delegate void PublishMsgDgt(string _msg, LogLevel _logLevel);

    public interface ILog
    {
        event PublishMsgDgt PublishMsgEvent;
        void PublishMsg(LogLevel _level, string _format, params object[] _args);
        void PublishMsg(LogLevel _level, bool _publish, string _format, params object[] _args);
    }

    public class objectFactory
    {
        private static objectFactory instance = new objectFactory();

        public static objectFactory GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// A new logger; the log folder is made here, so it exists from the first logger on.
        /// </summary>
        public ILog CreateLoggerObject()
        {
            Directory.CreateDirectory(FileLogger.LogDir);
            return new FileLogger();
        }
    }

    internal class FileLogger : ILog
    {
        private static readonly object fileLock = new object();
        /// <summary>The level names written into the log file, by level value.</summary>
        private static readonly string[] LevelNames = { "Debug", "Info", "Warning", "Error", "Message" };
        internal static readonly string LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");

        public event PublishMsgDgt PublishMsgEvent;

        public void PublishMsg(LogLevel _level, string _format, params object[] _args)
        {
            PublishMsg(_level, false, _format, _args);
        }

        public void PublishMsg(LogLevel _level, bool _publish, string _format, params object[] _args)
        {
            string msg = (_args == null || _args.Length == 0) ? _format : string.Format(_format, _args);
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(LogDir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + LevelNames[(int)_level] + "\t" + msg + Environment.NewLine, new UTF8Encoding(false));
            }
            PublishMsgDgt handler = PublishMsgEvent;
            if (_publish && handler != null)
            {
                handler(msg, _level);
            }
        }
    }
}
