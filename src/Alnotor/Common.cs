using System.IO;

namespace Alnotor
{
    /// <summary>
    /// Общие функции
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Папка, из которой запущена программа
        /// </summary>
        public static string GetCurrentDirectory()
        {
            return Path.GetDirectoryName(typeof(Common).Assembly.Location);
        }
    }
}
