/*
 * Callbacks through which the file task manager and Remoting service report log messages, file
 * progress, system updates and task list changes to the user interface, which UIInterface turns
 * into events.
 */
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
    /// <summary>
    /// 文件任务管理器和Remoting服务对界面的调用
    /// </summary>
    public interface IWorkerEvt
    {
        void NewMessage(LogLevel _level, string _message);
        void FileOk(int _fileId);
        void OnFileData(int _fileId);
        void OnSystemUpdate(string _main, string _update);
        void OnFileTaskChanged();
        void OnAddedOneFileTask(ClientFileTask _task);
        void OnRomovedOneFileTask(ClientFileTask _task);
    }
}
