using System.Text;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Хеш MD5 паролей
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// MD5 текста в UTF-8, строчными шестнадцатеричными цифрами
        /// </summary>
        public static string Digest(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                StringBuilder hash = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hash.Append(b.ToString("x2"));
                return hash.ToString();
            }
        }
    }

    /// <summary>
    /// Пути программы
    /// </summary>
    public static class PathConfiguration
    {
        /// <summary>
        /// Папка программы
        /// </summary>
        public static string MainPath
        {
            get { return Common.GetCurrentDirectory(); }
        }
    }
}
