using System.Drawing;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 启动时的闪烁窗口，显示初始化的进度
    /// </summary>
    public class frmSplashScreen : Form
    {
        private static frmSplashScreen splashForm;
        private readonly Label lblStatus = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft };

        public frmSplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(400, 160);
            BackColor = Color.White;
            Controls.Add(new Label { Text = "D-COM通信网关", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font.FontFamily, 18F) });
            Controls.Add(lblStatus);
        }

        public static frmSplashScreen SplashForm
        {
            get { return splashForm; }
        }

        public static void ShowSplashScreen()
        {
            splashForm = new frmSplashScreen();
            splashForm.Show();
            Application.DoEvents();
        }

        public static void SetStatus(string _status)
        {
            if (splashForm == null || splashForm.IsDisposed)
            {
                return;
            }
            splashForm.lblStatus.Text = _status;
            splashForm.Refresh();
        }

        public static void CloseForm()
        {
            if (splashForm != null && !splashForm.IsDisposed)
            {
                splashForm.Close();
            }
        }
    }
}
