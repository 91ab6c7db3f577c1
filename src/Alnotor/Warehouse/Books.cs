/*
 * Reads name lists for pallets and units from XML files in the main program folder on first access
 * and caches them for the rest of the run.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Справочник паллет (Pallets.xml)
    /// </summary>
    public static class PalletsBook
    {
        private static List<string> pallets;

        public static List<string> Pallets
        {
            // A missing file yields an empty, non-null list that is cached too, so the file is not
            // looked for again. Every caller receives the same list instance.
            get { return pallets ?? (pallets = Book.Read("Pallets.xml", "Pallet")); }
        }
    }

    /// <summary>
    /// Справочник единиц измерения (Units.xml)
    /// </summary>
    public static class UnitsBook
    {
        private static List<string> units;

        public static List<string> Units
        {
            get { return units ?? (units = Book.Read("Units.xml", "Unit")); }
        }
    }

    internal static class Book
    {
        /// <summary>
        /// Имена элементов справочника; пустой список, если файла нет
        /// </summary>
        internal static List<string> Read(string fileName, string elementName)
        {
            List<string> names = new List<string>();
            string path = Path.Combine(PathConfiguration.MainPath, fileName);
            if (!File.Exists(path))
                return names;
            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName(elementName))
                names.Add(element.GetAttribute("Name"));
            return names;
        }
    }
}
