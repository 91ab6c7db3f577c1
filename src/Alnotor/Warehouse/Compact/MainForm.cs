/*
 * Shows the logged-in user and current warehouse, then one line per document type with its count,
 * e.g. "Приход: 0". Both buttons close the screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Главный экран: пользователь, склад и документы его группы
    /// </summary>
    public class MainForm : Form
    {
        private Label userLabel;
        private ListBox documentsList;
        private Button changeUserButton;
        private Button exitButton;

        private void InitializeComponent()
        {
            this.userLabel = new Label();
            this.documentsList = new ListBox();
            this.changeUserButton = new Button();
            this.exitButton = new Button();
            this.SuspendLayout();
            this.userLabel.Bounds = new Rectangle(8, 8, 400, 40);
            this.documentsList.Bounds = new Rectangle(8, 56, 400, 200);
            this.changeUserButton.Bounds = new Rectangle(8, 264, 196, 32);
            this.changeUserButton.Text = LR.Get("Сменить пользователя");
            this.changeUserButton.Click += delegate { Close(); };
            this.exitButton.Bounds = new Rectangle(212, 264, 196, 32);
            this.exitButton.Text = LR.Get("Выход");
            this.exitButton.Click += new EventHandler(this.exitButton_Click);
            this.ClientSize = new Size(640, 480);
            this.Controls.AddRange(new Control[] { this.userLabel, this.documentsList, this.changeUserButton, this.exitButton });
            this.Text = "MobileSMARTS";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public MainForm()
        {
            InitializeComponent();
            userLabel.Text = MainApp.CurrentUser.Name + System.Environment.NewLine + MainApp.CurrentWarehouse.Name;
            foreach (KeyValuePair<string, List<Document>> type in DocumentStorage.Documents)
                documentsList.Items.Add(type.Key + ": " + type.Value.Count);
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            // This is set before Close so the flag is already in the session when the screen goes.
            // Change user closes without it.
            FormStack.Session["EndApp"] = "true";
            Close();
        }
    }
}
