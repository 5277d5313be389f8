/*
 * Implements the interface callbacks, and a few more, by re-raising each call as a public event. A
 * service calls a method, and whatever the user interface has subscribed to that event runs
 * synchronously on the caller's thread. A call with no subscriber does nothing. Because handlers
 * run on the calling thread, a handler that touches controls from a background caller needs
 * marshalling. RecvMsgThread does this for SystemUpdate with BeginInvoke.
 */
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
    /// <summary>
    /// 界面接口：各服务模块通过它通知界面，界面注册各事件的处理函数
    /// </summary>
    public class UIInterface : IWorkerEvt
    {
        public delegate void NewMessageHandler(LogLevel _level, string _message);
        public event NewMessageHandler NewMessageEvent;

        public void NewMessage(LogLevel _level, string _message)
        {
            // The event is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null reference; every method below repeats
            // this pattern.
            NewMessageHandler handler = NewMessageEvent;
            if (handler != null)
            {
                handler(_level, _message);
            }
        }

        public delegate void FileOkHandler(int _fileId);
        public event FileOkHandler FileOkEvent;

        public void FileOk(int _fileId)
        {
            FileOkHandler handler = FileOkEvent;
            if (handler != null)
            {
                handler(_fileId);
            }
        }

        public delegate void OnFileDataHandler(int _fileId);
        public event OnFileDataHandler OnFileDataEvent;

        public void OnFileData(int _fileId)
        {
            OnFileDataHandler handler = OnFileDataEvent;
            if (handler != null)
            {
                handler(_fileId);
            }
        }

        public delegate void OnSystemUpdateHandler(string _main, string _update);
        public event OnSystemUpdateHandler OnSystemUpdateEvent;

        public void OnSystemUpdate(string _main, string _update)
        {
            OnSystemUpdateHandler handler = OnSystemUpdateEvent;
            if (handler != null)
            {
                handler(_main, _update);
            }
        }

        public delegate void OnServiceTimeUpdateHandler();
        public event OnServiceTimeUpdateHandler OnServiceTimeUpdateEvent;

        /// <summary>
        /// This method is not part of IWorkerEvt, and neither are OnLinkOK, OnInitError or the two
        /// communication methods below; they are called through the concrete class.
        /// </summary>
        public void OnServiceTimeUpdate()
        {
            OnServiceTimeUpdateHandler handler = OnServiceTimeUpdateEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void OnLinkOKHandler();
        public event OnLinkOKHandler OnLinkOKEvent;

        public void OnLinkOK()
        {
            OnLinkOKHandler handler = OnLinkOKEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void OnFileTaskChangedHandler();
        public event OnFileTaskChangedHandler OnFileTaskChangedEvent;

        public void OnFileTaskChanged()
        {
            OnFileTaskChangedHandler handler = OnFileTaskChangedEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void OnAddedOneFileTaskHandler(ClientFileTask _task);
        public event OnAddedOneFileTaskHandler OnAddedOneFileTaskEvent;

        public void OnAddedOneFileTask(ClientFileTask _task)
        {
            OnAddedOneFileTaskHandler handler = OnAddedOneFileTaskEvent;
            if (handler != null)
            {
                handler(_task);
            }
        }

        public delegate void OnRomovedOneFileTaskHandler(ClientFileTask _task);
        public event OnRomovedOneFileTaskHandler OnRomovedOneFileTaskEvent;

        public void OnRomovedOneFileTask(ClientFileTask _task)
        {
            OnRomovedOneFileTaskHandler handler = OnRomovedOneFileTaskEvent;
            if (handler != null)
            {
                handler(_task);
            }
        }

        public delegate void OnInitErrorHandler(string _errorReason);
        public event OnInitErrorHandler OnInitErrorEvent;

        public void OnInitError(string _errorReason)
        {
            OnInitErrorHandler handler = OnInitErrorEvent;
            if (handler != null)
            {
                handler(_errorReason);
            }
        }

        public delegate void ChangeCommunicationStateIconDgt(bool _state);
        public event ChangeCommunicationStateIconDgt ChangeCommunicationStateIconEvent;

        /// <summary>
        /// IscpLogin.SetCommStatus passes its link flag here: true after a successful login, false
        /// when the session is closed.
        /// </summary>
        public void ChangeCommunicationStateIcon(bool _state)
        {
            ChangeCommunicationStateIconDgt handler = ChangeCommunicationStateIconEvent;
            if (handler != null)
            {
                handler(_state);
            }
        }

        public delegate void ChangeCommunicationButtonStatusDgt(bool _loginButton, bool _logoutButton);
        public event ChangeCommunicationButtonStatusDgt ChangeCommunicationButtonStatusEvent;

        /// <summary>
        /// The first flag is for the login button and the second for logout: IscpLogin sends (true,
        /// false) after a failed login or broken link, and (false, true) after a successful one.
        /// </summary>
        public void ChangeCommunicationButtonStatus(bool _loginButton, bool _logoutButton)
        {
            ChangeCommunicationButtonStatusDgt handler = ChangeCommunicationButtonStatusEvent;
            if (handler != null)
            {
                handler(_loginButton, _logoutButton);
            }
        }

    }
}
