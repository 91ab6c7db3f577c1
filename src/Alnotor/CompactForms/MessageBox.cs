/*
 * Wraps the platform message box and adds a variant that builds its own dialog so button captions
 * can be replaced. The error popup routes through this wrapper.
 */
using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Сообщения пользователю
    /// </summary>
    public static class MessageBox
    {
        public static DialogResult Show(string text)
        {
            return System.Windows.Forms.MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Сообщение со своими текстами кнопок
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, string[] buttonTexts, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results;
            // The button set decides which results exist. Any value other than YesNo or
            // YesNoCancel yields a single OK button, and buttonTexts must supply a caption for
            // each result in the same order.
            if (buttons == MessageBoxButtons.YesNoCancel)
                results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
            else if (buttons == MessageBoxButtons.YesNo)
                results = new DialogResult[] { DialogResult.Yes, DialogResult.No };
            else
                results = new DialogResult[] { DialogResult.OK };

            using (Form dialog = new Form())
            {
                dialog.Text = caption;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.ControlBox = false;
                dialog.ClientSize = new System.Drawing.Size(300, 130);
                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.Dock = DockStyle.Bottom;
                // Buttons are added from the last result back to the first, and right-to-left flow
                // puts the first one added at the right edge. On screen they therefore read in
                // results order, for example Yes, No, Cancel.
                panel.FlowDirection = FlowDirection.RightToLeft;
                panel.Height = 70;
                Label label = new Label();
                label.Text = text;
                label.Dock = DockStyle.Fill;
                label.Padding = new Padding(8);
                dialog.Controls.Add(label);
                dialog.Controls.Add(panel);
                for (int i = results.Length - 1; i >= 0; i--)
                {
                    Button button = new Button();
                    button.Text = buttonTexts[i];
                    button.DialogResult = results[i];
                    button.AutoSize = true;
                    panel.Controls.Add(button);
                }
                // Default-button values step by 256, so shifting by 8 gives the button position k.
                // Because the buttons were added in reverse, panel.Controls[Length - 1 - k] holds
                // results[k]. For example, YesNoCancel with Button2 gives k = 1 and index 1, which
                // is the No button.
                dialog.ActiveControl = panel.Controls[results.Length - 1 - ((int)defaultButton >> 8)];
                return dialog.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Всплывающие сообщения
    /// </summary>
    public static class Baloon
    {
        /// <summary>
        /// Показ ошибки
        /// </summary>
        public static void ShowError(string text)
        {
            MessageBox.Show(text, "", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }
    }
}
