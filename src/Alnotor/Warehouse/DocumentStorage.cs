/*
 * Rebuilds the per-type document index from the XML files in the program's Documents folder,
 * reading only the root element's attributes of each file. The caller names the types to keep:
 * each gets a list, even an empty one, and files of other types are read but dropped. The new
 * dictionary replaces Documents only after every file is read.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Документ
    /// </summary>
    public class Document
    {
        public string DocumentTypeName { get; private set; }

        /// <summary>
        /// Id пользователя, которому назначен документ
        /// </summary>
        public string Appointment { get; private set; }

        public string UserId { get; private set; }

        public string UserName { get; private set; }

        /// <summary>
        /// Чтение документа из атрибутов &lt;Document .../&gt;
        /// </summary>
        public static Document Load(string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            XmlElement element = xml.DocumentElement;
            Document document = new Document();
            document.DocumentTypeName = element.GetAttribute("DocumentTypeName");
            document.Appointment = element.GetAttribute("Appointment");
            document.UserId = element.GetAttribute("UserId");
            document.UserName = element.GetAttribute("UserName");
            return document;
        }
    }

    /// <summary>
    /// Документы в папке Documents программы
    /// </summary>
    public static class DocumentStorage
    {
        /// <summary>
        /// Документы по типам
        /// </summary>
        public static Dictionary<string, List<Document>> Documents { get; private set; } = new Dictionary<string, List<Document>>();

        /// <summary>
        /// Перечитывание документов данных типов
        /// </summary>
        public static void UpdateDescriptions(List<string> documentTypes)
        {
            // A type named twice yields one key, because the indexer overwrites the entry.
            Dictionary<string, List<Document>> documents = new Dictionary<string, List<Document>>();
            foreach (string type in documentTypes)
                documents[type] = new List<Document>();

            string folder = Path.Combine(PathConfiguration.MainPath, "Documents");
            // With no folder, each requested type keeps an empty list, so every count shows 0.
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                {
                    // A malformed file throws here and aborts the rebuild, leaving the previous
                    // Documents in place.
                    Document document = Document.Load(file);
                    List<Document> list;
                    if (documents.TryGetValue(document.DocumentTypeName, out list))
                        list.Add(document);
                }
            }
            Documents = documents;
        }
    }
}
