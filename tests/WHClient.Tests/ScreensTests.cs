/*
 * Runs the whole program on prepared Environment.xml and settings files and drives its screens
 * like a user, waiting on visible text and pressing buttons and keys. Each test calls App.Reset
 * first so nothing leaks from an earlier run. Results are read from the error log, saved settings,
 * the registry and the shell flags.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Alnotor;
using Alnotor.CompactForms;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact;
using Microsoft.Win32;
using Xunit;

namespace WHClient.Tests
{
    /// <summary>
    /// Login, warehouse choice, handlers, slideshow and exit, as the program runs them.
    /// </summary>
    public class ScreensTests
    {
        /// <summary>
        /// The root names start and exit operations, and the group runs Вход after login. Начало
        /// and Конец each have one action that waits for the user.
        /// </summary>
        private const string Handlers = "<Environment OnStartHandlerName='Начало' OnExitHandlerName='Конец'>" +
            "<Operation Name='Начало'><Action Text='Проверка данных'/><Action Text='Добро пожаловать!' Interactive='true'/></Operation>" +
            "<Operation Name='Вход'><Action Text='Вход выполнен'/></Operation>" +
            "<Operation Name='Конец'><Action Text='До свидания!' Interactive='true'/></Operation>" +
            "<Group OnStartHandlerName='Вход'><User Id='1' Name='Кладовщик' Password=''><Warehouse Name='Основной'/></User></Group></Environment>";

        [Fact]
        public void LoginRulesAndWarehouseChoice()
        {
            App.Reset();
            App app = new App(App.Users);
            // Boxes are filled in order with id and password. A wrong password is refused, and OK
            // on the message returns to login.
            App.Type(App.WaitFor<BarcodeLoginForm>("Пароль"), "1", "wrong");
            App.Click("OK", "Пароль");
            App.Click("OK", "Неверный логин или пароль.");
            App.Type(App.WaitFor<BarcodeLoginForm>("Пароль"), "", "secret");
            App.Click("OK", "Пароль");
            App.Click("OK", "Неверный логин или пароль.");
            App.Type(App.WaitFor<BarcodeLoginForm>("Пароль"), "1", "secret");
            App.Click("OK", "Пароль");
            // User 1 has two warehouses, so the choice screen appears. OK keeps the preselected
            // Склад 1, which the main screen then shows.
            App.Click("OK", "Склад 2");
            App.Click("Сменить пользователя", "Склад 1");
            // This login reaches the main screen with Склад 3, user 3's only warehouse, and no
            // choice screen.
            App.Type(App.WaitFor<BarcodeLoginForm>("Пароль"), "", "badge");
            App.Click("OK", "Пароль");
            App.Click("Сменить пользователя", "Склад 3");
            // User 2 has no warehouse, so login ends on a message and the program ends.
            App.Type(App.WaitFor<BarcodeLoginForm>("Пароль"), "2", "secret");
            App.Click("OK", "Пароль");
            App.Click("OK", "Для данного пользователя недоступен ни один склад.");
            app.WaitExit();
        }

        [Fact]
        public void CancelledLoginEndsWithNoUser()
        {
            App.Reset();
            App app = new App(App.Users);
            // Cancel on login ends the run after the no-user message.
            App.Click("Отмена", "Пароль");
            App.Click("OK", "Пользователь не выбран.");
            app.WaitExit();
        }

        /// <summary>
        /// Runs the handlers; goOn ends the start handler's interactive action.
        /// </summary>
        private static void RunHandlers(Action<Form> goOn)
        {
            // goOn ends the start handler's waiting action. The main screen follows, and after
            // Exit the exit handler's farewell waits for OK.
            App app = new App(Handlers);
            goOn(App.WaitFor<ActionForm>("Добро пожаловать!"));
            App.Click("Выход", "Основной");
            App.Click("OK", "До свидания!");
            app.WaitExit();
        }

        [Fact]
        public void HandlersRunAtStartLoginAndExit()
        {
            App.Reset();
            RunHandlers(action => App.Click("OK", "Добро пожаловать!"));
            // Non-interactive action texts land in errors.log: one from the start handler and one
            // from the group's Вход.
            Assert.Contains("Проверка данных", App.ErrorsLog);
            Assert.Contains("Вход выполнен", App.ErrorsLog);
        }

        [Fact]
        public void EscStopsTheHandlerAndSipKeyTogglesTheKeyboard()
        {
            App.Reset();
            App.Write("WHClient.exe.config", App.Settings.Replace("key=\"sipKey\" value=\"\"", "key=\"sipKey\" value=\"F5\""));
            RunHandlers(action =>
            {
                // An empty text matches any visible BaseForm. F5 shows the keyboard, and Esc stops
                // the start handler, yet the main screen still appears.
                App.Key(App.WaitFor<BaseForm>(""), Keys.F5);
                App.Key(action, Keys.Escape);
                App.WaitFor<MainForm>("Основной");
                Assert.True(BarControl.SIPShow);
            });
            // After the program ends the keyboard is hidden again.
            Assert.False(BarControl.SIPShow);
        }

        [Fact]
        public void UnhandledErrorIsLoggedAndStopsTheHandler()
        {
            App.Reset();
            // Calls the program's unhandled-error handler while the action waits. The test expects
            // the error logged and the run to go on to the main screen.
            RunHandlers(action => typeof(Start).GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new TimeoutException(), false) }));
            Assert.Contains("Необработанная ошибка (System.TimeoutException)", App.ErrorsLog);
        }

        [Fact]
        public void KioskHidesTheShellAndExitShowsItAgain()
        {
            App.Reset();
            // In kiosk mode the task bar, Start button and keyboard button are hidden while the
            // main screen is up, and all three show again after exit.
            App.Write("WHClient.exe.config", App.Settings.Replace("key=\"kiosk\" value=\"false\"", "key=\"kiosk\" value=\"true\""));
            App app = new App(App.OneUser);
            App.WaitFor<MainForm>("Основной");
            Assert.False(Shell.TaskBarShown || Shell.StartButtonShown || Shell.SipButtonShown);
            App.Click("Выход");
            app.WaitExit();
            Assert.True(Shell.TaskBarShown && Shell.StartButtonShown && Shell.SipButtonShown);
        }

        [Fact]
        public void ExitQuestionKeepsAutorunAndStopsAsking()
        {
            App.Reset();
            App.Write("WHClient.exe.config", App.Settings.Replace("key=\"askAboutAutorun\" value=\"false\"", "key=\"askAboutAutorun\" value=\"true\""));
            // An empty shortcut file exists for the run. The test expects autorun to be saved as
            // true and the answer to turn the question off.
            File.WriteAllText("MobileSMARTS.lnk", "");
            App app = new App(App.OneUser);
            App.Click("Выход", "Основной");
            App.Click("Нет, и больше не спрашивать", "Отключить автозапуск приложения?");
            app.WaitExit();
            AppSettings settings = new Configuration(Path.Combine(App.Folder, "WHClient.exe.config")).AppSettings;
            Assert.Equal("false", settings["askAboutAutorun"]);
            Assert.Equal("true", settings["autorun"]);
            File.Delete("MobileSMARTS.lnk");
        }

        [Fact]
        public void SlideshowAfterLoginCanBeTurnedOff()
        {
            App.Reset();
            // Two images in Help and an empty registry key give a slideshow after login. Space is
            // pressed once per image, and afterwards the key must hold ShowStartupInfo 0.
            Directory.CreateDirectory(Path.Combine(App.Folder, "Help"));
            foreach (string name in new[] { "info1.png", "info2.png" })
                new Bitmap(8, 8).Save(Path.Combine(App.Folder, "Help", name));
            const string key = "SOFTWARE\\Apps\\Alnotor MobileSMARTS";
            Registry.LocalMachine.CreateSubKey(key).Close();
            try
            {
                App app = new App(App.OneUser);
                Form info = App.WaitFor<InfoForm>("");
                App.Key(info, Keys.Space);
                App.Key(info, Keys.Space);
                App.Click("Больше не показывать");
                App.Click("Выход", "Основной");
                app.WaitExit();
                Assert.Equal(0, Registry.LocalMachine.OpenSubKey(key).GetValue("ShowStartupInfo"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }
    }
}
