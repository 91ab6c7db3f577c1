/*
 * Holds global program state and runs startup in two steps. StartupInitialize reads the settings
 * file and sets the screen modes. Initialize then loads the environment and server credentials; it
 * reads Configuration, so the first step must have succeeded. Each step logs its exception and
 * stores a message in FormStack.Session under its own key rather than throwing. CheckUpdate
 * compares the running assembly with one waiting in an Update folder.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Windows.Forms;

using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Состояние программы: настройки, окружение, текущий пользователь и склад
    /// </summary>
    public static class MainApp
    {
        private static WarehouseInfo currentWarehouse;

        /// <summary>
        /// Клавиша экранной клавиатуры
        /// </summary>
        public static Keys SIPKey { get; private set; }

        /// <summary>
        /// Настройки программы (WHClient.exe.config)
        /// </summary>
        public static Configuration Configuration { get; private set; }

        /// <summary>
        /// Отладчик (режим /debug)
        /// </summary>
        public static Debugger Debugger { get; set; }

        public static bool IsDebug
        {
            get { return Debugger != null; }
        }

        public static User CurrentUser { get; set; }

        /// <summary>
        /// Группа текущего пользователя, null до входа
        /// </summary>
        public static UserGroup CurrentGroup
        {
            get { return CurrentUser == null ? null : CurrentUser.Group; }
        }

        /// <summary>
        /// Выбранный склад; ошибка, если он не выбран
        /// </summary>
        public static WarehouseInfo CurrentWarehouse
        {
            // Callers that must tolerate having no warehouse selected use CurrentWarehouseWithNull
            // instead of catching this exception.
            get
            {
                if (currentWarehouse == null)
                    throw new InvalidOperationException(LR.Get("Склад не выбран."));
                return currentWarehouse;
            }
            set { currentWarehouse = value; }
        }

        /// <summary>
        /// Выбранный склад или null
        /// </summary>
        public static WarehouseInfo CurrentWarehouseWithNull
        {
            get { return currentWarehouse; }
        }

        /// <summary>
        /// Соединение с сервером
        /// </summary>
        public static SoapHttpClientProtocol DataStorage
        {
            get { return ConnectionManager.Connection; }
        }

        /// <summary>
        /// Чтение настроек; при ошибке сообщение в Session["startupError"]
        /// </summary>
        public static bool StartupInitialize()
        {
            string fileName = Path.Combine(PathConfiguration.MainPath, "WHClient.exe.config");
            try
            {
                Configuration = new Configuration(fileName);
                FormOptions.Kiosk = Configuration.AppSettings.GetBoolean("kiosk", false);
                FormControl.NoMenuMode = Configuration.AppSettings.GetBoolean("noMenuMode", false);
                string sipKey = Configuration.AppSettings["sipKey"];
                // The name is parsed ignoring case, so "f1" gives Keys.F1. An empty or missing
                // value means Keys.None, and an unknown name throws into the catch below.
                SIPKey = string.IsNullOrEmpty(sipKey) ? Keys.None : (Keys)Enum.Parse(typeof(Keys), sipKey, true);
                return true;
            }
            catch (Exception ex)
            {
                // Nulled so a partly read configuration is not left behind. A later Initialize
                // then fails at the login lookup and reports through its own catch.
                Configuration = null;
                Log.Write("StartupInitialize", ex);
                FormStack.Session["startupError"] = string.Format(LR.Get("Ошибка в файле настроек {0}: {1}"), fileName, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Есть ли в папке Update более новая версия программы
        /// </summary>
        public static bool CheckUpdate()
        {
            Assembly program = typeof(MainApp).Assembly;
            string newProgram = Path.Combine(Path.Combine(PathConfiguration.MainPath, "Update"), Path.GetFileName(program.Location));
            // Both the updater executable and a same-named assembly in the Update subfolder must
            // exist before versions are compared.
            if (!File.Exists(Path.Combine(PathConfiguration.MainPath, "Alnotor.UpdateClient.exe")) || !File.Exists(newProgram))
                return false;
            try
            {
                return AssemblyName.GetAssemblyName(newProgram).Version > program.GetName().Version;
            }
            catch (Exception ex)
            {
                Log.Write("CheckUpdate", ex);
                return false;
            }
        }

        /// <summary>
        /// Отладчик, окружение и учётные данные сервера; при ошибке сообщение в Session["ErrorMessage"]
        /// </summary>
        public static bool Initialize()
        {
            try
            {
                string[] args = Start.Arguments;
                // Debug mode needs the flag first and a file name after it, for example "/DEBUG
                // doc.xml". The flag is compared ignoring case.
                if (args != null && args.Length > 1 && string.Compare(args[0], "/debug", true) == 0)
                    Debugger = new Debugger(args[1]);

                Environment.Load(Path.Combine(PathConfiguration.MainPath, "Environment.xml"));

                string login = Configuration.AppSettings["login"];
                // Without a login the client's credentials are left unset. Reading DataStorage
                // here creates the connection.
                if (!string.IsNullOrEmpty(login))
                    DataStorage.Credentials = new NetworkCredential(login, Configuration.AppSettings["password"]);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Initialize", ex);
                FormStack.Session["ErrorMessage"] = ex.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// Отладчик: документ из командной строки /debug
    /// </summary>
    public class Debugger : IDisposable
    {
        private readonly string fileName;

        public Debugger(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Отладочный документ, null если файла нет
        /// </summary>
        public Document DebugDocument { get; private set; }

        public void LoadDebugDocument()
        {
            // A missing file clears any previously loaded document rather than keeping it.
            DebugDocument = File.Exists(fileName) ? Document.Load(fileName) : null;
        }

        public void Dispose()
        {
            DebugDocument = null;
        }
    }
}
