/*
 * Holds the gateway configuration in one lazily created instance and maps it to and from an XML
 * file beside the executable. Scalar settings are found by reflection: every public writable
 * instance property is read from and written to a Settings child element of the same name, so
 * adding such a property adds a setting. Groups, XML users and file types are entity lists whose
 * public fields become XML attributes through readEntity and writeEntity. Constructor defaults
 * stand until LoadEx replaces them, and Save rebuilds the whole file from memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using TypeInfo = MISAREN.DCOM.Entity.TypeInfo;

namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// 网关的配置，存放在程序目录下的DCOMConfig.xml中。Settings下每个元素对应一个同名属性；
    /// 分组、服务器地址、我的业务、XML用户和文件类型各是一组元素，属性对应实体的字段。
    /// </summary>
    public class ConfigInfoXML
    {
        private static ConfigInfoXML instance;
        public const string CONFIG_FILE_NAME = "DCOMConfig.xml";

        /// <summary>
        /// 日报日志文件名的通配符，只匹配按日期命名的日志
        /// </summary>
        public static string IscpLogWildName = "????-??-??.log";

        /// <summary>
        /// The Get methods return these collections by reference, so a caller that modifies one
        /// changes what Save writes. The Set methods and LoadEx replace the reference instead.
        /// </summary>
        private Dictionary<string, EtyInstGroupInfo> instGroupInfo = new Dictionary<string, EtyInstGroupInfo>();
        private List<string> serverIPAddress = new List<string>();
        private List<string> myGroup = new List<string>();
        private List<EtyXMLSTRMUIUser> xmlStrmUIUsers = new List<EtyXMLSTRMUIUser>();
        private TypeInfo typeInfo = new TypeInfo();

        /// <summary>
        /// These defaults stay in force when the file lacks a setting or has not been loaded.
        /// Properties not set here start at 0 or false, and Save writes those values too.
        /// </summary>
        private ConfigInfoXML()
        {
            UserName = "";
            DisplayUserName = "";
            UserCertificatePath = "";
            CurrentIPAddress = "127.0.0.1";
            DateTimeFormatShortDate = "yyyy-MM-dd";
            DspLanguage = "zh-CN";
            DisplayTransTaskInterval = 3;
            ServerPort = 9100;
            XMLStreamPort = 9101;
            MonitorPort = 9103;
            BizFileBaseDir = "files/biz";
            AnnounceFileBaseDir = "files/announce";
            ISTUploadFileBaseDir = "files/upload";
            AutoUploadFileDir = "files/autoupload";
            UserConfigDir = "files/userconfig";
        }

        public static ConfigInfoXML GetInstance()
        {
            if (instance == null)
            {
                instance = new ConfigInfoXML();
            }
            return instance;
        }

        public string ConfigFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIG_FILE_NAME); }
        }

        public string LogFileDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log"); }
        }

        /// <summary>
        /// 当天的日志文件
        /// </summary>
        public string LogFilePath
        {
            // Recomputed from DateTime.Now on every read, so after midnight the path points to a
            // new file. Its yyyy-MM-dd.log name matches IscpLogWildName.
            get { return Path.Combine(LogFileDir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"); }
        }

        public string UserName { get; set; }
        public string DisplayUserName { get; set; }
        public string UserCertificatePath { get; set; }
        public string CurrentIPAddress { get; set; }
        /// <summary>
        /// ISCP主站的端口
        /// </summary>
        public int ServerPort { get; set; }
        /// <summary>
        /// XML流服务和监控服务在本机监听的端口
        /// </summary>
        public int XMLStreamPort { get; set; }
        public int MonitorPort { get; set; }
        public string DateTimeFormatShortDate { get; set; }
        public string DspLanguage { get; set; }
        public int DisplayTransTaskInterval { get; set; }
        public string BizFileBaseDir { get; set; }
        public string AnnounceFileBaseDir { get; set; }
        public string ISTUploadFileBaseDir { get; set; }
        public string AutoUploadFileDir { get; set; }
        /// <summary>
        /// 终端配置目录，即USERCONFIG.ZIP的内容
        /// </summary>
        public string UserConfigDir { get; set; }
        public int StoreFileDateCount { get; set; }
        public int RecvRate { get; set; }
        public int SendRate { get; set; }
        public bool UseEKey { get; set; }
        public bool AutoBackup { get; set; }
        public bool AutoDnldMDTypeFile { get; set; }
        public bool IsLogXMLData { get; set; }

        public Dictionary<string, EtyInstGroupInfo> Get_InstGroupInfoConfigValue()
        {
            return instGroupInfo;
        }

        public void Set_InstGroupInfoConfigValue(Dictionary<string, EtyInstGroupInfo> _groups)
        {
            instGroupInfo = _groups;
        }

        public List<string> Get_ServerIPAddressConfigValue()
        {
            return serverIPAddress;
        }

        public void Set_ServerIPAddressConfigValue(List<string> _ipAddress)
        {
            serverIPAddress = _ipAddress;
        }

        /// <summary>
        /// MyGroup has no setter; it changes only through the returned list or through LoadEx.
        /// </summary>
        public List<string> Get_MyGroupConfigValue()
        {
            return myGroup;
        }

        public TypeInfo Get_TypeInfoConfigValue()
        {
            return typeInfo;
        }

        public List<EtyXMLSTRMUIUser> Get_XMLSTRMUIUserInfo()
        {
            return xmlStrmUIUsers;
        }

        public void Set_XMLSTRMUserInfo(List<EtyXMLSTRMUIUser> _users)
        {
            xmlStrmUIUsers = _users;
        }

        /// <summary>
        /// ConfigFilePath, LogFileDir and LogFilePath are get-only and so are excluded. Every other
        /// public property of this class has a setter and becomes a setting.
        /// </summary>
        private static IEnumerable<PropertyInfo> settingProperties()
        {
            foreach (PropertyInfo property in typeof(ConfigInfoXML).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite)
                {
                    yield return property;
                }
            }
        }

        /// <summary>
        /// Fills every public field of T from the attribute of the same name. Enums are parsed by
        /// member name, which matches what writeEntity writes. An absent attribute gives no usable
        /// text for enum, numeric or bool fields, so parsing throws and aborts LoadEx.
        /// </summary>
        private static T readEntity<T>(XmlElement _element) where T : new()
        {
            T entity = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                string value = _element.GetAttribute(field.Name);
                object converted = field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType);
                field.SetValue(entity, converted);
            }
            return entity;
        }

        /// <summary>
        /// Writes each public field as an attribute through Convert.ToString, so enums go out as
        /// member names, bools as True or False and a null field as an empty attribute. readEntity
        /// reverses this.
        /// </summary>
        private static void writeEntity(XmlElement _parent, string _name, object _entity)
        {
            XmlElement element = _parent.OwnerDocument.CreateElement(_name);
            foreach (FieldInfo field in _entity.GetType().GetFields())
            {
                element.SetAttribute(field.Name, Convert.ToString(field.GetValue(_entity)));
            }
            _parent.AppendChild(element);
        }

        /// <summary>
        /// 读取配置文件。失败时返回false并给出原因，已读到的值保留。
        /// </summary>
        public bool LoadEx(ref string _errMsg)
        {
            // Any exception is caught here and reported through _errMsg, including a missing file,
            // malformed XML or a value that will not convert.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(ConfigFilePath);
                XmlElement root = doc.DocumentElement;
                foreach (PropertyInfo property in settingProperties())
                {
                    // A setting absent from Settings keeps its current value. A present one is
                    // converted with Convert.ChangeType: "9101" becomes 9101 for XMLStreamPort,
                    // "True" becomes true for UseEKey, and text that cannot convert throws.
                    XmlNode node = root.SelectSingleNode("Settings/" + property.Name);
                    if (node != null)
                    {
                        property.SetValue(this, Convert.ChangeType(node.InnerText, property.PropertyType), null);
                    }
                }
                // Each section is replaced with a fresh collection just before it is read. If a
                // later section throws, earlier sections already hold file data and later ones
                // keep their old contents. typeInfo is reset before its own loop, so it can end
                // partly filled.
                instGroupInfo = new Dictionary<string, EtyInstGroupInfo>();
                foreach (XmlElement element in root.SelectNodes("InstGroups/Group"))
                {
                    EtyInstGroupInfo group = readEntity<EtyInstGroupInfo>(element);
                    // A second group with the same GroupPath overwrites the first.
                    instGroupInfo[group.GroupPath] = group;
                }
                serverIPAddress = new List<string>();
                foreach (XmlNode node in root.SelectNodes("ServerIPAddress/IP"))
                {
                    serverIPAddress.Add(node.InnerText);
                }
                myGroup = new List<string>();
                foreach (XmlNode node in root.SelectNodes("MyGroup/Group"))
                {
                    myGroup.Add(node.InnerText);
                }
                xmlStrmUIUsers = new List<EtyXMLSTRMUIUser>();
                foreach (XmlElement element in root.SelectNodes("XMLUsers/User"))
                {
                    xmlStrmUIUsers.Add(readEntity<EtyXMLSTRMUIUser>(element));
                }
                typeInfo = new TypeInfo();
                foreach (XmlElement element in root.SelectNodes("FileTypes/Type"))
                {
                    FileTypeItem type = readEntity<FileTypeItem>(element);
                    // File types are stored under their Code. Nothing here checks codes or titles;
                    // ManagConfig.CheckFileTypeConfigInfo can do that afterwards.
                    typeInfo.Types[type.Code] = type;
                }
                return true;
            }
            catch (Exception ex)
            {
                _errMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 把当前配置写回配置文件
        /// </summary>
        public void Save()
        {
            // Builds a new document instead of editing the loaded one, so any element in the file
            // that this class does not model is lost on save. Nothing here catches exceptions, so
            // an IO error from doc.Save reaches the caller.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("DCOMConfig");
            doc.AppendChild(root);
            XmlElement settings = doc.CreateElement("Settings");
            root.AppendChild(settings);
            foreach (PropertyInfo property in settingProperties())
            {
                XmlElement element = doc.CreateElement(property.Name);
                // Writes values in a form LoadEx can convert back, for example true as "True" and
                // 9100 as "9100". A null string property becomes an empty element and reloads as
                // an empty string.
                element.InnerText = Convert.ToString(property.GetValue(this, null));
                settings.AppendChild(element);
            }
            XmlElement groups = doc.CreateElement("InstGroups");
            root.AppendChild(groups);
            foreach (EtyInstGroupInfo group in instGroupInfo.Values)
            {
                writeEntity(groups, "Group", group);
            }
            XmlElement ips = doc.CreateElement("ServerIPAddress");
            root.AppendChild(ips);
            foreach (string ip in serverIPAddress)
            {
                // Addresses and group names are stored as element text in list order, and LoadEx
                // restores them in the same order.
                ips.AppendChild(doc.CreateElement("IP")).InnerText = ip;
            }
            XmlElement mine = doc.CreateElement("MyGroup");
            root.AppendChild(mine);
            foreach (string group in myGroup)
            {
                mine.AppendChild(doc.CreateElement("Group")).InnerText = group;
            }
            XmlElement users = doc.CreateElement("XMLUsers");
            root.AppendChild(users);
            foreach (EtyXMLSTRMUIUser user in xmlStrmUIUsers)
            {
                writeEntity(users, "User", user);
            }
            XmlElement types = doc.CreateElement("FileTypes");
            root.AppendChild(types);
            foreach (FileTypeItem type in typeInfo.Types.Values)
            {
                writeEntity(types, "Type", type);
            }
            doc.Save(ConfigFilePath);
        }
    }
}
