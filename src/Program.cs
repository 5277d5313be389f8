using System;
using System.Windows.Forms;
using MISAREN.DCOM.Business;

namespace MISAREN.DCOM
{
    static class Program
    {
        /// <summary>
        /// 程序入口：闪烁窗口、读取配置、初始化主窗体，初始化成功才运行主窗体
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            frmSplashScreen.ShowSplashScreen();
            frmSplashScreen.SetStatus("读取配置 ... ...");
            ctlDCOM.GetInstance().LoadConfig();
            frmDCOM mainForm = new frmDCOM(ctlDCOM.GetInstance());
            if (0 == mainForm.InitialDCOMForm() && mainForm.InitOK)
            {
                Application.Run(mainForm);
            }
        }
    }
}
