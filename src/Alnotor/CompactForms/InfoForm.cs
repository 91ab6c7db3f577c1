/*
 * Shows a sequence of image files full screen, advancing on a tap or any key. After the last image
 * it either closes or reveals two buttons, and the caller reads NotShowAnyMore once the form has
 * closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Слайдшоу: картинки одна за другой на весь экран
    /// </summary>
    public class InfoForm : Form
    {
        private PictureBox pictureBox;
        private Button closeButton;
        private Button notShowButton;
        /// <summary>
        /// Position of the shown image in InfoScreens. It starts at 0, matching the image that
        /// OnLoad loads, so InfoScreens needs at least one entry before the form is shown.
        /// </summary>
        private int index;

        private void InitializeComponent()
        {
            this.pictureBox = new PictureBox();
            this.closeButton = new Button();
            this.notShowButton = new Button();
            this.SuspendLayout();
            this.pictureBox.Dock = DockStyle.Fill;
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox.Click += new EventHandler(this.Next);
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.closeButton.Bounds = new Rectangle(8, 440, 200, 32);
            this.closeButton.Text = LR.Get("Закрыть");
            this.closeButton.Visible = false;
            this.closeButton.Click += delegate { Close(); };
            this.notShowButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.notShowButton.Bounds = new Rectangle(432, 440, 200, 32);
            this.notShowButton.Text = LR.Get("Больше не показывать");
            this.notShowButton.Visible = false;
            this.notShowButton.Click += delegate { NotShowAnyMore = true; Close(); };
            this.ClientSize = new Size(640, 480);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.notShowButton);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public InfoForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Файлы картинок
        /// </summary>
        public string[] InfoScreens { get; set; }

        /// <summary>
        /// Показывать после последней картинки кнопки "Закрыть" и "Больше не показывать"
        /// </summary>
        public bool ShowFinalButtons { get; set; }

        /// <summary>
        /// Пользователь выбрал "Больше не показывать"
        /// </summary>
        public bool NotShowAnyMore { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            pictureBox.Image = Image.FromFile(InfoScreens[0]);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Once the final buttons are visible, keys no longer advance the show and reach the
            // buttons instead.
            if (!closeButton.Visible)
                Next(this, e);
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Переход к следующей картинке или к завершению
        /// </summary>
        private void Next(object sender, EventArgs e)
        {
            // With three files, taps move index from 0 to 1 to 2. The third tap finds index at
            // Length - 1 and either closes the form or shows the buttons.
            if (index < InfoScreens.Length - 1)
                pictureBox.Image = Image.FromFile(InfoScreens[++index]);
            else if (ShowFinalButtons)
                closeButton.Visible = notShowButton.Visible = true;
            else
                Close();
        }
    }
}
