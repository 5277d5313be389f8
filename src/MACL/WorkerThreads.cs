using System.Threading;
using MISAREN.Log;

namespace MISAREN.DCOM.MACL
{
    public delegate void RealPublicMessageDgt(LogLevel _level, string _msg);

    /// <summary>
    /// 工作线程：循环执行一步工作，记录运行位置，StopThread结束循环
    /// </summary>
    internal class WorkerThread
    {
        private class RunFlag
        {
            public volatile bool Running = true;
        }

        private readonly string name;
        private readonly bool joinOnStop;
        private Thread thread;
        private RunFlag flag = new RunFlag { Running = false };
        public volatile string RunningPosition = "未启动";

        /// <summary>
        /// _joinOnStop为false时StopThread不等待线程结束(接收线程阻塞在读上，连接关闭时才结束)
        /// </summary>
        public WorkerThread(string _name, bool _joinOnStop)
        {
            name = _name;
            joinOnStop = _joinOnStop;
        }

        /// <summary>
        /// 启动线程，_step执行一步工作并返回是否空闲(空闲时休息100毫秒)
        /// </summary>
        public void Start(System.Func<bool> _step, RealPublicMessageDgt _publish)
        {
            Stop();
            RunFlag myFlag = new RunFlag();
            flag = myFlag;
            thread = new Thread(delegate ()
            {
                RunningPosition = "运行";
                _publish(LogLevel.Info, name + "启动");
                while (myFlag.Running)
                {
                    bool idle = _step();
                    if (idle && myFlag.Running) Thread.Sleep(100);
                }
                RunningPosition = "已停止";
                _publish(LogLevel.Info, name + "停止");
            });
            thread.IsBackground = true;
            thread.Name = name;
            thread.Start();
        }

        public void Stop()
        {
            flag.Running = false;
            if (joinOnStop && thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(3000);
            }
        }

        public string GetThreadState()
        {
            return thread == null ? "未启动" : thread.ThreadState.ToString();
        }
    }
}
