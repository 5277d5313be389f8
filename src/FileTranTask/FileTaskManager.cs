using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MISAREN.Log;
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
        private static FileTaskManager instance;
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
        public int ActiveFileId { get; set; }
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
            DateTime oldest = DateTime.Today.AddDays(-config.StoreFileDateCount);
            foreach (string baseDir in new string[] { config.BizFileBaseDir, config.AnnounceFileBaseDir })
            {
                foreach (string dir in Directory.GetDirectories(baseDir))
                {
                    DateTime date;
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
                return fileTasks.Find(delegate (ClientFileTask task) { return task.CFTInfo.FileId == _fileId; });
            }
        }

        /// <summary>
        /// 连接断开时结束正在传输的文件，该任务置为传输失败
        /// </summary>
        public void DeactiveFileTask()
        {
            ClientFileTask task = GetFileTaskByFileId(ActiveFileId);
            if (ActiveFS != null)
            {
                ActiveFS.Close();
                ActiveFS = null;
            }
            if (task != null && task.CFTInfo.Status == FileTaskStatus.Transfering)
            {
                task.CFTInfo.Status = FileTaskStatus.TransferError;
            }
            lock (TransferingTasks)
            {
                TransferingTasks.Clear();
            }
            ActiveFileId = -1;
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
            return int.Parse(task.CFTInfo.ProgressString.TrimEnd('%', ' '));
        }

        public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
        {
            return RSERV_ERR_TYPE.REMOTING_SERVER_ERR_FILE_TASK;
        }

        public bool DownloadConfigFile()
        {
            return false;
        }

        public bool DownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID)
        {
            return false;
        }

        public bool DoSendEndingTranFileDataReq(uint _fileId, bool _isDownload, DCOMSystemBizFlag _flag)
        {
            return false;
        }

        public bool doSendUserConfigToISCP()
        {
            return false;
        }
    }
}
