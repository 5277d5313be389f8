using System;
using System.Collections;
using System.Xml;
using MISAREN.DCOM.InstTran;

namespace MISAREN.DCOM.ISTBIZ
{
    /// <summary>
    /// 一段服务时间，开市和闭市时间为hhmmss数值，如93000
    /// </summary>
    public class ServiceTime
    {
        public int OpenTime;
        public int CloseTime;
    }

    /// <summary>
    /// 主站在登录应答中给出的各业务的服务时间
    /// </summary>
    public static class MarketServiceTimeCfg
    {
        /// <summary>
        /// 业务代码到ServiceTime列表的对照
        /// </summary>
        public static Hashtable MarketServiceTime = new Hashtable();

        /// <summary>
        /// 读取登录应答中的ServiceTime元素(Market、Open、Close)
        /// </summary>
        public static void Load(XmlElement _loginResult)
        {
            Hashtable times = new Hashtable();
            foreach (XmlElement element in _loginResult.SelectNodes("ServiceTime"))
            {
                string market = element.GetAttribute("Market");
                if (!times.ContainsKey(market))
                {
                    times[market] = new ArrayList();
                }
                ((ArrayList)times[market]).Add(new ServiceTime { OpenTime = int.Parse(element.GetAttribute("Open")), CloseTime = int.Parse(element.GetAttribute("Close")) });
            }
            MarketServiceTime = times;
        }
    }

    /// <summary>
    /// 资金划拨业务的日常处理
    /// </summary>
    public static class ISTManageBIZ
    {
        private static System.Threading.Timer dailyTimer;
        private static DateTime currentDay = DateTime.Today;

        /// <summary>
        /// 每分钟检查一次日期，换日时清除以前日期的应答
        /// </summary>
        public static void DailyInitTimerInit()
        {
            dailyTimer = new System.Threading.Timer(delegate
            {
                if (DateTime.Today != currentDay)
                {
                    currentDay = DateTime.Today;
                    ManageInstTran.GetInstance().CheckOtherDateHBOfXXDBF();
                }
            }, null, 60000, 60000);
        }
    }
}
