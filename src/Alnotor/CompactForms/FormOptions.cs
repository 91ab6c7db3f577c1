using System;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Версия ОС устройства
    /// </summary>
    public enum OSVersion
    {
        WinCE4,
        Other
    }

    /// <summary>
    /// Режимы работы экранов
    /// </summary>
    public static class FormOptions
    {
        public static OSVersion OSVersion
        {
            get
            {
                OperatingSystem os = System.Environment.OSVersion;
                return os.Platform == PlatformID.WinCE && os.Version.Major == 4 ? OSVersion.WinCE4 : OSVersion.Other;
            }
        }

        /// <summary>
        /// Режим киоска: программа на весь экран
        /// </summary>
        public static bool Kiosk { get; set; }
    }

    /// <summary>
    /// Режимы элементов управления
    /// </summary>
    public static class FormControl
    {
        /// <summary>
        /// Экраны без меню
        /// </summary>
        public static bool NoMenuMode { get; set; }
    }
}
