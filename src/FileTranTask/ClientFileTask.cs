/*
 * Per-transfer state shared between FileTaskManager and the UI. ClientFileTaskInfo holds a file's
 * identity, status and byte position, and derives the displayed progress from the position and the
 * length.
 */
using System;

namespace MISAREN.DCOM.FileTranTask
{
    public enum FileTaskStatus
    {
        TransferingNegFile,
        WaitTransfering,
        Transfering,
        TransferError,
        TransferHasFinished
    }

    /// <summary>
    /// 文件任务的信息
    /// </summary>
    public class ClientFileTaskInfo
    {
        public int FileId;
        public string FileName;
        public string FilePath;
        public long FileLength;
        public DateTime FileTime;
        /// <summary>
        /// 文件类型的标题，即文件任务树上的分组
        /// </summary>
        public string GroupTitle;
        /// <summary>
        /// 下载或上传
        /// </summary>
        public string Side;
        public string Receiver;
        /// <summary>
        /// New tasks start in this state, and FileTaskManager only queues tasks that are still in
        /// it.
        /// </summary>
        public FileTaskStatus Status = FileTaskStatus.WaitTransfering;
        /// <summary>
        /// 文件任务树上的节点
        /// </summary>
        public object TreeNode;
        public long CurrentPosition;
        public bool IsDownload = true;
        // 界面线程以这两个对象加锁，因此是装箱的bool
        public object HasSentFileTaskStopReq = false;
        public object HasSentUpldFileOKReq = false;

        /// <summary>
        /// 进度，如"45 %"
        /// </summary>
        public string ProgressString
        {
            // An integer percent of position over length, computed in long arithmetic: 30000 of
            // 65536 bytes gives 45, shown as "45 %". A zero or negative length shows 100 only once
            // the task is finished, and 0 otherwise.
            get { return (FileLength <= 0 ? (Status == FileTaskStatus.TransferHasFinished ? 100 : 0) : (int)(CurrentPosition * 100 / FileLength)) + " %"; }
        }
    }

    /// <summary>
    /// 一个文件传输任务
    /// </summary>
    public class ClientFileTask
    {
        public ClientFileTaskInfo CFTInfo = new ClientFileTaskInfo();
        /// <summary>
        /// 上次界面刷新时的传输位置
        /// </summary>
        public long LastPosition;
    }
}
