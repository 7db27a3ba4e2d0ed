/*
 * Checks how PhotoComponentControler reacts to the fake controls: providing, destroying and
 * selecting components, storing parameter changes and running filters, finding manipulators in
 * nested controls, and the CutoffManipulators switch. Each test starts from Harness.Begin,
 * registers its fakes, and raises their events directly instead of using input. Each test also
 * uses its own name prefix, so groups from other tests cannot match.
 */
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
            Harness.Register(ctrl, view, button);
            PhotoComponent c = Harness.Photo("prov-c", Color.FromArgb(30, 30, 7));

            button.Provide(c, "prov-g");

            // A provided component becomes the selected member of the named group and also gets a
            // group named after itself.
            Assert.Same(c, ctrl.ComponentGroups["prov-g"].GetSelectedComponent());
            Assert.Same(c, ctrl.ComponentGroups["prov-c"].GetComponent("prov-c"));
            Assert.Equal(Color.FromArgb(30, 30, 7).ToArgb(), Harness.Argb(view.Shown, 4, 4));

            // Clearing RawBitmap also clears the filtered Bitmap and BitmapLoaded.
            c.RawBitmap = null;

            Assert.False(c.BitmapLoaded);
            Assert.Null(c.Bitmap);
            Assert.Null(c.RawBitmap);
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
            // b ends up in dst-main, in dst-b-extra and in its own group dst-b, and is selected in
            // dst-main when it is destroyed.
            button.Provide(Harness.Photo("dst-a", Color.FromArgb(20, 20, 0)), "dst-main");
            button.Provide(b, "dst-b-extra");
            button.Provide(b, "dst-main");
            selectB.Pick();

            button.Destroy("dst-b");

            // Destroy unloads b, removes it from every group and drops the groups it leaves empty;
            // dst-main keeps dst-a but selects nothing, shown by the empty SelectedMember.
            Assert.False(b.BitmapLoaded);
            Assert.Null(b.Bitmap);
            Assert.False(ctrl.ComponentGroups.ContainsKey("dst-b"));
            Assert.False(ctrl.ComponentGroups.ContainsKey("dst-b-extra"));
            Assert.Equal(new[] { "dst-a" }, ctrl.ComponentGroups["dst-main"].Members.Keys);
            Assert.Equal("", ctrl.ComponentGroups["dst-main"].SelectedMember);

            // With no selection, the next component provided to the group is selected and shown.
            button.Provide(Harness.Photo("dst-c", Color.FromArgb(60, 60, 0)), "dst-main");

            Assert.Equal("dst-c", ctrl.ComponentGroups["dst-main"].SelectedMember);
            Assert.Equal(Color.FromArgb(60, 60, 0).ToArgb(), Harness.Argb(view.Shown, 4, 4));
        }

        [Fact]
        public void LoadManipulatorsFindsNestedControlsAndLoadableObjectsInEveryRole()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            Form form = new Form();
            TestPanel panel = new TestPanel();
            TestView view = new TestView("reg-g");
            TestSelector selector = new TestSelector("reg-g", "reg-c");
            TestButton button = new TestButton();
            panel.Controls.Add(view);
            // The selector is not a child control; it is reached only through the panel's
            // RetrieveManipulators, while the view is found as a nested child.
            panel.Extra = new object[] { selector };
            form.Controls.AddRange(new Control[] { panel, button });
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, form);

            button.Provide(Harness.Photo("reg-c", Color.FromArgb(50, 50, 1)), "reg-g");

            Assert.Equal(Color.FromArgb(50, 50, 1).ToArgb(), Harness.Argb(view.Shown, 4, 4));
            Assert.True(selector.SelectorSelected);

            button.Destroy("reg-c");

            // The destroyed component was the group's only member, so the group itself goes.
            Assert.False(ctrl.ComponentGroups.ContainsKey("reg-g"));
        }

        [Fact]
        public void SelectorMovesSelectionAndRelinksViewSelectorsAndParameters()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            TestView view = new TestView("sel-g");
            TestSelector selectA = new TestSelector("sel-g", "sel-a");
            TestSelector selectB = new TestSelector("sel-g", "sel-b");
            TestParameter plus = new TestParameter("plus", "sel-g");
            TestButton button = new TestButton();
            Harness.Register(ctrl, view, selectA, selectB, plus, button);
            PhotoComponent b = Harness.Photo("sel-b", Color.FromArgb(90, 90, 0));
            // Only b stores a "plus" value, so picking b puts 5 into the parameter control, and
            // picking a, which has none, resets the control to its default 0.
            b.SetParameter("plus", 5);
            button.Provide(Harness.Photo("sel-a", Color.FromArgb(20, 20, 0)), "sel-g");
            button.Provide(b, "sel-g");

            selectB.Pick();

            Assert.Equal("sel-b", ctrl.ComponentGroups["sel-g"].SelectedMember);
            Assert.True(selectB.SelectorSelected);
            Assert.False(selectA.SelectorSelected);
            Assert.Equal(Color.FromArgb(90, 90, 0).ToArgb(), Harness.Argb(view.Shown, 4, 4));
            Assert.Equal(5, plus.ParameterValue);

            selectA.Pick();

            Assert.True(selectA.SelectorSelected);
            Assert.False(selectB.SelectorSelected);
            Assert.Equal(0, plus.ParameterValue);

            // The test relies on SelectComponent leaving a selected component for the unknown name
            // "sel-new"; setting that component's bitmap then reaches the view.
            ctrl.SelectComponent("sel-g", "sel-new");
            Harness.Filtered(() => ctrl.ComponentGroups["sel-g"].GetSelectedComponent().RawBitmap = Harness.Solid(8, 8, Color.FromArgb(70, 70, 0)));

            Assert.Equal(Color.FromArgb(70, 70, 0).ToArgb(), Harness.Argb(view.Shown, 4, 4));
        }

        [Fact]
        public void ParameterChangeIsStoredAndFiltersRunInOrderOnSelectedComponent()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            TestView view = new TestView("par-g");
            TestParameter plus = new TestParameter("plus", "par-g");
            TestButton button = new TestButton();
            Harness.Register(ctrl, view, plus, button);
            PhotoComponent c = Harness.Photo("par-c", Color.FromArgb(10, 10, 0));
            button.Provide(c, "par-g");

            // Red goes from 10 to 10 + 40 = 50 through "plus", then "copy" with value 0 sets green
            // to that red, 50, and blue stays 0.
            Harness.Filtered(() => plus.Change(40));

            Assert.Equal(40, c.Parameters["plus"]);
            // "copy" runs after "plus", on its output, and gets 0f as it has no value.
            Assert.Equal(Color.FromArgb(50, 50, 0).ToArgb(), Harness.Argb(view.Shown, 4, 4));
            Assert.Equal(0f, Harness.Copy.LastValue);
        }

        [Fact]
        public void CutoffManipulatorsStillGroupsComponentsButTellsNoControl()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            TestView view = new TestView("cut-g");
            TestSelector selector = new TestSelector("cut-g", "cut-c");
            TestButton button = new TestButton();
            Harness.Register(ctrl, view, selector, button);
            PhotoComponent c = Harness.Photo("cut-c", Color.FromArgb(5, 5, 5));

            // Reset in finally so a failing Provide cannot leave the switch on for later tests.
            ctrl.CutoffManipulators = true;
            try
            {
                button.Provide(c, "cut-g");
            }
            finally
            {
                ctrl.CutoffManipulators = false;
            }

            Assert.Same(c, ctrl.ComponentGroups["cut-g"].GetSelectedComponent());
            // The component is grouped and selected, but the view got no bitmap and the selector
            // was not marked.
            Assert.Equal(0, view.Loads);
            Assert.False(selector.SelectorSelected);
        }
    }
}
