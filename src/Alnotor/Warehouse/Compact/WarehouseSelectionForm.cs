/*
 * Lists the current user's warehouses with the first one preselected. OK, or Enter, stores the
 * highlighted warehouse as the current one; Cancel, or Esc, closes without changing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Выбор склада текущего пользователя
    /// </summary>
    public class WarehouseSelectionForm : Form
    {
        private ListBox warehousesList;
        private Button okButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.warehousesList = new ListBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.warehousesList.Bounds = new Rectangle(8, 8, 300, 200);
            this.okButton.Bounds = new Rectangle(8, 216, 146, 32);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.Bounds = new Rectangle(162, 216, 146, 32);
            this.cancelButton.Text = LR.Get("Отмена");
            this.cancelButton.Click += delegate { Close(); };
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(640, 480);
            this.Controls.AddRange(new Control[] { this.warehousesList, this.okButton, this.cancelButton });
            this.Text = LR.Get("Выбор склада");
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public WarehouseSelectionForm()
        {
            InitializeComponent();
            warehousesList.Items.AddRange(MainApp.CurrentUser.Warehouses.ToArray());
            // The list must hold at least one warehouse. Pressing OK right away picks the first.
            warehousesList.SelectedIndex = 0;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            MainApp.CurrentWarehouse = (WarehouseInfo)warehousesList.SelectedItem;
            Close();
        }
    }
}
