/*
 * Checks typed credentials against the loaded user list. On success it stores the user in Session
 * under "currentUser" and closes. The barcode variant also accepts a badge code scanned into the
 * password box with the login left empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Вход пользователя по логину и паролю
    /// </summary>
    public class LoginForm : Form
    {
        private Label loginLabel;
        private TextBox loginBox;
        private Label passwordLabel;
        protected TextBox passwordBox;
        private Button okButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.loginLabel = new Label();
            this.loginBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.loginLabel.Bounds = new Rectangle(8, 8, 300, 20);
            this.loginLabel.Text = LR.Get("Логин");
            this.loginBox.Bounds = new Rectangle(8, 30, 300, 24);
            this.passwordLabel.Bounds = new Rectangle(8, 62, 300, 20);
            this.passwordLabel.Text = LR.Get("Пароль");
            this.passwordBox.Bounds = new Rectangle(8, 84, 300, 24);
            this.passwordBox.PasswordChar = '*';
            this.okButton.Bounds = new Rectangle(8, 120, 146, 32);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.Bounds = new Rectangle(162, 120, 146, 32);
            this.cancelButton.Text = LR.Get("Отмена");
            this.cancelButton.Click += delegate { Close(); };
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(640, 480);
            this.Controls.AddRange(new Control[] { this.loginLabel, this.loginBox, this.passwordLabel, this.passwordBox, this.okButton, this.cancelButton });
            this.Text = LR.Get("Вход");
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public LoginForm()
        {
            InitializeComponent();
            // Clearing the user first means a form closed by Cancel leaves no user in the session.
            FormStack.Session["currentUser"] = null;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            User user = FindUser(loginBox.Text, passwordBox.Text);
            if (user == null)
            {
                Baloon.ShowError(LR.Get("Неверный логин или пароль."));
                return;
            }
            FormStack.Session["currentUser"] = user;
            Close();
        }

        /// <summary>
        /// Пользователь с данным логином и паролем, null если его нет
        /// </summary>
        protected virtual User FindUser(string login, string password)
        {
            User user = Environment.Users.FindById(login);
            // The stored value is compared with MD5.Digest of the typed password. A user whose
            // stored password is empty also passes when the typed password is empty.
            if (user != null && (user.Password == MD5.Digest(password) || user.Password == "" && password == ""))
                return user;
            return null;
        }
    }

    /// <summary>
    /// Вход по логину и паролю или по бейджу со штрихкодом
    /// </summary>
    public class BarcodeLoginForm : LoginForm
    {
        public BarcodeLoginForm()
        {
            ActiveControl = passwordBox;
        }

        /// <summary>
        /// При пустом логине пароль - код бейджа единственного пользователя
        /// </summary>
        protected override User FindUser(string login, string password)
        {
            if (login != "")
                return base.FindUser(login, password);
            UserCollection users = Environment.Users.FindByPassword(MD5.Digest(password));
            // Zero users or several users sharing the digest both give null, so an ambiguous badge
            // is refused.
            return users.Count == 1 ? users[0] : null;
        }
    }
}
