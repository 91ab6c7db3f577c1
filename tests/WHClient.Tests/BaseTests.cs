/*
 * Checks the language table, the named mutex, the settings file and the environment model
 * directly, without any screen. Parallel runs are off for the assembly, because these tests and
 * the screen tests write the same files in the program folder.
 */
using System.IO;
using Alnotor;
using Alnotor.Threading;
using Alnotor.Warehouse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WHClient.Tests
{
    /// <summary>
    /// The base library and the warehouse model on their own.
    /// </summary>
    public class BaseTests
    {
        [Fact]
        public void LanguageFileTranslatesAndUnknownTextStays()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "подождите=please wait\n");
            // Initialize replaces the global table, so finally reloads the program's own lang.txt
            // for later tests.
            LR.Initialize(file);
            try
            {
                Assert.Equal("please wait", LR.Get("подождите"));
                // Text missing from the table comes back unchanged, and an unknown image gives
                // null.
                Assert.Equal("Выход", LR.Get("Выход"));
                Assert.Null(LR.GetImage("none.png"));
            }
            finally
            {
                LR.Initialize(Path.Combine(App.Folder, "lang.txt"));
            }
        }

        [Fact]
        public void SecondMutexHolderIsRefusedUntilFirstCloses()
        {
            bool first, second, third;
            MutexEx holder = new MutexEx(false, "WHClientTest", out first);
            // While holder is open, a second creation reports false. After Close the name is free
            // again, so third is true.
            new MutexEx(false, "WHClientTest", out second);
            holder.Close();
            new MutexEx(false, "WHClientTest", out third).Close();
            Assert.True(first);
            Assert.False(second);
            Assert.True(third);
        }

        [Fact]
        public void SettingSurvivesSaveAndBooleanFallsBackToDefault()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<configuration><appSettings><add key='kiosk' value='yes'/></appSettings></configuration>");
            Configuration settings = new Configuration(file);
            settings.AppSettings["autorun"] = "true";
            // SaveDocument writes the file, so a fresh Configuration reads autorun back. A missing
            // key gives the default from GetBoolean and null from the indexer.
            settings.SaveDocument();
            AppSettings loaded = new Configuration(file).AppSettings;
            Assert.True(loaded.GetBoolean("autorun", false));
            Assert.True(loaded.GetBoolean("kiosk", true));
            Assert.False(loaded.GetBoolean("missing", false));
            Assert.Null(loaded["missing"]);
        }

        [Fact]
        public void EnvironmentFindsUsersHandlersAndGroups()
        {
            // Group one has a start handler and group two has none. Users 1 and 2 share password
            // x. The root names no exit handler, so OnExitHandler stays null.
            App.Write("Environment.xml", "<Environment OnStartHandlerName='Начало'><Operation Name='Начало'><Action Text='а'/><Action Text='б' Interactive='true'/></Operation>" +
                "<Group OnStartHandlerName='Вход'><User Id='1' Password='x'/></Group><Group><User Id='2' Password='x'/><User Id='3' Password='y'/></Group></Environment>");
            Environment.Load(Path.Combine(App.Folder, "Environment.xml"));
            Assert.Equal("Вход", Environment.Users.FindById("1").Group.OnStartHandlerName);
            Assert.Equal("", Environment.Users.FindById("2").Group.OnStartHandlerName);
            Assert.Null(Environment.Users.FindById("4"));
            // FindByPassword keeps file order: 1 then 2, while user 3 is left out.
            Assert.Equal(new[] { "1", "2" }, Environment.Users.FindByPassword("x").ConvertAll(u => u.Id));
            Assert.Same(Environment.OnStartHandler, Environment.Operations.FindByName("Начало"));
            Assert.Equal(new[] { false, true }, Environment.OnStartHandler.Actions.ConvertAll(a => a.Interactive));
            Assert.Null(Environment.OnExitHandler);
            Assert.Equal("c4ca4238a0b923820dcc509a6f75849b", MD5.Digest("1"));
        }
    }
}
