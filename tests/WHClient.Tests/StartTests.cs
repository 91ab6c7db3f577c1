using System.Windows.Forms;
using Alnotor.Warehouse.Compact;
using Xunit;

namespace WHClient.Tests
{
    public class StartTests
    {
        [Fact]
        public void OneUserWithoutPasswordReachesMainFormAndExits()
        {
            App app = new App(App.OneUser);
            App.WaitFor<MainForm>("Приход: 0");
            App.Click("Выход");
            app.WaitExit();
        }
    }
}
