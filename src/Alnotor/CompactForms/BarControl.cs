using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Экранная клавиатура, её кнопка, панель задач и кнопка Пуск
    /// </summary>
    public static class BarControl
    {
        /// <summary>
        /// Показана ли экранная клавиатура
        /// </summary>
        public static bool SIPShow
        {
            get { return Shell.SipShown; }
        }

        public static void SipShowOnOff()
        {
            Shell.SipShown = !Shell.SipShown;
        }

        public static void SipShowOff()
        {
            Shell.SipShown = false;
        }

        public static void ShowStartButton()
        {
            Shell.StartButtonShown = true;
        }

        /// <summary>
        /// Показ кнопки экранной клавиатуры
        /// </summary>
        public static void ShowSIP()
        {
            Shell.SipButtonShown = true;
        }

        public static void ShowTaskBar()
        {
            Shell.TaskBarShown = true;
        }
    }

    /// <summary>
    /// Полноэкранный режим
    /// </summary>
    public static class FullScreen
    {
        /// <summary>
        /// Показ или скрытие панели задач HHTaskBar
        /// </summary>
        public static void SetHHTaskBarState(bool visible)
        {
            Shell.TaskBarShown = visible;
        }

        public static void StartFullScreen(Form form)
        {
            form.FormBorderStyle = FormBorderStyle.None;
            form.WindowState = FormWindowState.Maximized;
            form.TopMost = true;
            Shell.TaskBarShown = Shell.StartButtonShown = Shell.SipButtonShown = false;
        }

        public static void StopFullScreen(Form form)
        {
            Shell.TaskBarShown = Shell.StartButtonShown = Shell.SipButtonShown = true;
        }
    }
}
