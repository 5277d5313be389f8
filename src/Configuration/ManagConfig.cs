/*
 * Validates configuration held in ConfigInfoXML. GetInstance creates one instance on first call
 * and returns it afterwards, and that instance also exposes a settable CTLInterface.
 */
using System.Collections.Generic;
using MISAREN.Log;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ControlerInterface;

namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// 配置管理：检查配置的合理性
    /// </summary>
    public class ManagConfig
    {
        private static ManagConfig instance;
        public CTLInterface CtlInterface { get; set; }

        public static ManagConfig GetInstance()
        {
            if (instance == null)
            {
                instance = new ManagConfig();
            }
            return instance;
        }

        /// <summary>
        /// 检查文件类型配置：每种类型必须有代码和标题，标题不能重复。问题写入日志并显示。
        /// </summary>
        public bool CheckFileTypeConfigInfo(ConfigInfoXML _config)
        {
            // Checks every type instead of stopping at the first problem, so every bad entry is
            // logged. Titles are collected as they are seen, so with titles A, B, A only the third
            // entry is flagged, and the result is false.
            bool result = true;
            List<string> titles = new List<string>();
            foreach (FileTypeItem type in _config.Get_TypeInfoConfigValue().Types.Values)
            {
                if (string.IsNullOrEmpty(type.Code) || string.IsNullOrEmpty(type.Title) || titles.Contains(type.Title))
                {
                    GlobalBuffer.GetInstance().Logger.PublishMsg(LogLevel.Warning, true, "文件类型配置错误，类型代码:" + type.Code + ",标题:" + type.Title);
                    result = false;
                }
                // Titles are added even when flagged, so a later entry repeating a flagged title
                // is flagged again.
                titles.Add(type.Title);
            }
            return result;
        }
    }
}
