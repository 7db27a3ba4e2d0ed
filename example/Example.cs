/*
 * Drives the JRadarBrowser library end to end from the command line. It registers a brightness
 * filter and two loaders, then builds a form whose view, brightness bar and button the manipulator
 * loader picks up. It loads a photo and a centred region of it into group "main", brightens the
 * view, saves the model to a .jrb file, reopens it, and finally destroys the region. Every step
 * that sets off background filtering runs inside WaitForFilters, which pumps the message queue
 * until the BackgroundFilteringFinished handler sets the shared filteringFinished flag. After each
 * step the group listing is printed, and the view's current image is written to OUTDIR as a PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using JRadarBrowser.Logic;
using JRadarBrowser.Logic.Serialization;

namespace JRadarBrowser.Example
{
    /// <summary>
    /// Plays the library's caller: Example.exe PHOTO OUTDIR.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Set by the BackgroundFilteringFinished handler, which runs on this thread when
        /// WaitForFilters pumps messages; WaitForFilters clears it before each step.
        /// </summary>
        private static bool filteringFinished;

        /// <summary>
        /// Windows Forms controls and their message pump need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Exit code 1 means a usage error or an unreadable photo, and 0 means all six steps
            // ran.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example.exe PHOTO OUTDIR");
                return 1;
            }
            // Kept as a full path because the "file" parameter is saved into the .jrb, and
            // FileLoader reads it again when step 5 reloads the groups, whatever the current
            // directory is by then.
            string photoFile = Path.GetFullPath(args[0]);
            string outDir = args[1];
            Directory.CreateDirectory(outDir);
            // Filter results come back through the form's message queue, as in a running form.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Subscribed before anything can start filtering, so no completion is missed.
            FilterProvider.BackgroundFilteringFinished += (s, e) => filteringFinished = true;
            PhotoComponentControler ctrl = PhotoComponentControler.GetControler();

            // Filters and loaders are registered before any component is loaded; a component names
            // its loader by the Name stored in its Loader property.
            FilterProvider.RegisterFilter(new BrightnessFilter());
            FileLoader fileLoader = new FileLoader();
            ctrl.AddLoader(RegionLoader.GetLoader());
            ctrl.AddLoader(fileLoader);
            Console.WriteLine("1. registered filter brightness, loaders RegionLoader and FileLoader; groups:" + Groups(ctrl));

            // LoadManipulators registers each control by the roles it implements: PhotoView as the
            // view of "main", BrightnessBar as its "brightness" parameter, and ComponentButton as
            // both factory and destroyer.
            Form form = new Form();
            PhotoView view = new PhotoView();
            BrightnessBar bar = new BrightnessBar();
            ComponentButton button = new ComponentButton();
            form.Controls.AddRange(new Control[] { view, bar, button });
            PhotoComponentManipulatorLoader.LoadManipulators(ctrl, form);
            Console.WriteLine("2. registered the form's view, brightness bar and button; groups:" + Groups(ctrl));

            // The second argument marks the photo as primal, the kind reloaded first from a saved
            // model; the region passes false because it is cut from the photo.
            PhotoComponent photo = new PhotoComponent("photo", true);
            photo.Loader = fileLoader.Name;
            photo.SetParameter("file", photoFile);
            try
            {
                // Loading sets the component's bitmap, which starts filtering; a missing or
                // unreadable file throws from FileLoader, and the program stops with exit code 1.
                WaitForFilters(() => fileLoader.LoadBitmapIntoComponent(photo));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Cannot read " + photoFile + ": " + e.Message);
                return 1;
            }
            // Provide puts the photo into group "main" and also into a group of its own named
            // "photo".
            button.Provide(photo, "main");
            Size size = photo.RawBitmap.Size;
            PhotoComponent region = new PhotoComponent("region", false);
            region.Loader = RegionLoader.GetLoader().Name;
            // origin and originGroup name the component and group the region is cut from, so the
            // photo must be provided to "main" before the region loads.
            region.SetParameter("origin", "photo");
            region.SetParameter("originGroup", "main");
            // The centred half of the photo, using integer division: an 800x600 photo gives x 200,
            // y 150, 400 by 300. The region loader fits this into 200 by 200 while keeping
            // proportions, as the region test's 400x100 rectangle becomes 200x50.
            region.SetParameter("originalRectangle", new Rectangle(size.Width / 4, size.Height / 4, size.Width / 2, size.Height / 2));
            region.SetParameter("regionHeight", 200);
            region.SetParameter("regionWidth", 200);
            WaitForFilters(() => RegionLoader.GetLoader().LoadBitmapIntoComponent(region));
            button.Provide(region, "main");
            Console.WriteLine("3. provided photo " + SizeOf(photo.RawBitmap) + " and region " + SizeOf(region.RawBitmap) + "; groups:" + Groups(ctrl));

            // MoveTo raises ParameterChanged as a user's scroll would. The controller stores 60 as
            // the "brightness" of the selected component and filters it again, so BrightnessFilter
            // adds 60 to each colour channel of what the view shows.
            WaitForFilters(() => bar.MoveTo(60));
            Console.WriteLine("4. brightness 60; saved " + Save(view, outDir, "brightened.png") + "; groups:" + Groups(ctrl));

            string jrb = Path.Combine(outDir, "photo.jrb");
            // Only the photo's file name and folder are passed as data; the components and groups
            // written come from the controller's current state.
            new PhotoSaver().PhotoSave(jrb, new RadarPhotoData() { Filename = Path.GetFileName(photoFile), Path = Path.GetDirectoryName(photoFile) });
            GlobalModel model = ModelSerializer.Deserialize(jrb);
            // RecreateGroups rebuilds the groups from the file. Passing false lets LoadGroups
            // reload each bitmap through its loader, primal components first, so the region can be
            // cut from the reloaded photo. LinkControls then hands the view its group's selected
            // component again.
            WaitForFilters(() => ctrl.LoadGroups(ModelSerializer.RecreateGroups(model.ComponentModel), false));
            ctrl.LinkControls();
            Console.WriteLine("5. saved and opened " + jrb + " of " + model.Data.Filename + "; saved " + Save(view, outDir, "reopened.png") + "; groups:" + Groups(ctrl));

            // Destroy asks the controller to remove "region", which then leaves every group it was
            // in.
            button.Destroy("region");
            Console.WriteLine("6. destroyed region; groups:" + Groups(ctrl));
            return 0;
        }

        /// <summary>
        /// Runs start, which sets filtering off, and pumps the message queue until filtering has
        /// finished.
        /// </summary>
        private static void WaitForFilters(Action start)
        {
            // Cleared first, because the previous step left it set and would otherwise end the
            // wait at once.
            filteringFinished = false;
            start();
            // Waits at most 60 seconds; a step that never starts filtering, or whose filtering
            // never completes, ends in a TimeoutException instead of a hang.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!filteringFinished)
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("Filtering did not finish.");
                }
                // DoEvents runs the posted filter results and the completion post on this thread;
                // the 10 ms sleep keeps the loop from spinning hard.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The view must already show an image; it holds the Bitmap passed to ViewLoadBitmap, so
        /// the cast holds. Returns the name with its size, such as "brightened.png 800x600".
        /// </summary>
        private static string Save(PhotoView view, string outDir, string name)
        {
            view.Image.Save(Path.Combine(outDir, name), ImageFormat.Png);
            return name + " " + SizeOf((Bitmap)view.Image);
        }

        private static string SizeOf(Bitmap bmp)
        {
            return bmp.Width + "x" + bmp.Height;
        }

        /// <summary>
        /// Each group with its members, the selected one marked with *.
        /// </summary>
        private static string Groups(PhotoComponentControler ctrl)
        {
            // A group "main" holding photo and region, with photo selected, gives " main[photo*,
            // region]"; the leading space lets the groups concatenate into one line.
            return string.Concat(ctrl.ComponentGroups.Values.Select(g => " " + g.Name + "["
                + string.Join(", ", g.Members.Keys.Select(m => m == g.SelectedMember ? m + "*" : m)) + "]"));
        }
    }

    /// <summary>
    /// Adds the parameter's value to each colour channel, clamped to 0..255.
    /// </summary>
    public class BrightnessFilter : IGraphicalFilter
    {
        public Bitmap DoFilter(Bitmap input, object value)
        {
            // Convert.ToInt32 accepts the boxed int the bar sends as well as other numeric
            // parameter values.
            int delta = Convert.ToInt32(value);
            // Drawing into a fresh 32-bit ARGB bitmap gives every pixel the same 4-byte layout
            // whatever the input's format. The input is disposed afterwards, so the caller must
            // not use it again.
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(output))
            {
                g.DrawImage(input, 0, 0, input.Width, input.Height);
            }
            input.Dispose();
            BitmapData data = output.LockBits(new Rectangle(0, 0, output.Width, output.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // With 4 bytes per pixel the stride is the width times 4, so the buffer holds whole
            // pixels with no padding, and i % 4 picks the channel.
            byte[] bytes = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Every fourth byte is alpha, which stays.
                if (i % 4 != 3)
                {
                    // Each colour byte is clamped: with delta 60, 100 becomes 160 and 220 becomes
                    // 255; with delta -255, every colour byte becomes 0.
                    bytes[i] = (byte)Math.Max(0, Math.Min(255, bytes[i] + delta));
                }
            }
            // Copied back before UnlockBits so the bitmap keeps the changes.
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            output.UnlockBits(data);
            return output;
        }

        public string GetFilterName()
        {
            return "brightness";
        }
    }

    /// <summary>
    /// Reads the photo file named by the component's "file" parameter.
    /// </summary>
    public class FileLoader : IPhotoComponentLoader
    {
        public void LoadBitmapIntoComponent(PhotoComponent component)
        {
            // A missing "file" parameter or an unreadable file throws here uncaught, so the caller
            // sees the exception.
            component.RawBitmap = new Bitmap((string)component.Parameters["file"]);
        }

        public string Name
        {
            get { return "FileLoader"; }
        }
    }

    /// <summary>
    /// Shows the selected component of group "main".
    /// </summary>
    public class PhotoView : PictureBox, IPhotoComponentView
    {
        /// <summary>
        /// The controller matches this name to choose which group's selected component reaches
        /// ViewLoadBitmap.
        /// </summary>
        public string ViewComponentGroupName { set; get; } = "main";

        public void ViewLoadBitmap(Bitmap bmp)
        {
            Image = bmp;
        }

        public void Link()
        {
            Enabled = true;
        }

        public void Unlink()
        {
            Enabled = false;
        }
    }

    /// <summary>
    /// The "brightness" parameter of group "main"; a user's scroll changes it.
    /// </summary>
    public class BrightnessBar : TrackBar, IPhotoComponentParameter
    {
        public BrightnessBar()
        {
            // The range -255..255 covers every delta that can change a byte; TrackBar rejects
            // values outside it, so ParameterValue and MoveTo must stay within it.
            Minimum = -255;
            Maximum = 255;
        }

        public string ParameterName { set; get; } = "brightness";
        public string ParameterComponentGroupName { set; get; } = "main";
        public event ParameterChangedEventHandler ParameterChanged;

        public object ParameterValue
        {
            get { return Value; }
            // Setting Value from code raises no Scroll, so the controller can push a component's
            // stored value here without ParameterChanged echoing it back.
            set { Value = Convert.ToInt32(value); }
        }

        public object ParameterDefaultValue
        {
            // A delta of 0 leaves the picture unchanged.
            get { return 0; }
        }

        public void ResetParameter()
        {
            Value = 0;
        }

        /// <summary>
        /// Moves the bar as a user's scroll does.
        /// </summary>
        public void MoveTo(int value)
        {
            // Setting Value alone raises no Scroll, so OnScroll is called to send
            // ParameterChanged.
            Value = value;
            OnScroll(EventArgs.Empty);
        }

        protected override void OnScroll(EventArgs e)
        {
            base.OnScroll(e);
            // Before registration there is no handler, and a scroll only moves the bar.
            if (ParameterChanged != null)
            {
                ParameterChanged(this, new ParameterChangedEventArgs() { ComponentGroupName = ParameterComponentGroupName, ParameterName = ParameterName, NewValue = Value });
            }
        }

        public void Link()
        {
            Enabled = true;
        }

        public void Unlink()
        {
            Enabled = false;
        }
    }

    /// <summary>
    /// A button that provides components and asks for their removal.
    /// </summary>
    public class ComponentButton : Button, IPhotoComponentFactory, IPhotoComponentDestroyer
    {
        public string DestructorComponentName { set; get; }
        public string DestructorGroupName { set; get; }
        public event ComponentProvidedEventHandler ComponentProvided;
        public event ComponentDestroyRequestEventHandler ComponentDestroyRequest;

        public void Provide(PhotoComponent component, string group)
        {
            // Raised without a null check, so the button must be registered by LoadManipulators
            // before Provide or Destroy is called.
            ComponentProvided(this, new ComponentProvidedEventArgs() { Component = component, GroupName = group });
        }

        public void Destroy(string component)
        {
            // Recorded before the request is raised, so DestructorComponentName names the
            // component being removed while the request is handled.
            DestructorComponentName = component;
            ComponentDestroyRequest(this, new ComponentDestroyRequestEventArgs() { ComponentName = component, GroupName = DestructorGroupName });
        }

        public void Link()
        {
            Enabled = true;
        }

        public void Unlink()
        {
            Enabled = false;
        }
    }
}
