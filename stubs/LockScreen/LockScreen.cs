// Stand-in for the LockScreen library of another maker, which cannot be had here. LockScreen
// shows a modal form over the owner that closes only on the given operator's password.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LockScreen
{
    public static class ManageLockingScreen
    {
        public static string FormTitle = "已锁定";

        public static void LockScreen(string _userName, string _password, Form _owner)
        {
            using (frmLock form = new frmLock(_userName, _password))
            {
                form.Bounds = _owner.Bounds;
                form.ShowDialog(_owner);
            }
        }
    }

    internal class frmLock : Form
    {
        private readonly string password;
        private readonly TextBox txtPassword = new TextBox { PasswordChar = '*', Width = 160 };
        private bool unlocked;

        public frmLock(string _userName, string _password)
        {
            password = _password;
            Text = ManageLockingScreen.FormTitle;
            StartPosition = FormStartPosition.Manual;
            ControlBox = false;
            ShowInTaskbar = false;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(40) };
            panel.Controls.Add(new Label { Text = "用户 " + _userName + " 的密码:", AutoSize = true });
            panel.Controls.Add(txtPassword);
            Button btnUnlock = new Button { Text = "解锁" };
            btnUnlock.Click += btnUnlock_Click;
            panel.Controls.Add(btnUnlock);
            Controls.Add(panel);
            AcceptButton = btnUnlock;
        }

        private void btnUnlock_Click(object sender, EventArgs e)
        {
            if (txtPassword.Text == password)
            {
                unlocked = true;
                Close();
                return;
            }
            MessageBox.Show(this, "密码错误，无法解锁", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            txtPassword.SelectAll();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !unlocked;
            base.OnFormClosing(e);
        }
    }
}
