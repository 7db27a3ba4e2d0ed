using System.Drawing;
using System.Windows.Forms;
using JRadarBrowser.Logic;
using Xunit;

namespace JRadarBrowser.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void ProvidedComponentJoinsGroupAndOwnGroupAndReachesView()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            TestView view = new TestView("prov-g");
            TestButton button = new TestButton();
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, view);
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, button);
            PhotoComponent c = Harness.Photo("prov-c", Color.FromArgb(30, 30, 7));

            button.Provide(c, "prov-g");

            Assert.Same(c, ctrl.ComponentGroups["prov-g"].GetSelectedComponent());
            Assert.Same(c, ctrl.ComponentGroups["prov-c"].GetComponent("prov-c"));
            Assert.Equal(Color.FromArgb(30, 30, 7).ToArgb(), Harness.Argb(view.Shown, 4, 4));
        }
    }
}
