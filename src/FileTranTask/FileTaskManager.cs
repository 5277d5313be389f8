/*
 * Runs one file transfer at a time with the main station, both for downloads the station announces
 * and for uploads of the packed user configuration. OnFileNotice and doSendUserConfigToISCP create
 * tasks and put them in pendingDownloads. A worker repeatedly calls RequestNextFileData, which
 * makes the next queued task active and then requests or sends one block per call, throttled by
 * the configured rates. OnFileData and OnUploadResult advance or finish the active task, and every
 * path that ends it goes through endActiveTask. ActiveFileId, ActiveFS, the queue and awaitingData
 * are changed here under the fileTasks lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Xml;
using MISAREN.Log;
using MISAREN.DCOM.Business.XMLMessageHandling;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.FileTranTask
{
    /// <summary>
    /// 文件任务管理器：主站下发的文件、上传的文件，一次传输一个文件
    /// </summary>
    public class FileTaskManager
    {
        /// <summary>
        /// Created lazily by GetInstance; the constructor is private, so this is the only instance
        /// handed out.
        /// </summary>
        private static FileTaskManager instance;
        /// <summary>
        /// Every task created in this session, in creation order; also the lock object that guards
        /// the transfer state.
        /// </summary>
        private readonly List<ClientFileTask> fileTasks = new List<ClientFileTask>();
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();

        public CTLInterface CtlInterface { get; set; }
        public IWorkerEvt UIInterface { get; set; }
        public ILog Logger { get; set; }
        public TypeInfo TypeInfo { get; set; }
        /// <summary>
        /// 正在传输的文件流，没有时为null
        /// </summary>
        public FileStream ActiveFS { get; set; }
        /// <summary>
        /// -1 means no transfer is active, and only then does RequestNextFileData start a queued
        /// task.
        /// </summary>
        public int ActiveFileId { get; set; }
        /// <summary>
        /// Locked separately from fileTasks so the UI can walk it. This class adds only the task it
        /// makes active and removes that task when it ends.
        /// </summary>
        public List<ClientFileTask> TransferingTasks { get; private set; }
        /// <summary>
        /// 传输完成、等待界面处理的文件任务
        /// </summary>
        public List<ClientFileTask> FinishTargetFile { get; private set; }

        private FileTaskManager()
        {
            ActiveFileId = -1;
            TransferingTasks = new List<ClientFileTask>();
            FinishTargetFile = new List<ClientFileTask>();
            Logger = GlobalBuffer.GetInstance().Logger;
            TypeInfo = new TypeInfo();
        }

        public static FileTaskManager GetInstance()
        {
            if (instance == null)
            {
                instance = new FileTaskManager();
            }
            return instance;
        }

        /// <summary>
        /// 建立文件目录，失败返回false
        /// </summary>
        public bool CreateFileDir()
        {
            try
            {
                Directory.CreateDirectory(config.BizFileBaseDir);
                Directory.CreateDirectory(config.AnnounceFileBaseDir);
                Directory.CreateDirectory(config.ISTUploadFileBaseDir);
                Directory.CreateDirectory(config.AutoUploadFileDir);
                Directory.CreateDirectory(config.LogFileDir);
                return true;
            }
            catch (Exception ex)
            {
                Logger.PublishMsg(LogLevel.Error, "创建文件目录失败，原因:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 删除数据文件和公告文件目录下超过保留天数的日期目录，保留天数为0时全部保留
        /// </summary>
        public void ClearHistoricFile()
        {
            if (config.StoreFileDateCount <= 0)
            {
                return;
            }
            // With a count of 7, a directory dated 8 days ago is deleted and one dated 7 days ago
            // is kept, because only dates strictly before the cutoff are removed.
            DateTime oldest = DateTime.Today.AddDays(-config.StoreFileDateCount);
            foreach (string baseDir in new string[] { config.BizFileBaseDir, config.AnnounceFileBaseDir })
            {
                foreach (string dir in Directory.GetDirectories(baseDir))
                {
                    DateTime date;
                    // Subdirectories whose names do not parse with the short-date format are never
                    // deleted.
                    if (DateTime.TryParseExact(Path.GetFileName(dir), config.DateTimeFormatShortDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                        && date < oldest)
                    {
                        Directory.Delete(dir, true);
                        Logger.PublishMsg(LogLevel.Info, "删除过期的文件目录" + dir);
                    }
                }
            }
        }

        public ClientFileTask GetFileTaskByFileId(int _fileId)
        {
            lock (fileTasks)
            {
                // the newest task of that number: a task of an earlier session may carry the same number
                return fileTasks.FindLast(delegate (ClientFileTask task) { return task.CFTInfo.FileId == _fileId; });
            }
        }

        /// <summary>
        /// 连接断开时结束正在传输的文件，该任务置为传输失败
        /// </summary>
        public void DeactiveFileTask()
        {
            lock (fileTasks)
            {
                // endActiveTask accepts a null task and still closes the stream and resets the
                // active id. Clearing the queue leaves queued tasks in WaitTransfering, so they
                // must be queued again.
                endActiveTask(GetFileTaskByFileId(ActiveFileId), FileTaskStatus.TransferError);
                pendingDownloads.Clear();
            }
        }

        /// <summary>
        /// 某日已收到的数据文件和公告文件，按文件名索引
        /// </summary>
        public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            _fileInfo = new Dictionary<string, ISCPFileInfo>();
            foreach (string baseDir in new string[] { config.BizFileBaseDir, config.AnnounceFileBaseDir })
            {
                string dir = Path.Combine(baseDir, _date.ToString(config.DateTimeFormatShortDate));
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(dir))
                {
                    FileInfo info = new FileInfo(file);
                    // Keyed by file name, so an announcement file overwrites a data file of the
                    // same name. Every file found is reported as finished at 100 percent.
                    _fileInfo[info.Name] = new ISCPFileInfo { FileName = info.Name, FilePath = info.FullName, FileLength = info.Length, FileTime = info.LastWriteTime, Status = FileTaskStatus.TransferHasFinished.ToString(), Percent = 100 };
                }
            }
            return RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK;
        }

        /// <summary>
        /// 所有文件任务的状态，按文件编号索引
        /// </summary>
        public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            _fileStatusInfos = new Dictionary<int, ISCPFileInfo>();
            lock (fileTasks)
            {
                foreach (ClientFileTask task in fileTasks)
                {
                    ClientFileTaskInfo info = task.CFTInfo;
                    // Keyed by FileId, so when several tasks share a number the later one in the
                    // list wins, which matches GetFileTaskByFileId.
                    _fileStatusInfos[info.FileId] = new ISCPFileInfo { FileId = info.FileId, FileName = info.FileName, FilePath = info.FilePath, FileLength = info.FileLength, FileTime = info.FileTime, Status = info.Status.ToString(), Percent = GetFileTransPercent(info.FileId) };
                }
            }
            return RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK;
        }

        /// <summary>
        /// 文件的传输百分比，没有该文件时为-1
        /// </summary>
        public int GetFileTransPercent(int _fileID)
        {
            ClientFileTask task = GetFileTaskByFileId(_fileID);
            if (task == null)
            {
                return -1;
            }
            // Parses the number back out of ProgressString: "45 %" trims to "45" and gives 45.
            return int.Parse(task.CFTInfo.ProgressString.TrimEnd('%', ' '));
        }

        /// <summary>
        /// 手动下载类型的文件，开始下载
        /// </summary>
        public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
        {
            ClientFileTask task = GetFileTaskByFileId(_fileID);
            if (task == null || GlobalBuffer.GetInstance().CommStatus != COMMSTATUS.Connected)
            {
                return RSERV_ERR_TYPE.REMOTING_SERVER_ERR_FILE_TASK;
            }
            // Queues only a task that is still waiting and not already queued; a finished or
            // failed task is left alone, yet the result is still OK.
            queueDownload(task);
            return RSERV_ERR_TYPE.REMOTING_SERVER_ERR_OK;
        }

        public bool DownloadConfigFile()
        {
            return sendToISCP(IscpMessage.Build("FileReq", "Name", USERCONFIG_FILE_NAME));
        }

        /// <summary>
        /// 向主站要以前日期的文件，主站以文件通知回答
        /// </summary>
        public bool DownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID)
        {
            // Only the bare file name and the date as yyyy-MM-dd are sent; any directory part of
            // the name is dropped.
            return sendToISCP(IscpMessage.Build("FileReq", "Name", Path.GetFileName(_fileFullName), "Date", _date.ToString("yyyy-MM-dd")));
        }

        /// <summary>
        /// 通知主站停止传输，该文件任务置为传输失败
        /// </summary>
        public bool DoSendEndingTranFileDataReq(uint _fileId, bool _isDownload, DCOMSystemBizFlag _flag)
        {
            // If the stop request cannot be sent, the local task is left unchanged.
            if (!sendToISCP(IscpMessage.Build("FileStop", "FileId", _fileId)))
            {
                return false;
            }
            ClientFileTask task = GetFileTaskByFileId((int)_fileId);
            lock (fileTasks)
            {
                // An active transfer is closed through endActiveTask. A queued one is taken off
                // the queue and marked failed, which also keeps queueDownload from queueing it
                // again.
                if (ActiveFileId == (int)_fileId)
                {
                    endActiveTask(task, FileTaskStatus.TransferError);
                }
                else if (task != null)
                {
                    pendingDownloads.Remove(task);
                    task.CFTInfo.Status = FileTaskStatus.TransferError;
                }
            }
            return true;
        }

        /// <summary>
        /// 把终端配置目录打包为USERCONFIG.ZIP，作为上传任务排队上传到主站。未与主站连接时返回false。
        /// </summary>
        public bool doSendUserConfigToISCP()
        {
            if (GlobalBuffer.GetInstance().CommStatus != COMMSTATUS.Connected)
            {
                return false;
            }
            try
            {
                // A fresh temporary subdirectory per call keeps the archive name fixed while
                // avoiding an existing destination, which ZipFile.CreateFromDirectory refuses.
                string zip = Path.Combine(Path.GetTempPath(), "dcom-upload-" + Guid.NewGuid().ToString("N"), USERCONFIG_FILE_NAME);
                Directory.CreateDirectory(Path.GetDirectoryName(zip));
                // Creating the source directory first means an empty configuration still produces
                // an archive.
                Directory.CreateDirectory(config.UserConfigDir);
                ZipFile.CreateFromDirectory(config.UserConfigDir, zip);
                ClientFileTask task = new ClientFileTask();
                // The first upload gets -1001 and the next -1002; Interlocked keeps the ids unique
                // across threads.
                task.CFTInfo.FileId = Interlocked.Decrement(ref nextUploadId);
                task.CFTInfo.FileName = USERCONFIG_FILE_NAME;
                task.CFTInfo.FilePath = zip;
                task.CFTInfo.FileLength = new FileInfo(zip).Length;
                task.CFTInfo.FileTime = DateTime.Now;
                task.CFTInfo.GroupTitle = "上传文件";
                task.CFTInfo.Side = "上传";
                task.CFTInfo.IsDownload = false;
                lock (fileTasks)
                {
                    fileTasks.Add(task);
                    // Added straight to the queue behind any pending downloads; new tasks start as
                    // WaitTransfering, so the upload is sent in its turn.
                    pendingDownloads.Add(task);
                }
                UIInterface.OnAddedOneFileTask(task);
                return true;
            }
            catch (IOException ex)
            {
                Logger.PublishMsg(LogLevel.Error, true, "打包终端配置文件失败，原因:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 上传任务的编号从-1001往下，不与主站的文件编号和表示没有传输的-1重复
        /// </summary>
        private int nextUploadId = -1000;

        /// <summary>
        /// 发送文件数据线程的一步(上传)：发送下一块数据，最后发送上传结束请求
        /// </summary>
        private bool sendNextUploadData(ClientFileTask _task)
        {
            // Reads from the stream's current position, so successive calls send consecutive
            // blocks.
            byte[] buffer = new byte[FILE_BLOCK_SIZE];
            long offset = ActiveFS.Position;
            int read = ActiveFS.Read(buffer, 0, buffer.Length);
            if (read > 0)
            {
                // Each block carries its starting offset and Base64 data; the position then
                // advances, for example to 65536 after the first full block, and false tells the
                // worker that data remains.
                sendToISCP(IscpMessage.Build("UploadData", "FileId", _task.CFTInfo.FileId, "Offset", offset, "Data", Convert.ToBase64String(buffer, 0, read)));
                _task.CFTInfo.CurrentPosition = offset + read;
                return false;
            }
            // The end notice is retried on later calls until a send succeeds, and is not sent
            // again after that. The task stays active until OnUploadResult ends it, and meanwhile
            // the worker is told it is idle.
            if (!(bool)_task.CFTInfo.HasSentUpldFileOKReq && sendToISCP(IscpMessage.Build("UploadEnd", "FileId", _task.CFTInfo.FileId)))
            {
                _task.CFTInfo.HasSentUpldFileOKReq = true;
            }
            return true;
        }

        /// <summary>
        /// 主站对上传的应答
        /// </summary>
        public void OnUploadResult(XmlElement _result)
        {
            ClientFileTask task;
            bool ok = _result.GetAttribute("Result") == "OK";
            lock (fileTasks)
            {
                // Answers for a task that is no longer active, such as one already stopped, are
                // ignored.
                task = GetFileTaskByFileId(int.Parse(_result.GetAttribute("FileId")));
                if (task == null || task.CFTInfo.FileId != ActiveFileId)
                {
                    return;
                }
                // The stream is closed and the task removed from TransferingTasks under the lock;
                // logging happens after the lock is released.
                endActiveTask(task, ok ? FileTaskStatus.TransferHasFinished : FileTaskStatus.TransferError);
            }
            if (ok)
            {
                Logger.PublishMsg(LogLevel.Info, true, "文件" + task.CFTInfo.FileName + "上传完成");
            }
            else
            {
                Logger.PublishMsg(LogLevel.Error, true, "文件" + task.CFTInfo.FileName + "上传失败，原因:" + _result.GetAttribute("Reason"));
            }
        }

        public const string USERCONFIG_FILE_NAME = "USERCONFIG.ZIP";
        public const string AUTHLIST_FILE_NAME = "AuthList.dat";
        /// <summary>
        /// 每次请求的文件数据字节数
        /// </summary>
        public const int FILE_BLOCK_SIZE = 65536;
        /// <summary>
        /// A FIFO queue of downloads and uploads waiting to become active, guarded by the fileTasks
        /// lock.
        /// </summary>
        private readonly List<ClientFileTask> pendingDownloads = new List<ClientFileTask>();
        /// <summary>
        /// True while one FileDataReq is unanswered, so a download has at most one block in flight.
        /// </summary>
        private bool awaitingData;
        private DateTime blockRequestTime;

        private bool sendToISCP(string _message)
        {
            if (GlobalBuffer.GetInstance().CommStatus != COMMSTATUS.Connected)
            {
                return false;
            }
            try
            {
                WanMCommProxy.GetInstance().Send(_message);
                return true;
            }
            catch (IOException ex)
            {
                Logger.PublishMsg(LogLevel.Error, true, "向ISCP主站发送失败，原因:" + ex.Message);
                return false;
            }
        }

        private void queueDownload(ClientFileTask _task)
        {
            lock (fileTasks)
            {
                // Queues only waiting tasks and never the same task twice; running, finished or
                // failed tasks are ignored.
                if (_task.CFTInfo.Status == FileTaskStatus.WaitTransfering && !pendingDownloads.Contains(_task))
                {
                    pendingDownloads.Add(_task);
                }
            }
        }

        /// <summary>
        /// 主站的文件通知：建立文件任务，自动下载类型的文件(设置了自动下载所有文件时全部文件)排队下载
        /// </summary>
        public void OnFileNotice(XmlElement _notice)
        {
            string code = _notice.GetAttribute("Type");
            FileTypeItem type;
            if (!TypeInfo.Types.TryGetValue(code, out type))
            {
                // A type code missing from TypeInfo is treated as an auto-download data file
                // titled by its code.
                type = new FileTypeItem { Code = code, Title = code, IsAutoDownload = true };
            }
            // Date and Time must be in these exact formats, or ParseExact throws FormatException,
            // as int.Parse and long.Parse do for FileId and Length.
            DateTime date = DateTime.ParseExact(_notice.GetAttribute("Date"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Announcement files go under the announcement base directory and others under the
            // data directory. Each goes in a subdirectory named by the date in the short-date
            // format, which ClearHistoricFile and GetBizFileList rely on.
            string dir = Path.Combine(type.IsAnnounce ? config.AnnounceFileBaseDir : config.BizFileBaseDir, date.ToString(config.DateTimeFormatShortDate));
            ClientFileTask task = new ClientFileTask();
            task.CFTInfo.FileId = int.Parse(_notice.GetAttribute("FileId"));
            task.CFTInfo.FileName = _notice.GetAttribute("Name");
            task.CFTInfo.FileLength = long.Parse(_notice.GetAttribute("Length"));
            task.CFTInfo.FileTime = DateTime.ParseExact(_notice.GetAttribute("Time"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            task.CFTInfo.GroupTitle = type.Title;
            task.CFTInfo.Side = "下载";
            task.CFTInfo.Receiver = config.UserName;
            task.CFTInfo.FilePath = Path.GetFullPath(Path.Combine(dir, task.CFTInfo.FileName));
            lock (fileTasks)
            {
                // Every notice adds a new task even if its FileId is already known; lookups then
                // find the newest one.
                fileTasks.Add(task);
            }
            UIInterface.OnAddedOneFileTask(task);
            // Otherwise the task waits until DownloadManualDnldTypeFile queues it.
            if (type.IsAutoDownload || config.AutoDnldMDTypeFile)
            {
                queueDownload(task);
            }
        }

        /// <summary>
        /// 发送文件数据线程的一步：没有正在传输的文件时开始下一个排队的传输，按接收速率请求(下载)或按发送速率发出(上传)下一块数据。
        /// 返回是否空闲。
        /// </summary>
        public bool RequestNextFileData()
        {
            ClientFileTask task;
            lock (fileTasks)
            {
                if (ActiveFileId == -1)
                {
                    if (pendingDownloads.Count == 0)
                    {
                        return true;
                    }
                    task = pendingDownloads[0];
                    pendingDownloads.RemoveAt(0);
                    // The target directory is created first. A download opens with
                    // FileMode.Create, which truncates any earlier copy, so every download
                    // restarts from byte 0.
                    Directory.CreateDirectory(Path.GetDirectoryName(task.CFTInfo.FilePath));
                    ActiveFS = task.CFTInfo.IsDownload ? new FileStream(task.CFTInfo.FilePath, FileMode.Create, FileAccess.Write) : File.OpenRead(task.CFTInfo.FilePath);
                    ActiveFileId = task.CFTInfo.FileId;
                    task.CFTInfo.CurrentPosition = 0;
                    task.CFTInfo.Status = FileTaskStatus.Transfering;
                    awaitingData = false;
                    lock (TransferingTasks)
                    {
                        TransferingTasks.Add(task);
                    }
                    if (!task.CFTInfo.IsDownload)
                    {
                        sendToISCP(IscpMessage.Build("UploadBegin", "FileId", task.CFTInfo.FileId, "Name", task.CFTInfo.FileName, "Length", task.CFTInfo.FileLength));
                    }
                }
                // Looked up again by id, so the same path serves a task just started and one
                // already running.
                task = GetFileTaskByFileId(ActiveFileId);
                // A download waits for the answer to its outstanding request before it asks again.
                if (task.CFTInfo.IsDownload && awaitingData)
                {
                    return true;
                }
                // 接收速率(下载)、发送速率(上传)(Kb/s)限制每秒传输的字节数，0为不限速；上传结束的通知不等
                int rate = task.CFTInfo.IsDownload ? config.RecvRate : config.SendRate;
                bool hasData = task.CFTInfo.IsDownload || task.CFTInfo.CurrentPosition < task.CFTInfo.FileLength;
                // The minimum gap in milliseconds is 65536 * 8 divided by the rate. At a rate of
                // 512 it is 1024 ms, so at most one block goes every 1.024 seconds.
                if (rate > 0 && hasData && (DateTime.Now - blockRequestTime).TotalMilliseconds < FILE_BLOCK_SIZE * 8.0 / rate)
                {
                    return true;
                }
                blockRequestTime = DateTime.Now;
                if (!task.CFTInfo.IsDownload)
                {
                    return sendNextUploadData(task);
                }
                // Set under the lock before sending, so a fast reply handled by OnFileData clears
                // it rather than being overwritten by it.
                awaitingData = true;
            }
            // Sent after the lock is released; it asks for one block at the task's current
            // position.
            sendToISCP(IscpMessage.Build("FileDataReq", "FileId", task.CFTInfo.FileId, "Offset", task.CFTInfo.CurrentPosition, "Length", FILE_BLOCK_SIZE));
            return false;
        }

        /// <summary>
        /// 主站发来的文件数据：写入文件，最后一块时文件取主站的时间，任务完成
        /// </summary>
        public void OnFileData(XmlElement _data)
        {
            ClientFileTask task;
            lock (fileTasks)
            {
                task = GetFileTaskByFileId(int.Parse(_data.GetAttribute("FileId")));
                // Data for any task other than the active one is dropped.
                if (task == null || task.CFTInfo.FileId != ActiveFileId)
                {
                    return;
                }
                byte[] bytes = Convert.FromBase64String(_data.GetAttribute("Data"));
                // Written at the offset the station gives; CurrentPosition becomes the end of this
                // block, which the next request uses.
                ActiveFS.Position = long.Parse(_data.GetAttribute("Offset"));
                ActiveFS.Write(bytes, 0, bytes.Length);
                task.CFTInfo.CurrentPosition = ActiveFS.Position;
                awaitingData = false;
                UIInterface.OnFileData(task.CFTInfo.FileId);
                // Only a block marked Last="true" finishes the task; reaching FileLength alone
                // does not complete it.
                if (_data.GetAttribute("Last") != "true")
                {
                    return;
                }
                endActiveTask(task, FileTaskStatus.TransferHasFinished);
                // endActiveTask closes the stream before the station's file time is applied, so no
                // later write changes that time.
                File.SetLastWriteTime(task.CFTInfo.FilePath, task.CFTInfo.FileTime);
                lock (FinishTargetFile)
                {
                    FinishTargetFile.Add(task);
                }
            }
            Logger.PublishMsg(LogLevel.Info, true, "文件" + task.CFTInfo.FileName + "下载完成");
            UIInterface.FileOk(task.CFTInfo.FileId);
            // The file names are compared without case; the authorisation list and the
            // configuration archive each hand off to the controller once downloaded.
            if (task.CFTInfo.FileName.Equals(AUTHLIST_FILE_NAME, StringComparison.OrdinalIgnoreCase))
            {
                CtlInterface.DownloadAuthListFileOK();
            }
            else if (task.CFTInfo.FileName.Equals(USERCONFIG_FILE_NAME, StringComparison.OrdinalIgnoreCase))
            {
                CtlInterface.DownloadConfigFileOK();
            }
        }

        private void endActiveTask(ClientFileTask _task, FileTaskStatus _status)
        {
            // Accepts a null task: the stream is still closed and the active id and request flag
            // are reset, so the worker can start the next queued task.
            if (ActiveFS != null)
            {
                ActiveFS.Close();
                ActiveFS = null;
            }
            ActiveFileId = -1;
            awaitingData = false;
            if (_task != null)
            {
                _task.CFTInfo.Status = _status;
                lock (TransferingTasks)
                {
                    TransferingTasks.Remove(_task);
                }
            }
        }
    }
}
