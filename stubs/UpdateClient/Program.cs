// Stand-in for the maker's update client, a program of its own that is not here.
// Once the program has exited (it frees its MutexEx "MobileSMARTS"), it puts the files of Update
// in place of the program's and removes Update.
using System.IO;
using System.Threading;

using Alnotor.Threading;

namespace Alnotor.UpdateClient
{
    public static class Program
    {
        public static void Main()
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string update = Path.Combine(folder, "Update");
            bool free;
            MutexEx program = new MutexEx(false, "MobileSMARTS", out free);
            while (!free)
            {
                Thread.Sleep(200);
                program = new MutexEx(false, "MobileSMARTS", out free);
            }
            foreach (string file in Directory.GetFiles(update))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            Directory.Delete(update, true);
            program.Close();
        }
    }
}
