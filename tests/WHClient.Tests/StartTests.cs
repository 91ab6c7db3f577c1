/*
 * xUnit tests that launch the warehouse client through the App helper and check how start-up ends.
 * Each test resets the working folder, directly or through StartDebug. It then writes or damages
 * the files the client reads at start, and starts the client with a user set and sometimes
 * command-line arguments. Finally it waits for a screen or clicks a captioned button, then waits
 * for the process to exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Alnotor;
using Alnotor.CompactForms;
using Alnotor.Threading;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact;
using Xunit;

namespace WHClient.Tests
{
    /// <summary>
    /// Start-up paths of Start.Main and MainApp, up to the main screen.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void OneUserWithoutPasswordReachesMainFormWithItsGroupsDocumentsAndExits()
        {
            App.Reset();
            App.Write("Documents/1.xml", "<Document DocumentTypeName='Приход'/>");
            App.Write("Documents/2.xml", "<Document DocumentTypeName='Расход'/>");
            App app = new App(App.OneUser);
            MainForm main = App.WaitFor<MainForm>("Приход: 1");
            Assert.DoesNotContain(App.Controls(main), c => c.Text.Contains("Расход"));
            App.Click("Выход");
            app.WaitExit();
        }

        [Fact]
        public void SecondCopyEndsAtOnce()
        {
            App.Reset();
            bool first;
            // The test holds a mutex with this name before launching, so the launched copy finds
            // one already present and should end without any click. The finally block closes it so
            // later tests can start the client.
            MutexEx running = new MutexEx(false, "MobileSMARTS", out first);
            try
            {
                new App(App.OneUser).WaitExit();
            }
            finally
            {
                running.Close();
            }
        }

        [Fact]
        public void BrokenSettingsShowTheFileOnTheErrorScreenAndClosingEndsCleanly()
        {
            App.Reset();
            // An unclosed root element makes the settings file unparsable XML.
            App.Write("WHClient.exe.config", "<configuration>");
            App app = new App(App.OneUser);
            App.Click("Закрыть", "WHClient.exe.config");
            app.WaitExit();
        }

        [Fact]
        public void MissingEnvironmentShowsItsError()
        {
            App.Reset();
            // Passing null instead of a user set leads to the Environment.xml error screen.
            App app = new App(null);
            App.Click("Закрыть", "Environment.xml");
            app.WaitExit();
        }

        [Fact]
        public void NewerBuildInUpdateIsOfferedAndNoGoesOnToLogin()
        {
            App.Reset();
            Directory.CreateDirectory(Path.Combine(App.Folder, "Update"));
            string update = Path.Combine(App.Folder, "Update", "WHClient.exe");
            System.CodeDom.Compiler.CompilerParameters options = new System.CodeDom.Compiler.CompilerParameters();
            options.OutputAssembly = update;
            // The compiled assembly carries only a version attribute, 9.0.0.0. It sits in Update
            // under the client's file name, so CheckUpdate reports a newer build.
            new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, "[assembly: System.Reflection.AssemblyVersion(\"9.0.0.0\")]");
            Assert.True(MainApp.CheckUpdate());

            App app = new App(App.OneUser);
            App.Click("No", "Доступно обновление");
            App.Click("Выход");
            app.WaitExit();

            // Overwriting the update with the client's own executable makes the two builds the
            // same, and CheckUpdate then returns false.
            File.Copy(Path.Combine(App.Folder, "WHClient.exe"), update, true);
            Assert.False(MainApp.CheckUpdate());
        }

        private static App StartDebug(string document)
        {
            App.Reset();
            App.Write("debug.xml", document);
            // Starts with the /debug switch followed by the full path of the written document.
            return new App(App.Users, "/debug", Path.Combine(App.Folder, "debug.xml"));
        }

        [Fact]
        public void DebugDocumentLogsInItsUser()
        {
            App app = StartDebug("<Document Appointment='3'/>");
            App.Click("Выход", "Склад 3");
            app.WaitExit();
        }

        [Fact]
        public void DebugDocumentWithUnknownUserShowsTheError()
        {
            // The test expects an error naming user id 9. It ends the process with Stop instead of
            // WaitExit.
            App app = StartDebug("<Document Appointment='8' UserName='Восьмой' UserId='9'/>");
            App.Click("OK", "Пользователь '9' отсутствует.");
            app.Stop();
        }

        [Fact]
        public void CombinedLoginModeLogsInTheConnectionsUser()
        {
            App.Reset();
            Configuration settings = new Configuration(Path.Combine(App.Folder, "WHClient.exe.config"));
            settings.AppSettings["loginMode"] = "combined";
            settings.AppSettings["login"] = "3";
            settings.AppSettings["password"] = "badge";
            settings.SaveDocument();
            App app = new App(App.Users);
            App.Click("Выход", "Склад 3");
            app.WaitExit();
        }

        [Fact]
        public void BrokenBooksAndDocumentsAreLoggedAndMainFormStillOpens()
        {
            App.Reset();
            // Both files are cut short so they fail to parse, yet the main form must still open.
            App.Write("Pallets.xml", "<Pallets>");
            App.Write("Documents/bad.xml", "<Document");
            App app = new App(App.OneUser);
            App.Click("Выход", "Основной");
            app.WaitExit();
            Assert.Contains("Ошибка в справочнике паллет.", App.ErrorsLog);
            Assert.Contains("Ошибка в файлах документов.", App.ErrorsLog);
        }
    }
}
