using System;
using System.IO;
using System.Text;

namespace Alnotor
{
    /// <summary>
    /// Журнал ошибок errors.log в папке программы
    /// </summary>
    public static class Log
    {
        private static readonly object sync = new object();

        /// <summary>
        /// Запись сообщения в журнал
        /// </summary>
        public static void Write(string message)
        {
            Write(message, null);
        }

        /// <summary>
        /// Запись сообщения и ошибки в журнал
        /// </summary>
        public static void Write(string message, Exception exception)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message +
                (exception != null ? " " + exception : "") + System.Environment.NewLine;
            lock (sync)
                File.AppendAllText(Path.Combine(Common.GetCurrentDirectory(), "errors.log"), line, Encoding.UTF8);
        }
    }
}
