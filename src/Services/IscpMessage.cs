using System.Xml;

namespace MISAREN.DCOM.Business.XMLMessageHandling
{
    /// <summary>
    /// 与ISCP主站之间的报文：每个报文是一个XML元素，报文名为元素名，字段为属性
    /// </summary>
    public static class IscpMessage
    {
        /// <summary>
        /// 生成报文，_fields依次为字段名和字段值
        /// </summary>
        public static string Build(string _name, params object[] _fields)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement element = doc.CreateElement(_name);
            for (int i = 0; i + 1 < _fields.Length; i += 2)
            {
                element.SetAttribute(_fields[i].ToString(), _fields[i + 1] == null ? "" : _fields[i + 1].ToString());
            }
            return element.OuterXml;
        }

        public static XmlElement Parse(string _message)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(_message);
            return doc.DocumentElement;
        }
    }
}
