/*
 * Runs the operation stored in Session under "editedDocument", which must be set before the form
 * is created. The form stays hidden until an interactive step needs the user, and closes when
 * execution stops.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Выполнение операции Session["editedDocument"]; виден только на интерактивном действии
    /// </summary>
    public class ActionForm : Form
    {
        private Label textLabel;
        private Button okButton;
        private readonly ActionsApplication application;
        private bool started;

        private void InitializeComponent()
        {
            this.textLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            this.textLabel.Dock = DockStyle.Fill;
            this.textLabel.Padding = new Padding(8);
            this.okButton.Dock = DockStyle.Bottom;
            this.okButton.Height = 40;
            this.okButton.Text = "OK";
            this.okButton.Click += delegate { ShowAction(application.Continue()); };
            this.AcceptButton = this.okButton;
            this.ClientSize = new Size(640, 480);
            this.Controls.Add(this.textLabel);
            this.Controls.Add(this.okButton);
            this.KeyPreview = true;
            this.Text = "MobileSMARTS";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public ActionForm()
        {
            InitializeComponent();
            application = new ActionsApplication((Operation)FormStack.Session["editedDocument"]);
            // Stop may come from any thread, so the close is queued to the UI thread.
            application.Stopped += delegate { BeginInvoke(new MethodInvoker(Close)); };
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Guards against starting the operation again if the window handle is recreated.
            if (started)
                return;
            started = true;
            BeginInvoke(new MethodInvoker(delegate { ShowAction(application.Start()); }));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                application.Stop(new ActionEventArgs("", ApplicationState.PausedByUserEnter));
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Показ интерактивного действия
        /// </summary>
        private void ShowAction(Action action)
        {
            // Null means execution has finished or stopped, and Stop has already queued the close.
            if (action == null)
                return;
            textLabel.Text = action.Text;
            Show();
        }
    }
}
