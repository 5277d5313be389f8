using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DCOM.Tests
{
    /// <summary>
    /// Runs code on one UI thread with a message loop, and answers dialogs when they show.
    /// </summary>
    public static class Ui
    {
        private static Control invoker;

        /// <summary>How the next message boxes are answered, and what they said.</summary>
        public static DialogResult MessageBoxAnswer = DialogResult.OK;
        public static readonly System.Collections.Generic.List<string> MessageBoxTexts = new System.Collections.Generic.List<string>();

        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control created = null;
            Thread thread = new Thread(delegate ()
            {
                created = new Control();
                created.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            invoker = created;
            Run(delegate
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                    {
                        MessageBoxTexts.Add((string)Field(box, "msgbox_text"));
                        box.DialogResult = MessageBoxAnswer;
                    }
                };
                timer.Start();
            });
        }

        public static T Run<T>(Func<T> _func)
        {
            return (T)invoker.Invoke(_func);
        }

        public static void Run(Action _action)
        {
            invoker.Invoke(_action);
        }

        /// <summary>Runs the answer on the first form that shows and matches, once.</summary>
        public static void AnswerForm(Func<Form, bool> _match, Action<Form> _answer)
        {
            Run(delegate
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && _match(f));
                    if (form == null) return;
                    timer.Stop();
                    _answer(form);
                };
                timer.Start();
            });
        }

        /// <summary>Runs the answer on the first form of type T that shows, once.</summary>
        public static void Answer<T>(Action<T> _answer) where T : Form
        {
            Run(delegate
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    _answer(form);
                };
                timer.Start();
            });
        }

        public static object Field(object _target, string _name)
        {
            for (Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(_name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null) return field.GetValue(_target);
            }
            throw new MissingFieldException(_name);
        }

        public static T Field<T>(object _target, string _name)
        {
            return (T)Field(_target, _name);
        }

        public static object Call(object _target, string _name, params object[] _args)
        {
            return _target.GetType().GetMethod(_name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(_target, _args);
        }

        public static void Click(Control _parent, string _text)
        {
            find(_parent, _text).PerformClick();
        }

        private static Button find(Control _parent, string _text)
        {
            foreach (Control child in _parent.Controls)
            {
                Button found = child as Button != null && child.Text == _text ? (Button)child : find(child, _text);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Fills the login dialog's name and password and presses 登录.</summary>
        public static void LocalLogin(frmLocalUserLogin _form, string _user, string _password)
        {
            ((TextBox)Field(_form, "txtUserName")).Text = _user;
            ((TextBox)Field(_form, "txtPassword")).Text = _password;
            Click(_form, "登录");
        }
    }

    /// <summary>
    /// The gateway started once in this process as Program.Main starts it, with the shipped
    /// operator answering the local login, running its main window on the UI thread.
    /// </summary>
    public static class Gateway
    {
        /// <summary>
        /// A second main window on the same controller, for a test that closes it. Its constructor
        /// points the controller's UI interface and the shared logger at it; RestoreMain points them
        /// back at the gateway's window and starts again the servers its closing stopped.
        /// </summary>
        public static frmDCOM SecondWindow()
        {
            frmDCOM main = Form;
            return Ui.Run(() => { frmDCOM form = new frmDCOM(ctlDCOM.GetInstance()); CreateHandles(form); return form; });
        }

        public static void RestoreMain(bool _closed)
        {
            ctlDCOM.GetInstance().UiInterface = form.UiInterface;
            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().Logger = Ui.Field<MISAREN.Log.ILog>(form, "logger");
            if (_closed)
            {
                MISAREN.DCOM.Monitor.MonitorServer.GetInstance().Start();
                MISAREN.DCOM.XMLStreamUI.XMLStreamServer.GetInstance().Start();
            }
        }

        public static void CreateHandles(Control _control)
        {
            IntPtr handle = _control.Handle;
            foreach (Control child in _control.Controls) CreateHandles(child);
        }

        private static frmDCOM form;
        public static int InitResult;
        /// <summary>The file grid's first column right after the start, before any test adds files.</summary>
        public static string[] InitialFileRows;

        public static frmDCOM Form
        {
            get
            {
                lock (typeof(Gateway))
                {
                    if (form == null)
                    {
                        Ui.Answer<frmLocalUserLogin>(f => Ui.LocalLogin(f, "admin", "123456"));
                        Ui.Run(delegate
                        {
                            ctlDCOM.GetInstance().LoadConfig();
                            form = new frmDCOM(ctlDCOM.GetInstance());
                            InitResult = form.InitialDCOMForm();
                            InitialFileRows = Ui.Field<NoMouseWheelGrid>(form, "c1fgFileTask").Rows.Skip(1).Select(r => (string)r[0]).ToArray();
                            // the window is not shown, so that it takes no keyboard focus from the
                            // gateways that tests start as processes; the handles of it and its
                            // controls are made, so that other threads' calls are marshalled to it
                            CreateHandles(form);
                        });
                    }
                    return form;
                }
            }
        }
    }

    /// <summary>
    /// A gateway started as its own process by the README's way (copied output folder as working
    /// folder, MONO_IOMAP=all, stubs/bin on PATH), driven with xdotool.
    /// </summary>
    public sealed class GatewayProcess : IDisposable
    {
        public readonly string Dir;
        public readonly Process Process;

        public static string RepoDir
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs", "bin"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>
        /// Starts a copy of the gateway; its listening ports are moved by 100 so that it does not
        /// meet the gateway this test process runs. _extraPath goes first on PATH.
        /// </summary>
        public GatewayProcess(string _extraPath = null)
        {
            Dir = Path.Combine(Path.GetTempPath(), "dcom-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            foreach (string file in Directory.GetFiles(Path.Combine(RepoDir, "src", "bin", "Debug", "net48")))
            {
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            }
            string remoting = Path.Combine(Dir, "D-COM.Config");
            File.WriteAllText(remoting, File.ReadAllText(remoting).Replace("port=\"9102\"", "port=\"9202\""));
            string config = Path.Combine(Dir, "DCOMConfig.xml");
            File.WriteAllText(config, File.ReadAllText(config).Replace(">9101<", ">9201<").Replace(">9103<", ">9203<"));
            ProcessStartInfo start = new ProcessStartInfo("mono", "DCOM.exe") { WorkingDirectory = Dir, UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["PATH"] = (_extraPath == null ? "" : _extraPath + ":") + Path.Combine(RepoDir, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            Process = Process.Start(start);
        }

        public string LogText
        {
            get
            {
                string file = Path.Combine(Dir, "log", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                if (!File.Exists(file)) return "";
                using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public bool WaitForLog(string _text, int _seconds = 30)
        {
            for (int i = 0; i < _seconds * 10; i++)
            {
                if (LogText.Contains(_text)) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>Sends key names (xdotool key) or, with a leading '=', text (xdotool type).</summary>
        public static void Keys(params string[] _keys)
        {
            foreach (string key in _keys)
            {
                Thread.Sleep(800);
                xdotool(key.StartsWith("=") ? "type " + key.Substring(1) : "key " + key);
            }
            Thread.Sleep(500);
        }

        /// <summary>
        /// Gives the main window back the keyboard focus, which nothing does after a dialog closes
        /// (there is no window manager): a click into the empty part of the file list, as xdotool's
        /// windowfocus alone can leave Mono's own focus on the closed dialog on a busy machine.
        /// The gateway this test process runs is never shown.
        /// </summary>
        private void RefocusMainWindow()
        {
            xdotool("mousemove --window " + xdotool("search --onlyvisible --name D-COM").Split('\n')[0] + " 500 380 click 1");
        }

        /// <summary>Clicks at a point of the visible window named _name (xdotool's name search does not match Chinese).</summary>
        public static void ClickIn(string _name, int _x, int _y)
        {
            xdotool("mousemove --window " + waitForWindow(_name) + " " + _x + " " + _y + " click 1");
        }

        /// <summary>Waits for the visible window named _name (a message box: its caption), focuses it and sends the keys.</summary>
        public static void KeysIn(string _name, params string[] _keys)
        {
            xdotool("windowfocus " + waitForWindow(_name));
            Keys(_keys);
        }

        /// <summary>Sends _key to the main window, then the keys into the window named _name that it opens.</summary>
        public void OpenWithKey(string _key, string _name, params string[] _keys)
        {
            RefocusMainWindow();
            Keys(_key);
            KeysIn(_name, _keys);
        }

        private static string waitForWindow(string _name)
        {
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(300);
                string window = xdotool("search --onlyvisible --name .").Split('\n').FirstOrDefault(w => w != "" && xdotool("getwindowname " + w) == _name);
                if (window != null) return window;
            }
            throw new Xunit.Sdk.XunitException(_name + " is not shown");
        }

        private static string xdotool(string _args)
        {
            Process run = Process.Start(new ProcessStartInfo("xdotool", _args) { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 });
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            return output.Trim();
        }

        /// <summary>Waits for the local login dialog and clicks on it (it shows in the middle of the screen).</summary>
        public void WaitForLoginDialog()
        {
            Assert.True(WaitForLog("开始显示本地用户登录窗体"));
            Thread.Sleep(1000);
            string[] size = xdotool("getdisplaygeometry").Split(' ');
            xdotool("mousemove " + (int.Parse(size[0]) / 2 - 130) + " " + (int.Parse(size[1]) / 2 - 40) + " click 1");
        }

        /// <summary>Waits for the login dialog and logs the shipped operator in.</summary>
        public void LoginShippedOperator()
        {
            WaitForLoginDialog();
            Keys("=admin", "Tab", "=123456", "Return");
            Assert.True(WaitForLog("欢迎使用D-COM通信网关"));
        }

        public void Dispose()
        {
            if (!Process.HasExited) Process.Kill();
            Process.WaitForExit();
            // a gateway that an update started again from this folder
            Process.Start(new ProcessStartInfo("pkill", "-f " + Dir) { UseShellExecute = false }).WaitForExit();
            Directory.Delete(Dir, true);
        }

        public int LogCount(string _text)
        {
            return LogText.Split('\n').Count(l => l.Contains(_text));
        }
    }
}

namespace DCOM.Tests
{
    /// <summary>
    /// The ISCP stand-in (stubs/ISCPServer) as a process on a loopback port, with its printed lines.
    /// </summary>
    public sealed class IscpStandIn : IDisposable
    {
        public readonly int Port;
        public readonly string Dir;
        public readonly string FilesDir;
        public readonly string UploadDir;
        public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
        private readonly Process process;
        private static int nextPort = 19100;

        public IscpStandIn(string _extraArgs = "", Action<string> _prepareFiles = null)
        {
            Port = Interlocked.Increment(ref nextPort);
            Dir = Path.Combine(Path.GetTempPath(), "iscp-" + Guid.NewGuid().ToString("N"));
            FilesDir = Path.Combine(Dir, "files");
            UploadDir = Path.Combine(Dir, "uploads");
            Directory.CreateDirectory(FilesDir);
            File.WriteAllText(Path.Combine(Dir, "users.txt"), "user1=pw1\n");
            if (_prepareFiles != null) _prepareFiles(FilesDir);
            string exe = Path.Combine(GatewayProcess.RepoDir, "stubs", "ISCPServer", "bin", "Debug", "net48", "ISCPServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", exe + " " + Port + " " + Path.Combine(Dir, "users.txt") + " " + FilesDir + " " + UploadDir + " " + _extraArgs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            process.BeginOutputReadLine();
            Assert.True(WaitFor("LISTENING"));
        }

        public bool WaitFor(string _text, int _seconds = 15)
        {
            for (int i = 0; i < _seconds * 10; i++)
            {
                lock (Lines) if (Lines.Exists(l => l.Contains(_text))) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Stop()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(Dir, true);
        }
    }

    public static class Wait
    {
        public static bool Until(Func<bool> _condition, int _seconds = 15)
        {
            for (int i = 0; i < _seconds * 10; i++)
            {
                if (_condition()) return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
