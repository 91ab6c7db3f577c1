// Stand-in for the handheld's shell (soft keyboard, its button, the task bar HHTaskBar, the Start button).
// That shell belongs to the device and is not on this machine: this only keeps which of its windows are shown.
namespace Alnotor.CompactForms
{
    internal static class Shell
    {
        internal static bool SipShown;
        internal static bool SipButtonShown = true;
        internal static bool TaskBarShown = true;
        internal static bool StartButtonShown = true;
    }
}
