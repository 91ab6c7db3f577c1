/*
 * Keeps a settings XML document in memory and exposes its appSettings section as key/value
 * entries. Changes made through the indexer stay in memory until SaveDocument writes the whole
 * document back to the file it was loaded from.
 */
using System.Xml;

namespace Alnotor
{
    /// <summary>
    /// Документ настроек программы (WHClient.exe.config)
    /// </summary>
    public class Configuration
    {
        private readonly XmlDocument document = new XmlDocument();
        private readonly string fileName;

        /// <summary>
        /// Загрузка настроек из файла
        /// </summary>
        public Configuration(string fileName)
        {
            this.fileName = fileName;
            document.Load(fileName);
            // The indexer returns only a direct child named appSettings. When none exists one is
            // appended, so AppSettings is never built on a null section.
            XmlElement section = document.DocumentElement["appSettings"];
            if (section == null)
                section = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement("appSettings"));
            AppSettings = new AppSettings(section);
        }

        /// <summary>
        /// Раздел appSettings
        /// </summary>
        public AppSettings AppSettings { get; private set; }

        /// <summary>
        /// Сохранение настроек в файл
        /// </summary>
        public void SaveDocument()
        {
            document.Save(fileName);
        }
    }

    /// <summary>
    /// Настройки вида &lt;add key="..." value="..."/&gt;
    /// </summary>
    public class AppSettings
    {
        private readonly XmlElement section;

        internal AppSettings(XmlElement section)
        {
            this.section = section;
        }

        /// <summary>
        /// Значение настройки, null если её нет
        /// </summary>
        public string this[string key]
        {
            get
            {
                XmlElement entry = Find(key);
                return entry == null ? null : entry.GetAttribute("value");
            }
            set
            {
                XmlElement entry = Find(key);
                if (entry == null)
                {
                    // A missing key gets a new add element at the end of the section. An existing
                    // entry keeps its place and only has its value replaced.
                    entry = (XmlElement)section.AppendChild(section.OwnerDocument.CreateElement("add"));
                    entry.SetAttribute("key", key);
                }
                entry.SetAttribute("value", value);
            }
        }

        /// <summary>
        /// Логическое значение настройки, или значение по умолчанию
        /// </summary>
        public bool GetBoolean(string key, bool defaultValue)
        {
            bool value;
            // A missing key gives null, which TryParse rejects, so the default is returned. "True"
            // and "true" both parse.
            return bool.TryParse(this[key], out value) ? value : defaultValue;
        }

        private XmlElement Find(string key)
        {
            // Keys are matched exactly and case-sensitively. With duplicate keys, the first add
            // element in document order wins.
            foreach (XmlElement entry in section.GetElementsByTagName("add"))
                if (entry.GetAttribute("key") == key)
                    return entry;
            return null;
        }
    }
}
