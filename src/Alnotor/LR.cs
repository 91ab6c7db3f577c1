using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Alnotor
{
    /// <summary>
    /// Переводы текстов и картинки интерфейса
    /// </summary>
    public static class LR
    {
        private static Dictionary<string, string> texts = new Dictionary<string, string>();
        private static string folder = Common.GetCurrentDirectory();

        /// <summary>
        /// Чтение переводов из файла (строки вида "текст=перевод")
        /// </summary>
        public static void Initialize(string langFile)
        {
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            folder = Path.GetDirectoryName(langFile);
            if (File.Exists(langFile))
            {
                foreach (string line in File.ReadAllLines(langFile, Encoding.UTF8))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                        loaded[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
            texts = loaded;
        }

        /// <summary>
        /// Перевод текста, или сам текст, если перевода нет
        /// </summary>
        public static string Get(string text)
        {
            string translation;
            return text != null && texts.TryGetValue(text, out translation) ? translation : text;
        }

        /// <summary>
        /// Картинка из папки файла переводов, null если её нет
        /// </summary>
        public static Image GetImage(string fileName)
        {
            string path = Path.Combine(folder, fileName);
            return File.Exists(path) ? Image.FromFile(path) : null;
        }
    }
}
