/*
 * Small UI helpers: two grid subclasses, lookups built from the configured instruction groups,
 * ASCII-only text checks, a shared file icon, and opening the help file at the current topic.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 主窗体和配置窗体用的表格：主窗体的表格不响应鼠标滚轮
    /// </summary>
    public class NoMouseWheelGrid : C1.Win.C1FlexGrid.C1FlexGrid
    {
        /// <summary>
        /// The override is left empty and does not call the base method, so wheel events are
        /// swallowed and the grid does not scroll.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
        }
    }

    public class DCOMFlexGrid : C1.Win.C1FlexGrid.C1FlexGrid
    {
    }

    public static class HelpTool
    {
        /// <summary>
        /// 分组名到分组描述的对照表
        /// </summary>
        public static Dictionary<string, string> GenerateInstIDToComment(Dictionary<string, EtyInstGroupInfo> _groups)
        {
            // Keys come from GroupName, not from the dictionary's own keys; if two groups share a
            // name, the later one in enumeration order wins.
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (EtyInstGroupInfo group in _groups.Values)
            {
                result[group.GroupName] = group.Description;
            }
            return result;
        }

        /// <summary>
        /// 所有分组的分组名
        /// </summary>
        public static List<string> GetValueListFromHashtable(Dictionary<string, EtyInstGroupInfo> _groups)
        {
            // Names follow the dictionary's enumeration order, and duplicate names are kept.
            List<string> result = new List<string>();
            foreach (EtyInstGroupInfo group in _groups.Values)
            {
                result.Add(group.GroupName);
            }
            return result;
        }

        /// <summary>
        /// Accepts only ASCII '0' to '9', unlike char.IsDigit, which also accepts other Unicode
        /// digits; null or empty gives false, so "007" is true and "7a" is false.
        /// </summary>
        public static bool AllDigitString(string _text)
        {
            if (string.IsNullOrEmpty(_text)) return false;
            foreach (char c in _text)
            {
                if (c < '0' || c > '9') return false;
            }
            return true;
        }

        public static bool AllLetterDigitString(string _text)
        {
            if (string.IsNullOrEmpty(_text)) return false;
            foreach (char c in _text)
            {
                if (!(c >= '0' && c <= '9') && !(c >= 'a' && c <= 'z') && !(c >= 'A' && c <= 'Z')) return false;
            }
            return true;
        }
    }

    public static class FileImage
    {
        private static Image fileIcon;

        /// <summary>
        /// 文件任务树上文件的图标
        /// </summary>
        public static Image GetFileIcon(string fileName)
        {
            // The icon is drawn once on the first call, and the same Image is then returned to
            // every caller, so callers should not dispose it.
            if (fileIcon == null)
            {
                Bitmap bitmap = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.FillRectangle(Brushes.White, 3, 1, 10, 14);
                    g.DrawRectangle(Pens.Gray, 3, 1, 10, 14);
                }
                fileIcon = bitmap;
            }
            return fileIcon;
        }
    }

    public static class CGlobalDefine
    {
        public const string HELP_FILE_NAME = "DCOMHelp.htm";

        /// <summary>
        /// 当前的帮助主题
        /// </summary>
        public static string strChmIndex = "";

        /// <summary>
        /// 在当前主题处打开帮助文件
        /// </summary>
        public static void ChmHelpSet(Control _parent)
        {
            // The topic comes from strChmIndex, so set it before calling; the file is looked up in
            // the application's startup folder, not the current directory.
            Help.ShowHelp(_parent, System.IO.Path.Combine(Application.StartupPath, HELP_FILE_NAME), HelpNavigator.Topic, strChmIndex);
        }
    }
}
