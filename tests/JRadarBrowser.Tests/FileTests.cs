/*
 * Checks the file side of the library: cutting regions from an origin component, saving the
 * controller's groups to a .jrb file, reading it back to rebuild and reload the groups, and the
 * error log. The save and open tests first empty the controller with UnloadGroups so the file
 * holds only their own components, and they write to the temp folder. The log checks compare
 * error.log before and after, looking only at the text the call appends.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using JRadarBrowser.Logic;
using JRadarBrowser.Logic.Serialization;
using Xunit;

namespace JRadarBrowser.Tests
{
    public class FileTests
    {
        [Fact]
        public void RegionLoaderFitsRectangleKeepingProportionsAndCutsOriginPixels()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            TestButton button = new TestButton();
            // Registering the button as the only manipulator lets the test provide components.
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, button);
            Bitmap source = Harness.Solid(400, 400, Color.FromArgb(30, 30, 30));
            using (Graphics g = Graphics.FromImage(source))
            {
                // The source is dark (30) in its left half and light (200) from x 200 to 399.
                g.FillRectangle(new SolidBrush(Color.FromArgb(200, 200, 200)), 200, 0, 200, 400);
            }
            PhotoComponent origin = new PhotoComponent("rgn-o", true);
            Harness.Filtered(() => origin.RawBitmap = source);
            // The origin must be in rgn-g, the originGroup that the regions name.
            button.Provide(origin, "rgn-g");
            PhotoComponent wide = Harness.Region("rgn-wide", "rgn-o", "rgn-g", new Rectangle(0, 0, 400, 100));
            PhotoComponent tall = Harness.Region("rgn-tall", "rgn-o", "rgn-g", new Rectangle(0, 0, 100, 400));
            PhotoComponent lacking = Harness.Region("rgn-lacking", "rgn-o", "rgn-g", new Rectangle(0, 0, 100, 400));
            // Without regionWidth the loader sets no bitmap, and the test expects no exception
            // either.
            lacking.Parameters.Remove("regionWidth");

            Harness.Filtered(() => RegionLoader.GetLoader().LoadBitmapIntoComponent(wide));
            Harness.Filtered(() => RegionLoader.GetLoader().LoadBitmapIntoComponent(tall));
            RegionLoader.GetLoader().LoadBitmapIntoComponent(lacking);

            // The 400x100 rectangle fits 200x50 at half scale, so region pixel 50,25 comes from
            // source x 100 (dark) and 150,25 from x 300 (light); the 100x400 rectangle gives
            // 50x200.
            Assert.Equal(new Size(200, 50), wide.RawBitmap.Size);
            Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), Harness.Argb(wide.RawBitmap, 50, 25));
            Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), Harness.Argb(wide.RawBitmap, 150, 25));
            Assert.Equal(new Size(50, 200), tall.RawBitmap.Size);
            Assert.False(lacking.BitmapLoaded);
        }

        [Fact]
        public void PhotoSaveWritesDataAndEachComponentOnceWithItsParameters()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            // Emptied first so the saved model holds only this test's component, which
            // Assert.Single relies on.
            ctrl.UnloadGroups();
            TestButton button = new TestButton();
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, button);
            PhotoComponent c = new PhotoComponent("save-c", true);
            c.Loader = "ColorLoader";
            c.SetParameter("label", "text");
            c.SetParameter("count", 3);
            c.SetParameter("gain", 1.5f);
            // String, int, float and Rectangle values must all come back equal after the round
            // trip.
            c.SetParameter("area", new Rectangle(1, 2, 3, 4));
            button.Provide(c, "save-g");
            string path = Path.Combine(Path.GetTempPath(), "save-test.jrb");
            RadarPhotoData data = new RadarPhotoData() { Filename = "zdjęcie.jpg", Path = "/photos" };

            new PhotoSaver().PhotoSave(path, data);

            GlobalModel model = ModelSerializer.Deserialize(path);
            Assert.Equal("zdjęcie.jpg", model.Data.Filename);
            SerializableComponent saved = Assert.Single(model.ComponentModel.Components);
            Assert.Equal("save-c", saved.Name);
            Assert.Equal("ColorLoader", saved.Loader);
            Assert.Equal(c.Parameters, saved.Parameters.ToDictionary(p => p.Name, p => p.Value));
            // The named group is written before the component's own group, and the component
            // itself is written only once.
            Assert.Equal(new[] { "save-g", "save-c" }, model.ComponentModel.Groups.Select(g => g.Name));
            Assert.Equal(File.ReadAllText(path), PhotoSaver.PhotoSaveToString(data));

            // Only the part of error.log added by the failed save is searched, so older entries
            // cannot satisfy the check.
            string before = File.Exists("error.log") ? File.ReadAllText("error.log") : "";
            // A failing save both throws and logs the exception.
            Assert.Throws<DirectoryNotFoundException>(() => new PhotoSaver().PhotoSave(Path.Combine(Path.GetTempPath(), "no-such-folder", "save.jrb"), data));
            Assert.Contains("System.IO.DirectoryNotFoundException", File.ReadAllText("error.log").Substring(before.Length));
        }

        [Fact]
        public void OpenedJrbGivesBackDataAndGroupsLoadingPrimalsFirst()
        {
            PhotoComponentControler ctrl = Harness.Begin();
            ctrl.UnloadGroups();
            TestView view = new TestView("open-g");
            TestButton button = new TestButton();
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, button);
            PhotoComponent photo = new PhotoComponent("open-photo", true);
            photo.Loader = "ColorLoader";
            photo.SetParameter("width", 400);
            photo.SetParameter("height", 400);
            photo.SetParameter("color", Color.FromArgb(70, 70, 70).ToArgb());
            PhotoComponent region = Harness.Region("open-region", "open-photo", "open-g", new Rectangle(0, 0, 400, 100));
            // Every group holding the region comes before the photo in its group, so only the
            // primal pass lets the region be cut.
            button.Provide(region, "open-region");
            button.Provide(region, "open-g");
            button.Provide(photo, "open-g");
            // A primal component that the caller loads itself has no loader.
            button.Provide(new PhotoComponent("open-own", true), "open-own");
            // The view is registered after the components are provided, so only the reload and
            // LinkControls can put a bitmap into it.
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, view);
            string path = Path.Combine(Path.GetTempPath(), "open-test.jrb");
            new PhotoSaver().PhotoSave(path, new RadarPhotoData() { Filename = "open.jpg" });

            GlobalModel model = ModelSerializer.Deserialize(path);
            // With false, LoadGroups reloads bitmaps: the photo from ColorLoader as a 400x400
            // grey, then the region cut from it at half scale as 200x50.
            Harness.Filtered(() => ctrl.LoadGroups(ModelSerializer.RecreateGroups(model.ComponentModel), false));
            ctrl.LinkControls();

            Assert.Equal("open.jpg", model.Data.Filename);
            PhotoComponentGroup group = ctrl.ComponentGroups["open-g"];
            Assert.Equal(new[] { "open-region", "open-photo" }, group.Members.Keys);
            // The first member, open-region, is the one selected after reloading.
            Assert.Equal("open-region", group.SelectedMember);
            Assert.Equal(Color.FromArgb(70, 70, 70).ToArgb(), Harness.Argb(group.GetComponent("open-region").RawBitmap, 100, 25));
            Assert.Equal(new Size(200, 50), view.Shown.Size);
            // A primal component with no loader is left unloaded without failing.
            Assert.False(ctrl.ComponentGroups["open-own"].GetComponent("open-own").BitmapLoaded);

            // With true, LoadGroups skips loading, so the photo stays without a bitmap and
            // LinkControls sends the view nothing new.
            ctrl.LoadGroups(ModelSerializer.RecreateGroups(model.ComponentModel), true);
            int loads = view.Loads;
            ctrl.LinkControls();

            Assert.False(ctrl.ComponentGroups["open-g"].GetComponent("open-photo").BitmapLoaded);
            Assert.Equal(loads, view.Loads);

            File.WriteAllText(path, "not a jrb");
            // Text that is not a saved model makes Deserialize throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ModelSerializer.Deserialize(path));
        }

        [Fact]
        public void ExceptionLoggerAppendsHeaderTypeAndQuotedMessage()
        {
            string before = File.Exists("error.log") ? File.ReadAllText("error.log") : "";

            ExceptionLogger.Log(new InvalidOperationException("logged by test"));

            string entry = File.ReadAllText("error.log").Substring(before.Length);
            // An entry is a blank line, a header between runs of five dashes, the exception's full
            // type name, and its message in quotes, each line ending in CRLF; the header's own
            // text is not checked.
            Assert.StartsWith("\r\n----- ", entry);
            Assert.Contains(" -----\r\nSystem.InvalidOperationException\r\n\"logged by test\"\r\n", entry);
        }
    }
}
