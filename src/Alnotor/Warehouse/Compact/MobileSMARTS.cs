/*
 * Runs the handheld client's startup and login flow on one hidden, borderless main form. The
 * constructor starts a splash screen on a second thread with its own message loop and waits until
 * it has loaded. OnLoad then hands off to AfterOnLoad, which initializes the application, offers
 * updates, runs the optional start handler and begins login. After that, each step runs when
 * FormStack raises Closed for a form. The identity of the closed form and three handler flags
 * decide whether the next step is warehouse selection, the main form, login again or exit.
 * Start.Main allows one running instance and restores the shell and disposes devices on the way
 * out.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Alnotor.CompactForms;
using Alnotor.Warehouse;
using Alnotor;
using WHClient.Properties;
using System.Net;
using System.Threading;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Invisible host form that owns FormStack and turns form-close events into the application's
    /// navigation between login, warehouse selection, main form, handlers and exit.
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "BaseForm";
            this.Text = "MobileSMARTS";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Result of MainApp.StartupInitialize, set in OnLoad and read later in AfterOnLoad on the
        /// UI thread; false sends startup to the error form or straight to close.
        /// </summary>
        private bool startupInitialized = false;
        /// <summary>
        /// Set while the login-time handler's ActionForm is open, so closing that ActionForm leads
        /// on to the main form.
        /// </summary>
        private bool startOnLoginHandler = false;
        /// <summary>
        /// Set while the start handler's ActionForm is open, so closing that ActionForm leads on to
        /// login.
        /// </summary>
        private bool startOnStartHandler = false;
        /// <summary>
        /// Set while the exit handler runs; it also keeps a second EndApp close from starting the
        /// exit handler again.
        /// </summary>
        private bool startOnExitHandler = false;

        /// <summary>
        /// Конструктор главной формы приложения MobileSMARTS
        /// </summary>
        public BaseForm()
        {
            InitializeComponent();
            
            // The splash needs its own thread because this thread is busy building the main form
            // and will not pump messages until Application.Run starts.
            Thread splashThread = new Thread(new ThreadStart(ShowSplashScreen));
            splashThread.Start();
            // Blocks until the splash raises Load, so the splash is on screen before startup goes
            // on, and splash is assigned before anything can call RemoveSplashScreen.
            splashShown.WaitOne();
            
            FormStack.OwnerForm = this;
            // From here on, every form closed through FormStack comes back to FormStack_Closed,
            // which chooses the next screen.
            FormStack.Closed += new EventHandler(FormStack_Closed);
        }

        /// <summary>
        /// Обработка нажатий клавиш для данной формы
        /// </summary>
        /// <param name="e">Описание события</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The Keys.None test means that an unset SIPKey (None) never matches, so no key
            // toggles the soft input panel in that case.
            if (e.KeyCode != Keys.None && e.KeyCode == MainApp.SIPKey)
            {
                BarControl.SipShowOnOff();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Обработка загрузки формы
        /// </summary>
        /// <param name="e">Описание события</param>
        protected override void OnLoad(EventArgs e)
        {
            // Done first so that AfterOnLoad can act on the result without repeating
            // initialization.
            startupInitialized = MainApp.StartupInitialize();

            // На Motorola MC55 никак не получается скрыть панель задач при полноэкранном режиме,
            // поэтому для этой ОС  надо использовать хитрости: форме ставим параметр TopMost=true и
            // устанавливаем HH_taskbar_state=False

            if (FormOptions.OSVersion == OSVersion.WinCE4)
            {
                // An empty menu is attached on this OS unless the application runs without menus.
                if (!FormControl.NoMenuMode)
                {
                    Menu = new MainMenu();
                }
                FormBorderStyle = FormBorderStyle.None;
                // In kiosk mode the form is made topmost and the handheld taskbar is turned off,
                // because full-screen alone does not hide the taskbar here. Start.Main turns it
                // back on at exit.
                if (FormOptions.Kiosk)
                {
                    ControlBox = false;
                    WindowState = FormWindowState.Maximized;
                    TopMost = true;
                    FullScreen.SetHHTaskBarState(false);
                }
                else
                    WindowState = FormWindowState.Normal;
            }
            else
            {
                // On other OS versions the form is maximized, and kiosk mode uses the full-screen
                // helper; Start.Main stops it at exit.
                WindowState = FormWindowState.Maximized;
                if (FormOptions.Kiosk)
                    FullScreen.StartFullScreen(this);
            }

            // Forces the width to the working area, since on some devices maximizing alone may not
            // fill the screen.
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;
            base.OnLoad(e);
            // AfterOnLoad runs on a worker thread so OnLoad can return and the form can finish
            // showing before the startup work begins.
            Thread thr = new Thread(new ThreadStart(AfterOnLoad));
            thr.Start();
        }


        /// <summary>
        /// Обработка закрытия формы
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // Closes the splash if it is still up; when it is already gone, this does nothing.
            RemoveSplashScreen();

            // Hides the soft keyboard if the application left it open.
            if (BarControl.SIPShow)
                BarControl.SipShowOff();

            base.OnClosed(e);

            // Задаем настройку для запуска приложения при старте Windows
            if (MainApp.Configuration != null)
            {
                // Asks about autorun only when the askAboutAutorun setting is true and a startup
                // shortcut exists under one of the two shortcut names.
                if (MainApp.Configuration.AppSettings.GetBoolean("askAboutAutorun", false) &&
                    (System.IO.File.Exists(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "MobileSMARTS.lnk")) ||
                    System.IO.File.Exists(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "Mobile SMARTS.lnk"))))
                {

                    // The third label goes on the Cancel button, so Cancel here means "No, and
                    // don't ask again". The default button is the second one, No.
                    DialogResult dr = Alnotor.CompactForms.MessageBox.Show(LR.Get("Отключить автозапуск приложения?"), "", MessageBoxButtons.YesNoCancel, new string[] { "Да", "Нет", "Нет, и больше не спрашивать" }, MessageBoxDefaultButton.Button2);
                    switch (dr)
                    {
                        // Yes turns off both prompting and autorun, deletes whichever shortcuts
                        // exist and saves the configuration.
                        case DialogResult.Yes:
                            MainApp.Configuration.AppSettings["askAboutAutorun"] = "false";
                            MainApp.Configuration.AppSettings["autorun"] = "false";
                            if (System.IO.File.Exists(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "MobileSMARTS.lnk")))
                                System.IO.File.Delete(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "MobileSMARTS.lnk"));
                            if (System.IO.File.Exists(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "Mobile SMARTS.lnk")))
                                System.IO.File.Delete(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "Mobile SMARTS.lnk"));
                            MainApp.Configuration.SaveDocument();
                            break;
                        // Cancel keeps autorun on but stops future prompts. No changes nothing, so
                        // the question comes back at the next close.
                        case DialogResult.Cancel:
                            MainApp.Configuration.AppSettings["askAboutAutorun"] = "false";
                            MainApp.Configuration.AppSettings["autorun"] = "true";
                            MainApp.Configuration.SaveDocument();
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Обработка после вывода формы на экран
        /// </summary>
        private void AfterOnLoad()
        {
            // The short pause gives the form time to appear before the Invoke below runs the
            // startup sequence on the UI thread.
            Thread.Sleep(100);
            
            // Если этот ThreadStart закинуть в TerminalConnection, то Windowsа методы не работают - он становится немым :-(
            this.Invoke(new
                        ThreadStart(() =>
                                    {
                                        // The base form stays hidden; the user sees only the forms
                                        // on FormStack. A handler form that needs input makes it
                                        // visible again.
                                        this.Visible = false;

                                        if (!startupInitialized)
                                        {
                                            // A session flag set during startup initialization
                                            // chooses between closing silently and showing
                                            // ShowErrorForm.
                                            if (Convert.ToBoolean(FormStack.Session["startupExit"]))
                                                Close();
                                            else
                                            {
                                                FormStack.Show(typeof(ShowErrorForm));
                                                RemoveSplashScreen();
                                            }
                                            return;
                                        }

                                        // If the user accepts the update, the updater executable
                                        // from the main path is started and this application
                                        // closes; declining goes on with normal startup.
                                        if (MainApp.CheckUpdate())
                                        {
                                            if (Alnotor.CompactForms.MessageBox.Show(LR.Get("Доступно обновление программы.  Обновить?"), LR.Get("Обновление"),
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                            {
                                                string updFile = System.IO.Path.Combine(PathConfiguration.MainPath, "Alnotor.UpdateClient.exe");
                                                System.Diagnostics.Process.Start(updFile, null);
                                                Exit();
                                                return;
                                            }
                                        }

                                        // On failure, the debugger is dropped, and the error form
                                        // shows the session's ErrorMessage or, when that is null
                                        // or empty, a generic message pointing to the error log.
                                        if (!MainApp.Initialize())
                                        {
                                            if (MainApp.Debugger != null)
                                            {
                                                MainApp.Debugger.Dispose();
                                                MainApp.Debugger = null;
                                            }

                                            string message = FormStack.Session["ErrorMessage"] as string;
                                            if (message == null || message == "")
                                                message = LR.Get("Ошибка инициализации. Подробнее смотрите errors.log.");

                                            FormStack.Session["startupError"] = message;
                                            FormStack.Show(typeof(ShowErrorForm));
                                            RemoveSplashScreen();
                                            return;
                                        }
                                        else
                                        {
                                            // The menu is built only now, after successful
                                            // initialization, and only when menus are enabled.
                                            if (!FormControl.NoMenuMode)
                                                CreateMainMenu();

                                            // When a start handler begins, login is put off until
                                            // its ActionForm closes, as handled in
                                            // FormStack_Closed.
                                            if (!BeginOnStartHandler())
                                                Login();
                                        }
                                    }));

        }

        /// <summary>
        /// Показ рекламного слайдшоу
        /// </summary>
        private void ShowAdScreens()
        {
            // The slideshow uses the info*.png files in the Help folder under the main path; a
            // missing folder or no matching files skips it.
            string fileDir = System.IO.Path.Combine(Alnotor.Warehouse.PathConfiguration.MainPath, @"Help");
            if (!System.IO.Directory.Exists(fileDir))return;
            
            string[] fileNames = System.IO.Directory.GetFiles(fileDir, "info*.png");
            if (fileNames.Length==0)return;

            try
            {
                // A ShowStartupInfo value of 0 suppresses the slides. If the key is missing (null
                // key) or cannot be read, the exception is swallowed and the slides are shown.
                Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Apps\\Alnotor MobileSMARTS");
                try
                {
                    int showInfo = Convert.ToInt32(rk1.GetValue("ShowStartupInfo", 1));
                    if (showInfo == 0)
                        return;
                }
                finally { if (rk1 != null) rk1.Dispose(); }
            }
            catch { }

            
            List<string> ls = new List<string>(fileNames);
            // Default string sort, so info10.png comes before info2.png.
            ls.Sort();
            
            InfoForm fm = new InfoForm();
            fm.InfoScreens = ls.ToArray();
            fm.ShowFinalButtons = true;

            // The splash is topmost and lives on its own thread. It is sent back through its own
            // thread so the modal slideshow is not hidden behind it.
            if (splash != null)
                splash.Invoke(new ThreadStart(
                    delegate 
                    {
                        splash.TopMost = false; 
                        splash.SendToBack(); 
                    }));
            
            // Blocks until the user closes the slideshow.
            fm.ShowDialog();

            // Отключение рекламы
            if (fm.NotShowAnyMore)
            {
                try
                {
                    // Opens the key writable and stores 0 as a DWORD, the value checked above to
                    // skip the slides next time.
                    Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Apps\\Alnotor MobileSMARTS", true);
                    try
                    {
                        rk1.SetValue("ShowStartupInfo", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    finally { if (rk1 != null) rk1.Dispose(); }
                }
                catch (Exception)
                {
                    // ничего страшного, если мы не сохранили в реестре - можно показать еще раз
                }
            }
        }


        /// <summary>
        /// Создание меню главного окна
        /// </summary>
        private void CreateMainMenu()
        {
            // Builds a menu with one top-level item and assigns it through the Menu property
            // below.
            this.mainMenu1 = new MainMenu();
            this.menuItem1 = new MenuItem();

            this.SuspendLayout();

            // 
            // menuItem1 
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.menuItem1.Text = LR.Get("Меню");

            Menu = this.mainMenu1;
            this.ResumeLayout();
        }

        /// <summary>
        /// Hides Form.Menu. Reads return null when there is no menu or in kiosk mode. Because it
        /// uses new rather than override, code that reaches the form as a plain Form still sees
        /// base.Menu.
        /// </summary>
        public new MainMenu Menu
        {
            get
            {
                if (FormControl.NoMenuMode || FormOptions.Kiosk)
                    return null;
                else
                    return base.Menu;
            }
            set
            {
                base.Menu = value;
            }
        }

        /// <summary>
        /// Обработка закрытия форм, чтобы задать логику программы
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Описание события</param>
        private void FormStack_Closed(object sender, EventArgs e)
        {

            // Когда завершает работу само приложение - предложить обработку OnExit, если не был запущен. 
            // Если это обработчик - закрыть окно
            // Далее - возврат к какой-то "стартовой" форме - обычно на экран регистрации пользователя
            if (FormStack.Session["EndApp"] != null && (string)FormStack.Session["EndApp"] == "true" && !startOnExitHandler)
            {
                // An EndApp session flag of "true" asks to end the application. The exit handler
                // runs once; if there is none, the form closes at once.
                if (!BeginOnExitHandler())      // если не начали обработку OnExit, то просто выходим
                    Exit();
            }

            // Когда завершает обработку обработчик OnExit - тогда закрывать приложение
            else
            if (sender.GetType() == typeof(BarcodeLoginForm) || sender.GetType() == typeof(LoginForm))
                PostLogin();
            else
                if (sender.GetType() == typeof(WarehouseSelectionForm) && FormStack.StackCount == 0)
                {
                    // Counts only when the selection form closed with nothing left on the stack.
                    // With no warehouse chosen the user goes back to login; otherwise the main
                    // form starts.
                    if (MainApp.CurrentWarehouseWithNull == null)
                    {
                        Login();
                    }
                    else
                    {
                        StartMainForm();
                    }
                }
                else
                    if (sender.GetType() == typeof(MainForm))
                    {
                        // Leaving the main form logs the user out and returns to the login
                        // sequence.
                        Login();
                    }
                    else
                        if (sender.GetType() == typeof(ShowErrorForm) && FormStack.StackCount == 0)
                        {
                            // The error form ends the application only when it was the last form
                            // on the stack.
                            Exit();
                        }
                        else
                            if (sender.GetType() == typeof(ActionForm))
                            {
                                // An ActionForm close is tied to whichever handler flag is set.
                                // Each flag is cleared before its follow-up runs, so a later,
                                // unrelated ActionForm close does not repeat it.
                                if (startOnLoginHandler)
                                {
                                    startOnLoginHandler = false;
                                    ShowAdScreens();
                                    FormStack.Show(typeof(MainForm));
                                    RemoveSplashScreen();
                                }
                                else
                                    if (startOnStartHandler)
                                    {
                                        startOnStartHandler = false;
                                        Login();
                                    }
                                    else
                                        if (startOnExitHandler)
                                            Exit();
                            }
        }


        /// <summary>
        /// Действия при входе пользователя в систему
        /// </summary>
        private void Login()
        {
            // В режиме отладки первый пользователь считается пользователем из документа
            if (MainApp.IsDebug)
            {
                // In debug mode the user comes from the debug document: Appointment is tried as a
                // user id first, then UserId. Any failure shows a balloon and stops login.
                MainApp.Debugger.LoadDebugDocument();

                // если документ есть
                if (MainApp.Debugger.DebugDocument != null)
                {
                    if ((MainApp.Debugger.DebugDocument.Appointment == null ||
                        MainApp.Debugger.DebugDocument.Appointment == string.Empty) &&
                        (MainApp.Debugger.DebugDocument.UserName == null ||
                        MainApp.Debugger.DebugDocument.UserName == string.Empty))
                    {
                        Baloon.ShowError(LR.Get("Для отладочного документа не задан пользователь."));
                        return;
                    }

                    //find by id
                    string userId = MainApp.Debugger.DebugDocument.Appointment;
                    User debugUser = Alnotor.Warehouse.Environment.Users.FindById(userId);
                    if (debugUser == null)
                    {
                        userId = MainApp.Debugger.DebugDocument.UserId;
                        debugUser = Alnotor.Warehouse.Environment.Users.FindById(userId);
                    }
                    if (debugUser == null)
                    {
                        Baloon.ShowError(string.Format(LR.Get("Пользователь '{0}' отсутствует."), userId));
                        return;
                    }

                    // Puts the user in the session under the same key the login forms use, so
                    // PostLogin reads it the same way.
                    FormStack.Session["currentUser"] = debugUser;

                    PostLogin();
                    return;
                }
            }

            // Если доступен только одиного пользователь без логина и пароля
            if (Alnotor.Warehouse.Environment.Users.Count == 1 &&
                (Alnotor.Warehouse.Environment.Users[0].Password == "" ||
                Alnotor.Warehouse.Environment.Users[0].Password == Alnotor.Warehouse.MD5.Digest("").ToString() ||
                Alnotor.Warehouse.Environment.Users[0].Password == Alnotor.Warehouse.MD5.Digest(" ").ToString()))
            {
                FormStack.Session["currentUser"] = Alnotor.Warehouse.Environment.Users[0];
                PostLogin();
                return;
            }
            
            // In the combined login mode the data-storage network credentials are reused. Users
            // are matched by the MD5 of the password, then by Id equal to the credential user
            // name. The first match is logged in.
            if (string.Compare(MainApp.Configuration.AppSettings["loginMode"], "combined", true) == 0 &&
                MainApp.DataStorage.Credentials is NetworkCredential)
            {
                string login = (MainApp.DataStorage.Credentials as NetworkCredential).UserName;
                string pass = (MainApp.DataStorage.Credentials as NetworkCredential).Password;
                string hashedPass = Alnotor.Warehouse.MD5.Digest(pass).ToString();

                UserCollection guests = Alnotor.Warehouse.Environment.Users.FindByPassword(hashedPass);

                foreach (User guestUser in guests)
                {
                    if (guestUser.Id == login)
                    {
                        FormStack.Session["currentUser"] = guestUser;
                        PostLogin();
                        return;
                    }
                }
            }
           
            // The interactive login form is the last option. Its close is caught in
            // FormStack_Closed, which calls PostLogin.
            FormStack.Show(typeof(BarcodeLoginForm));
            RemoveSplashScreen();
        }

        /// <summary>
        /// Дальше идет процесс входа пользователя в систему. Здесь опознанный пользователь задает склад
        /// </summary>
        private void PostLogin()
        {
            // Reads the user that one of the login paths stored. With none, the application closes
            // rather than going on without a user.
            User user = FormStack.Session["currentUser"] as User;
            if (user == null)
            {
                Alnotor.CompactForms.MessageBox.Show(Alnotor.LR.Get("Пользователь не выбран."));
                Close();
                return;
            }

            MainApp.CurrentUser = user;
            // Clears any warehouse from a previous session so that SelectWarehouse, or the
            // selection form, must set it again.
            MainApp.CurrentWarehouse = null;

            SelectWarehouse();
        }

        /// <summary>
        /// Выбор склада данного пользователя
        /// </summary>
        private void SelectWarehouse()
        {
            // No warehouses closes the application. Exactly one is chosen at once. Two or more
            // open the selection form, and its close in FormStack_Closed goes on from there.
            if (MainApp.CurrentUser.Warehouses.Count == 0)
            {
                Alnotor.CompactForms.MessageBox.Show(Alnotor.LR.Get("Для данного пользователя недоступен ни один склад."));
                Close();
            }
            else if (MainApp.CurrentUser.Warehouses.Count == 1)
            {
                MainApp.CurrentWarehouse = MainApp.CurrentUser.Warehouses[0];
                StartMainForm();
            }
            else
            {
                FormStack.Show(typeof(WarehouseSelectionForm));
                RemoveSplashScreen();
            }
        }

        /// <summary>
        /// Вызывается после выбора склада
        /// </summary>
        private void PostSelectWarehouse()
        {
        }

        /// <summary>
        /// Предварительная загрузка справочников, филиалов, подгрузка текстов
        /// </summary>
        /// <param name="silent">Молчаливая загрузка (true) или пользователю выдаются сообщения об ошибках (false)</param>
        /// <param name="preloadDocs">Нужна ли предзагрузка данных о документах</param>
        /// <returns>В случае успеха возвращает true</returns>
        private bool PreloadData(bool silent, bool preloadDocs)
        {
            // Each reference book is loaded in its own try, so a failure in one still lets the
            // others load. The result is false if any of them failed.
            bool retVal = true;


            int j;
            try
            {
                // Reading Count only serves to make the book load now; the value in j is thrown
                // away.
                j = Alnotor.Warehouse.PalletsBook.Pallets.Count;
            }
            catch (Exception ex)
            {
                Log.Write(LR.Get("Ошибка в справочнике паллет."), ex);
                if (!silent)
                    Alnotor.CompactForms.MessageBox.Show(LR.Get("Ошибка в справочнике паллет. ") + ex.Message);
                retVal = false;
            }

            try
            {
                j = Alnotor.Warehouse.UnitsBook.Units.Count;
            }
            catch (Exception ex)
            {
                Log.Write(LR.Get("Ошибка в справочнике единиц измерения."), ex);
                if (!silent)
                    Alnotor.CompactForms.MessageBox.Show(LR.Get("Ошибка в справочнике единиц измерения. ") + ex.Message);
                retVal = false;
            }

            try
            {
                // Document descriptions load only when a current group exists and the caller asked
                // for them.
                if (MainApp.CurrentGroup != null && preloadDocs)
                    Alnotor.Warehouse.DocumentStorage.UpdateDescriptions(MainApp.CurrentGroup.DocumentTypes);
            }
            catch (Exception ex)
            {
                Log.Write(LR.Get("Ошибка в файлах документов."), ex);
                if (!silent)
                    Alnotor.CompactForms.MessageBox.Show(LR.Get("Ошибка в файлах документов. ") + ex.Message);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Загрузка в "память" всех справочников, филиалов, текстов
        /// </summary>
        private void StartMainForm()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Preloads silently and ignores the result, so book errors are only logged. The
                // catch handles only exceptions that escape PreloadData.
                PreloadData(true, true);

            }
            catch (Exception ex)
            {
                Log.Write("MainForm.Login", ex);
                Alnotor.CompactForms.MessageBox.Show(LR.Get("Ошибка предзагрузки данных.") + ex.Message);
                Close();
                return;
            }

            // If the login-time handler starts, the slideshow and main form wait until its
            // ActionForm closes (see FormStack_Closed).
            bool needShowMainForm = BeginOnLoginUserHandler();
            if (!needShowMainForm)
            {
                // если не запустился обработчик OnStart
                ShowAdScreens();
                FormStack.Show(typeof(MainForm));
                RemoveSplashScreen();
            }
        }


        /// <summary>
        /// Запускать обработчик OnLoginUser, если он есть
        /// </summary>
        /// <returns></returns>
        private bool BeginOnLoginUserHandler()
        {
            // Looks up the operation named by the current group's OnStartHandlerName. It returns
            // false, meaning no handler was started, when the name is empty or the operation is
            // missing or has no actions.
            startOnLoginHandler = false;
            if (string.IsNullOrEmpty(MainApp.CurrentGroup.OnStartHandlerName))
                return false;

            Operation o = Alnotor.Warehouse.Environment.Operations.FindByName(MainApp.CurrentGroup.OnStartHandlerName);

            if (o == null ||
                o.Actions == null ||
                o.Actions.Count == 0)
                return false;
            bool needShowForm = false;
            // One interactive action, or an exception while reading Interactive, is enough to show
            // the UI. A handler with only non-interactive actions runs with the splash still up.
            foreach (Action ac in o.Actions)
            {
                try
                {
                    if (ac.Interactive)
                    {
                        needShowForm = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write("BeginOnStartHandler", ex);
                    needShowForm = true;
                    break;
                }
            }


            // The flag is set before ActionForm is shown, so FormStack_Closed already knows which
            // handler it is when that form closes.
            o.ParentActivity = null;
            startOnLoginHandler = true;
            FormStack.Session["editedDocument"] = o;
            FormStack.Show(typeof(ActionForm), false);

            if (needShowForm)
            {
                // Unhides the base form and removes the splash so the user can see and work with
                // the handler's interactive actions.
                this.Visible = true;
                RemoveSplashScreen();
            }

            return true;
        }



        /// <summary>
        /// Запускать обработчик OnStart, если он есть
        /// </summary>
        /// <returns></returns>
        private bool BeginOnStartHandler()
        {
            // Same pattern as BeginOnLoginUserHandler, but uses the environment-wide
            // OnStartHandler. When it starts, login waits until its ActionForm closes.
            startOnStartHandler = false;
            Operation o = Alnotor.Warehouse.Environment.OnStartHandler;

            if (o == null ||
                o.Actions == null ||
                o.Actions.Count == 0)
                return false;

            bool needShowForm = false;
            foreach (Action ac in o.Actions)
            {
                try
                {
                    if (ac.Interactive)
                    {
                        needShowForm = true;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write("BeginOnStartHandler", ex);
                    needShowForm = true;
                    break;
                }
            }


            o.ParentActivity = null;
            startOnStartHandler = true;
            FormStack.Session["editedDocument"] = o;
            FormStack.Show(typeof(ActionForm), false);

            if (needShowForm)
            {
                this.Visible = true;
                RemoveSplashScreen();
            }

            return true;
        }


        /// <summary>
        /// Запускать обработчик OnExit, если он есть
        /// </summary>
        /// <returns></returns>
        private bool BeginOnExitHandler()
        {

            // Runs the environment's OnExitHandler if it has actions; FormStack_Closed exits once
            // its ActionForm closes. Unlike the other handlers, it does not unhide the form or
            // check for interactive actions.
            startOnExitHandler = false;
            Operation o = Alnotor.Warehouse.Environment.OnExitHandler;

            if (o == null ||
                o.Actions == null ||
                o.Actions.Count == 0)
                return false;


            o.ParentActivity = null;
            startOnExitHandler = true;
            FormStack.Session["editedDocument"] = o;
            FormStack.Show(typeof(ActionForm), false);

            return true;
        }


        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
        }


        #region Splash Screen Workaround

        /// <summary>
        /// Created and used on the splash thread; other threads reach it only through Invoke. Set
        /// to null once it has been removed.
        /// </summary>
        Splash splash;
        /// <summary>
        /// Starts unset and is signalled from the splash's Load event; the BaseForm constructor
        /// waits on it.
        /// </summary>
        ManualResetEvent splashShown = new ManualResetEvent(false);

        /// <summary>
        /// Thread entry point for the splash. Application.Run pumps this thread's messages until
        /// KillMe closes the splash.
        /// </summary>
        public void ShowSplashScreen()
        {
            splash = new Splash();
            splash.Load += delegate { splashShown.Set(); };
            Application.Run(splash);
        }

        /// <summary>
        /// Safe to call more than once. After the first call splash is null, and later calls return
        /// at once.
        /// </summary>
        public void RemoveSplashScreen()
        {
            if (splash == null)
                return;

            // KillMe is invoked on the splash thread because only the thread that owns the form
            // may close it. Closing ends that thread's message loop.
            splash.Invoke(new EventHandler(splash.KillMe));
            splash.Dispose();
            splash = null;
        }

        #endregion

        #region Exit

        /// <summary>
        /// Закрыть приложение
        /// </summary>
        private void Exit()
        {
            try
            {
                // Closing the main form ends Application.Run in Start.Main, and that method's
                // finally block does the cleanup. Exceptions from Close are only logged.
                Close();
            }
            catch (Exception ex)
            {
                Log.Write("Exit", ex);
            }
        }

        #endregion


        #region Look for focused control

        /// <summary>
        /// Returns the form itself if it has focus; otherwise it searches the control tree for the
        /// focused control and returns null if none has focus.
        /// </summary>
        public Control FocusedControl
        {
            get
            {
                if (Focused)
                    return this;
                return FindFC(Controls);
            }
        }

        /// <summary>
        /// Depth-first search in control order. A parent is tested before its children, and the
        /// first focused control found is returned.
        /// </summary>
        private Control FindFC(Control.ControlCollection controls)
        {
            Control c;
            foreach (Control control in controls)
            {
                if (control.Focused)
                    return control;
                else
                {
                    c = FindFC(control.Controls);
                    if (c != null)
                        return c;
                }
            }
            return null;
        }


        #endregion

    }


    /// <summary>
    /// This form is displayed before loading MobileSMARTS
    /// </summary>
    public class Splash : Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PictureBox logoBox;
        private Label versionlabel;
        private Label label4;
        private Label label3;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.logoBox = new System.Windows.Forms.PictureBox();
            this.versionlabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // logoBox
            // 
            this.logoBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.logoBox.Location = new System.Drawing.Point(3, 3);
            this.logoBox.Name = "logoBox";
            this.logoBox.Size = new System.Drawing.Size(634, 433);
            this.logoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // versionlabel
            // 
            this.versionlabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.versionlabel.Font = new System.Drawing.Font("Tahoma", 7.5F, FontStyle.Bold);
            this.versionlabel.Location = new System.Drawing.Point(3, 459);
            this.versionlabel.Name = "versionlabel";
            this.versionlabel.Size = new System.Drawing.Size(64, 20);
            this.versionlabel.Text = "2.6.00001";
            // 
            // label4
            // 
            this.label4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.label4.Font = new System.Drawing.Font("Tahoma", 7.5F, FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(73, 459);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(564, 20);
            this.label4.Text = "© 2005-2014, Alnotor Soft";
            this.label4.TextAlign = ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.DarkRed;
            this.label3.Location = new System.Drawing.Point(3, 439);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(634, 20);
            this.label3.Text = LR.Get("подождите");
            this.label3.TextAlign = ContentAlignment.TopCenter;
            // 
            // Splash
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.versionlabel);
            this.Controls.Add(this.logoBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "Splash";
            this.Text = "Splash";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Конструктор заставки
        /// </summary>
        public Splash()
        {
            InitializeComponent();
            this.Text = "MobileSMARTS";

            try
            {
                int w = Screen.PrimaryScreen.WorkingArea.Width;
                // Working areas wider than 292 pixels get the large logo. If loading fails, the
                // small logo is used.
                if (w > 292)
                    logoBox.Image = LR.GetImage("logotype-large.png");
                else
                    logoBox.Image = LR.GetImage("logotype.png");
            }
            catch
            {
                logoBox.Image = LR.GetImage("logotype.png");
            }

            // The background takes the colour of the logo's top-left pixel so the image blends
            // into the screen. A failure, such as a null image, keeps the default.
            try { this.BackColor = (logoBox.Image as System.Drawing.Bitmap).GetPixel(0, 0); }
            catch { }
            label3.Text = LR.Get("подождите");


            Type t = typeof(MainApp);
            string ver = "";
            // A revision above 999 is shown alone after "r. "; otherwise the label shows the full
            // four-part version of the assembly that holds MainApp.
            if (t.Assembly.GetName().Version.Revision > 999)
                ver = "r. " + t.Assembly.GetName().Version.Revision.ToString();
            else
                ver = t.Assembly.GetName().Version.ToString();

            versionlabel.Text = ver;
        }

        /// <summary>
        /// Установка полноэкранного режима
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Makes the splash borderless, full-width and topmost again at load so it covers the
            // main form while it starts up.
            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Maximized;
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;

            TopMost = true;
            base.OnLoad(e);
        }

        public Splash(Form f):this()
        {
        }

        /// <summary>
        /// Has the EventHandler signature so it can be passed to Control.Invoke from the main
        /// thread.
        /// </summary>
        public void KillMe(object o, EventArgs e)
        {
            Close();
        }
    }


    /// <summary>
    /// Старт приложения
    /// </summary>
    public class Start
    {
        /// <summary>
        /// Параметры командной строки
        /// </summary>
        public static string[] Arguments = null;

        static void Main(string[] args)
        {
            bool exclusive = false;
            // The named mutex allows one instance. A second launch returns at once, without a
            // message.
            Alnotor.Threading.MutexEx me = new Alnotor.Threading.MutexEx(false, "MobileSMARTS", out exclusive);
            if (!exclusive)
                return;
            string exeDirectory = string.Empty;
            
            // Определяем директорию, откуда запущен исполняемый файл
            exeDirectory = Alnotor.Common.GetCurrentDirectory();

            // Localization is loaded from lang.txt next to the executable before any LR.Get call,
            // including those in the splash and main form.
            LR.Initialize(System.IO.Path.Combine(exeDirectory, "lang.txt"));
            Arguments = args;

            Version ver = System.Environment.Version;
            if (ver.Major < 2 && ver.Minor < 0)
            {
                System.Windows.Forms.MessageBox.Show(LR.Get("Не установлен .NET Compact Framework 2.0 SP2."));
                return;
            }

            BaseForm baseForm;
            try
            {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // Registered before the main form is created, so exceptions thrown during startup
                // are logged as well.
                currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                baseForm = new BaseForm();
                Application.Run(baseForm);
            }
            finally
            {
                // Освобождаем ресуры компьютера
                Cursor.Current = Cursors.Default;
                // The cleanup runs even if the main form throws. It frees the mutex, then restores
                // the taskbar or full-screen state, the start button, the input panel and the
                // taskbar. Those steps can fail without stopping what follows.
                me.Close();
                try
                {
                    if (FormOptions.Kiosk)
                    {
                        if (FormOptions.OSVersion == OSVersion.WinCE4)
                        {
                            FullScreen.SetHHTaskBarState(true);
                        }
                        else
                            FullScreen.StopFullScreen(null);
                    }
                    BarControl.ShowStartButton();
                    BarControl.ShowSIP();
                    BarControl.ShowTaskBar();
                }
                catch { }
                // Saves the configuration, which keeps any autorun choices made in
                // BaseForm.OnClosed.
                if (MainApp.Configuration != null)
                    MainApp.Configuration.SaveDocument();

                DisposeAll();
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log.Write(string.Format(LR.Get("Необработанная ошибка ({0})"), e.ExceptionObject.GetType().FullName),
                e.ExceptionObject as Exception);
            if (e.IsTerminating)
            {
                Log.Write(LR.Get("Приложение остановлено."));
            }
            else
            {
                // Попытка остановки DS
                Thread t;
                // For an exception that does not end the process, a running ActionsApplication is
                // stopped on a new thread, with the state PausedByUserEnter.
                ActionsApplication currApp = ActionsApplication.Current;
                if (currApp != null && currApp.Working)
                {
                    t = new Thread(new ThreadStart(
                        delegate()
                        {
                            currApp.Stop(new ActionEventArgs("", ApplicationState.PausedByUserEnter));
                        }
                    ));
                    t.Start();
                }
            }

        }

        static void DisposeAll()
        {
            try
            {
                // Each disposal has its own try, so a device failure still lets the connections be
                // disposed.
                CommonDevice.DisposeAll();
            }
            catch
            {
            }
            try
            {
                ConnectionManager.Dispose();
            }
            catch
            {
            }
        }

    }

}
