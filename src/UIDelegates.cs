using MISAREN.Log;
using MISAREN.DCOM.FileTranTask;

namespace MISAREN.DCOM
{
    // 主窗体把其他线程的通知转到界面线程时使用的委托
    public delegate void handleNewMessageDelegate(LogLevel level, string message);
    public delegate void handleFileOkDelegate(int FileId);
    public delegate void AddOneFileTaskToTreeListDelegate(ClientFileTask ClientFileTaskAdded);
    public delegate void RomovedOneFileTaskFromTreeListDelegate(ClientFileTask ClientFileTaskRemoved);
}
