// Stand-in for the MISAREN.OnlineUpdate / MISAREN.OnlineUpgrade update library of another maker,
// which cannot be had here. The update source is a folder named by the line "UpdateDir=<folder>"
// in OnlineUpdate.cfg beside the program. That folder holds version.txt (lines "Version=1.2.3",
// "Force=true|false", "Explanation=...") and the new program files.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MISAREN.OnlineUpdate
{
    public delegate int AvailableVersionDgt(string _version, bool _forceUpdate);

    public interface IOnlineUpdate
    {
        event AvailableVersionDgt AvailableVersionEvent;
        void Init();
        void UnInit();
        int ExecuteReadCfg();
        string GetCurrentVersion();
        string GetLastVersion();
        string GetTargetVersionExplanation();
        void ExecuteUpdate(bool _force);
    }

    public static class ManageOnlineUpdating
    {
        private static readonly IOnlineUpdate instance = new FolderOnlineUpdate();

        public static IOnlineUpdate GetIOnlineUpdate()
        {
            return instance;
        }
    }

    internal class FolderOnlineUpdate : IOnlineUpdate
    {
        private System.Threading.Timer checkTimer;
        private Dictionary<string, string> manifest = new Dictionary<string, string>();
        private string updateDir;

        public event AvailableVersionDgt AvailableVersionEvent;

        private static Dictionary<string, string> readPairs(string _file)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            if (!File.Exists(_file)) return pairs;
            foreach (string line in File.ReadAllLines(_file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) pairs[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return pairs;
        }

        /// <summary>Checks the update folder a second after Init and then once a minute.</summary>
        public void Init()
        {
            checkTimer = new System.Threading.Timer(delegate
            {
                AvailableVersionDgt handler = AvailableVersionEvent;
                if (ExecuteReadCfg() == 0 && handler != null)
                {
                    string force;
                    handler(GetLastVersion(), manifest.TryGetValue("Force", out force) && bool.Parse(force));
                }
            }, null, 1000, 60000);
        }

        public void UnInit()
        {
            if (checkTimer != null) checkTimer.Dispose();
            checkTimer = null;
        }

        /// <summary>0 when the folder offers a newer version than the running one, else 1.</summary>
        public int ExecuteReadCfg()
        {
            string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnlineUpdate.cfg");
            readPairs(cfg).TryGetValue("UpdateDir", out updateDir);
            if (string.IsNullOrEmpty(updateDir)) return 1;
            updateDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updateDir);
            manifest = readPairs(Path.Combine(updateDir, "version.txt"));
            Version last;
            if (!Version.TryParse(GetLastVersion(), out last)) return 1;
            return last > new Version(GetCurrentVersion()) ? 0 : 1;
        }

        public string GetCurrentVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
        }

        public string GetLastVersion()
        {
            string value;
            return manifest.TryGetValue("Version", out value) ? value : "";
        }

        public string GetTargetVersionExplanation()
        {
            string value;
            return manifest.TryGetValue("Explanation", out value) ? value : "";
        }

        /// <summary>Starts Update.exe with this process id, the update folder and the program, then ends the program.</summary>
        public void ExecuteUpdate(bool _force)
        {
            string exe = Assembly.GetEntryAssembly().Location;
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update.exe"),
                Process.GetCurrentProcess().Id + " \"" + updateDir + "\" \"" + exe + "\"");
            start.UseShellExecute = false;
            Process.Start(start);
            UnInit();
            Environment.Exit(0);
        }
    }
}

namespace MISAREN.OnlineUpgrade
{
    /// <summary>Shows the running and the offered version with the explanation; 升级 sets IsNotUpdate.</summary>
    public class frmVersionExplanation : Form
    {
        private readonly Label lblVersion = new Label { Dock = DockStyle.Top, Height = 40 };
        private readonly TextBox txtExplanation = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true };

        public string CurrentVersion { get; set; }
        public string LastTargetVersion { get; set; }
        public string VersionExplanation { get; set; }
        public bool IsNotUpdate { get; private set; }

        public frmVersionExplanation()
        {
            Text = "版本更新说明";
            Size = new Size(420, 300);
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button btnCancel = new Button { Text = "暂不升级", DialogResult = DialogResult.Cancel };
            Button btnUpdate = new Button { Text = "升级" };
            btnUpdate.Click += delegate { IsNotUpdate = true; DialogResult = DialogResult.OK; };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnUpdate);
            Controls.Add(txtExplanation);
            Controls.Add(lblVersion);
            Controls.Add(buttons);
            AcceptButton = btnUpdate;
            CancelButton = btnCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            lblVersion.Text = "当前版本:" + CurrentVersion + "\r\n最新版本:" + LastTargetVersion;
            txtExplanation.Text = VersionExplanation;
        }
    }
}
