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

        [Fact]
        public void DestroyedComponentLeavesGroupsAndNextProvidedOneIsSelected()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            Form form = new Form();
            TestView view = new TestView("dst-main");
            TestSelector selectA = new TestSelector("dst-main", "dst-a");
            TestSelector selectB = new TestSelector("dst-main", "dst-b");
            TestButton button = new TestButton();
            form.Controls.AddRange(new Control[] { view, selectA, selectB, button });
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, form);
            PhotoComponent b = Harness.Photo("dst-b", Color.FromArgb(40, 40, 0));
            button.Provide(Harness.Photo("dst-a", Color.FromArgb(20, 20, 0)), "dst-main");
            button.Provide(b, "dst-b-extra");
            button.Provide(b, "dst-main");
            selectB.Pick();

            button.Destroy("dst-b");

            Assert.False(b.BitmapLoaded);
            Assert.Null(b.Bitmap);
            Assert.False(ctrl.ComponentGroups.ContainsKey("dst-b"));
            Assert.False(ctrl.ComponentGroups.ContainsKey("dst-b-extra"));
            Assert.Equal(new[] { "dst-a" }, ctrl.ComponentGroups["dst-main"].Members.Keys);
            Assert.Equal("", ctrl.ComponentGroups["dst-main"].SelectedMember);

            button.Provide(Harness.Photo("dst-c", Color.FromArgb(60, 60, 0)), "dst-main");

            Assert.Equal("dst-c", ctrl.ComponentGroups["dst-main"].SelectedMember);
            Assert.Equal(Color.FromArgb(60, 60, 0).ToArgb(), Harness.Argb(view.Shown, 4, 4));
        }
    }
}
