using System.IO;

namespace Alnotor.Threading
{
    /// <summary>
    /// Именованный мьютекс между процессами: блокировка файла во временной папке
    /// </summary>
    public class MutexEx
    {
        private FileStream file;

        /// <summary>
        /// Захват мьютекса; createdNew = false, если его держит другой владелец
        /// </summary>
        public MutexEx(bool initiallyOwned, string name, out bool createdNew)
        {
            try
            {
                file = new FileStream(Path.Combine(Path.GetTempPath(), name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                file.Lock(0, 1);
                createdNew = true;
            }
            catch (IOException)
            {
                Close();
                createdNew = false;
            }
        }

        /// <summary>
        /// Освобождение мьютекса
        /// </summary>
        public void Close()
        {
            if (file != null)
                file.Dispose();
            file = null;
        }
    }
}
