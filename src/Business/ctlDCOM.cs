/*
 * Acts as the gateway's central controller. It is a singleton that builds a CTLInterface,
 * subscribes a private handler to each of that interface's events, and turns calls made through it
 * into reads and writes on ConfigInfoXML or into calls on FileTaskManager, ManageInstTran,
 * IscpLogin and the remoting servers. Startup runs through the InitialDCOMSystem event:
 * onInitialDCOMSystem wires the interfaces into the services, resets timers and status, prunes old
 * logs, prepares directories and databases, starts the remoting servers and initialises the WanM
 * link last. The three worker threads report through events into rolling log files kept by
 * serializeRealMessage, each log with its own stream, writer and tail buffer. Shutdown goes
 * through OnQuitSys. UiInterface must be assigned before initialisation, because several handlers
 * call it without a null check.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Web.Services.Protocols;
using System.IO;
using System.Threading;
using System.Runtime.Remoting;
using MISAREN.DCOM.Business.XMLMessageHandling;
using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Monitor;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.MACL;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.XMLStreamUI;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.ISTUserManagement;
using System.Collections.Generic;
using misaren.WanM.DotNetWanM;

namespace MISAREN.DCOM.Business
{
    /// <summary>
    /// Shared controller, reachable only through GetInstance. A second instance would subscribe a
    /// second set of handlers to the WanMCommProxy singleton and to the logger.
    /// </summary>
    public class ctlDCOM
    {
        #region private data member

        /// <summary>
        /// Set on the first GetInstance call and never cleared afterwards.
        /// </summary>
        private static ctlDCOM instance;

        /// <summary>
        /// Messages published on this logger are passed on to ctlInterface.DisplayMsg by the
        /// subscription made at the end of setCTLInterface.
        /// </summary>
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        /// <summary>
        /// Cached reference to the configuration singleton; the dispatch handlers read and write
        /// its properties directly, and Save is called from dispatchSaveConfigMsg and OnQuitSys.
        /// </summary>
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        /// <summary>
        /// Static, so it is shared for the whole process; createWorkerThread uses it to run the
        /// file-type configuration check on its first successful call only.
        /// </summary>
        private static bool hasCreateWorker = false;

        /// <summary>
        /// Null until assigned through UiInterface. Of the handlers here, only onDisplayMsg checks
        /// it for null before use.
        /// </summary>
        private UIInterface uiInterface;
        /// <summary>
        /// Created in the constructor and never replaced; every subscription made in
        /// setCTLInterface is on this object.
        /// </summary>
        private CTLInterface ctlInterface;

        /// <summary>
        /// Target files of the rolling logs, one per worker thread plus one for thread state. The
        /// paths are built when this instance is constructed, so a LogFileDir changed later is not
        /// picked up.
        /// </summary>
        private string sendInstLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\SendInstThread.log";
        private string sendFileDataLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\SendFileDataThread.log";
        private string recvLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\RecvMsgThread.log";
        private string threadStateLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\ThreadState.log";

        /// <summary>
        /// Maximum number of recent lines kept in memory per log; after a rollover the truncated
        /// file starts with these lines.
        /// </summary>
        private const int REALMESSAGELOCALBUFFERSIZE = 60;
        /// <summary>
        /// Length in bytes at or above which serializeRealMessage truncates a log file and rewrites
        /// it from the buffered tail.
        /// </summary>
        private const int REALMESSAGEFILESIZE = 1000000;     //1M

        /// <summary>
        /// Opened by serializeRealMessage on the first message for that log and held open between
        /// calls; serializeRealMessage closes one only when its file rolls over.
        /// </summary>
        private FileStream sendInstFileStream;
        private FileStream sendFileDataFileStream;
        private FileStream recvFileStream;
        private FileStream threadStateFileStream;

        /// <summary>
        /// Writers over the matching streams; each is replaced together with its stream on rollover
        /// and flushed after every message.
        /// </summary>
        private StreamWriter sendInstStreamWriter;
        private StreamWriter sendFileDataStreamWrite;
        private StreamWriter recvStreamWriter;
        private StreamWriter threadStateStreamWriter;

        /// <summary>
        /// Tail buffers holding at most REALMESSAGELOCALBUFFERSIZE recent lines per log, used to
        /// seed the file after truncation.
        /// </summary>
        private List<string> sendInstBuffer = new List<string>();
        private List<string> sendFileDataBuffer = new List<string>();
        private List<string> recvBuffer = new List<string>();
        private List<string> threadStateBuffer = new List<string>();

        #endregion

        #region private methods

        /// <summary>
        /// Wiring the handlers in the constructor means every CTLInterface event is handled as soon
        /// as GetInstance first returns.
        /// </summary>
        private ctlDCOM()
        {
            ctlInterface = new CTLInterface();
            setCTLInterface();
        }

        /// <summary>
        /// Removes log files matching ConfigInfoXML.IscpLogWildName in the directory of LogFilePath
        /// and keeps the last _logCount in Array.Sort order of their full paths, so the files kept
        /// are those whose names sort highest. It always returns 0. Exceptions from
        /// Directory.GetFiles or File.Delete propagate to the caller.
        /// </summary>
        private int deleteOutdateLog(int _logCount)
        {
            string dir = Path.GetDirectoryName(ConfigInfoXML.GetInstance().LogFilePath);
            string[] fileList = Directory.GetFiles(dir, ConfigInfoXML.IscpLogWildName);
            Array.Sort(fileList);

            // Deletes indices Length-_logCount-1 down to 0. With 40 files and _logCount 30 it
            // removes indices 9..0 (10 files) and keeps 30. With _logCount files or fewer the
            // start index is negative and nothing is deleted.
            for (int i = fileList.Length - _logCount - 1; i >= 0; i--)
            {
                File.Delete(fileList[i]);
            }

            fileList = null;

            return 0;
        }

        /// <summary>
        /// Appends two lines to ThreadState.log: the running position of each of the three worker
        /// threads and the state each reports. Both lines go through the same rolling writer, so
        /// they share its size limit and tail buffer.
        /// </summary>
        internal void RefreshThreadState()
        {
            serializeRealMessage(threadStateLogFileName, ref threadStateFileStream, ref threadStateStreamWriter, ref threadStateBuffer, DateTime.Now.ToString() + "\t发送指令线程运行位置:" + SendInstDataThread.RunningPosition + ",发送文件数据线程运行位置:" + SendFileDataThread.RunningPosition + ",接收线程运行位置:" + RecvMsgThread.RunningPosition);
            serializeRealMessage(threadStateLogFileName, ref threadStateFileStream, ref threadStateStreamWriter, ref threadStateBuffer, DateTime.Now.ToString() + "\t发送指令线程状态:" + SendInstDataThread.GetThreadState() + ",发送文件数据线程状态:" + SendFileDataThread.GetThreadState() + ",接收线程状态:" + RecvMsgThread.GetThreadState());
        }

        /// <summary>
        /// Appends _msg to _fileName through the caller's own stream, writer and buffer, passed by
        /// ref so that lazy opening and rollover replace the caller's fields. While the file is
        /// under REALMESSAGEFILESIZE the line is appended and also pushed into a tail buffer capped
        /// at REALMESSAGELOCALBUFFERSIZE. Once the file reaches the limit, it is reopened with
        /// Truncate, the buffered lines are written back followed by _msg, and the buffer is
        /// emptied. Example: with 60 buffered lines, the next message after the file reaches
        /// 1000000 bytes leaves a file of 61 lines and an empty buffer.
        /// </summary>
        private void serializeRealMessage(string _fileName, ref FileStream _tarFileStream, ref StreamWriter _tarStreamWriter, ref List<string> _localBuf, string _msg)
        {
            // First message for this log. The file is opened lazily, so a log that never receives
            // a message is never created. Lines of an earlier run stay, and new ones follow them.
            if (_tarFileStream == null)
            {
                _tarFileStream = new FileStream(_fileName, FileMode.Append, FileAccess.Write);
                _tarStreamWriter = new StreamWriter(_tarFileStream);
                _localBuf.Add(_msg);
                _tarStreamWriter.WriteLine(_msg);
            }
            else
            {
                // Length reflects every earlier line because the writer is flushed at the end of
                // each call.
                if (_tarFileStream.Length < REALMESSAGEFILESIZE)
                {
                    _tarStreamWriter.WriteLine(_msg);
                    if (_localBuf.Count < REALMESSAGELOCALBUFFERSIZE)
                    {
                        _localBuf.Add(_msg);
                    }
                    else
                    {
                        // Buffer is full: the oldest line is dropped so the buffer holds the 60
                        // most recent messages.
                        _localBuf.RemoveAt(0);
                        _localBuf.Add(_msg);
                    }
                }
                else
                {
                    // The stream is closed first so the same file can be reopened with Truncate.
                    // The old writer is not closed separately; everything it wrote was already
                    // flushed.
                    _tarFileStream.Close();
                    _tarFileStream.Dispose();
                    _tarFileStream = new FileStream(_fileName, FileMode.Truncate, FileAccess.Write);
                    _tarStreamWriter = new StreamWriter(_tarFileStream);
                    foreach (string bufferMsg in _localBuf)
                    {
                        _tarStreamWriter.WriteLine(bufferMsg);
                    }
                    _tarStreamWriter.WriteLine(_msg);
                    // The message just written is not kept. The buffer therefore starts empty
                    // after a rollover, and the next rollover carries only lines added since.
                    _localBuf.Clear();
                }
            }
            // Flushed on every call so each line reaches the file at once and Length stays current
            // for the next size check.
            _tarStreamWriter.Flush();
        }

        /// <summary>
        /// Handler for the receive thread's RealPublicMessageEvent, subscribed in
        /// SetInteractiveInterface. It prefixes the local time and a tab and routes the line to
        /// that thread's own log; the level is ignored.
        /// </summary>
        private void RecvMsgThread_LogMessageEvent(LogLevel _level, string _msg)
        {
            serializeRealMessage(recvLogFileName, ref recvFileStream, ref recvStreamWriter, ref recvBuffer, DateTime.Now.ToString() + "\t" + _msg);
        }

        /// <summary>
        /// Same timestamping as the receive handler, routed to the instruction-sending thread's
        /// log.
        /// </summary>
        private void SendInstDataThread_LogMessageEvent(LogLevel _level, string _msg)
        {
            serializeRealMessage(sendInstLogFileName, ref sendInstFileStream, ref sendInstStreamWriter, ref sendInstBuffer, DateTime.Now.ToString() + "\t" + _msg);
        }

        /// <summary>
        /// Same timestamping again, routed to the file-data-sending thread's log with its own
        /// stream, writer and buffer.
        /// </summary>
        private void SendFileDataThread_LogMessageEvent(LogLevel _level, string _msg)
        {
            serializeRealMessage(sendFileDataLogFileName, ref sendFileDataFileStream, ref sendFileDataStreamWrite, ref sendFileDataBuffer, DateTime.Now.ToString() + "\t" + _msg);
        }

        /// <summary>
        /// Runs a full garbage collection when ExeGCEvent fires, at most once per 30 seconds. The
        /// last collection time lives in GlobalBuffer. Math.Abs makes a clock moved back by more
        /// than 30 seconds also count as elapsed.
        /// </summary>
        private void onExeGC()
        {
            DateTime now = DateTime.Now;

            if (Math.Abs((now - GlobalBuffer.GetInstance().LastTimeGC).TotalMilliseconds) > 30000)
            {
                // The timestamp is updated before collecting, so a second call within 30 seconds
                // is skipped.
                GlobalBuffer.GetInstance().ChangeLastTimeGC(now);
                GC.Collect();
            }
        }

        #endregion

        #region public method

        /// <summary>
        /// Creates the controller on the first call, which also subscribes every handler in
        /// setCTLInterface; later calls return the same instance.
        /// </summary>
        public static ctlDCOM GetInstance()
        {
            if (instance == null)
            {
                instance = new ctlDCOM();
            }
            return instance;
        }

        /// <summary>
        /// Starts no thread here. On the first call it has ManagConfig check the file-type settings
        /// in ConfigInfoXML; later calls do nothing more.
        /// </summary>
        private void createWorkerThread()
        {
            if (false == hasCreateWorker)
            {
                ManagConfig.GetInstance().CheckFileTypeConfigInfo(ConfigInfoXML.GetInstance());
            }

            // Set only after the check returns, so a check that throws leaves the flag false and
            // the next call runs it again.
            hasCreateWorker = true;
        }

        /// <summary>
        /// Shutdown entry point: configuration is saved first. If a login is still marked as
        /// required, the flag is cleared and logoff runs synchronously, so the worker threads are
        /// stopped before onSysQuit tears down the proxy and servers. With the flag cleared, a
        /// connection-close event raised during shutdown takes the branch that only resets the UI
        /// buttons.
        /// </summary>
        public void OnQuitSys()
        {
            config.Save();

            if (GlobalBuffer.GetInstance().HasRequireLogin == true)
            {
                GlobalBuffer.GetInstance().HasRequireLogin = false;
                onLogOffFromISCP(true);
            }

            onSysQuit();
        }

        /// <summary>
        /// Closes the stream of the file task in progress, if there is one. When the configured
        /// user is that task's receiver, it also sets the file's last write time to the time stored
        /// in the task. The WanM proxy is then uninitialised and the monitor and XML stream servers
        /// are stopped, in that order.
        /// </summary>
        private void onSysQuit()
        {
            // Both an open stream and an id other than -1 are required. If no task matches the id,
            // the stream is left as it is.
            if (FileTaskManager.GetInstance().ActiveFS != null && FileTaskManager.GetInstance().ActiveFileId != -1)
            {
                ClientFileTask task = FileTaskManager.GetInstance().GetFileTaskByFileId(FileTaskManager.GetInstance().ActiveFileId);
                if (task != null)
                {
                    if (task.CFTInfo.Receiver == config.UserName)
                    {
                        FileTaskManager.GetInstance().ActiveFS.Close();

                        // The stream is closed first so that its close does not update the write
                        // time again after it has been set.
                        File.SetLastWriteTime(task.CFTInfo.FilePath, task.CFTInfo.FileTime);
                    }
                    else
                    {
                        FileTaskManager.GetInstance().ActiveFS.Close();
                    }
                }
            }

            WanMCommProxy.GetInstance().Uninit();
            MonitorServer.GetInstance().Quit();
            XMLStreamServer.GetInstance().Quit();
        }

        /// <summary>
        /// Handler for UploadLogToISCPEvent that forwards the format string and arguments to
        /// IscpLogin. SOAP, web and invalid-operation failures are logged twice: full detail at
        /// debug level, then a formatted error naming uploadLogs. They are not rethrown; any other
        /// exception reaches whoever raised the event.
        /// </summary>
        private void onUploadLogToISCP(string strformat, params object[] list)
        {
            try
            {
                IscpLogin.GetInstance().SendLogMsgToISCP(strformat, list);
            }
            catch (SoapException ex)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_DEBUG, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.MSGTYPE_ERROR), "uploadLogs", ex.Message);
            }
            catch (WebException ex)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_DEBUG, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.MSGTYPE_ERROR), "uploadLogs", ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_DEBUG, "{0}:{1}\r\n{2}", ex.GetType(), ex.Message, ex.StackTrace);
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.MSGTYPE_ERROR), "uploadLogs", ex.Message);
            }
        }

        /// <summary>
        /// Starts the monitor and XML stream servers, then applies the remoting settings in
        /// D-COM.Config. It always returns 0; failures surface as exceptions, which
        /// onInitialDCOMSystem catches.
        /// </summary>
        private int StartupRemotingServers()
        {
            MonitorServer.GetInstance().Start();

            XMLStreamServer.GetInstance().Start();

            RemotingConfiguration.Configure("D-COM.Config");

            return 0;
        }

        /// <summary>
        /// Loads the gateway configuration into the shared ConfigInfoXML. A failed load is only
        /// logged as a warning with the returned reason; execution continues and the caller is not
        /// told.
        /// </summary>
        public void LoadConfig()
        {
            // This local shadows the config field; both refer to the same singleton.
            ConfigInfoXML config = ConfigInfoXML.GetInstance();

            string errMsg = "";

            //读取网关服务程序的配置值
            if (!config.LoadEx(ref errMsg))
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_WARN, true, "D-COM通信网关系统读取配置文件失败，将采用系统默认配置值，原因:" + errMsg);
            }
        }

        /// <summary>
        /// Handler for InitialDCOMSystemEvent; returns 0 on success and -1 on failure. Interfaces
        /// are wired first so services can report back. Timers and communication status are reset
        /// next. Directories and databases are prepared before the remoting servers start, and WanM
        /// is initialised last. Any exception is shown in a message box and logged, and the steps
        /// already done are not undone.
        /// </summary>
        private int onInitialDCOMSystem()
        {
            int iresult = 0;

            try
            {
                SetInteractiveInterface();

                setInitialTime();

                // Starts in the closed state with the user logged out and the communication icon
                // off.
                GlobalBuffer.GetInstance().ChangeCommStatus(COMMSTATUS.COMMUNICATION_STATUS_RD_SESSION_CLOSED);
                GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);            //初始设为未与服务器连接
                uiInterface.ChangeCommunicationStateIcon(false);

                // Keeps the newest 30 daily log files.
                deleteOutdateLog(30);
                FileTaskManager fileMgr = FileTaskManager.GetInstance();

                // A directory failure returns -1 directly with its own message box, without going
                // through the catch block.
                if (!fileMgr.CreateFileDir())
                {
                    MessageBox.Show("初始化D-COM通信网关系统失败，原因:创建必要的文件目录失败!", "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "初始化D-COM通信网关系统失败，原因:创建必要的文件目录失败");
                    return -1;
                }
                // Historic files are cleared only after the directories are confirmed.
                fileMgr.ClearHistoricFile();

                ManageInstTran instMgr = ManageInstTran.GetInstance();
                instMgr.InitialDBFDatabase();
                instMgr.InitialISFDatabase();
                instMgr.AutoBackupDBF();

                IscpLogin.GetInstance().ResetXMLMsgOfUserCount();

                instMgr.CheckOtherDateHBOfXXDBF();

                StartupRemotingServers();

                // The file-type settings are copied to FileTaskManager just before
                // createWorkerThread runs its one-time file-type check.
                fileMgr.TypeInfo = config.Get_TypeInfoConfigValue();
                createWorkerThread();

                IscpLogin.GetInstance().GetMaxLSNum();
                ISTManageBIZ.DailyInitTimerInit();

                //登陆入口
                WanMCommProxy.GetInstance().Init();
                // Assigned after Init returns, so this logger is not set on the proxy while Init
                // runs.
                WanMCommProxy.GetInstance().Logger = logger;
            }
            catch (Exception ex)
            {
                MessageBox.Show("初始化D-COM通信网关系统失败,原因:" + ex.Message, "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "初始化DCOM系统失败,原因:" + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace + ".");
                iresult = -1;
            }

            return iresult;
        }

        /// <summary>
        /// Hands the control and UI interfaces to every service that calls back into the
        /// controller. uiInterface must be set before this runs.
        /// </summary>
        public void SetInteractiveInterface()
        {
            //服务端文件任务管理器与控制机交互接口
            FileTaskManager.GetInstance().CtlInterface = ctlInterface;

            //服务端文件任务管理器与用户界面交互接口
            FileTaskManager.GetInstance().UIInterface = uiInterface;

            //设置实例数据表管理类中的控制类接口
            ManageInstTran.GetInstance().CtlInterface = ctlInterface;

            //设置登录类中的控制类接口
            IscpLogin.GetInstance().CtlInterface = ctlInterface;

            //设置登录类中的用户界面类接口
            IscpLogin.GetInstance().UiInterface = uiInterface;

            //设置配置管理类中的控制类接口
            ManagConfig.GetInstance().CtlInterface = ctlInterface;

            //设置终端权限管理Remoting通道服务类中的控制类接口
            RemotingServer.CtlInterface = ctlInterface;

            // 设置终端权限管理的控制类接口
            ISTUserCfg.CtlInterface = ctlInterface;

            //设置通信网关Remoting通道服务类中的用户界面类接口
            RemotingServer.WorkerEvt = uiInterface;

            // Subscriptions are added on every call. Calling SetInteractiveInterface twice would
            // write each worker message to its log twice.
            SendFileDataThread.RealPublicMessageEvent += new RealPublicMessageDgt(SendFileDataThread_LogMessageEvent);
            SendInstDataThread.RealPublicMessageEvent += new RealPublicMessageDgt(SendInstDataThread_LogMessageEvent);
            RecvMsgThread.RealPublicMessageEvent += new RealPublicMessageDgt(RecvMsgThread_LogMessageEvent);
        }

        /// <summary>
        /// Handler for DisplayMsgEvent; messages arriving before a UI is attached are dropped.
        /// </summary>
        private void onDisplayMsg(string _msg, LogLevel _logLevel)
        {
            if (uiInterface != null)
            {
                uiInterface.NewMessage(_logLevel, _msg);
            }
        }

        #region 获取接口指针
        /// <summary>
        /// Reassigning this after initialisation changes only this controller's own calls. The
        /// services keep the value they were given until SetInteractiveInterface runs again.
        /// </summary>
        public UIInterface UiInterface
        {
            get { return uiInterface; }
            set { uiInterface = value; }
        }

        /// <summary>
        /// Returns the same field as the UiInterface getter.
        /// </summary>
        public UIInterface GetUIInterface()
        {
            return uiInterface;
        }

        public CTLInterface CtlInterface
        {
            get { return ctlInterface; }
        }
        #endregion

        /// <summary>
        /// Stamps all five last-activity times in GlobalBuffer with one captured time, so they all
        /// count from the same moment.
        /// </summary>
        private void setInitialTime()
        {
            DateTime currentTime = DateTime.Now;

            GlobalBuffer.GetInstance().ChangeLastTimeInst(currentTime);
            GlobalBuffer.GetInstance().ChangeLastTimeFileTask(currentTime);
            GlobalBuffer.GetInstance().ChangeLastTimeFileData(currentTime);
            GlobalBuffer.GetInstance().ChangeLastTimeReconnect(currentTime);
            GlobalBuffer.GetInstance().ChangeLastTimeMarketInfo(currentTime);
        }

        /// <summary>
        /// Subscribes one private handler to each CTLInterface event, plus the two WanMCommProxy
        /// connection events and the logger's publish event. Getter and setter handlers map
        /// directly onto ConfigInfoXML members, and the setters return a fixed success value.
        /// </summary>
        private void setCTLInterface()
        {
            ctlInterface.InitialDCOMSystemEvent += new CTLInterface.InitialDCOMSystemDgt(onInitialDCOMSystem);
            ctlInterface.ExeGCEvent += new CTLInterface.ExeGCDgt(onExeGC);

            ctlInterface.OnLinkOKEvent += new CTLInterface.OnLinkOKDgt(onLinkOK);
            ctlInterface.OnLinkBrokenEvent += new CTLInterface.OnLinkBrokenDgt(onLinkBroken);
            ctlInterface.LogOffFromISCPEvent += new CTLInterface.LogOffFromISCPDgt(onLogOffFromISCP);
            ctlInterface.LoginToISCPEvent += new CTLInterface.LoginToISCPDgt(onLoginToISCP);

            ctlInterface.DisplayMsgEvent += new MISAREN.Log.PublishMsgDgt(onDisplayMsg);

            ctlInterface.ServiceTimeUpdateEvent += new CTLInterface.ServiceTimeUpdateDgt(onServiceTimeUpdate);
            ctlInterface.UploadLogToISCPEvent += new CTLInterface.UploadLogToISCPDgt(onUploadLogToISCP);

            ctlInterface.DownloadOutdatedFileEvent += new CTLInterface.DownloadOutdatedFileDgt(dispatchDownloadOutdatedFileMsg);
            ctlInterface.GetFileTransPercentEvent += new CTLInterface.GetFileTransPercentDgt(dispatchGetFileTransPercentMsg);

            ctlInterface.SnapshotFileStatusInfoEvent += new CTLInterface.SnapshotFileStatusInfoDgt(dispatchSnapshotFileStatusInfoMsg);
            ctlInterface.DownloadManualDnldTypeFileEvent += new CTLInterface.DownloadManualDnldTypeFileDgt(dispatchDownloadManualDnldTypeFileMsg);
            ctlInterface.DownloadConfigFileEvent += new CTLInterface.DownloadConfigFileDgt(dispatchDownloadConfigFileMsg);
            ctlInterface.GetBizFileListEvent += new CTLInterface.GetBizFileListDgt(dispatchGetBizFileListMsg);
            ctlInterface.GetLSNumEvent += new CTLInterface.GetLSNumDgt(dispatchGetLSNumMsg);
            ctlInterface.GetStoreFileDateCountEvent += new CTLInterface.GetStoreFileDateCountDgt(dispatchGetStoreFileDateCountMsg);
            ctlInterface.GetInstFileDiresEvent += new CTLInterface.GetInstFileDiresDgt(dispatchGetInstFileDiresMsg);
            ctlInterface.GetBizFileBaseDirEvent += new CTLInterface.GetBizFileBaseDirDgt(dispatchGetBizFileDirMsg);
            ctlInterface.GetAnnounceFileBaseDirEvent += new CTLInterface.GetAnnounceFileBaseDirDgt(dispatchGetAnnounceFileDirMsg);
            ctlInterface.GetAutoDnldMDTypeFileEvent += new CTLInterface.GetAutoDnlMDTypeFileDgt(dispatchGetAutoDnldMDTypeFileMsg);

            ctlInterface.SetAutoDnldMDTypeFileEvent += new CTLInterface.SetAutoDnldMDTypeFileDgt(dispatchSetAutoDnldMDTypeFileMsg);
            ctlInterface.SetInstGroupInfoEvent += new CTLInterface.SetInstGroupInfoDgt(dispatchSetInstGroupInfoMsg);
            ctlInterface.SetStoreFileDateCountEvent += new CTLInterface.SetStoreFileDateCountDgt(dispatchSetStoreFileDateCountMsg);
            ctlInterface.SetBizFileBaseDirEvent += new CTLInterface.SetBizFileBaseDirDgt(dispatchSetBizFileDirMsg);
            ctlInterface.SetAnnounceFileBaseDirEvent += new CTLInterface.SetAnnounceFileBaseDirDgt(dispatchSetAnnounceFileBaseDirMsg);
            ctlInterface.SaveConfigEvent += new CTLInterface.SaveConfigDgt(dispatchSaveConfigMsg);

            ctlInterface.GetAutoUploadFileDirEvent += new CTLInterface.GetAutoUploadFileDirDgt(dispatchGetAutoUploadFileDirMsg);
            ctlInterface.SetAutoUploadFileDirEvent += new CTLInterface.SetAutoUploadFileDirDgt(dispatchSetAutoUploadFileDirMsg);

            ctlInterface.GetISTUploadFileDirEvent += new CTLInterface.GetISTUploadFileDirDgt(dispatchGetISTUploadFileDirMsg);
            ctlInterface.SetISTUploadFileDirEvent += new CTLInterface.SetISTUploadFileDirDgt(dispatchSetISTUploadFileDirMsg);

            ctlInterface.GetAutoBackupEvent += new CTLInterface.GetAutoBackupDgt(dispatchGetAutoBackupMsg);
            ctlInterface.SetAutoBackupEvent += new CTLInterface.SetAutoBackupDgt(dispatchSetAutoBackupMsg);
            ctlInterface.GetUseEKeyEvent += new CTLInterface.GetUseEKeyDgt(dispatchGetUseEKeyMsg);
            ctlInterface.SetUseEKeyEvent += new CTLInterface.SetUseEKeyDgt(dispatchSetUseEKeyMsg);

            ctlInterface.GetServerAddressEvent += new CTLInterface.GetServerAddressDgt(dispatchGetServerAddressMsg);
            ctlInterface.GetRecvRateEvent += new CTLInterface.GetRecvRateDgt(dispatchGetRecvRateMsg);
            ctlInterface.GetSendRateEvent += new CTLInterface.GetSendRateDgt(dispatchGetSendRateMsg);

            ctlInterface.SetRecvRateEvent += new CTLInterface.SetRecvRateDgt(dispatchSetRecvRateMsg);
            ctlInterface.SetSendRateEvent += new CTLInterface.SetSendRateDgt(dispatchSetSendRateMsg);
            ctlInterface.SetIsLogXMLDataEvent += new CTLInterface.SetIsLogXMLDataDgt(dispatchSetIsLogXMLDataMsg);

            ctlInterface.SetServerAddressEvent += new CTLInterface.SetServerAddressDgt(dispatchSetServerAddressMsg);

            ctlInterface.DownloadAuthListFileOKEvent += new CTLInterface.DownloadAuthListFileOKDgt(onDownloadAuthListFileOK);
            ctlInterface.DownloadConfigFileOKEvent += new CTLInterface.DownloadConfigFileOKDgt(onDownloadConfigFileOK);

            ctlInterface.GetIsLogXMLDataEvent += new CTLInterface.GetIsLogXMLDataDgt(dispatchGetIsLogXMLDataMsg);

            ctlInterface.GetXMLStrmUIUserEvent += new CTLInterface.GetXMLStrmUIUserDgt(ctlInterface_GetXMLStrmUIUserEvent);
            ctlInterface.SetXMLStrmUIUserInfoEvent += new CTLInterface.SetXMLStrmUIUserInfoDgt(ctlInterface_SetXMLStrmUIUserInfoEvent);

            WanMCommProxy.GetInstance().ConnectionCloseEvent += new WanMCommProxy.ConnectionCloseDgt(ctlDCOM_ConnectionCloseEvent);
            WanMCommProxy.GetInstance().BeforeConnectionEvent += new WanMCommProxy.BeforeConnectionDgt(ctlDCOM_BeforeConnectionEvent);

            // Logger output is handed to ctlInterface.DisplayMsg; DisplayMsgEvent itself is
            // handled by onDisplayMsg.
            logger.PublishMsgEvent += new PublishMsgDgt(ctlInterface.DisplayMsg);
        }

        private void ctlInterface_SetXMLStrmUIUserInfoEvent(List<EtyXMLSTRMUIUser> _xmlStrmUIUsers)
        {
            config.Set_XMLSTRMUserInfo(_xmlStrmUIUsers);
        }

        private List<EtyXMLSTRMUIUser> ctlInterface_GetXMLStrmUIUserEvent()
        {
            return config.Get_XMLSTRMUIUserInfo();
        }

        private void dispatchSetIsLogXMLDataMsg(bool isLogXMLData)
        {
            config.IsLogXMLData = isLogXMLData;
        }

        /// <summary>
        /// Before each WanM connection attempt, calls ChangeCommunicationButtonStatus with false
        /// and true; uiInterface must already be set.
        /// </summary>
        private void ctlDCOM_BeforeConnectionEvent(string _ip, ushort _port, string _thumbprint)
        {
            uiInterface.ChangeCommunicationButtonStatus(false, true);
        }

        /// <summary>
        /// Stores the address list, then keeps the current address only if it is in the new list;
        /// otherwise the current address falls back to the first entry. Example: current C with
        /// list [A, B] becomes A, and with [A, C] it stays C. With an empty list the list is still
        /// stored, then ipAddress[0] throws ArgumentOutOfRangeException.
        /// </summary>
        private void dispatchSetServerAddressMsg(List<string> ipAddress)
        {
            // The list passed to the configuration is a separate List object from the argument.
            List<string> tmpIPAddressConfig = new List<string>();

            //赋值给临时变量一
            foreach (string _ip in ipAddress)
            {
                tmpIPAddressConfig.Add(_ip);
            }

            //设置网关服务程序的IP配置值
            config.Set_ServerIPAddressConfigValue(tmpIPAddressConfig);

            string currentIPAddress = config.CurrentIPAddress;
            bool isExistIP = false;
            foreach (string ip in ipAddress)
            {
                if (currentIPAddress == ip)
                {
                    isExistIP = true;
                    break;
                }
            }
            if (!isExistIP)
            {
                config.CurrentIPAddress = ipAddress[0];
            }
        }

        private bool dispatchGetIsLogXMLDataMsg()
        {
            return config.IsLogXMLData;
        }

        private void dispatchSetSendRateMsg(int sendRate)
        {
            config.SendRate = sendRate;
        }

        private void dispatchSetRecvRateMsg(int recvRate)
        {
            config.RecvRate = recvRate;
        }

        private int dispatchGetSendRateMsg()
        {
            return config.SendRate;
        }

        private int dispatchGetRecvRateMsg()
        {
            return config.RecvRate;
        }

        private List<string> dispatchGetServerAddressMsg()
        {
            return config.Get_ServerIPAddressConfigValue();
        }

        /// <summary>
        /// Runs when the WanM connection closes. Status is set to closed and the XML user is marked
        /// as not logged in. If a login is still required, the active file task is deactivated and
        /// the receive and file-data threads are stopped, while the instruction thread is not
        /// touched. Otherwise only the UI buttons are reset. In both cases every XML stream user is
        /// kicked out.
        /// </summary>
        private void ctlDCOM_ConnectionCloseEvent(Connection connection, ErrorCode errCode, string errInfo)
        {
            IscpLogin.GetInstance().SetCommStatus(COMMSTATUS.COMMUNICATION_STATUS_RD_SESSION_CLOSED, false);
            GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);            //未与集市数据服务器通讯

            if (GlobalBuffer.GetInstance().HasRequireLogin == true)
            {
                FileTaskManager.GetInstance().DeactiveFileTask();
                RecvMsgThread.StopThread();
                SendFileDataThread.StopThread();
            }
            else
            {
                uiInterface.ChangeCommunicationButtonStatus(true, false);
            }
            XMLStreamServer.GetInstance().KickOutAllUser();
        }

        /// <summary>
        /// Stores the flag in ConfigInfoXML and always reports success.
        /// </summary>
        private bool dispatchSetUseEKeyMsg(bool _useEKey)
        {
            config.UseEKey = _useEKey;
            return true;
        }

        private bool dispatchGetUseEKeyMsg()
        {
            return config.UseEKey;
        }

        /// <summary>
        /// Like the e-key setter: the value is only stored and true is always returned.
        /// </summary>
        private bool dispatchSetAutoBackupMsg(bool _autoBackup)
        {
            config.AutoBackup = _autoBackup;
            return true;
        }

        private bool dispatchGetAutoBackupMsg()
        {
            return config.AutoBackup;
        }

        /// <summary>
        /// The out dictionary and the result come straight from FileTaskManager.
        /// </summary>
        private RSERV_ERR_TYPE dispatchGetBizFileListMsg(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            return FileTaskManager.GetInstance().GetBizFileList(_date, out _fileInfo);
        }

        private int dispatchSetAutoDnldMDTypeFileMsg(bool _autoDnldMDTypeFile)
        {
            config.AutoDnldMDTypeFile = _autoDnldMDTypeFile;
            return 0;
        }

        private bool dispatchGetAutoDnldMDTypeFileMsg()
        {
            return config.AutoDnldMDTypeFile;
        }

        private int dispatchSetAutoUploadFileDirMsg(string _fileDir)
        {
            config.AutoUploadFileDir = _fileDir;
            return 0;
        }

        private string dispatchGetAutoUploadFileDirMsg()
        {
            return config.AutoUploadFileDir;
        }

        private int dispatchSetISTUploadFileDirMsg(string _fileDir)
        {
            config.ISTUploadFileBaseDir = _fileDir;
            return 0;
        }

        private string dispatchGetISTUploadFileDirMsg()
        {
            return config.ISTUploadFileBaseDir;
        }

        private int dispatchSaveConfigMsg()
        {
            config.Save();
            return 0;
        }

        private int dispatchSetAnnounceFileBaseDirMsg(string _fileDir)
        {
            config.AnnounceFileBaseDir = _fileDir;
            return 0;
        }

        private int dispatchSetBizFileDirMsg(string _fileDir)
        {
            config.BizFileBaseDir = _fileDir;
            return 0;
        }

        private int dispatchSetStoreFileDateCountMsg(int _dateCount)
        {
            config.StoreFileDateCount = _dateCount;
            return 0;
        }

        private int dispatchSetInstGroupInfoMsg(Dictionary<string, EtyInstGroupInfo> _fileDires)
        {
            config.Set_InstGroupInfoConfigValue(_fileDires);
            return 0;
        }

        private string dispatchGetAnnounceFileDirMsg()
        {
            return config.AnnounceFileBaseDir;
        }

        private string dispatchGetBizFileDirMsg()
        {
            return config.BizFileBaseDir;
        }

        private int dispatchGetStoreFileDateCountMsg()
        {
            return config.StoreFileDateCount;
        }

        private Dictionary<string, EtyInstGroupInfo> dispatchGetInstFileDiresMsg()
        {
            return config.Get_InstGroupInfoConfigValue();
        }

        private string dispatchGetLSNumMsg(DCOM_DB_TYPE _dbType)
        {
            return ManageInstTran.GetInstance().GetAvailableLSNum(_dbType);
        }

        private RSERV_ERR_TYPE dispatchDownloadManualDnldTypeFileMsg(int _fileID)
        {
            return FileTaskManager.GetInstance().DownloadManualDnldTypeFile(_fileID);
        }

        /// <summary>
        /// Maps the file manager's bool onto the remoting result: false becomes
        /// REMOTING_SERVER_ERR_FILE_TASK, true stays REMOTING_SERVER_ERR_OK.
        /// </summary>
        private RSERV_ERR_TYPE dispatchDownloadConfigFileMsg()
        {
            RSERV_ERR_TYPE iresult = RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK;
            bool bresult = FileTaskManager.GetInstance().DownloadConfigFile();
            if (!bresult)
            {
                iresult = RSERV_ERR_TYPE.REMOTING_SERVER_ERR_FILE_TASK;
            }
            return iresult;
        }

        private RSERV_ERR_TYPE dispatchSnapshotFileStatusInfoMsg(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            return FileTaskManager.GetInstance().SnapshotFileStatusInfo(out _fileStatusInfos);
        }

        private void onServiceTimeUpdate()
        {
            uiInterface.OnServiceTimeUpdate();
        }

        private int dispatchGetFileTransPercentMsg(int _fileID)
        {
            return FileTaskManager.GetInstance().GetFileTransPercent(_fileID);
        }

        /// <summary>
        /// Same bool-to-result mapping as dispatchDownloadConfigFileMsg, for a download of an
        /// outdated file by date, name and id.
        /// </summary>
        private RSERV_ERR_TYPE dispatchDownloadOutdatedFileMsg(DateTime dt, string FileFullName, int FileID)
        {
            RSERV_ERR_TYPE iresult = RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK;

            bool bresult = FileTaskManager.GetInstance().DownloadOutdatedFile(dt, FileFullName, FileID);
            if (!bresult)
            {
                iresult = RSERV_ERR_TYPE.REMOTING_SERVER_ERR_FILE_TASK;
            }

            return iresult;
        }

        /// <summary>
        /// Parameters for loginToISCPThread. asyncLoginToISCP sets them just before starting the
        /// thread, and the thread reads them when it runs.
        /// </summary>
        string threadParaUserName;
        string threadParaPassword;
        string threadThumbprint;

        /// <summary>
        /// Holds only the most recently started login thread; nothing here joins or checks it.
        /// </summary>
        Thread loginThread;

        private void loginToISCPThread()
        {
            IscpLogin.GetInstance().DoLogin(threadParaUserName, threadParaPassword, threadThumbprint);
        }

        /// <summary>
        /// Starts DoLogin on a new foreground thread and returns at once, so the login result is
        /// not passed back to the caller.
        /// </summary>
        private void asyncLoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            threadParaUserName = _userName;
            threadParaPassword = _passWord;
            threadThumbprint = _thumbprint;

            loginThread = new Thread(loginToISCPThread);
            loginThread.Start();
        }

        /// <summary>
        /// Blocking variant that maps DoLogin's bool to 0 for success or -1 for failure.
        /// </summary>
        private int synchLoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            bool bresult = IscpLogin.GetInstance().DoLogin(_userName, _passWord, _thumbprint);
            int iresult = 0;
            if (bresult == false)
            {
                iresult = -1;
            }

            return iresult;
        }

        /// <summary>
        /// Handler for LoginToISCPEvent. Returning 0 means only that the login thread was started,
        /// not that the login succeeded.
        /// </summary>
        private int onLoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            asyncLoginToISCP(_userName, _passWord, _thumbprint);

            return 0;
        }

        /// <summary>
        /// Stops all three worker threads before asking IscpLogin to log off. The UI buttons are
        /// reset only when the session is already recorded as closed.
        /// </summary>
        private void doLogOff()
        {
            SendInstDataThread.StopThread();
            SendFileDataThread.StopThread();
            RecvMsgThread.StopThread();

            if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.COMMUNICATION_STATUS_RD_SESSION_CLOSED)
            {
                uiInterface.ChangeCommunicationButtonStatus(true, false);
            }

            IscpLogin.GetInstance().DoLogOff();
        }

        /// <summary>
        /// With _synch true, logoff runs on the calling thread and has finished when this returns,
        /// which OnQuitSys relies on. With false, it runs on a new thread and this returns
        /// immediately. The result is 0 either way.
        /// </summary>
        private int onLogOffFromISCP(bool _synch)
        {
            if (_synch == false)
            {
                Thread logOffThread = new Thread(doLogOff);
                logOffThread.Start();
            }
            else
            {
                doLogOff();
            }

            return 0;
        }

        /// <summary>
        /// Forwards link-up straight to the UI; uiInterface must be set.
        /// </summary>
        private void onLinkOK()
        {
            uiInterface.OnLinkOK();
        }

        /// <summary>
        /// Link-down goes to IscpLogin rather than to the UI.
        /// </summary>
        private void onLinkBroken()
        {
            IscpLogin.GetInstance().OnLinkBroken();
        }

        #endregion

        #region 下载完成处理

        //添加D-COM终端权限文件下载完成后的处理函数
        private void onDownloadAuthListFileOK()
        {
            // Logged first, so the attempt is recorded even if UpdateAuthList throws; such an
            // exception is not caught here.
            logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "D-COM终端权限文件下载完成，准备更新D-COM终端权限...");

            ISTUserCfg.UpdateAuthList();
        }

        /// <summary>
        /// 添加终端用户配置文件下载完成后的处理函数
        /// </summary>
        private void onDownloadConfigFileOK()
        {
            logger.PublishMsg(LogLevel.LOGLEVEL_INFO, true, "USERCONFIG.ZIP终端用户配置文件下载完成，准备更新网关上的终端用户配置文件...");

            // Failures are logged with type and stack detail and then rethrown, so whoever raised
            // DownloadConfigFileOKEvent still receives the exception.
            try
            {
                ISTUserCfg.UpdateConfigFile();
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.LOGLEVEL_ERROR, true, "更新网关上的终端用户配置文件时失败，原因:" + ex.Message + "(位置:" + ex.StackTrace + "\t" + ex.GetType().ToString() + "类型异常)");
                throw ex;
            }
        }

        #endregion
    }
}
