/*
 * Runs the main window of the communication gateway, showing transfer statistics, the file-task
 * tree, the system message list and the status bars. The constructor builds a
 * FileTranTask.UIInterface and subscribes a handler to each of its events, and the handlers that
 * touch controls check InvokeRequired and post to the UI thread with BeginInvoke. Startup order
 * matters: the constructor runs first, then InitialDCOMForm initializes the control layer, closes
 * the splash, runs the local login dialog, builds both grids and only then enables the two
 * one-second timers that refresh everything. lockObj serializes work on the file-task tree and the
 * refresh pass, while ServiceTimeObject guards the rotating market-hours text. Menu and toolbar
 * handlers drive login and logout, user configuration upload and download, online update, local
 * users, screen lock and shutdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.IO;
using Microsoft.VisualBasic;
using MISAREN.Log;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.MACL;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.XMLStreamUI;
using MISAREN.OnlineUpdate;
using C1.Win.C1FlexGrid;

namespace MISAREN.DCOM
{
    public class frmDCOM : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cap on rows kept in the system message list: handleNewMessageFunc removes the oldest row
        /// whenever the count has reached this value before adding, so the list settles at exactly
        /// 300 rows.
        /// </summary>
        public const int LISTVIEWMSG_DISPLAYCOUNT = 300;//系统信息界面最大显示行数

        //-------------------------------------------------------------
        //-------------------- 日志和配置信息 -------------------------
        //-------------------------------------------------------------
        private string errorReason;
        /// <summary>
        /// Shared configuration singleton, read for the group list, the XML stream users, the task
        /// display interval, the user name in the title and the certificate path cleared on quit.
        /// </summary>
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        /// <summary>
        /// Logger built by the factory; the constructor subscribes logger_PublishMsgEvent to it so
        /// every published message also appears in the message list, and stores it in GlobalBuffer
        /// for other modules.
        /// </summary>
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
        /// <summary>
        /// Starts true. handleOnInitErrorFunc clears it when the control layer reports an
        /// initialization error, and InitialDCOMForm checks it right after initCtlDCOM to abort
        /// startup and show errorReason.
        /// </summary>
        public bool InitOK = true;

        //-------------------------------------------------------------
        //--------------------- 界面初始化 ----------------------------
        //-------------------------------------------------------------
        private System.ComponentModel.IContainer components;//私有成员访问级别
        /// <summary>
        /// Lock taken by task-node adds and removes, the whole refreshDCOMUI pass, the context-menu
        /// handlers and the configuration download, so the tree is never changed halfway through a
        /// refresh.
        /// </summary>
        private object lockObj = new object(); //建立同步对象
        private System.Windows.Forms.Timer updateTimer;
        /// <summary>
        /// Index into FileTaskManager.TransferingTasks of the task described in the status bar;
        /// setFileTranTaskInfoBar advances it once per DisplayTransTaskInterval seconds and wraps
        /// it back to zero.
        /// </summary>
        int dispTranTaskIndex = 0;              //正在传输文件任务索引号
        /// <summary>
        /// Time of the last switch of dispTranTaskIndex; compared with the current time on every
        /// refresh tick to decide whether to move to the next task.
        /// </summary>
        private DateTime dispTransTaskLastTime = DateTime.Now; //上次切换显示传输任务的时间
        /// <summary>
        /// Set in frmDCOM_FormClosing once closing is confirmed; from then on handleNewMessage
        /// drops every message instead of posting it to the list view.
        /// </summary>
        bool StartedClose = false; //已经开始了关闭过程
        XmlDocument dom = new XmlDocument();
        public Account accountManager = new Account();
        /// <summary>
        /// Start offset of the rotating market-hours text in the status bar. It is static, so it
        /// keeps its position across instances, and setMarketInfoStatusBar advances it by one
        /// character per tick.
        /// </summary>
        private static int ServiceTimeBegin = 0; //开始传输下一笔市场服务时间
        private String ClientID = "v2003";
        /// <summary>
        /// Market-hours text shown in the status bar marquee. It keeps this placeholder until
        /// handleOnServiceTimeUpdateFunc rebuilds it from at least one market entry, and it is only
        /// read or written under ServiceTimeObject.
        /// </summary>
        private string strServiceTime = "未从服务器取到开闭市时间！";
        /// <summary>
        /// Toggled by the context-menu scroll item; while true, setFileTranTaskInfoBar expands the
        /// tree and scrolls the grid to the task it is describing.
        /// </summary>
        private bool AutoScrollInfo = true; //自动滚屏，显示正在传送的文件信息
        /// <summary>
        /// Lock around list view updates in handleNewMessageFunc, so removing the oldest row and
        /// adding the new one happen as one step.
        /// </summary>
        private object LogObject = new object();
        /// <summary>
        /// Lock shared by handleOnServiceTimeUpdateFunc, which rebuilds strServiceTime, and
        /// setMarketInfoStatusBar, which reads it and moves ServiceTimeBegin.
        /// </summary>
        private object ServiceTimeObject = new object(); //开闭市信息的同步对象
        //-------------------------------------------------------------
        //-------------------- 在线升级模块 ---------------------------
        //-------------------------------------------------------------
        private IOnlineUpdate _onlineUpdate = ManageOnlineUpdating.GetIOnlineUpdate();
        //-------------------------------------------------------------
        private MISAREN.DCOM.FileTranTask.UIInterface uiInterface;     // UI功能类
        /// <summary>
        /// Control-layer interface, used for system initialization, login and logoff, manual
        /// downloads and configuration download. The constructor takes it from ctlDCOM, and the
        /// setter below can replace it.
        /// </summary>
        private MISAREN.DCOM.ControlerInterface.CTLInterface ctlInterface;//控制功能类
        /// <summary>
        /// Write-only property that lets the owner replace the control interface after
        /// construction.
        /// </summary>
        public MISAREN.DCOM.ControlerInterface.CTLInterface CtlInterface
        {
            set
            {
                ctlInterface =  value;
            }
        }
        /// <summary>
        /// Exposes the UIInterface built in setUIInterface, the same object the constructor hands
        /// to ctlDCOM.
        /// </summary>
        public FileTranTask.UIInterface UiInterface
        {
            get { return uiInterface; }
        }
        /// <summary>
        /// Level-0 node of the file-task grid, created by InitTreeListView. Group nodes are its
        /// children and file nodes are level-2 grandchildren, and it stays null until
        /// InitialDCOMForm has built the tree.
        /// </summary>
        private Node RootNode;                        //显示界面中文件传输树节点根
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 登录ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsmiLoginToIscp;
        private System.Windows.Forms.ToolStripMenuItem tsmiLogoutFromIscp;  //退出登录按钮
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 退出程序ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文件上传ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 历史文件下载ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文件管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 日志ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 查看日志ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 用户管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 更换当前用户ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 查看编辑用户信息ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 系统ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 参数配置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbtLoginToIscp;
        private System.Windows.Forms.ToolStripButton tsbtLogoutFromIscp;
        private System.Windows.Forms.ToolStripButton tsbUploadUserConfig;
        private System.Windows.Forms.ToolStripButton tsbDnloadUserConfig;
        private System.Windows.Forms.ToolStripButton toolStripButton5;
        private System.Windows.Forms.ToolStripButton toolStripButton6;
        private System.Windows.Forms.ToolStripButton toolStripButton8;
        private System.Windows.Forms.ToolStripButton toolStripButton9;
        private System.Windows.Forms.ToolStripButton toolStripButton10;
        private System.Windows.Forms.ToolStripButton toolStripButton11;
        private System.Windows.Forms.ToolStripLabel lblSystemTime;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem itemDir;
        private System.Windows.Forms.ToolStripMenuItem itemStart;
        private System.Windows.Forms.ToolStripMenuItem itemStop;
        private System.Windows.Forms.ToolStripMenuItem itemScroll;
        private System.Windows.Forms.ToolStripMenuItem tsmiOnlineUpdate;
        protected System.Windows.Forms.ToolStripLabel tslConnect;
        protected System.Windows.Forms.ToolStripLabel tslDisconnect;
        private System.Windows.Forms.ToolStripMenuItem tsmiLockScreen;
        /// <summary>
        /// One-second timer enabled at the end of InitialDCOMForm; each tick recolours the clock
        /// and rotates the market-hours marquee, which also prunes stale terminals.
        /// </summary>
        private System.Windows.Forms.Timer monitorISTUserTimer;             //监视筱信用户
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private GroupBox groupBox;
        /// <summary>
        /// Statistics grid: top-level rows for fund transfer and the XML interface, each with group
        /// or user child rows filled by RefreshStatisticListView.
        /// </summary>
        private NoMouseWheelGrid c1fgInstGroup;            //分组统计
        private ToolStripMenuItem tsmiLoadCHM;
        private GroupBox groupBoxFile;
        /// <summary>
        /// File-task tree grid. Owner drawing paints a progress bar in column 4, and the context
        /// menu acts on the selected level-2 file row.
        /// </summary>
        private NoMouseWheelGrid c1fgFileTask;              //文件传输
        private System.Windows.Forms.GroupBox groupBoxMessage;
        private System.Windows.Forms.ListView listViewMessage;
        private System.Windows.Forms.ColumnHeader columnHeaderTime;
        private System.Windows.Forms.ColumnHeader columnHeaderInfo;
        private ToolStripMenuItem tsmiHasNewVersion;
        private ToolStripMenuItem 审计日志ToolStripMenuItem; //审计日志菜单

        //-------------------------------------------------------------
        //------------------------ 窗体功能 ---------------------------
        //-------------------------------------------------------------
        public frmDCOM(ctlDCOM _ctlDCOM)
        {
            // 初始化界面功能
            setUIInterface();
           // Takes the command interface from the control object; every login, logoff and download
           // call in this form goes through it.
           ctlInterface = _ctlDCOM.CtlInterface;  //初始化命令系统
           // setUIInterface has already run at this point, so the control object receives the
           // fully subscribed UIInterface rather than null.
           _ctlDCOM.UiInterface = uiInterface;   //初始化文件系统
            // 初始化窗体控件
            InitializeComponent();

            // Runs after InitializeComponent because it changes label visibility; the window
            // always starts showing the disconnected icon.
            changeConnectIcon(false);// 设置连接状态
            //设置日志输出功能
            logger.PublishMsgEvent += logger_PublishMsgEvent;
            // Publishes the same logger through the GlobalBuffer singleton, so modules that log
            // through it also feed this window's message list.
            GlobalBuffer.GetInstance().Logger = logger;
            // 修改标题上是否使用EKey的提示信息
            if (ConfigInfoXML.GetInstance().UseEKey)
            {
                // Provisional title chosen by UseEKey; setWindowsTitle replaces it on every
                // refresh tick with the user number and local user name added.
                this.Text = "D-COM通信网关";
            }
            else
            {
                this.Text = "D-COM通信网关(未使用EKey)";
            }            
        }

        /// <summary>
        /// 初始化界面功能，注册界面回调事件
        /// </summary>
        private void setUIInterface()
        {
            // Reports progress on the splash screen, which stays open until
            // waitForBackgroundThreads closes it.
            frmSplashScreen.SetStatus("程序初始化 ... ...");
            uiInterface = new FileTranTask.UIInterface();
            // Each event of the transfer layer is routed to a handler of this form. Handlers that
            // update controls check InvokeRequired and use BeginInvoke, so they can be raised from
            // any thread.
            uiInterface.NewMessageEvent += new FileTranTask.UIInterface.NewMessageHandler(handleNewMessage);
            uiInterface.FileOkEvent += new FileTranTask.UIInterface.FileOkHandler(handleFileOk);
            uiInterface.OnFileDataEvent += new FileTranTask.UIInterface.OnFileDataHandler(handleOnFileData);
            uiInterface.OnSystemUpdateEvent += new FileTranTask.UIInterface.OnSystemUpdateHandler(handleOnSystemUpdate);
            uiInterface.OnServiceTimeUpdateEvent += new FileTranTask.UIInterface.OnServiceTimeUpdateHandler(handleOnServiceTimeUpdate);
            uiInterface.OnLinkOKEvent += new FileTranTask.UIInterface.OnLinkOKHandler(handleOnLinkOK);
            uiInterface.OnFileTaskChangedEvent += new FileTranTask.UIInterface.OnFileTaskChangedHandler(handleOnFileTaskChanged);
            uiInterface.OnAddedOneFileTaskEvent += new FileTranTask.UIInterface.OnAddedOneFileTaskHandler(uiDelegate_OnAddedOneFileTaskEvent);
            uiInterface.OnRomovedOneFileTaskEvent += new FileTranTask.UIInterface.OnRomovedOneFileTaskHandler(uiDelegate_OnRomovedOneFileTaskEvent);
            uiInterface.OnInitErrorEvent += new FileTranTask.UIInterface.OnInitErrorHandler(handleOnInitError);
            uiInterface.ChangeCommunicationStateIconEvent += new FileTranTask.UIInterface.ChangeCommunicationStateIconDgt(uiInterface_ChangeCommunicationStateIconEvent);
            uiInterface.ChangeCommunicationButtonStatusEvent += new FileTranTask.UIInterface.ChangeCommunicationButtonStatusDgt(uiInterface_ChangeCommunicationButtonStatusEvent);
            new C1.Win.C1FlexGrid.C1FlexGrid();
            frmSplashScreen.SetStatus("Windows窗体初始化 ... ...");
        }

        /// <summary>
        /// 取得主窗体
        /// </summary>
        /// <returns>主窗体</returns>
        private Form uiInterface_GetMainWindowEvent()
        {
            return this;
        }

        /// <summary>
        /// 通信模块回调：修改登录和退出按钮的可用性
        /// </summary>
        /// <param name="_loginButton">登录按钮是否可用</param>
        /// <param name="_logoutButton">退出按钮是否可用</param>
        private void uiInterface_ChangeCommunicationButtonStatusEvent(bool _loginButton, bool _logoutButton)
        {
            // When called off the UI thread, the update is posted with BeginInvoke and the caller
            // returns without waiting; on the UI thread it runs at once.
            if (this.InvokeRequired)
            {
                FileTranTask.UIInterface.ChangeCommunicationButtonStatusDgt _delegate =
                    new FileTranTask.UIInterface.ChangeCommunicationButtonStatusDgt(changeCommunicationButtonStatus);
                this.BeginInvoke(_delegate, new object[] { _loginButton, _logoutButton });
            }
            else
            {
                changeCommunicationButtonStatus(_loginButton, _logoutButton);
            }
        }

        /// <summary>
        /// 修改登录、退出和配置上传下载按钮的可用性
        /// </summary>
        /// <param name="_loginButton">登录按钮是否可用</param>
        /// <param name="_logoutButton">退出按钮是否可用</param>
        private void changeCommunicationButtonStatus(bool _loginButton, bool _logoutButton)
        {
            // The login menu item and button follow the first flag. The logout pair and both
            // configuration buttons follow the second, so configuration upload and download are
            // only clickable while logout is.
            this.tsmiLoginToIscp.Enabled = _loginButton;
            this.tsbtLoginToIscp.Enabled = _loginButton;
            this.tsmiLogoutFromIscp.Enabled = _logoutButton;
            this.tsbtLogoutFromIscp.Enabled = _logoutButton;
            this.tsbUploadUserConfig.Enabled = _logoutButton;
            this.tsbDnloadUserConfig.Enabled = _logoutButton;
        }

        /// <summary>
        /// 通信模块回调：修改连接状态图标
        /// </summary>
        /// <param name="_state">是否已连接</param>
        private void uiInterface_ChangeCommunicationStateIconEvent(bool _state)
        {
            // Same marshalling pattern as the button-status callback: BeginInvoke off the UI
            // thread, direct call on it.
            if (this.InvokeRequired)
            {
                FileTranTask.UIInterface.ChangeCommunicationStateIconDgt _delegate =
                    new FileTranTask.UIInterface.ChangeCommunicationStateIconDgt(changeConnectIcon);
                this.BeginInvoke(_delegate, new object[] { _state });
            }
            else
            {
                changeConnectIcon(_state);
            }
        }

        /// <summary>
        /// 初始化D-COM通信网关
        /// </summary>
        /// <returns>初始化结果</returns>
        private int initCtlDCOM()
        {
            frmSplashScreen.SetStatus("初始化D-COM通信网关... ...");
            // Registers this form as the main window of the IscpLogin singleton before the control
            // layer starts initializing.
            IscpLogin.GetInstance().MainWindow = this;
            // InitialDCOMForm treats a return of -1 as failure and any other value as success.
            return ctlInterface.InitialDCOMSystem();
        }

        /// <summary>
        /// 初始化在线升级模块
        /// </summary>
        private void initOnlineUpdate()
        {
            // Initializes the online update module, then subscribes to AvailableVersionEvent.
            // Called from the Load handler, so version notices are handled only once the form is
            // loading.
            _onlineUpdate.Init();
            _onlineUpdate.AvailableVersionEvent += new AvailableVersionDgt(onlineUpdate_AvailableVersionEvent);
        }

        /// <summary>
        /// 初始化主窗体
        /// </summary>
        /// <returns>成功为0，失败为-1</returns>
        public int InitialDCOMForm()
        {
            try
            {
                // Steps run in a fixed order: control layer, InitOK check, splash close, local
                // login, grid construction and finally the timers. The timers come last so no tick
                // runs before RootNode and both grids exist.
                if (-1 == initCtlDCOM())
                {
                    // A -1 from the control layer marks the form as failed and returns without
                    // showing anything here.
                    InitOK = false;
                    return -1;
                }
                logger.PublishMsg(LogLevel.Debug, "初始化D-COM通信网关OK");
                // OnInitErrorEvent may have cleared InitOK during initCtlDCOM even when it did not
                // return -1; in that case errorReason is shown and startup stops.
                if (!InitOK)
                {
                    exceptionSplashScreenForm();
                    return -1;
                }
                // Closes the splash before the modal local-login dialog so the dialog is not
                // hidden behind it.
                waitForBackgroundThreads();
                logger.PublishMsg(LogLevel.Debug, "等待工作线程就绪OK.");
                // The return value is not checked; localUserLogin returns 0 even when its dialog
                // failed to open.
                localUserLogin();
                logger.PublishMsg(LogLevel.Debug, "本地用户登录OK");
                InitStatisticListView();
                InitTreeListView();
                logger.PublishMsg(LogLevel.Debug, true, "欢迎使用D-COM通信网关,程序版本日期是20180315");
                // Both timers fire every 1000 ms: updateTimer refreshes the grids and the file
                // status bar, monitorISTUserTimer handles the clock and the marquee.
                updateTimer.Enabled = true;
                monitorISTUserTimer.Enabled = true;
            }
            catch (System.Exception ex)
            {
                // Any exception during startup is shown with its message, stack trace and type,
                // logged, and turned into a -1 result.
                MessageBox.Show("初始化DCOM窗体失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)",
                    "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.PublishMsg(LogLevel.Error, true, "初始化DCOM窗体失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
                // An exception is shown and logged, and the form is not run.
                return -1;
            }
            // Reached only when every step finished and both timers are running.
            return 0;
        }

        /// <summary>
        /// 本地用户登录
        /// </summary>
        /// <returns>结果</returns>
        private int localUserLogin()
        {
            try
            {
                // The login dialog gets the account manager and the UI interface and is shown
                // modally with this form as owner, so startup blocks until it closes.
                frmLocalUserLogin _frmLocalUserLogin = new frmLocalUserLogin(accountManager, uiInterface);
                logger.PublishMsg(LogLevel.Debug, "初始化本地用户登录窗体OK");
                logger.PublishMsg(LogLevel.Debug, "开始显示本地用户登录窗体");
                _frmLocalUserLogin.ShowDialog(this);
                logger.PublishMsg(LogLevel.Debug, "显示本地用户登录窗体OK.");
            }
            catch (System.Exception ex)
            {
                // A failure is shown and logged, but the method still returns 0 and startup goes
                // on.
                MessageBox.Show("初始化本地用户登录系统窗体失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)",
                    "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.PublishMsg(LogLevel.Error, true, "初始化本地用户登录系统窗体失败，原因:" + ex.Message + "，位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
            return 0;
        }

        /// <summary>
        /// 工作线程就绪后关闭闪烁窗口
        /// </summary>
        private void waitForBackgroundThreads()
        {
            // Makes the form a top-level window, then closes the splash screen.
            TopLevel = true;
            frmSplashScreen.CloseForm();
        }

        #region UI显示功能回调函数和辅助函数
        /// <summary>
        /// 界面显示日志信息，逻辑事件
        /// </summary>
        /// <param name="_msg">要显示的信息</param>
        /// <param name="_logLevel">日志级别</param>
        void logger_PublishMsgEvent(string _msg, LogLevel _logLevel)
        {
            // The logger supplies (message, level) while handleNewMessage takes (level, message),
            // so the arguments are swapped here.
            handleNewMessage(_logLevel, _msg);
        }

        /// <summary>
        /// 根据是否已连接修改界面连接状态图标
        /// </summary>
        /// <param name="_connect">是否已连接，true或false</param>
        private void changeConnectIcon(bool _connect)
        {
            // Exactly one of the two labels is visible at any time: the connected one when true,
            // the disconnected one when false.
            if (_connect)
            {
                this.tslDisconnect.Visible = false;
                this.tslConnect.Visible = true;
            }
            else
            {
                this.tslConnect.Visible = false;
                this.tslDisconnect.Visible = true;
            }
        }

        /// <summary>
        /// 界面显示日志信息
        /// </summary>
        /// <param name="message">要显示的信息</param>
        /// <param name="level">日志级别</param>
        protected void handleNewMessageFunc(LogLevel level, string message)
        {
            // Reached either directly on the UI thread or through BeginInvoke from
            // handleNewMessage; the lock keeps the trim and the add together.
            lock (LogObject)
             {
                try
                {
		    // 超过设定的显示条数时，删除最早的一条
                    if (this.listViewMessage.Items.Count >= LISTVIEWMSG_DISPLAYCOUNT)
                    {
                        // Removing index 0 drops the oldest message, since new rows are always
                        // appended at the end.
                        this.listViewMessage.Items.RemoveAt(0);
                    }
                    
                    // 显示日志信息
                    string[] nodes = new string[] { System.DateTime.Now.ToString(), message };
                    // Each row holds two columns: the current local time as text and the message.
                    ListViewItem node = new ListViewItem(nodes);
                    this.listViewMessage.Items.Add(node);
                    // A width of -2 asks the ListView to size each column to fit its header and
                    // contents, redone after every add.
                    this.listViewMessage.Columns[0].Width = -2;
                    this.listViewMessage.Columns[1].Width = -2;
                    // Error is red, Warning blue, Info green and Debug black; any other level
                    // keeps the list's default colour.
                    if (level == LogLevel.Error){
                        node.ForeColor = Color.Red;
                    }
                    if (level == LogLevel.Warning){
                        node.ForeColor = Color.Blue;
                    }
                    if (level == LogLevel.Info){
                        node.ForeColor = Color.Green;
                    }
                    if (level == LogLevel.Debug){
                        node.ForeColor = Color.Black;
                    }
                    // Scrolls to the row just added so the newest message stays in view.
                    this.listViewMessage.Items[this.listViewMessage.Items.Count - 1].EnsureVisible();
                }
                catch (System.Exception ex)
                {
                    // Display errors are shown in a message box and not propagated to the thread
                    // that logged.
                    MessageBox.Show("handle new message exception: " + ex.Message);
                }
            }
        }
        //给界面的显示函数加一层壳，用场景是当界面加载后，再接收到信息
        protected void handleNewMessage(LogLevel level, string message)
        {
            try
            {
                // After closing has begun messages are dropped silently, so nothing is posted to a
                // list view that is being torn down.
                if (!StartedClose)
                {
                    // The thread check is made on the list view itself; off the UI thread the call
                    // is queued with BeginInvoke and the caller does not wait.
                    if (listViewMessage.InvokeRequired)
                    {
                        listViewMessage.BeginInvoke(
                            new handleNewMessageDelegate(handleNewMessageFunc),
                            new object[] { level, message });
                    }
                    else
                    {
                        this.handleNewMessageFunc(level, message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure to post or display is shown with its type and stack trace.
                MessageBox.Show("显示日志失败,原因:" + ex.Message + "(" + ex.GetType().ToString() +
                    "类型异常),位置:\r\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// 在错误情况下退出
        /// </summary>
        /// <returns>错误代码</returns>
        private int exceptionSplashScreenForm()
        {
            // 关闭界面功能
            frmSplashScreen.SplashForm.Visible = false;            
            // errorReason is the text stored by handleOnInitErrorFunc when the control layer
            // reported an initialization error.
            MessageBox.Show(errorReason);
            // 关闭闪烁窗口
            frmSplashScreen.CloseForm();            
            // Returns 0, but its caller returns -1 right after it in every case.
            return (0);
        }

       
        /// <summary>
        /// 初始化分组统计表列表
        /// </summary>
        private void InitStatisticListView()
        {
            try
            {
                // 取得分组定义
                Dictionary<string, EtyInstGroupInfo> _groups = this.ctlInterface.GetInstFileDires();
                // 生成编码与名称间的对应表
                Dictionary<string, string> _groupID2Comment = HelpTool.GenerateInstIDToComment(_groups);
                // 取得所有的组编码
                List<string> _groupIDs = HelpTool.GetValueListFromHashtable(_groups);
                // 按组编码排序
                _groupIDs.Sort();

                // 统计信息中的资金划拨统计行
                Row rowISTInstTitle = c1fgInstGroup.Rows.Add();
                // RefreshStatisticListView finds this row by this exact title text, so the text
                // and the one checked there must stay the same.
                rowISTInstTitle[0] = "资金划拨";
                // The row is made a node before its level is set, which gives it a level-0 tree
                // node that the group nodes hang from.
                rowISTInstTitle.IsNode = true;
                rowISTInstTitle.Node.Level = 0;

                // 清空节点集合
                Node nodeISTGroup;

                // 添加新组织的树节点
                foreach (string _one in _groupIDs)
                {
                    // Because the IDs are sorted, "00" is inserted as first child and the others
                    // are appended in order: IDs "02", "00", "01" give 00, 01, 02. Each label
                    // starts with the two-character ID, which refresh reads back with Substring(0,
                    // 2).
                    nodeISTGroup = null;
                    // 生成树节点
                    if (_one == "00")
                    {
                        // The label carries the group comment in parentheses when it is non-empty,
                        // for example "01分组(comment)", and is just "01分组" otherwise.
                        if (!String.IsNullOrEmpty(_groupID2Comment[_one]))
                        {
                            nodeISTGroup = rowISTInstTitle.Node.AddNode(
                                NodeTypeEnum.FirstChild,
                                _one + "分组(" + _groupID2Comment[_one] + ")");
                        }
                        else
                        {
                            nodeISTGroup = rowISTInstTitle.Node.AddNode(
                                NodeTypeEnum.FirstChild,
                                _one + "分组");
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(_groupID2Comment[_one]))
                        {
                            nodeISTGroup = rowISTInstTitle.Node.AddNode(
                                NodeTypeEnum.LastChild,
                                _one + "分组(" + _groupID2Comment[_one] + ")");
                        }
                        else
                        {
                            nodeISTGroup = rowISTInstTitle.Node.AddNode(
                                NodeTypeEnum.LastChild,
                                _one + "分组");
                        }
                    }

                    // 建立分组树节点对于资金系统的标记
                    nodeISTGroup.Key = "ZJJS";
                }

                // 统计信息中的XML接口命令统计行
                Row rowXMLInstTitle = c1fgInstGroup.Rows.Add();
                // Second top-level row; refresh matches this title text to fill the XML totals.
                rowXMLInstTitle[0] = "XML接口";
                rowXMLInstTitle.IsNode = true;
                rowXMLInstTitle.Node.Level = 0;
                {
                    // 生成新的系统分组
                    Node nodeXMLSystemGroup = rowXMLInstTitle.Node.AddNode(NodeTypeEnum.LastChild, "DCOM终端");
                    // This key sends the node to the XML System Group branch of the refresh, which
                    // shows file counters only.
                    nodeXMLSystemGroup.Key = "XML System Group";                   
                    {
                        // 取得XML用户列表
                        List<EtyXMLSTRMUIUser> _xmlUIUserList = this.config.Get_XMLSTRMUIUserInfo();
                        // 生成新的树节点
                        Node nodeXMLUserGroup;
                        // Each configured XML user gets a node labelled with the user name, added
                        // directly under the XML row beside the terminal node. Refresh looks that
                        // name up in the session set.
                        foreach (EtyXMLSTRMUIUser _one in _xmlUIUserList)
                        {
                            // 清空节点集合
                            nodeXMLUserGroup = null;
                            // 生成树节点
                            nodeXMLUserGroup = rowXMLInstTitle.Node.AddNode(NodeTypeEnum.LastChild, _one.UserName);
                            // 建立树节点对于XML系统的标记
                            nodeXMLUserGroup.Key = "XML User Group";
                        }

                        // 设置界面列表的显示列宽，均分
                        int _nWidth = this.c1fgInstGroup.Width / 6 - 1;
                        // Each of the six columns gets an equal share less one pixel, with integer
                        // division: a grid 848 wide gives 848 / 6 = 141, so 140 per column.
                        this.c1fgInstGroup.Cols[0].Width = _nWidth;
                        this.c1fgInstGroup.Cols[1].Width = _nWidth;
                        this.c1fgInstGroup.Cols[2].Width = _nWidth;
                        this.c1fgInstGroup.Cols[3].Width = _nWidth;
                        this.c1fgInstGroup.Cols[4].Width = _nWidth;
                        this.c1fgInstGroup.Cols[5].Width = _nWidth;
                    }
                }
            }
            catch (Exception ex)
            {
                // Build errors are shown in a message box, and the rows added before the failure
                // stay in the grid.
                MessageBox.Show(ex.Message, "Info");
            }
        }
        /// <summary>
        /// 初始化文件树列表
        /// </summary>
        private void InitTreeListView()
        {
            try
            {
                // 添加传输文件树节点根数据
                Row rowInstTitle = c1fgFileTask.Rows.Add();
                // Root title row of the file-task grid; each group and file row is placed beneath
                // it.
                rowInstTitle[0] = "结算公司文件";
                // 这里需要注意C1FlexGrid树结构显示的使用方式和顺序！
                rowInstTitle.IsNode = true;
                rowInstTitle.Node.Level = 0;
                // Kept for FindGroupNode, task adds and removes, and the expand and scroll logic
                // in setFileTranTaskInfoBar.
                RootNode = rowInstTitle.Node;

                // 数据树为空显示，便于理解界面用
                RootNode.AddNode(NodeTypeEnum.LastChild, "目前没有文件");
            }
            catch (System.Exception ee)
            {
                // A failure is shown in a message box, and RootNode may then still be null.
                MessageBox.Show("populate grid empty exception " + ee.Message);
            }
        }

        /// <summary>
        /// 调整界面显示时各列数据的显示宽度
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void Iscp_SizeChanged(object sender, System.EventArgs e)
        {
            // Repeats the equal split on every resize: a grid 600 wide gives 600 / 6 - 1 = 99 per
            // column.
            int width = this.c1fgInstGroup.Width / 6 - 1;
            this.c1fgInstGroup.Cols[0].Width = width;
            this.c1fgInstGroup.Cols[1].Width = width;
            this.c1fgInstGroup.Cols[2].Width = width;
            this.c1fgInstGroup.Cols[3].Width = width;
            this.c1fgInstGroup.Cols[4].Width = width;
            this.c1fgInstGroup.Cols[5].Width = width;
        }
        #endregion   //界面显示功能回调函数和辅助函数
        //-------------------------------------------------------------
        //------------- 传输、加解密和验签模块的回调函数              --
        //-------------------------------------------------------------
        #region UI传输功能回调函数和辅助函数
        /// <summary>
        /// UI功能模块回调：刷新分组统计列表信息
        /// </summary>
        private void RefreshStatisticListView()
        {
            try
            {
                // Singleton that holds every counter shown in the statistics grid, both overall
                // and per group.
                ManageInstTran _oInstTran = ManageInstTran.GetInstance();
                // Whether "IST" appears in this group list decides if fund-transfer rows show
                // numbers or the "未开通" marker.
                List<string> _groups = this.config.Get_MyGroupConfigValue();
                string _cmdName;

                // 更新实现开户指令、非交易业务、资金交收业务的统计
                for (int i = 1; i < c1fgInstGroup.Rows.Count; i++)
                {
                    // Starts at row 1 because row 0 is the fixed header row set up by the
                    // designer.
                    Row _rowInst = c1fgInstGroup.Rows[i];
                    _cmdName = _rowInst[0] as string;
                    // The two top-level rows are recognized by their title text; every other row
                    // is handled by the key stored on its node.
                    switch (_cmdName){
                        case "资金划拨":
                            if (_groups.Contains("IST")){
                                // Column 1 is pending (total minus sent), 2 sent, 3 succeeded, 4
                                // failed, 5 received. With a total of 10 and 7 sent, column 1
                                // shows 3.
                                _rowInst[1] = _oInstTran.ISTSXNumTotal
                                                  - _oInstTran.ISTSXNumSent;
                                _rowInst[2] = _oInstTran.ISTSXNumSent;
                                _rowInst[3] = _oInstTran.ISTSXNumOK;
                                _rowInst[4] = _oInstTran.ISTSXNumBad;
                                _rowInst[5] = _oInstTran.ISTXXNumTotal;
                            }else{
                                // When the fund group is not configured, column 1 shows "未开通" and
                                // the other counters are blanked.
                                _rowInst[1] = "未开通";
                                _rowInst[2] = String.Empty;
                                _rowInst[3] = String.Empty;
                                _rowInst[4] = String.Empty;
                                _rowInst[5] = String.Empty;
                            }
                            break;
                        case "XML接口":
                            // 取命令发送总数和应答总数
                            ulong _sxisfTotalNum = 0;
                            ulong _xxisfTotalNum = 0;
                            // Adds up each live XML stream session's counters in both directions,
                            // to be combined with the file counters below.
                            foreach (KeyValuePair<string, EtyUserSessionData> _kvp in XMLStreamServer.GetInstance().UserSessDataSet)
                            {
                                _sxisfTotalNum += _kvp.Value.SentToISCPCount;
                                _xxisfTotalNum += _kvp.Value.SentToUserCount;
                            }
                            // Column 1 is file records not yet sent, and columns 2 and 5 add the
                            // session totals. With RecNum 20, SentRecNum 15 and 4 session sends,
                            // column 1 is 5 and column 2 is "19".
                            _rowInst[1] = _oInstTran.XMLSXISF_File.RecNum - (ulong)_oInstTran.XMLSXISF_File.SentRecNum;
                            _rowInst[2] = ((ulong)_oInstTran.XMLSXISF_File.SentRecNum + _sxisfTotalNum).ToString();
                            _rowInst[3] = _oInstTran.XMLSXISF_File.OKRecNum;
                            _rowInst[4] = _oInstTran.XMLSXISF_File.BadRecNum;
                            _rowInst[5] = (_oInstTran.XMLXXISF_File.RecNum + _xxisfTotalNum).ToString();
                            break;
                        default:
                            // 更新各分组的统计
                            String _nodeKey = _rowInst.Node.Key as String;
                            // Keys were set when the grid was built: ZJJS for fund groups, and the
                            // two XML keys for the terminal node and the user nodes.
                            switch (_nodeKey)
                            {
                                case "ZJJS":
                                    // 更新资金系统的分组信息
                                    String _groupCode = _rowInst[0] as string;
                                    // Takes the group code from the first two characters of the
                                    // label, so "01分组(comment)" gives "01".
                                    _groupCode = _groupCode.Substring(0, 2);
                                    if (_groups.Contains("IST"))
                                    {
                                        _rowInst[1] = _oInstTran.GetISTSXNumTotal(_groupCode) - _oInstTran.GetISTSXNumSent(_groupCode);
                                        _rowInst[2] = _oInstTran.GetISTSXNumSent(_groupCode);
                                        _rowInst[3] = _oInstTran.GetISTSXNumOK(_groupCode);
                                        _rowInst[4] = _oInstTran.GetISTSXNumBad(_groupCode);
                                        _rowInst[5] = _oInstTran.GetISTXXNumTotal(_groupCode);                                     
                                    }
                                    else
                                    {
                                        _rowInst[1] = "未开通";
                                        _rowInst[2] = String.Empty;
                                        _rowInst[3] = String.Empty;
                                        _rowInst[4] = String.Empty;
                                        _rowInst[5] = String.Empty;
                                    }
                                    break;

                                case "XML User Group":
                                    // The row label is the user name. A user with no live session
                                    // shows "未连接" in both count columns, and a dash in the others.
                                    String _user = _rowInst[0] as String;
                                    if (!XMLStreamServer.GetInstance().UserSessDataSet.ContainsKey(_user))
                                    {
                                        _rowInst[1] = "-";
                                        _rowInst[2] = "未连接";
                                        _rowInst[3] = "-";
                                        _rowInst[4] = "-";
                                        _rowInst[5] = "未连接";
                                    }
                                    else
                                    {
                                        _rowInst[1] = "-";
                                        _rowInst[2] = XMLStreamServer.GetInstance().UserSessDataSet[_user].SentToISCPCount;
                                        _rowInst[3] = "-";
                                        _rowInst[4] = "-";
                                        _rowInst[5] = XMLStreamServer.GetInstance().UserSessDataSet[_user].SentToUserCount;
                                    }
                                    break;
                                case "XML System Group":
                                    // Unlike the XML title row, this node shows the file counters
                                    // alone, without the per-session totals added.
                                    _rowInst[1] = _oInstTran.XMLSXISF_File.RecNum - (ulong)_oInstTran.XMLSXISF_File.SentRecNum;
                                    _rowInst[2] = _oInstTran.XMLSXISF_File.SentRecNum;
                                    _rowInst[3] = _oInstTran.XMLSXISF_File.OKRecNum;
                                    _rowInst[4] = _oInstTran.XMLSXISF_File.BadRecNum;
                                    _rowInst[5] = _oInstTran.XMLXXISF_File.RecNum;
                                    break;
                                default:
                                    break;
                            }
                            break;
                    }
                }
            }
            catch (Exception ee)
            {
                // Errors are logged and swallowed, so the next timer tick tries the refresh again.
                logger.PublishMsg(LogLevel.Error, true, "更新实时开户指令,非交易业务,资金交收业务的统计时失败，原因:"
                    + ee.Message + "位置:" + ee.StackTrace + "(" + ee.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// 获取树节点对象
        /// </summary>
        /// <param name="GroupTitle">树节点标题</param>
        /// <returns>树节点对象</returns>
        private Node FindGroupNode(string GroupTitle)
        {
            // Scans the root's direct children in order and returns the first whose column-0 text
            // equals the title. If none matches, a new group node is appended, so repeated calls
            // with one title reuse one node.
            for (Node _node = RootNode.GetNode(NodeTypeEnum.FirstChild);
                _node != null;
                _node = _node.GetNode(NodeTypeEnum.NextSibling))
            {
                if (_node.Row[0].ToString() == GroupTitle)
                {
                    return _node;
                }
            }

            return RootNode.AddNode(NodeTypeEnum.LastChild, GroupTitle);
        }

        /// <summary>
        /// 界面以显示树型列表添加一个文件传输任务信息
        /// </summary>
        /// <param name="ClientFileTaskAdded">要添加的文件任务对象</param>
        private void AddOneFileTaskToTreeList(ClientFileTask ClientFileTaskAdded)
        {
            // Runs on the UI thread through BeginInvoke and holds lockObj so a refresh pass never
            // sees the tree half-changed.
            lock (lockObj)
            {
                // 树节点插入文件滚动列表
                if (RootNode.Children == 1)
                {
                    // When the placeholder row is the root's only child it is removed before the
                    // first real group is added.
                    Node _node = RootNode.GetNode(NodeTypeEnum.FirstChild);
                    if (_node.Row[0].ToString() == "目前没有文件")
                    {
                        _node.RemoveNode();
                    }
                }

                // The task is filed under the group node whose title equals its GroupTitle,
                // created on first use.
                Node _groupNode = FindGroupNode(ClientFileTaskAdded.CFTInfo.GroupTitle);
                // The file node's label is the file name, and its icon comes from the file name.
                Node _fileNode = _groupNode.AddNode(NodeTypeEnum.LastChild,
                        ClientFileTaskAdded.CFTInfo.FileName, ClientFileTaskAdded,
                        FileImage.GetFileIcon(ClientFileTaskAdded.CFTInfo.FileName));
                // Columns 1 to 6 hold side, length with thousands separators (1234567 becomes
                // "1,234,567"), file time, progress, status and path. The progress text in column
                // 4 is what flex_OwnerDrawCell parses.
                _fileNode.Row[1] = ClientFileTaskAdded.CFTInfo.Side;
                _fileNode.Row[2] = ClientFileTaskAdded.CFTInfo.FileLength.ToString("N0");
                _fileNode.Row[3] = ClientFileTaskAdded.CFTInfo.FileTime.ToString("yyyy-MM-dd HH:mm:ss");
                _fileNode.Row[4] = ClientFileTaskAdded.CFTInfo.ProgressString;
                _fileNode.Row[5] = ClientFileTaskAdded.CFTInfo.Status.ToString();
                _fileNode.Row[6] = ClientFileTaskAdded.CFTInfo.FilePath;
                // The node key holds the task so later handlers can cast it back, and the task
                // keeps its node so removal and status-bar scrolling can find the row.
                _fileNode.Key = ClientFileTaskAdded;
                ClientFileTaskAdded.CFTInfo.TreeNode = _fileNode;
            }
        }

        /// <summary>
        /// 界面树形列表添加文件任务操作回调函数
        /// </summary>
        /// <param name="ClientFileTaskAdded">要添加的文件任务对象</param>
        private void uiDelegate_OnAddedOneFileTaskEvent(ClientFileTask ClientFileTaskAdded)
        {
            // Always posts with BeginInvoke on the grid, so the add runs later on the UI thread
            // even when raised there.
            AddOneFileTaskToTreeListDelegate _delegate =
                new AddOneFileTaskToTreeListDelegate(AddOneFileTaskToTreeList);
            this.c1fgFileTask.BeginInvoke(_delegate, new object[] { ClientFileTaskAdded });
        }        

        /// <summary>
        /// 界面显示树形列表移出一个文件传输任务信息
        /// </summary>
        /// <param name="ClientFileTaskRemoved">要删除的文件任务对象</param>
        private void RomovedOneFileTaskFromTreeList(ClientFileTask ClientFileTaskRemoved)
        {
            lock (lockObj)
            {
                // A task that never got a tree node is ignored, for example one removed before its
                // add was processed.
                if ( null == ClientFileTaskRemoved.CFTInfo.TreeNode)
                {
                    return;
                }

                Node _findNode = ClientFileTaskRemoved.CFTInfo.TreeNode as Node;
                // The parent group is read before the file node is removed, so an emptied group
                // can be deleted afterwards.
                Node _groupNode = _findNode.GetNode(NodeTypeEnum.Parent);
                _findNode.RemoveNode();
                // A group left without file nodes is removed along with its last file.
                if (0 == _groupNode.Children)
                {
                    _groupNode.RemoveNode();
                }

                // 如果没有文件节点，则显示为空
                if (RootNode.Children == 0)
                {
                    // When the last group is gone, the placeholder row is put back so the tree is
                    // never shown empty.
                    RootNode.AddNode(NodeTypeEnum.LastChild, "目前没有文件");
                }
            }
        }

        /// <summary>
        /// 界面树形列表移出文件任务操作回调函数
        /// </summary>
        /// <param name="ClientFileTaskRemoved">要删除的文件任务对象</param>
        private void uiDelegate_OnRomovedOneFileTaskEvent(ClientFileTask ClientFileTaskRemoved)
        {
            // Posted like the add, so a remove raised after an add runs after it on the UI thread.
            RomovedOneFileTaskFromTreeListDelegate _delegate =
                new RomovedOneFileTaskFromTreeListDelegate(RomovedOneFileTaskFromTreeList);
            this.c1fgFileTask.BeginInvoke(_delegate, new object[] { ClientFileTaskRemoved });
        }        
        #endregion   //UI传输功能回调函数和辅助函数
        
        #region 界面信息主动更新函数
        /// <summary>
        /// 界面任务栏信息显示，更新任务栏时间显示信息
        /// </summary>
        private void setTimerTip()
        {
            try
            {
                //设置时钟线程异常情况指示
                if (COMMSTATUS.Connected == GlobalBuffer.GetInstance().CommStatus){
                    // Green while connected. Otherwise the clock turns red and beeps, and since
                    // this runs every second the beep repeats until the link returns.
                    this.lblSystemTime.ForeColor = System.Drawing.Color.Green;
                }else{
                    this.lblSystemTime.ForeColor = System.Drawing.Color.Red;
                    Interaction.Beep();
                }
                // Shows the current local time in long time format.
                lblSystemTime.Text = System.DateTime.Now.ToLongTimeString();
            }
            catch (System.Exception e)
            {
                logger.PublishMsg(LogLevel.Error, true, "设置主窗体时钟提示失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// EKey版的程序，主窗体标题显示加入证书信息
        /// </summary>
        private void setWindowsTitle()
        {
            try
            {
                if (ConfigInfoXML.GetInstance().UseEKey)
                {
                    // Rebuilt on every refresh tick from the configured user number and the
                    // current local account, so a change of local user shows up within a second.
                    this.Text = "D-COM通信网关 ( 用户号： " + config.DisplayUserName +
                        " , 本地用户名： " + this.accountManager.Current.name +" ) ";
                }
                else
                {
                    this.Text = "D-COM通信网关(未使用EKey) ( 用户号： " + config.DisplayUserName +
                        " , 本地用户名： " + this.accountManager.Current.name + " ) ";                    
                }
            }
            catch (System.Exception e)
            {
                // Failures are logged and the previous title is kept.
                logger.PublishMsg(LogLevel.Error, true, "设置主窗体标题信息失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// 检查并删除失去控制的用户连接
        /// </summary>
        /// <returns>当前在线用户数量</returns>
        private int checkOnlineUser()
        {
            // 获取当前数据统计时点
            DateTime _now = System.DateTime.Now;
            // 获取现有表连接
            Dictionary<String, EtyISTUserInfo> _userConnections = GlobalBuffer.GetInstance().ISTUserLogin;

            // 检查每一个连接，由于在遍历列表时无法删除元素，因此先偿试查出不正常的连接
            List<string> _expireUsers = new List<String>();
            // Expired keys are collected first and removed in a second loop, because removing
            // entries while enumerating a Dictionary throws.
            TimeSpan _deadTime = new TimeSpan();
            foreach (KeyValuePair<string, EtyISTUserInfo> _kvp in _userConnections)
            {
                // 取两个时间差
                _deadTime = _now - _kvp.Value.LastOnline;
                // A connection whose last heartbeat is 30000 milliseconds or more before _now
                // counts as expired and is removed below.
                if (_deadTime.TotalMilliseconds >= 30000)
                {
                    // A user last seen at 10:00:00 and checked at 10:00:31 is 31000 ms old and
                    // goes on the list; one seen at 10:00:05 is 26000 ms old and stays.
                    _expireUsers.Add(_kvp.Key);
                }
            }
            // 删除无效连接
            EtyISTUserInfo _etyUser;
            foreach (String _user in _expireUsers)
            {
                // The user record is read before removal so the warning can name the user, the
                // machine IP and the last heartbeat.
                _etyUser = _userConnections[_user];
                _userConnections.Remove(_user);
                // 记录系统日志
                logger.PublishMsg(LogLevel.Warning, _etyUser.UserBaseInfo.name +
                        "用户(机器IP:" + _etyUser.MachineIP + ",最后心跳时间:" + _etyUser.LastOnline + ")" +
                        "由于长时间未响应，D-COM网关将该用户强制退出."
                    );
            }

            // Returns the number of users left after the stale ones were removed.
            return (_userConnections.Count);
        }

        /// <summary>
        /// 界面信息栏显示在线终端数量
        /// </summary>
        private void setISTConnectedInfo()
        {
            try
            {
                // 检查和删除失去连接的用户
                int _connNum = checkOnlineUser();
                // The status label shows how many terminals are currently connected.
                toolStripStatusLabel2.Text = "共有" + _connNum + "个终端接入D-COM通信网关";
            }
            catch (System.Exception e)
            {
                logger.PublishMsg(LogLevel.Error, true, "设置任务栏开市信息失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// 界面显示任务栏数据
        /// </summary>
        private void setMarketInfoStatusBar()
        {
            try
            {
                // handleOnServiceTimeUpdateFunc builds the text under the same lock, so the
                // marquee never reads a half-built text.
                lock (this.ServiceTimeObject)
                {
                    // 检查和删除失去连接的用户
                    int _connNum = checkOnlineUser();
                    // 界面信息栏显示开放市信息，和设置任务栏时间显示信息
                    this.toolStripStatusLabel2.Text = "共有" + _connNum + "个终端接入D-COM通信网关 ";
                    // 滚动显示开闭市信息
                    ServiceTimeBegin = ServiceTimeBegin > this.strServiceTime.Length ? 0 : ServiceTimeBegin;   
                    // Shows the text rotated left by ServiceTimeBegin characters: for "ABCDE" and
                    // an offset of 2 this gives "CDE" followed by "AB". The guard above resets an
                    // offset left past the end by a shorter rebuilt text.
                    this.toolStripStatusLabel2.Text += this.strServiceTime.Substring(ServiceTimeBegin, this.strServiceTime.Length - ServiceTimeBegin);
                    this.toolStripStatusLabel2.Text += this.strServiceTime.Substring(0, ServiceTimeBegin);
                    // Moves one character per tick and wraps by the text length: with length 5,
                    // offset 4 becomes 0.
                    ServiceTimeBegin = (ServiceTimeBegin + 1) % this.strServiceTime.Length;
                }
            }
            catch (System.Exception e)
            {
                // The log entry includes the current market-hours text.
                logger.PublishMsg(LogLevel.Error, true, "设置任务栏开市信息失败,开市信息:" + strServiceTime
                        + "，原因:" + e.Message + ",位置:" + e.StackTrace + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// 界面任务栏上的文件传输信息
        /// </summary>
        private void setFileTranTaskInfoBar()
        {
	        // 取进入传输队列的任务数量
            try
            {
                ClientFileTask _clientFileTask = null;
                // List of transferring tasks; its count is checked before it is indexed.
                List<ClientFileTask> _clientFileTasks = FileTaskManager.GetInstance().TransferingTasks;

                // 每次执行UI刷新时取一个传输任务
                TimeSpan timedelta = DateTime.Now - this.dispTransTaskLastTime;
                try
                {
                    // The displayed task changes only after more than DisplayTransTaskInterval
                    // seconds. Abs makes a clock set backwards count as elapsed time too.
                    if (Math.Abs(timedelta.TotalSeconds) > this.config.DisplayTransTaskInterval)
                    {
                        this.dispTransTaskLastTime = DateTime.Now;
                        // With 3 tasks and an index of 2, the next step makes it 3, which is out
                        // of range, so task 0 is shown. The step after that resets the index to 0,
                        // so task 0 is shown for two intervals.
                        if (this.dispTranTaskIndex>=_clientFileTasks.Count)
                        {
                            this.dispTranTaskIndex = 0;
                        }
                        else
                        {
                            this.dispTranTaskIndex++;
                        }

                    }
                    // An index left at or past the end after tasks finished falls back to the
                    // first task.
                    if (this.dispTranTaskIndex < _clientFileTasks.Count)
                    {
                        _clientFileTask = _clientFileTasks[this.dispTranTaskIndex];
                    }
                    else if (_clientFileTasks.Count > 0)
                    {
                        _clientFileTask = _clientFileTasks[0];
                    }

                }
                catch (System.Exception e)
                {
                    // On failure the error is logged with the task count and the index, and the
                    // first task is used.
                    logger.PublishMsg(LogLevel.Error, true, "获取当前正在传输的文件任务失败，原因:" + e.Message
                         + "(" + e.GetType().ToString() + "类型异常),TransferingTasks.Count:"
                         + _clientFileTasks.Count.ToString()
                         + ",dispTranTaskIndex:"
                         + dispTranTaskIndex.ToString()
                        );

                    // 获取异常则使用第一个任务
                    if (_clientFileTasks.Count > 0)
                    {
                        _clientFileTask = _clientFileTasks[0];
                    }
                }
                
                // With no transferring task the bar shows the idle text and returns before any
                // task field is read.
                if (_clientFileTasks.Count <= 0)
                {
                    this.toolStripStatusLabel3.Text = "目前没有文件传输任务";
                    return;
                }
                // 取grid中文件传输的节点
                Node _writeNode = _clientFileTask.CFTInfo.TreeNode as Node;
                // 关键代码：滚动显示grid，使new row能够显示在居中的位置
                if (null != _writeNode)	
                {
                    // While auto scroll is on, the root and the task's parent group are expanded
                    // and the grid scrolls so the row is visible.
                    if (AutoScrollInfo) 
                    {
                        Node _fileNode = _writeNode.GetNode(NodeTypeEnum.Parent);
                        RootNode.Expanded = true;
                        _fileNode.Expanded = true;
                        // 显示指定的cell
                        c1fgFileTask.ShowCell(_writeNode.Row.Index, 0);
                    }
                    // 修改正在传输的文件grid的背景色
                    if (_writeNode.Row.Style == null)
                    {
                        // The highlight style is applied only when the row has none;
                        // setFileInfoTreeView clears it once the task leaves the transferring
                        // list.
                        _writeNode.Row.Style = c1fgFileTask.Styles["Transfering"];
                    } 
                }

                // The delta is bytes moved since this task was last shown. LastPosition is stored
                // per task, so after a switch it covers a longer span.
                long currentPos = _clientFileTask.CFTInfo.CurrentPosition;
                long deltaPos = currentPos - _clientFileTask.LastPosition;
                // With a one-second tick, dividing by 1000 gives whole bytes per millisecond:
                // 250000 bytes gives 250, and anything under 1000 gives 0, shown as an unknown
                // time.
                int deltSeconds = (int) ((double)deltaPos / 1000);
                _clientFileTask.LastPosition = currentPos;
                String _remainTime = String.Empty;
                if (0 == deltSeconds) {
                    _remainTime = "?秒";
                }else{
                    // Remaining bytes divided by bytes per millisecond: length 10,000,000,
                    // position 2,500,000 and rate 250 give 30000, and the span below then shows
                    // "30秒".
                    long remainSecond = (_clientFileTask.CFTInfo.FileLength - currentPos) / deltSeconds;
                    // remainSecond is in milliseconds (bytes left over bytes per millisecond), so
                    // the span is built from remainSecond * 10000 ticks. Days, hours and minutes
                    // are appended only when they are non-zero, and seconds are always appended.
                    TimeSpan _subtime = new TimeSpan(remainSecond * 10000);
                    if (0 != _subtime.Days)
                    {
                        _remainTime += _subtime.Days.ToString()+"天";
                    }
                    if (0 != _subtime.Hours)
                    {
                        _remainTime += _subtime.Hours.ToString() + "小时";
                    }
                    if (0 != _subtime.Minutes)
                    {
                        _remainTime += _subtime.Minutes.ToString() + "分钟";
                    }
                    _remainTime += _subtime.Seconds.ToString() + "秒";
                }
                
                // Reports the delta over a fixed 1000 ms, the bytes sent so far and the remaining
                // time built above.
                this.toolStripStatusLabel3.Text = string.Format("正在传输{0}, 每{1}毫秒传输{2}字节, 已传输{3}字节, 剩余{4}.",
                    _clientFileTask.CFTInfo.FileName, 1000, deltaPos.ToString("N0"),
                    currentPos.ToString("N0"), _remainTime);
            }
            catch (System.Exception e)
            {
                // Failures are logged and the previous bar text is kept.
                logger.PublishMsg(LogLevel.Error, true, "设置任务栏文件传输信息时失败，原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// 设置界面文件任务的树形列表各文件的传输进度情况
        /// </summary>
        private void setFileInfoTreeView()
        {
            try
            {
                // Taken once per pass and used below to tell which highlighted rows are no longer
                // transferring.
                List<ClientFileTask> _transTasks = FileTaskManager.GetInstance().TransferingTasks;               
                
                // 获取界面中正在传输的任务
                foreach (Row _row in c1fgFileTask.Rows)
                {
                    // Only level-2 rows are file nodes with a task in their key; the root, group
                    // and placeholder rows are skipped.
                    if (_row.IsNode && 2 == _row.Node.Level)
                    {
                        ClientFileTask _fileTask = _row.Node.Key as ClientFileTask;
                        if (null != _fileTask)
                        {
                            // 更新界面文件任务进度显示
                            if (_row[4].ToString() != _fileTask.CFTInfo.ProgressString)
                            {
                                // Each cell is written only when its text differs from the task's
                                // current value.
                                _row[4] = _fileTask.CFTInfo.ProgressString;
                            }
                            // 更新界面文件任务状态显示
                            if (_row[5].ToString() != _fileTask.CFTInfo.Status.ToString())
                            {
                                _row[5] = _fileTask.CFTInfo.Status.ToString();
                            }
                            // 更新界面文件任务文件路径显示
                            if (_row[6].ToString() != _fileTask.CFTInfo.FilePath)
                            {
                                _row[6] = _fileTask.CFTInfo.FilePath;
                            }
                            // 更新界面文件任务文件显示颜色
                            if ((null != _row.Style) && _row.Style.Name.Equals("Transfering")){
                                // The "Transfering" highlight is cleared once this row's task is
                                // no longer transferring. setFileTranTaskInfoBar sets the style
                                // again for the task it displays.
                                if (!_transTasks.Contains(_fileTask))
                                {
                                    _row.Style = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                logger.PublishMsg(LogLevel.Error, true, "设置文件传输任务树形列表信息时失败，原因:" + e.Message + "，位置:" + e.StackTrace + "(" + e.GetType().ToString() + "类型异常)");
            }
        }

        /// <summary>
        /// 刷新界面显示
        /// </summary>
        /// <returns>是否成功</returns>
        private bool refreshDCOMUI()
        {
            // The whole pass runs under lockObj. Title, statistics and tree cells come before the
            // status bar, so the highlight that setFileInfoTreeView clears is set again for the
            // task being described.
            lock (lockObj)
            {
                try
                {
                    // 刷新标题栏信息
                    setWindowsTitle();
                    // 刷新分组统计信息
                    this.RefreshStatisticListView();
                    // 刷新文件传输任务显示
                    this.setFileInfoTreeView();
                    // 滚动显示文件传输任务
                    this.setFileTranTaskInfoBar();
                    // 刷新卫星通信网关各个线程状态
                    this.RefreshThreadState();
                }
                catch (System.Exception ex)
                {
                    // Any failure is logged, and the method still returns true.
                    logger.PublishMsg(LogLevel.Error, true, "更新D-COM通信网关界面失败，原因:" + ex.Message);
                }
            }

            return (true);
        }

        // 刷新卫星通信网关各个线程状态
        private void RefreshThreadState()
        {
            // Passes the refresh of worker thread states to the ctlDCOM singleton.
            ctlDCOM.GetInstance().RefreshThreadState();
        }
        #endregion   //和用户相关的UI主动更新函数

        #region 界面窗口控件操作和菜单选择事件处理函数
        /// <summary>
        /// 设置界面工具栏时钟显示
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            // 更新界面(时钟和文件)
            this.refreshDCOMUI();
            // Runs every second after the UI refresh, pruning finished authorization-list tasks;
            // the state file backup follows.
            this.updateFileData();
            // 备份状态文件
            InstTran.ManageInstTran.GetInstance().AutoBackupDBF();
        }

        /// <summary>
        /// 文件接收完成之后，更新列表的文件
        ///  现在只是客户端权限认证配置文件
        /// </summary>
        private void updateFileData()
        {
            // Matches are collected first and removed afterwards, as removing during enumeration
            // would throw.
            List<ClientFileTask> _removeClientTask = new List<ClientFileTask>();
            // Locks the shared finished-task list itself, so other code locking the same list
            // cannot change it during the scan and removal.
            lock (FileTaskManager.GetInstance().FinishTargetFile)
            {
                foreach (ClientFileTask _clientTask in FileTaskManager.GetInstance().FinishTargetFile)
                {
                    // Only tasks whose file name equals AUTHLIST_FILE_NAME, ignoring case, are
                    // removed; other finished tasks stay in the list.
                    if (_clientTask.CFTInfo.FileName.Equals(FileTaskManager.AUTHLIST_FILE_NAME, System.StringComparison.OrdinalIgnoreCase))
                    {
                        _removeClientTask.Add(_clientTask);
                    }
                }

                // 图形化界面并发删除文件传输任务节点信息
                foreach (ClientFileTask _clientTask in _removeClientTask)
                {
                    FileTaskManager.GetInstance().FinishTargetFile.Remove(_clientTask);
                }
            }

        }
        /// <summary>
        /// 文件传输任务树形列表右键菜单的转到本地目录命令回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void itemDir_Click(object sender, EventArgs e)
        {
            try
            {
                // 取grid文件传输任务行
                int index = this.c1fgFileTask.Selection.r1;
                // Selection.r1 is the top selected row. Its node key is a task only on file rows,
                // so group or root rows give null and return.
                ClientFileTask ClientFileTask = this.c1fgFileTask.Rows[index].Node.Key as ClientFileTask;
                // 如果文件路径不存在，这里也没啥意义了
                if (ClientFileTask == null)
                {
                    return;
                }
                // 本地调用explorer打开文件目录
                Process.Start("explorer.exe", "/e,/select," + ClientFileTask.CFTInfo.FilePath);
            }
            catch (System.Exception ee)
            {
                MessageBox.Show("item dir click exception " + ee.Message);
            }
            // Reached after an open or an exception, but skipped by the early return for non-file
            // rows.
            CGlobalDefine.strChmIndex = "转到本地目录";
        }

        /// <summary>
        /// 文件传输任务树形列表右键菜单的开始传输命令回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void itemStart_Click(object sender, EventArgs e)
        {
            try
            {
                lock (lockObj)
                {
                    // 取grid文件传输任务行
                    int index = this.c1fgFileTask.Selection.r1;
                    // Asks the control layer to download this file by its id; the context menu
                    // enables this item only on level-2 file rows.
                    ClientFileTask _fileTask = this.c1fgFileTask.Rows[index].Node.Key as ClientFileTask;
                    ctlInterface.DownloadManualDnldTypeFile(_fileTask.CFTInfo.FileId);
                }
            }
            catch (System.Exception ee)
            {
                MessageBox.Show("item start click exception " + ee.Message);
            }
            CGlobalDefine.strChmIndex = "开始传输";
        }

        /// <summary>
        /// 文件传输任务树形列表右键菜单的取消传输命令回调函数
        /// 文件任务列表操作线程和通信模块公共操作方法
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void itemStop_Click(object sender, EventArgs e)
        {
            try
            {
                lock (lockObj)
                {
                    // 取grid文件传输任务行
                    int index = this.c1fgFileTask.Selection.r1;
                    // Non-file rows have no task in their key and leave without changing anything.
                    ClientFileTask _fileTask = this.c1fgFileTask.Rows[index].Node.Key as ClientFileTask;
                    // 空参数返回
                    if (null == _fileTask){
                        return;
                    }
                    // 如果状态为协议文件，直接停止
                    if (_fileTask.CFTInfo.Status == FileTaskStatus.TransferingNegFile)
                    {
                        // A task still in the negotiation-file stage is marked failed locally,
                        // with no request sent.
                        _fileTask.CFTInfo.Status = FileTaskStatus.TransferError;
                        return; // 结束
                    }

                    // 状态等待传输
                    if (_fileTask.CFTInfo.Status == FileTaskStatus.WaitTransfering)
                    {
                        // Waiting, failed and finished tasks are left as they are.
                        return;  // 结束
                    }
                    // 状态传输中
                    if (_fileTask.CFTInfo.Status == FileTaskStatus.Transfering)
                    {
                        // A stop request goes out only while connected and when neither a stop nor
                        // an upload-complete request has been sent for this task.
                        if ((COMMSTATUS.Connected == GlobalBuffer.GetInstance().CommStatus)
                            && !(bool)_fileTask.CFTInfo.HasSentFileTaskStopReq
                            && !(bool)_fileTask.CFTInfo.HasSentUpldFileOKReq)
                        {
                            lock (_fileTask.CFTInfo.HasSentFileTaskStopReq)
                            {
                                if (FileTaskManager.GetInstance().DoSendEndingTranFileDataReq(
                                        (uint)_fileTask.CFTInfo.FileId, 
                                        _fileTask.CFTInfo.IsDownload,
                                        DCOMSystemBizFlag.QUERYID_DCOM))
                                {
                                    // The flag is set only when the send reports success, so a
                                    // failed send can be retried by choosing the item again.
                                    _fileTask.CFTInfo.HasSentFileTaskStopReq = true;
                                }
                            }
                        }
						// 继续并提示提交给网关模块继续取消
                        return; // 结束
                    }
                    // 状态失败
                    if (_fileTask.CFTInfo.Status == FileTaskStatus.TransferError)
                    {
                        return;// 结束
                    }
                    // 状态传输完成
                    if (_fileTask.CFTInfo.Status == FileTaskStatus.TransferHasFinished)
                    {
                        return;// 结束
                    }
                }


            }
            catch (System.Exception ee)
            {
                MessageBox.Show("item stop click exception " + ee.Message);
            }
            // Every status branch above returns, so this line is reached only for other statuses
            // or after an exception.
            CGlobalDefine.strChmIndex = "取消传输";
        }

        /// <summary>
        /// 文件传输任务树形列表右键菜单的滚动显示（取消滚动显示）命令回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void itemScroll_Click(object sender, EventArgs e)
        {
            // 滚动显示文件传输任务状态
            this.AutoScrollInfo = (!this.AutoScrollInfo);
        }

        /// <summary>
        /// 执行登陆卫星通信网关操作
        /// </summary>
        private void doLoginAndLogoff()
        {
            lock (lockObj)
            {
                if (GlobalBuffer.GetInstance().HasRequireLogin)
                {
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    ctlInterface.LogOffFromISCP(false);
                    this.tsmiLoginToIscp.Enabled = false;
                    this.tsbtLoginToIscp.Enabled = false;
                    this.tsmiLogoutFromIscp.Enabled = false;
                    this.tsbtLogoutFromIscp.Enabled = false;
                }
                else
                {
                    // 弹出输入用户名密码界面
                    String _userName = "";
                    String _passWord = "";
                    String _thumbprint = "";
                    frmLoginToISCP _frmLogin = new frmLoginToISCP(ctlDCOM.GetInstance());

                    if (DialogResult.Cancel == _frmLogin.ShowDialog())
                    {
                        return;
                    }
                    _userName = _frmLogin.UserName;
                    _passWord = _frmLogin.PassWord;
                    _thumbprint = _frmLogin.ThumbprintOfSelectedCert;
                    ctlInterface.LoginToISCP(_userName, _passWord,_thumbprint);
                    this.tsmiLoginToIscp.Enabled = false;
                    this.tsbtLoginToIscp.Enabled = false;
                    this.tsmiLogoutFromIscp.Enabled = false;
                    this.tsbtLogoutFromIscp.Enabled = false;
                }
            }

        }

        //-------------------------------------------------------------
        //------------------------ 窗体功能 ---------------------------
        //-------------------------------------------------------------
        /// <summary>
        /// 窗体关闭事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void Iscp_Closed(object sender, System.EventArgs e)
        {
            // Logs the shutdown after the form has closed.
            logger.PublishMsg(LogLevel.Debug, "关闭D-COM通信网关程序.");
        }

        /// <summary>
        /// 窗体关闭中事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void Iscp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// 窗体界面修改事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Exceptions thrown while painting are shown in a message box instead of
                // propagating.
                base.OnPaint(e);
            }
            catch (System.Exception ee)
            {
                MessageBox.Show("on paint exception " + ee.Message);
            }
        }

        /// <summary>
        /// 登录卫星通信网关菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 登录服务器ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Records the action name before the login state is checked, so it is recorded even
            // when no dialog opens.
            CGlobalDefine.strChmIndex = "登录服务器操作";
            // Does nothing while a login is already requested. The flag is set before the dialog
            // opens, and both buttons stay disabled during it.
            if (!GlobalBuffer.GetInstance().HasRequireLogin)
            {
                // 清空通信模块签名缓冲区，以便在切换用户时，免去安全锁插拔的麻烦
                WanMCommProxy.ResetEKeyBuffer();
                // The flag marks a login as requested while the dialog is open and after
                // credentials are sent.
                GlobalBuffer.GetInstance().HasRequireLogin = true;
                this.changeCommunicationButtonStatus(false, false);
                String _userName = "";
                String _passWord = "";
                String _thumbprint = "";
                frmLoginToISCP _frmLogin = new frmLoginToISCP(ctlDCOM.GetInstance());

                if (DialogResult.Cancel == _frmLogin.ShowDialog())
                {
                    // Cancelling clears the flag and enables login again, with logout still
                    // disabled.
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    this.changeCommunicationButtonStatus(true, false);
                    return;
                }
                _userName = _frmLogin.UserName;
                _passWord = _frmLogin.PassWord;
                _thumbprint = _frmLogin.ThumbprintOfSelectedCert;
                // Sends the entered user name, password and chosen certificate thumbprint to the
                // control layer.
                ctlInterface.LoginToISCP(_userName, _passWord, _thumbprint);
                // Both buttons stay disabled until changeCommunicationButtonStatus is called
                // again, for example from the ChangeCommunicationButtonStatusEvent handler.
                this.changeCommunicationButtonStatus(false, false);
            }
        }

        /// <summary>
        /// 退出卫星通信网关菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 退出登录ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts only while a login is requested: clears the flag, disables both buttons and
            // logs off with false.
            if (GlobalBuffer.GetInstance().HasRequireLogin)
            {
                // 清空通信模块签名缓冲区，以便在切换用户时，免去安全锁插拔的麻烦
                WanMCommProxy.ResetEKeyBuffer();
                GlobalBuffer.GetInstance().HasRequireLogin = false;
                this.changeCommunicationButtonStatus(false, false);
                ctlInterface.LogOffFromISCP(false);
            }
            CGlobalDefine.strChmIndex = "退出登录";
        }

        /// <summary>
        /// 退出程序菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 退出程序ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CGlobalDefine.strChmIndex = "退出程序";
            // Close raises frmDCOM_FormClosing, which asks for confirmation unless ForceQuitSystem
            // is set.
            this.Close();
        }

        /// <summary>
        /// 文件传输任务管理菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 文件管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the file manager modally, owned by this form.
                frmFileManager _frmFileManager = new frmFileManager();
                _frmFileManager.ShowDialog(this);
            }
            catch (System.Exception ee)
            {
                MessageBox.Show("file task managment click exception: " + ee.Message);
            }
        }

        /// <summary>
        /// 当前日志菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 查看日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The path is the executable's folder plus /log/ plus today's date as yyyy-MM-dd plus
            // .log, opened in Notepad.
            string path = Path.GetDirectoryName(Application.ExecutablePath) + "/log/" + System.DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            Process.Start("notepad.exe", path);
            CGlobalDefine.strChmIndex = "查看日志操作";
        }

        /// <summary>
        /// 上传日志菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 上传日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 更换当前访问终端节点，改为重新登录菜单事件回调函数。
        /// 看似更换当前用户，实质应该是切换终端节点。
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 更换当前用户ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the same local login dialog as at startup, modally.
            frmLocalUserLogin _frmLocalUserLogin = new frmLocalUserLogin(accountManager, uiInterface);
            _frmLocalUserLogin.ShowDialog();
            CGlobalDefine.strChmIndex = "更换当前用户";
        }

        /// <summary>
        /// 查看编辑用户信息菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 查看编辑用户信息ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the local user editor on the same account manager.
            frmManageLocalUser _frmManageLocalUser = new frmManageLocalUser(accountManager);
            _frmManageLocalUser.ShowDialog();
        }

        /// <summary>
        /// 参数配置菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 参数配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The configuration form gets this form. If ForceQuitSystem is true once the dialog
            // returns, Close runs without the exit question.
            frmManageConfig _frmConfig = new frmManageConfig(accountManager,ctlDCOM.GetInstance().CtlInterface,this);
            _frmConfig.ShowDialog();
            CGlobalDefine.strChmIndex = "参数配置";
            if (this.forceQuitSystem) this.Close();
        }

        /// <summary>
        /// 关于菜单事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 关于ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CGlobalDefine.strChmIndex = "关于";
            // Opens the about box modally with the ctlDCOM singleton.
            frmAbout _frmAbout = new frmAbout(MISAREN.DCOM.Business.ctlDCOM.GetInstance());
            _frmAbout.ShowDialog();
        }

        /// <summary>
        /// 文件传输任务树形列表右键菜单弹出前回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                lock (lockObj)
                {
                    // The scroll item's label shows the action it will take, based on the current
                    // value of AutoScrollInfo.
                    if (AutoScrollInfo){
                        this.itemScroll.Text = "取消自动滚动";
                    }else{
                        this.itemScroll.Text = "自动滚动";
                    }

                    // Rows that are not nodes, or not at level 2, disable the three file commands
                    // and return early.
                    int idx = this.c1fgFileTask.Selection.r1;
                    if (!this.c1fgFileTask.Rows[idx].IsNode){
                        this.itemDir.Enabled = false;
                        this.itemStart.Enabled = false;
                        this.itemStop.Enabled = false;
                        return;
                    }
                    if (this.c1fgFileTask.Rows[idx].Node.Level != 2){
                        this.itemDir.Enabled = false;
                        this.itemStart.Enabled = false;
                        this.itemStop.Enabled = false;
                        return;
                    }
                    // On level-2 rows the node key holds the task; the start label changes for the
                    // user configuration package.
                    ClientFileTask ClientFileTask = this.c1fgFileTask.Rows[idx].Node.Key as ClientFileTask;
                    // The start item gets a different label for the user configuration package,
                    // and its own label back for every other file.
                    if (ClientFileTask.CFTInfo.FileName == FileTaskManager.USERCONFIG_FILE_NAME )
                    {
                        this.itemStart.Text = "开始传输并同步配置";
                    }
                    else
                    {
                        this.itemStart.Text = "开始传输";
                    }
                    // Every file row enables all three commands.
                    this.itemDir.Enabled = true;
                    this.itemStart.Enabled = true;
                    this.itemStop.Enabled = true;
                    return;
                }
            }
            catch (System.Exception ee)
            {
                MessageBox.Show("context menu popup exception " + ee.Message);
            }
            // Every path inside the lock returns, so this line runs only after an exception.
            CGlobalDefine.strChmIndex = "取消（设置）自动滚动";
        }

        /// <summary>
        /// 绘制表格界面事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void flex_OwnerDrawCell(object sender,
            C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
        {
            // 进度列绘制进度条
            if (e.Col == 4 && e.Row >= this.c1fgFileTask.Rows.Fixed
                && this.c1fgFileTask.Rows[e.Row].IsNode
                && 2 == this.c1fgFileTask.Rows[e.Row].Node.Level)
            {
                // Reads the displayed progress text and parses the integer before "%": "45 %"
                // gives 45. The text must contain a percent sign preceded by an integer.
                string _proc = this.c1fgFileTask.GetDataDisplay(e.Row,e.Col);
                int _index = _proc.IndexOf("%");
                string _num = _proc.Substring(0, _index).Trim();
                int _proNum = int.Parse(_num);

                Rectangle _visibilityFile = e.Bounds;
                // Bar width comes from column 4's displayed width, not the cell bounds: a
                // 200-pixel column at 45 percent gives 90.
                _visibilityFile.Width = this.c1fgFileTask.Cols[4].WidthDisplay * _proNum / 100;
                // Border and background are drawn first so the bar sits on top of them.
                e.DrawCell(DrawCellFlags.Border | DrawCellFlags.Background);

                // Shrinks the bar 2 pixels on each side for a grey frame, then 1 more for the
                // green fill inside it.
                _visibilityFile.Inflate(-2, -2);
                e.Graphics.FillRectangle(Brushes.LightGray, _visibilityFile);
                _visibilityFile.Inflate(-1, -1);
                e.Graphics.FillRectangle(Brushes.LightGreen, _visibilityFile);
                // Content is drawn last so the progress text stays readable over the bar.
                e.DrawCell(DrawCellFlags.Content);
            }
        }

        private void c1fgFileTask_Click(object sender, EventArgs e)
        {
        }
        private void tsmiOnlineUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                CGlobalDefine.strChmIndex = "在线升级";
                // A result of 1 ends the command without any message.
                int _readCfgResult = _onlineUpdate.ExecuteReadCfg();
                if ( 1 == _readCfgResult )
                {
                   return;
                }
                // The current version, the latest version and the target version notes are shown
                // in a modal dialog.
                string _currentVersion = _onlineUpdate.GetCurrentVersion();
                string _lastVersion = _onlineUpdate.GetLastVersion();
                string _versionExplanation = _onlineUpdate.GetTargetVersionExplanation();
                MISAREN.OnlineUpgrade.frmVersionExplanation _versionForm = new MISAREN.OnlineUpgrade.frmVersionExplanation();
                _versionForm.CurrentVersion = _currentVersion;
                _versionForm.LastTargetVersion = _lastVersion;
                _versionForm.VersionExplanation = _versionExplanation;
                _versionForm.ShowDialog();
                // When the dialog's IsNotUpdate is true, the form clears the login flag, logs off
                // with true, disables itself and runs ExecuteUpdate(false).
                if (_versionForm.IsNotUpdate)
                {
                    GlobalBuffer.GetInstance().HasRequireLogin = false;
                    ctlInterface.LogOffFromISCP(true);
                    this.Enabled = false;
                    ManageOnlineUpdating.GetIOnlineUpdate().ExecuteUpdate(false);
                }
                else
                {
                    // Otherwise the cancel is shown and logged, the dialog is closed and the
                    // update module is uninitialized.
                    string _tipInfo = "用户取消升级版本" + _lastVersion + "程序";
                    MessageBox.Show(_tipInfo, "用户取消升级", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    logger.PublishMsg(LogLevel.Debug, true, _tipInfo);
                    _versionForm.Close();
                    _onlineUpdate.UnInit();
                }
            }
            catch (System.Exception ee)
            {
                // Errors are logged and shown with their type and stack trace.
                logger.PublishMsg(LogLevel.Error, true, "系统错误,原因:" + ee.Message + ",位置:" + ee.StackTrace + "(" + ee.GetType().ToString() + "类型异常)");
                MessageBox.Show("系统错误,原因:" + ee.Message + ",位置:" + ee.StackTrace + "(" + ee.GetType().ToString() + "类型异常)"
                    , "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 接收新版本可用的消息并触发。包括强制更新和可选择的非强制更新。
        /// </summary>
        /// <param name="_version">程序最后的版本</param>
        /// <param name="_forceUpdate">是否强制更新</param>
        /// <returns>是否成功</returns>
        int onlineUpdate_AvailableVersionEvent(string _version, bool _forceUpdate)
        {
            try
            {
                // The event may come from another thread; off the UI thread the work is posted
                // with BeginInvoke and the method returns 0 at once.
                if (this.InvokeRequired)
                {
                    AvailableVersionDgt _delegate = new AvailableVersionDgt(availableVersion);
                    this.BeginInvoke(_delegate, new object[] { _version, _forceUpdate });
                }
                else
                {
                    availableVersion(_version, _forceUpdate);
                }
            }
            catch (System.Exception ee)
            {
                MessageBox.Show("触发版本可用事件失败，原因:" + ee.Message + "(" + ee.GetType().ToString()
                    + "类型异常),位置:\r\n" + ee.StackTrace);
            }
            return (0);
        }

        /// <summary>
        /// 强制更新代码回调函数，外部事件有在线升级模块触发
        /// </summary>
        private void forceUpdate()
        {
            // Logs off with true, then disables the whole form until the forced update ends.
            ctlInterface.LogOffFromISCP(true);
            this.Enabled = false;   //设置表单无效，直到强制升级结束和程序退出为止
            ManageOnlineUpdating.GetIOnlineUpdate().ExecuteUpdate(true);
        }

        /// <summary>
        /// 可选更新(非强制更新)的可用文件版本触发
        /// </summary>
        /// <param name="_version"></param>
        /// <param name="_forceUpdate"></param>
        /// <returns></returns>
        int availableVersion(string _version, bool _forceUpdate)
        {
            // 如果不是强制升级，则开关升级菜单
            if (!_forceUpdate)
            {
                // For an optional version the update menu is enabled and the red new-version item
                // is shown, only on the first notice; both items open tsmiOnlineUpdate_Click.
                if (!tsmiOnlineUpdate.Enabled)
                {
                    tsmiOnlineUpdate.Enabled = true;
                    tsmiHasNewVersion.Visible = true;
                }
            }
            else if (_forceUpdate)
            {    
                // A forced version is logged and starts the update immediately.
                logger.PublishMsg(LogLevel.Warning, "收到强制更新事件，系统执行强制更新，更新文件名是" + _version);
                forceUpdate();
            }
            return (0);
        }

        /// <summary>
        /// 窗体启动后加载事件回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void frmDCOM_Load(object sender, System.EventArgs e)
        {
            // KeyPreview lets the form see F1 in frmDCOM_KeyDown before child controls; online
            // update is initialized once the form loads.
            this.KeyPreview = true;
            this.initOnlineUpdate();
        }

        /// <summary>
        /// 工具栏图标点击事件处理方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }
        #endregion   //界面窗口控件操作和菜单选择事件处理函数

        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        /// <param name="main"></param>
        /// <param name="update"></param>
        protected void handleOnSystemUpdateFunc(String main, String update)
        {
            // A non-empty update name shows a notice, starts Update.exe from the executable's
            // folder with that name as argument, and closes this form.
            if (!update.Equals(String.Empty))
            {
                MessageBox.Show(this, "需要更新程序，主程序为：" + main + "，更新程序为：" + update + "\n注意：程序会自动重启！");
                Process _process = new Process();
                _process.StartInfo.FileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\Update.exe";
                _process.StartInfo.Arguments = update;
                _process.Start();
                this.Close();
            }
        }

        /// <summary>
        /// 委托方式实现界面服务时间更新显示
        /// </summary>
        protected void handleOnServiceTimeUpdateFunc()
        {
            // Runs under ServiceTimeObject so the marquee in setMarketInfoStatusBar never reads a
            // half-built text.
            lock (this.ServiceTimeObject)
            {
                // The placeholder is cleared only when at least one market entry exists; with
                // none, the old text is kept.
                if (MarketServiceTimeCfg.MarketServiceTime.Count > 0)
                {
                    this.strServiceTime = "";
                }
                // Each market key becomes a label, known keys mapped to fixed names and others
                // shown raw. For example IST with 93000 to 153000 gives "资金结算系统( 9:30-15:30 ) ".
                foreach (string _key in MarketServiceTimeCfg.MarketServiceTime.Keys)
                {
                    ArrayList _value = (ArrayList)MarketServiceTimeCfg.MarketServiceTime[_key];
                    switch (_key)
                    {
                        case "JSSJ1":
                            this.strServiceTime += "深圳股份结算文件下发";
                            break;
                        case "JSSJ3":
                            this.strServiceTime += "深圳代办股份转让文件传输";
                            break;
                        case "FJY1":
                            this.strServiceTime += "深圳主板非交易业务";
                            break;
                        case "FJY3":
                            this.strServiceTime += "深圳三板非交易业务";
                            break;
                        case "BCOM":
                            this.strServiceTime += "BCOM通信系统";
                            break;
                        case "SSKH":
                            this.strServiceTime += "开户登记业务";
                            break;
                        case "IST":
                            this.strServiceTime += "资金结算系统";
                            break;
                        default:
                            this.strServiceTime += _key;
                            break;
                    }
                    this.strServiceTime += "( ";
                    foreach (ServiceTime _serviceTime in _value)
                    {
                        string _openTime;
                        string _closeTime;
                        // Pads the numeric time to at least five digits, so 93000 stays "93000"
                        // and 0 becomes "00000" before the colons are inserted.
                        _openTime = _serviceTime.OpenTime.ToString("00000");
                        _closeTime = _serviceTime.CloseTime.ToString("00000");
                        // Turn the numeric time into text by inserting colons from the right, then
                        // drop the seconds. For example, 93000 gives "9:3000", then "9:30:00",
                        // then "9:30", and 153000 gives "15:30". Times before one o'clock are
                        // padded to five digits, so midnight (0) gives "0:00".
                        _openTime = _openTime.Insert(_openTime.Length - 4, ":");
                        _openTime = _openTime.Insert(_openTime.Length - 2, ":");
                        _closeTime = _closeTime.Insert(_closeTime.Length - 4, ":");
                        _closeTime = _closeTime.Insert(_closeTime.Length - 2, ":");
                        _openTime = _openTime.Substring(0, _openTime.Length - 3);
                        _closeTime = _closeTime.Substring(0, _closeTime.Length - 3);
                        this.strServiceTime += _openTime;
                        this.strServiceTime += "-";
                        this.strServiceTime += _closeTime;
                        this.strServiceTime += " ";
                    }
                    this.strServiceTime += ") ";
                }
                // The full rebuilt text is logged.
                logger.PublishMsg(LogLevel.Debug, true, "开闭市时间:" + this.strServiceTime);
            }
        }

        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        protected void handleOnLinkOKFunc()
        {
            // 设置时钟线程异常情况指示
            if (COMMSTATUS.Connected == GlobalBuffer.GetInstance().CommStatus)
            {
                // Same colouring as setTimerTip: green while connected, otherwise red with a beep.
                this.lblSystemTime.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                this.lblSystemTime.ForeColor = System.Drawing.Color.Red;
                Interaction.Beep();
            }
        }

        /// <summary>
        /// Delegate used by handleOnLinkOK to post handleOnLinkOKFunc to the UI thread.
        /// </summary>
        private delegate void handleOnLinkOKDgt(); // 建立通信OK,界面上检测故障的委托

        #region 入口的回调函数方法
        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        protected void handleOnFileTaskChangedFunc()
        {
            // Only acquires and releases lockObj, so it returns once no other thread holds the
            // lock.
            lock (lockObj)
            {
            }
        }
        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        /// <param name="FileId">文件任务ID</param>
        protected void handleFileOkFunc(int FileId)
        {
            // Like the method above, it only waits for lockObj and ignores the file id.
            lock (lockObj)
            {
            }
        }

        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        /// <param name="FileId">文件任务ID</param>
        protected void handleOnFileDataFunc(int FileId)
        {
            // Only waits for lockObj; the file id is not used.
            lock (lockObj)
            {
            }
        }

        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        /// <param name="errorReason">错误提示信息</param>
        protected void handleOnInitErrorFunc(string errorReason)
        {
            // Stores the failure for InitialDCOMForm, which checks InitOK after control
            // initialization and shows this reason.
            this.InitOK = false;
            this.errorReason = errorReason;
        }


        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数：处理系统更新事件
        /// </summary>
        /// <param name="main"></param>
        /// <param name="update"></param>
        protected void handleOnSystemUpdate(String main, String update)
        {
            // Runs on the caller's thread with no marshalling.
            handleOnSystemUpdateFunc(main, update);
        }

        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数：处理开市关系服务器传来的市场服务时间信息
        /// </summary>
        protected void handleOnServiceTimeUpdate()
        {
            // Runs on the caller's thread; the lock inside handles concurrent readers.
            handleOnServiceTimeUpdateFunc();
        }            
        /// <summary>
        /// 与用户相关的UI界面交互触发消息回调函数
        /// </summary>
        protected void handleOnLinkOK()
        {

            // Posts the clock recolouring to the UI thread when raised elsewhere.
            if (this.InvokeRequired)
            {
                handleOnLinkOKDgt _delegate = new handleOnLinkOKDgt(handleOnLinkOKFunc);
                this.BeginInvoke(_delegate);
            }
            else
            {
                this.handleOnLinkOKFunc();
            }
        }

        /// <summary>
        /// 文件任务变化的回调函数
        /// </summary>
        protected void handleOnFileTaskChanged()
        {
            handleOnFileTaskChangedFunc();
        }

        /// <summary>
        /// 文件完成的回调函数
        /// </summary>
        /// <param name="FileId">文件名</param>
        protected void handleFileOk(int FileId)
        {
            // The thread check is made on the file grid; off the UI thread the handler is posted
            // with BeginInvoke.
            if (this.c1fgFileTask.InvokeRequired)
            {
                this.c1fgFileTask.BeginInvoke(
                    new handleFileOkDelegate(handleFileOkFunc),
                    new object[] { FileId });
            }
            else
            {
                this.handleFileOkFunc(FileId);
            }
        }

        /// <summary>
        /// 文件数据的回调函数
        /// </summary>
        /// <param name="FileId">传送的文件编号</param>
        protected void handleOnFileData(int FileId)
        {
        }   

        /// <summary>
        /// 错误情况下的界面UI回调函数
        /// </summary>
        /// <param name="errorReason">错误信息</param>
        protected void handleOnInitError(string errorReason)
        {
            // Passes the reason on so InitialDCOMForm can show it.
            handleOnInitErrorFunc(errorReason);
        }
        #endregion 入口的回调函数方法

        #region 窗体自动生成的代码
        /// <summary>
        /// 窗体关闭事件方法
        /// </summary>
        /// <param name="disposing">是否包含关闭事件</param>
        protected override void Dispose(bool disposing)
        {
            // Only the base cleanup runs here; the designer components are disposed in QuitSystem.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: it creates the menus, the toolbar, two 1000 ms timers and the
        /// three panes, and wires every event handler in this form. The file grid is owner-drawn
        /// and uses contextMenuStrip1.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDCOM));
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.itemDir = new System.Windows.Forms.ToolStripMenuItem();
            this.itemStart = new System.Windows.Forms.ToolStripMenuItem();
            this.itemStop = new System.Windows.Forms.ToolStripMenuItem();
            this.itemScroll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.登录ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLoginToIscp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLogoutFromIscp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.退出程序ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文件上传ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.历史文件下载ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文件管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.审计日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.用户管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.更换当前用户ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看编辑用户信息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.系统ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.参数配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOnlineUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLoadCHM = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLockScreen = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHasNewVersion = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbtLoginToIscp = new System.Windows.Forms.ToolStripButton();
            this.tsbtLogoutFromIscp = new System.Windows.Forms.ToolStripButton();
            this.tsbUploadUserConfig = new System.Windows.Forms.ToolStripButton();
            this.tsbDnloadUserConfig = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton9 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton10 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton11 = new System.Windows.Forms.ToolStripButton();
            this.lblSystemTime = new System.Windows.Forms.ToolStripLabel();
            this.tslDisconnect = new System.Windows.Forms.ToolStripLabel();
            this.tslConnect = new System.Windows.Forms.ToolStripLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.monitorISTUserTimer = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.c1fgInstGroup = new MISAREN.DCOM.NoMouseWheelGrid();
            this.groupBoxFile = new System.Windows.Forms.GroupBox();
            this.c1fgFileTask = new MISAREN.DCOM.NoMouseWheelGrid();
            this.groupBoxMessage = new System.Windows.Forms.GroupBox();
            this.listViewMessage = new System.Windows.Forms.ListView();
            this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderInfo = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).BeginInit();
            this.groupBoxFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgFileTask)).BeginInit();
            this.groupBoxMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Interval = 1000;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itemDir,
            this.itemStart,
            this.itemStop,
            this.itemScroll});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(149, 92);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // itemDir
            // 
            this.itemDir.Name = "itemDir";
            this.itemDir.Size = new System.Drawing.Size(148, 22);
            this.itemDir.Text = "转到本地目录";
            this.itemDir.Click += new System.EventHandler(this.itemDir_Click);
            // 
            // itemStart
            // 
            this.itemStart.Name = "itemStart";
            this.itemStart.Size = new System.Drawing.Size(148, 22);
            this.itemStart.Text = "开始传输";
            this.itemStart.Click += new System.EventHandler(this.itemStart_Click);
            // 
            // itemStop
            // 
            this.itemStop.Name = "itemStop";
            this.itemStop.Size = new System.Drawing.Size(148, 22);
            this.itemStop.Text = "取消传输";
            this.itemStop.Click += new System.EventHandler(this.itemStop_Click);
            // 
            // itemScroll
            // 
            this.itemScroll.Name = "itemScroll";
            this.itemScroll.Size = new System.Drawing.Size(148, 22);
            this.itemScroll.Text = "取消自动滚动";
            this.itemScroll.Click += new System.EventHandler(this.itemScroll_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.登录ToolStripMenuItem,
            this.文件ToolStripMenuItem,
            this.日志ToolStripMenuItem,
            this.用户管理ToolStripMenuItem,
            this.系统ToolStripMenuItem,
            this.帮助ToolStripMenuItem,
            this.tsmiLockScreen,
            this.tsmiHasNewVersion});
            this.menuStrip1.Location = new System.Drawing.Point(1, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(854, 25);
            this.menuStrip1.TabIndex = 10;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // 登录ToolStripMenuItem
            // 
            this.登录ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiLoginToIscp,
            this.tsmiLogoutFromIscp,
            this.toolStripSeparator1,
            this.退出程序ToolStripMenuItem});
            this.登录ToolStripMenuItem.Name = "登录ToolStripMenuItem";
            this.登录ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.登录ToolStripMenuItem.Text = "登录";
            // 
            // tsmiLoginToIscp
            // 
            this.tsmiLoginToIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsmiLoginToIscp.Image")));
            this.tsmiLoginToIscp.Name = "tsmiLoginToIscp";
            this.tsmiLoginToIscp.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.D)));
            this.tsmiLoginToIscp.Size = new System.Drawing.Size(216, 22);
            this.tsmiLoginToIscp.Text = "登录服务器";
            this.tsmiLoginToIscp.Click += new System.EventHandler(this.登录服务器ToolStripMenuItem_Click);
            // 
            // tsmiLogoutFromIscp
            // 
            this.tsmiLogoutFromIscp.Enabled = false;
            this.tsmiLogoutFromIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsmiLogoutFromIscp.Image")));
            this.tsmiLogoutFromIscp.Name = "tsmiLogoutFromIscp";
            this.tsmiLogoutFromIscp.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.T)));
            this.tsmiLogoutFromIscp.Size = new System.Drawing.Size(216, 22);
            this.tsmiLogoutFromIscp.Text = "退出登录";
            this.tsmiLogoutFromIscp.Click += new System.EventHandler(this.退出登录ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(213, 6);
            // 
            // 退出程序ToolStripMenuItem
            // 
            this.退出程序ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("退出程序ToolStripMenuItem.Image")));
            this.退出程序ToolStripMenuItem.Name = "退出程序ToolStripMenuItem";
            this.退出程序ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.X)));
            this.退出程序ToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
            this.退出程序ToolStripMenuItem.Text = "退出程序";
            this.退出程序ToolStripMenuItem.Click += new System.EventHandler(this.退出程序ToolStripMenuItem_Click);
            // 
            // 文件ToolStripMenuItem
            // 
            this.文件ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.文件上传ToolStripMenuItem,
            this.历史文件下载ToolStripMenuItem,
            this.文件管理ToolStripMenuItem});
            this.文件ToolStripMenuItem.Name = "文件ToolStripMenuItem";
            this.文件ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.文件ToolStripMenuItem.Text = "文件";
            this.文件ToolStripMenuItem.Visible = false;
            // 
            // 文件上传ToolStripMenuItem
            // 
            this.文件上传ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("文件上传ToolStripMenuItem.Image")));
            this.文件上传ToolStripMenuItem.Name = "文件上传ToolStripMenuItem";
            this.文件上传ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.W)));
            this.文件上传ToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.文件上传ToolStripMenuItem.Text = "文件上传";
            // 
            // 历史文件下载ToolStripMenuItem
            // 
            this.历史文件下载ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("历史文件下载ToolStripMenuItem.Image")));
            this.历史文件下载ToolStripMenuItem.Name = "历史文件下载ToolStripMenuItem";
            this.历史文件下载ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.L)));
            this.历史文件下载ToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.历史文件下载ToolStripMenuItem.Text = "历史文件下载";
            // 
            // 文件管理ToolStripMenuItem
            // 
            this.文件管理ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("文件管理ToolStripMenuItem.Image")));
            this.文件管理ToolStripMenuItem.Name = "文件管理ToolStripMenuItem";
            this.文件管理ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.M)));
            this.文件管理ToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.文件管理ToolStripMenuItem.Text = "文件管理";
            this.文件管理ToolStripMenuItem.Click += new System.EventHandler(this.文件管理ToolStripMenuItem_Click);
            // 
            // 日志ToolStripMenuItem
            // 
            this.日志ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.查看日志ToolStripMenuItem,
            this.审计日志ToolStripMenuItem});
            this.日志ToolStripMenuItem.Name = "日志ToolStripMenuItem";
            this.日志ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.日志ToolStripMenuItem.Text = "日志";
            // 
            // 查看日志ToolStripMenuItem
            // 
            this.查看日志ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("查看日志ToolStripMenuItem.Image")));
            this.查看日志ToolStripMenuItem.Name = "查看日志ToolStripMenuItem";
            this.查看日志ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.K)));
            this.查看日志ToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.查看日志ToolStripMenuItem.Text = "查看日志";
            this.查看日志ToolStripMenuItem.Click += new System.EventHandler(this.查看日志ToolStripMenuItem_Click);
            // 
            // 审计日志ToolStripMenuItem
            // 
            this.审计日志ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("审计日志ToolStripMenuItem.Image")));
            this.审计日志ToolStripMenuItem.Name = "审计日志ToolStripMenuItem";
            this.审计日志ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.S)));
            this.审计日志ToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.审计日志ToolStripMenuItem.Text = "审计日志";
            this.审计日志ToolStripMenuItem.Click += new System.EventHandler(this.审计日志ToolStripMenuItem_Click);
            // 
            // 用户管理ToolStripMenuItem
            // 
            this.用户管理ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.更换当前用户ToolStripMenuItem,
            this.查看编辑用户信息ToolStripMenuItem});
            this.用户管理ToolStripMenuItem.Name = "用户管理ToolStripMenuItem";
            this.用户管理ToolStripMenuItem.Size = new System.Drawing.Size(68, 21);
            this.用户管理ToolStripMenuItem.Text = "用户管理";
            // 
            // 更换当前用户ToolStripMenuItem
            // 
            this.更换当前用户ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("更换当前用户ToolStripMenuItem.Image")));
            this.更换当前用户ToolStripMenuItem.Name = "更换当前用户ToolStripMenuItem";
            this.更换当前用户ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.G)));
            this.更换当前用户ToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.更换当前用户ToolStripMenuItem.Text = "重新登录";
            this.更换当前用户ToolStripMenuItem.Click += new System.EventHandler(this.更换当前用户ToolStripMenuItem_Click);
            // 
            // 查看编辑用户信息ToolStripMenuItem
            // 
            this.查看编辑用户信息ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("查看编辑用户信息ToolStripMenuItem.Image")));
            this.查看编辑用户信息ToolStripMenuItem.Name = "查看编辑用户信息ToolStripMenuItem";
            this.查看编辑用户信息ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.B)));
            this.查看编辑用户信息ToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
            this.查看编辑用户信息ToolStripMenuItem.Text = "查看/编辑用户信息";
            this.查看编辑用户信息ToolStripMenuItem.Visible = false;
            this.查看编辑用户信息ToolStripMenuItem.Click += new System.EventHandler(this.查看编辑用户信息ToolStripMenuItem_Click);
            // 
            // 系统ToolStripMenuItem
            // 
            this.系统ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.参数配置ToolStripMenuItem});
            this.系统ToolStripMenuItem.Name = "系统ToolStripMenuItem";
            this.系统ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.系统ToolStripMenuItem.Text = "系统";
            // 
            // 参数配置ToolStripMenuItem
            // 
            this.参数配置ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("参数配置ToolStripMenuItem.Image")));
            this.参数配置ToolStripMenuItem.Name = "参数配置ToolStripMenuItem";
            this.参数配置ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.P)));
            this.参数配置ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.参数配置ToolStripMenuItem.Text = "参数配置";
            this.参数配置ToolStripMenuItem.Click += new System.EventHandler(this.参数配置ToolStripMenuItem_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOnlineUpdate,
            this.关于ToolStripMenuItem,
            this.tsmiLoadCHM});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.A)));
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(44, 21);
            this.帮助ToolStripMenuItem.Text = "帮助";
            // 
            // tsmiOnlineUpdate
            // 
            this.tsmiOnlineUpdate.Enabled = false;
            this.tsmiOnlineUpdate.Image = ((System.Drawing.Image)(resources.GetObject("tsmiOnlineUpdate.Image")));
            this.tsmiOnlineUpdate.Name = "tsmiOnlineUpdate";
            this.tsmiOnlineUpdate.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.U)));
            this.tsmiOnlineUpdate.Size = new System.Drawing.Size(204, 22);
            this.tsmiOnlineUpdate.Text = "版本更新";
            this.tsmiOnlineUpdate.Click += new System.EventHandler(this.tsmiOnlineUpdate_Click);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("关于ToolStripMenuItem.Image")));
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.A)));
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // tsmiLoadCHM
            // 
            this.tsmiLoadCHM.Image = ((System.Drawing.Image)(resources.GetObject("tsmiLoadCHM.Image")));
            this.tsmiLoadCHM.Name = "tsmiLoadCHM";
            this.tsmiLoadCHM.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.tsmiLoadCHM.Size = new System.Drawing.Size(204, 22);
            this.tsmiLoadCHM.Text = "帮助文档";
            this.tsmiLoadCHM.Click += new System.EventHandler(this.tsmiLoadCHM_Click);
            // 
            // tsmiLockScreen
            // 
            this.tsmiLockScreen.Name = "tsmiLockScreen";
            this.tsmiLockScreen.Size = new System.Drawing.Size(44, 21);
            this.tsmiLockScreen.Text = "锁定";
            this.tsmiLockScreen.Click += new System.EventHandler(this.锁屏ToolStripMenuItem_Click);
            // 
            // tsmiHasNewVersion
            // 
            this.tsmiHasNewVersion.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tsmiHasNewVersion.ForeColor = System.Drawing.Color.Red;
            this.tsmiHasNewVersion.Image = ((System.Drawing.Image)(resources.GetObject("tsmiHasNewVersion.Image")));
            this.tsmiHasNewVersion.Name = "tsmiHasNewVersion";
            this.tsmiHasNewVersion.Size = new System.Drawing.Size(84, 21);
            this.tsmiHasNewVersion.Text = "有新版本";
            this.tsmiHasNewVersion.Visible = false;
            this.tsmiHasNewVersion.Click += new System.EventHandler(this.tsmiOnlineUpdate_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtLoginToIscp,
            this.tsbtLogoutFromIscp,
            this.tsbUploadUserConfig,
            this.tsbDnloadUserConfig,
            this.toolStripButton5,
            this.toolStripButton6,
            this.toolStripButton8,
            this.toolStripButton9,
            this.toolStripButton10,
            this.toolStripButton11,
            this.lblSystemTime,
            this.tslDisconnect,
            this.tslConnect});
            this.toolStrip1.Location = new System.Drawing.Point(1, 25);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(854, 56);
            this.toolStrip1.TabIndex = 11;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
            // 
            // tsbtLoginToIscp
            // 
            this.tsbtLoginToIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsbtLoginToIscp.Image")));
            this.tsbtLoginToIscp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtLoginToIscp.Name = "tsbtLoginToIscp";
            this.tsbtLoginToIscp.Size = new System.Drawing.Size(36, 53);
            this.tsbtLoginToIscp.Text = "登录";
            this.tsbtLoginToIscp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtLoginToIscp.Click += new System.EventHandler(this.登录服务器ToolStripMenuItem_Click);
            // 
            // tsbtLogoutFromIscp
            // 
            this.tsbtLogoutFromIscp.Enabled = false;
            this.tsbtLogoutFromIscp.Image = ((System.Drawing.Image)(resources.GetObject("tsbtLogoutFromIscp.Image")));
            this.tsbtLogoutFromIscp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtLogoutFromIscp.Name = "tsbtLogoutFromIscp";
            this.tsbtLogoutFromIscp.Size = new System.Drawing.Size(36, 53);
            this.tsbtLogoutFromIscp.Text = "退出";
            this.tsbtLogoutFromIscp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbtLogoutFromIscp.Click += new System.EventHandler(this.退出登录ToolStripMenuItem_Click);
            // 
            // tsbUploadUserConfig
            // 
            this.tsbUploadUserConfig.Enabled = false;
            this.tsbUploadUserConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbUploadUserConfig.Image")));
            this.tsbUploadUserConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbUploadUserConfig.Name = "tsbUploadUserConfig";
            this.tsbUploadUserConfig.Size = new System.Drawing.Size(60, 53);
            this.tsbUploadUserConfig.Text = "上传配置";
            this.tsbUploadUserConfig.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbUploadUserConfig.Click += new System.EventHandler(this.UploadUserConfig);
            // 
            // tsbDnloadUserConfig
            // 
            this.tsbDnloadUserConfig.Enabled = false;
            this.tsbDnloadUserConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbDnloadUserConfig.Image")));
            this.tsbDnloadUserConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDnloadUserConfig.Name = "tsbDnloadUserConfig";
            this.tsbDnloadUserConfig.Size = new System.Drawing.Size(60, 53);
            this.tsbDnloadUserConfig.Text = "下载配置";
            this.tsbDnloadUserConfig.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbDnloadUserConfig.Click += new System.EventHandler(this.DnloadUserConfig_Click);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton5.Image")));
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton5.Text = "文件管理";
            this.toolStripButton5.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton5.Visible = false;
            this.toolStripButton5.Click += new System.EventHandler(this.文件管理ToolStripMenuItem_Click);
            // 
            // toolStripButton6
            // 
            this.toolStripButton6.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton6.Image")));
            this.toolStripButton6.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton6.Text = "查看日志";
            this.toolStripButton6.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton6.Click += new System.EventHandler(this.查看日志ToolStripMenuItem_Click);
            // 
            // toolStripButton8
            // 
            this.toolStripButton8.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton8.Image")));
            this.toolStripButton8.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton8.Text = "重新登录";
            this.toolStripButton8.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton8.Click += new System.EventHandler(this.更换当前用户ToolStripMenuItem_Click);
            // 
            // toolStripButton9
            // 
            this.toolStripButton9.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton9.Image")));
            this.toolStripButton9.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton9.Text = "编辑用户";
            this.toolStripButton9.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton9.Visible = false;
            this.toolStripButton9.Click += new System.EventHandler(this.查看编辑用户信息ToolStripMenuItem_Click);
            // 
            // toolStripButton10
            // 
            this.toolStripButton10.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton10.Image")));
            this.toolStripButton10.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton10.Name = "toolStripButton10";
            this.toolStripButton10.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton10.Text = "参数配置";
            this.toolStripButton10.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton10.Click += new System.EventHandler(this.参数配置ToolStripMenuItem_Click);
            // 
            // toolStripButton11
            // 
            this.toolStripButton11.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton11.Image")));
            this.toolStripButton11.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton11.Name = "toolStripButton11";
            this.toolStripButton11.Size = new System.Drawing.Size(36, 53);
            this.toolStripButton11.Text = "关于";
            this.toolStripButton11.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton11.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // lblSystemTime
            // 
            this.lblSystemTime.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblSystemTime.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSystemTime.ForeColor = System.Drawing.Color.Red;
            this.lblSystemTime.Name = "lblSystemTime";
            this.lblSystemTime.Size = new System.Drawing.Size(125, 53);
            this.lblSystemTime.Text = "00:00:00";
            // 
            // tslDisconnect
            // 
            this.tslDisconnect.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslDisconnect.AutoSize = false;
            this.tslDisconnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslDisconnect.BackgroundImage")));
            this.tslDisconnect.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tslDisconnect.ForeColor = System.Drawing.Color.Red;
            this.tslDisconnect.Name = "tslDisconnect";
            this.tslDisconnect.Size = new System.Drawing.Size(48, 48);
            this.tslDisconnect.Text = "  ";
            this.tslDisconnect.Visible = false;
            // 
            // tslConnect
            // 
            this.tslConnect.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslConnect.AutoSize = false;
            this.tslConnect.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslConnect.BackgroundImage")));
            this.tslConnect.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tslConnect.ForeColor = System.Drawing.Color.Red;
            this.tslConnect.Name = "tslConnect";
            this.tslConnect.Size = new System.Drawing.Size(48, 48);
            this.tslConnect.Text = "  ";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel3});
            this.statusStrip1.Location = new System.Drawing.Point(1, 533);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(854, 22);
            this.statusStrip1.TabIndex = 12;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(711, 17);
            this.toolStripStatusLabel2.Spring = true;
            this.toolStripStatusLabel2.Text = "共有0个终端接入D-COM通信网关";
            this.toolStripStatusLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(128, 17);
            this.toolStripStatusLabel3.Text = "目前没有文件传输任务";
            // 
            // monitorISTUserTimer
            // 
            this.monitorISTUserTimer.Interval = 1000;
            this.monitorISTUserTimer.Tick += new System.EventHandler(this.monitorISTUserTimer_Tick);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(1, 81);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBoxMessage);
            this.splitContainer1.Size = new System.Drawing.Size(854, 452);
            this.splitContainer1.SplitterDistance = 343;
            this.splitContainer1.TabIndex = 13;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.groupBox);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.groupBoxFile);
            this.splitContainer2.Size = new System.Drawing.Size(854, 343);
            this.splitContainer2.SplitterDistance = 145;
            this.splitContainer2.TabIndex = 0;
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.c1fgInstGroup);
            this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox.Location = new System.Drawing.Point(0, 0);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(854, 145);
            this.groupBox.TabIndex = 1;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "统计信息";
            // 
            // c1fgInstGroup
            // 
            this.c1fgInstGroup.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgInstGroup.AllowEditing = false;
            this.c1fgInstGroup.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
            this.c1fgInstGroup.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgInstGroup.ColumnInfo = resources.GetString("c1fgInstGroup.ColumnInfo");
            this.c1fgInstGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgInstGroup.ExtendLastCol = true;
            this.c1fgInstGroup.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgInstGroup.Location = new System.Drawing.Point(3, 17);
            this.c1fgInstGroup.Name = "c1fgInstGroup";
            this.c1fgInstGroup.Rows.Count = 1;
            this.c1fgInstGroup.Rows.DefaultSize = 18;
            this.c1fgInstGroup.Rows.MaxSize = 18;
            this.c1fgInstGroup.Rows.MinSize = 18;
            this.c1fgInstGroup.ScrollOptions = C1.Win.C1FlexGrid.ScrollFlags.AlwaysVisible;
            this.c1fgInstGroup.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            this.c1fgInstGroup.Size = new System.Drawing.Size(848, 125);
            this.c1fgInstGroup.StyleInfo = resources.GetString("c1fgInstGroup.StyleInfo");
            this.c1fgInstGroup.TabIndex = 0;
            this.c1fgInstGroup.Tree.Column = 0;
            // 
            // groupBoxFile
            // 
            this.groupBoxFile.Controls.Add(this.c1fgFileTask);
            this.groupBoxFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxFile.Location = new System.Drawing.Point(0, 0);
            this.groupBoxFile.Name = "groupBoxFile";
            this.groupBoxFile.Size = new System.Drawing.Size(854, 194);
            this.groupBoxFile.TabIndex = 1;
            this.groupBoxFile.TabStop = false;
            this.groupBoxFile.Text = "文件传输任务";
            // 
            // c1fgFileTask
            // 
            this.c1fgFileTask.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgFileTask.AllowEditing = false;
            this.c1fgFileTask.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Nodes;
            this.c1fgFileTask.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgFileTask.ColumnInfo = resources.GetString("c1fgFileTask.ColumnInfo");
            this.c1fgFileTask.ContextMenuStrip = this.contextMenuStrip1;
            this.c1fgFileTask.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgFileTask.DrawMode = C1.Win.C1FlexGrid.DrawModeEnum.OwnerDraw;
            this.c1fgFileTask.ExtendLastCol = true;
            this.c1fgFileTask.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
            this.c1fgFileTask.ForeColor = System.Drawing.SystemColors.ControlText;
            this.c1fgFileTask.HighLight = C1.Win.C1FlexGrid.HighLightEnum.WithFocus;
            this.c1fgFileTask.Location = new System.Drawing.Point(3, 17);
            this.c1fgFileTask.Name = "c1fgFileTask";
            this.c1fgFileTask.Rows.Count = 1;
            this.c1fgFileTask.Rows.DefaultSize = 18;
            this.c1fgFileTask.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            this.c1fgFileTask.Size = new System.Drawing.Size(848, 174);
            this.c1fgFileTask.StyleInfo = resources.GetString("c1fgFileTask.StyleInfo");
            this.c1fgFileTask.TabIndex = 7;
            this.c1fgFileTask.Tree.Column = 0;
            this.c1fgFileTask.Tree.Indent = 18;
            this.c1fgFileTask.Tree.NodeImageCollapsed = ((System.Drawing.Image)(resources.GetObject("c1fgFileTask.Tree.NodeImageCollapsed")));
            this.c1fgFileTask.Tree.NodeImageExpanded = ((System.Drawing.Image)(resources.GetObject("c1fgFileTask.Tree.NodeImageExpanded")));
            this.c1fgFileTask.OwnerDrawCell += new C1.Win.C1FlexGrid.OwnerDrawCellEventHandler(this.flex_OwnerDrawCell);
            this.c1fgFileTask.Click += new System.EventHandler(this.c1fgFileTask_Click);
            // 
            // groupBoxMessage
            // 
            this.groupBoxMessage.Controls.Add(this.listViewMessage);
            this.groupBoxMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxMessage.Location = new System.Drawing.Point(0, 0);
            this.groupBoxMessage.Name = "groupBoxMessage";
            this.groupBoxMessage.Size = new System.Drawing.Size(854, 105);
            this.groupBoxMessage.TabIndex = 1;
            this.groupBoxMessage.TabStop = false;
            this.groupBoxMessage.Text = "系统信息";
            // 
            // listViewMessage
            // 
            this.listViewMessage.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTime,
            this.columnHeaderInfo});
            this.listViewMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewMessage.FullRowSelect = true;
            this.listViewMessage.Location = new System.Drawing.Point(3, 17);
            this.listViewMessage.Name = "listViewMessage";
            this.listViewMessage.Size = new System.Drawing.Size(848, 85);
            this.listViewMessage.TabIndex = 0;
            this.listViewMessage.UseCompatibleStateImageBehavior = false;
            this.listViewMessage.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderTime
            // 
            this.columnHeaderTime.Text = "时  间";
            this.columnHeaderTime.Width = 45;
            // 
            // columnHeaderInfo
            // 
            this.columnHeaderInfo.Text = "系统信息";
            this.columnHeaderInfo.Width = 681;
            // 
            // frmDCOM
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(856, 555);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(864, 582);
            this.Name = "frmDCOM";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "D-COM通信网关";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Iscp_Closing);
            this.Closed += new System.EventHandler(this.Iscp_Closed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDCOM_FormClosing);
            this.Load += new System.EventHandler(this.frmDCOM_Load);
            this.SizeChanged += new System.EventHandler(this.Iscp_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDCOM_KeyDown);
            this.contextMenuStrip1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).EndInit();
            this.groupBoxFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgFileTask)).EndInit();
            this.groupBoxMessage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion 窗体自动生成的代码

        /// <summary>
        /// Locks the screen with the local login user's name and password from GlobalBuffer, with
        /// this form as owner.
        /// </summary>
        private void 锁屏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LockScreen.ManageLockingScreen.FormTitle = "D-COM通信网关已被锁定";
            LockScreen.ManageLockingScreen.LockScreen(GlobalBuffer.GetInstance().LocalLoginUserInfo.UserName,GlobalBuffer.GetInstance().LocalLoginUserInfo.PassWord, this);
            CGlobalDefine.strChmIndex = "锁定";
        }

        /// <summary>
        /// 退出系统执行的功能
        /// </summary>
        public void QuitSystem()
        {
            //清除当前用户证书路径
            this.config.UserCertificatePath = String.Empty;
            // The certificate path is cleared and the control layer shut down before the designer
            // components, including both timers, are disposed.
            DCOM.Business.ctlDCOM.GetInstance().OnQuitSys();

            if (components != null)
            {
                components.Dispose();
            }
            // Logged after StartedClose is set, so the message goes to the log only, not to the
            // list view.
            logger.PublishMsg(LogLevel.Debug, "用户退出D-COM通信网关系统");
        }

        /// <summary>
        /// When true, frmDCOM_FormClosing skips the exit question; 参数配置ToolStripMenuItem_Click
        /// closes the form when it is set.
        /// </summary>
        private bool forceQuitSystem = false;
        /// <summary>
        /// 是否强制退出
        /// </summary>
        public bool ForceQuitSystem
        {
            // Public setter so other windows can ask for a close without the exit question.
            set
            {
                this.forceQuitSystem = value;
            }
            get
            {
                return this.forceQuitSystem;
            }
        }

        /// <summary>
        /// 退出系统的时候的询问
        /// </summary>
        private void frmDCOM_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // 退出程序询问
            if (this.forceQuitSystem || DialogResult.OK == MessageBox.Show(
                "确定要退出程序吗？（提示：程序退出时需进行一些关闭工作，请耐心等候！）", 
                "退出程序", MessageBoxButtons.OKCancel))          
            {
                // Set before QuitSystem so no message raised during shutdown is posted to the list
                // view.
                this.StartedClose = true;
                e.Cancel = false;
                this.QuitSystem();
            }
            else
            {
                // Cancelling the question keeps the form open and the application running.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 监视筱信用户定时器的回调函数
        /// </summary>
        private void monitorISTUserTimer_Tick(object sender, EventArgs e)
        {
            // 在线检查筱信用户
            this.setTimerTip();
            // The marquee step also prunes terminals whose heartbeat is 30 seconds or more old.
            this.setMarketInfoStatusBar();
        }

        /// <summary>
        /// 系统状态菜单的回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void 系统状态ToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void groupBox_Enter(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// 上传用户配置工具栏按钮的回调函数
        /// </summary>
        /// <param name="sender">触发事件的控件</param>
        /// <param name="e">事件参数</param>
        private void UploadUserConfig(object sender, EventArgs e)
        {
            // Upload is offered only while connected; when not connected, a notice explains why.
            if (GlobalBuffer.GetInstance().CommStatus == MISAREN.DCOM.Entity.COMMSTATUS.Connected)
            {
                String _strTipInfo = "您确定现在要打包上传终端配置文件USERCONFIG.ZIP吗？\n（说明：只打包上传终端配置，不包含网关配置）";
                string _strCaption = "上传配置确认！";
                MessageBoxButtons _messButton = MessageBoxButtons.YesNo;
                // Yes is the default button; choosing No returns without sending anything.
                DialogResult _dr = MessageBox.Show(this, _strTipInfo, _strCaption, _messButton, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (_dr == System.Windows.Forms.DialogResult.Yes)
                {
                    // A false result shows an error box and logs the failure; success produces no
                    // message here.
                    if (!FileTaskManager.GetInstance().doSendUserConfigToISCP())
                    {
                        MessageBox.Show("上传终端配置文件失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.logger.PublishMsg(LogLevel.Error, true, "用户上传终端配置文件USERCONFIG.ZIP失败");
                        return;
                    }
                }

            }
            else
            {
                MessageBox.Show("尚未登录ISCP主站，未能上传终端配置文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// 主界面的键盘按下事件
        /// </summary>
        private void frmDCOM_KeyDown(object sender, KeyEventArgs e)
        {
            // 每次打开主界面的时候，设置帮助文档
            if (e.KeyData == Keys.F1)
            {
                // Opens the help for this form when F1 is pressed; KeyPreview, set in the Load
                // handler, lets the form see the key first.
                CGlobalDefine.ChmHelpSet(this);
            }
        }

        /// <summary>
        /// 主界面的帮助search页面点击事件，
        /// </summary>
        private void tsmiLoadCHM_Click(object sender, EventArgs e)
        {
            // Opens the same help as F1.
            CGlobalDefine.ChmHelpSet(this);
        }

        /// <summary>
        /// Download is offered only while connected. The question is asked while lockObj is held,
        /// and since Monitor locks are reentrant, timer ticks handled on this thread during the
        /// dialog can still enter it.
        /// </summary>
        private void DnloadUserConfig_Click(object sender, EventArgs e)
        {
            if (GlobalBuffer.GetInstance().CommStatus == MISAREN.DCOM.Entity.COMMSTATUS.Connected)
            {
                lock (this.lockObj)
                {
                    try
                    {
                        String _strTipInfo = "您确定现在要下载终端配置文件USERCONFIG.ZIP吗？\n（说明：USERCONFIG.ZIP只包含终端配置，不包含网关配置）";
                        string _strCaption = "下传配置确认！"; 
                        MessageBoxButtons _messButton = MessageBoxButtons.YesNo;
                        DialogResult _dr = MessageBox.Show(this, _strTipInfo, _strCaption, _messButton, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                        if (_dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Asks the control layer to download the user configuration package;
                            // errors are shown in a message box.
                            this.ctlInterface.DownloadConfigFile();
                        }
                    }
                    catch (System.Exception ee)
                    {
                        MessageBox.Show("item start click exception " + ee.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show("尚未登录ISCP主站，未能下载终端配置文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// 审计日志被点击时触发，打开审计日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 审计日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the audit log viewer modally.
            frmReviewLog frm = new frmReviewLog();
            frm.ShowDialog();
        }
    }
}
