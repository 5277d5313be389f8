/*
 * Three background loops built on WorkerThread, each passing a step function and a message
 * publisher to Start. The receive step waits for one master-station message and dispatches it by
 * element name to the file, instruction, XML stream or UI module. It stops itself when the
 * connection yields null. The two send steps run one pass of sending new instructions or
 * requesting file data and return the module's result. Each class forwards its worker's messages
 * to its own static event, which does nothing without a subscriber.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using MISAREN.Log;
using MISAREN.DCOM.Business.XMLMessageHandling;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.WanM;

namespace MISAREN.DCOM.MACL
{
    /// <summary>
    /// 接收线程：读取主站的每个报文，交给对应的模块处理
    /// </summary>
    public static class RecvMsgThread
    {
        private static readonly WorkerThread worker = new WorkerThread("接收线程", false);
        public static event RealPublicMessageDgt RealPublicMessageEvent;

        public static string RunningPosition { get { return worker.RunningPosition; } }
        public static string GetThreadState() { return worker.GetThreadState(); }
        public static void StopThread() { worker.Stop(); }

        public static void StartThread()
        {
            worker.Start(receiveOne, publish);
        }

        private static void publish(LogLevel _level, string _msg)
        {
            RealPublicMessageDgt handler = RealPublicMessageEvent;
            if (handler != null) handler(_level, _msg);
        }

        private static bool receiveOne()
        {
            worker.RunningPosition = "等待主站报文";
            // Receive is where this step waits; a null result is treated as the connection having
            // closed.
            string message = WanMCommProxy.GetInstance().Receive();
            if (message == null)
            {
                worker.Stop();
                // IscpLogin's failure and broken-link paths clear HasRequireLogin, so the break is
                // reported only while a login is still wanted.
                if (GlobalBuffer.GetInstance().HasRequireLogin)
                {
                    IscpLogin.GetInstance().CtlInterface.OnLinkBroken();
                }
                return false;
            }
            publish(LogLevel.Debug, "收到:" + message);
            try
            {
                // A parse failure, or any exception thrown by a handler below, is logged through
                // publish, and the loop goes on to the next message.
                XmlElement element = IscpMessage.Parse(message);
                worker.RunningPosition = "处理" + element.Name;
                switch (element.Name)
                {
                    case "SystemUpdate":
                        // 界面的处理函数直接操作窗体，交给主窗体的线程执行
                        IscpLogin.GetInstance().MainWindow.BeginInvoke(new MethodInvoker(delegate
                        {
                            IscpLogin.GetInstance().UiInterface.OnSystemUpdate(element.GetAttribute("Main"), element.GetAttribute("Update"));
                        }));
                        break;
                    case "FileNotice":
                        FileTaskManager.GetInstance().OnFileNotice(element);
                        break;
                    case "FileData":
                        FileTaskManager.GetInstance().OnFileData(element);
                        break;
                    case "InstResult":
                        MISAREN.DCOM.InstTran.ManageInstTran.GetInstance().OnInstResult(element);
                        break;
                    case "UploadResult":
                        FileTaskManager.GetInstance().OnUploadResult(element);
                        break;
                    case "XmlMsgResult":
                        MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().OnXmlMsgResult(element);
                        break;
                    case "FileReqResult":
                        // This is logged through the global logger rather than this thread's
                        // event.
                        GlobalBuffer.GetInstance().Logger.PublishMsg(LogLevel.Error, true, "向ISCP主站要文件" + element.GetAttribute("Name") + "失败，原因:" + element.GetAttribute("Reason"));
                        break;
                    default:
                        publish(LogLevel.Warning, "未处理的报文:" + element.Name);
                        break;
                }
            }
            catch (Exception ex)
            {
                publish(LogLevel.Error, "处理报文失败，原因:" + ex.Message);
            }
            // Returns false even after stopping the worker, so this step never reports itself
            // idle.
            return false;
        }
    }

    /// <summary>
    /// 发送指令线程：把各分组的新指令发往主站
    /// </summary>
    public static class SendInstDataThread
    {
        private static readonly WorkerThread worker = new WorkerThread("发送指令线程", true);
        public static event RealPublicMessageDgt RealPublicMessageEvent;

        public static string RunningPosition { get { return worker.RunningPosition; } }
        public static string GetThreadState() { return worker.GetThreadState(); }
        public static void StopThread() { worker.Stop(); }

        public static void StartThread()
        {
            worker.Start(delegate
            {
                worker.RunningPosition = "发送新指令";
                try
                {
                    // The result is the module's idle flag: true when no instruction was sent in
                    // this pass.
                    return MISAREN.DCOM.InstTran.ManageInstTran.GetInstance().SendNewInstructions();
                }
                catch (System.IO.IOException ex)
                {
                    RealPublicMessageDgt handler = RealPublicMessageEvent;
                    if (handler != null) handler(LogLevel.Error, "发送指令失败，原因:" + ex.Message);
                    return true;
                }
            }, delegate (LogLevel _level, string _msg)
            {
                RealPublicMessageDgt handler = RealPublicMessageEvent;
                if (handler != null) handler(_level, _msg);
            });
        }
    }

    /// <summary>
    /// 发送文件数据线程：请求下载文件的数据，发送上传文件的数据
    /// </summary>
    public static class SendFileDataThread
    {
        private static readonly WorkerThread worker = new WorkerThread("发送文件数据线程", true);
        public static event RealPublicMessageDgt RealPublicMessageEvent;

        public static string RunningPosition { get { return worker.RunningPosition; } }
        public static string GetThreadState() { return worker.GetThreadState(); }
        public static void StopThread() { worker.Stop(); }

        public static void StartThread()
        {
            worker.Start(delegate
            {
                worker.RunningPosition = "请求文件数据";
                // The manager's result is passed back unchanged as this step's result.
                return FileTaskManager.GetInstance().RequestNextFileData();
            }, delegate (LogLevel _level, string _msg)
            {
                RealPublicMessageDgt handler = RealPublicMessageEvent;
                if (handler != null) handler(_level, _msg);
            });
        }
    }
}
