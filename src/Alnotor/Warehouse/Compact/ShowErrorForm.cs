/*
 * Full-screen dark-red message with a Close button, showing the startup error text kept in the
 * session.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Экран ошибки запуска
    /// </summary>
    public class ShowErrorForm : Form
    {
        private Label messageLabel;
        private Button closeButton;

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.closeButton = new Button();
            this.SuspendLayout();
            this.messageLabel.Dock = DockStyle.Fill;
            this.messageLabel.ForeColor = Color.DarkRed;
            this.messageLabel.Padding = new Padding(8);
            this.closeButton.Dock = DockStyle.Bottom;
            this.closeButton.Height = 40;
            this.closeButton.Text = LR.Get("Закрыть");
            this.closeButton.Click += delegate { Close(); };
            this.ClientSize = new Size(640, 480);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.closeButton);
            this.Text = LR.Get("Ошибка");
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public ShowErrorForm()
        {
            InitializeComponent();
            // The as cast leaves the label empty when the entry is not a string.
            messageLabel.Text = FormStack.Session["startupError"] as string;
        }
    }
}
