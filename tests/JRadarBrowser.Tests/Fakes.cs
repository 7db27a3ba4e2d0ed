/*
 * Fake manipulators, filters and a loader for the controller, file and filter tests. The controls
 * implement the library's view, selector, parameter, factory, destroyer and loadable-manipulator
 * roles. Methods such as Pick, Change, Provide and Destroy raise the events a user would cause, so
 * tests can drive the controller without input. ChannelFilter and Gate are filters that tests can
 * check or hold, and ColorLoader builds solid bitmaps from parameters so saved components reload
 * without files.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using JRadarBrowser.Logic;

namespace JRadarBrowser.Tests
{
    /// <summary>
    /// A view that keeps a copy of the last bitmap it was given.
    /// </summary>
    public class TestView : Control, IPhotoComponentView
    {
        public TestView(string group)
        {
            ViewComponentGroupName = group;
        }

        public string ViewComponentGroupName { set; get; }
        public Bitmap Shown;
        public int Loads;

        public void ViewLoadBitmap(Bitmap bmp)
        {
            // A clone is kept because the bitmap handed over may later be changed or disposed,
            // since ChannelFilter edits its input in place; null is recorded as null.
            Shown = bmp == null ? null : (Bitmap)bmp.Clone();
            // Counted so tests can tell whether the view was loaded at all, not only what it
            // shows.
            Loads++;
        }

        public void Link() { }
        public void Unlink() { }
    }

    /// <summary>
    /// A selector of one component; Pick raises its ComponentSelected.
    /// </summary>
    public class TestSelector : Control, IPhotoComponentSelector
    {
        public TestSelector(string group, string component)
        {
            SelectorGroupName = group;
            SelectorComponentName = component;
        }

        public string SelectorComponentName { set; get; }
        public string SelectorGroupName { set; get; }
        public bool SelectorSelected { set; get; }
        public event ComponentSelectedEventHandler ComponentSelected;

        public void Pick()
        {
            // Raised without a null check, as are the events of TestParameter and TestButton, so
            // each fake must be registered before its event is raised.
            ComponentSelected(this, new ComponentSelectedEventArgs() { ComponentName = SelectorComponentName, GroupName = SelectorGroupName });
        }

        public void Link() { }
        public void Unlink() { }
    }

    /// <summary>
    /// A parameter control with default 0; Change sets the value and raises ParameterChanged.
    /// </summary>
    public class TestParameter : Control, IPhotoComponentParameter
    {
        public TestParameter(string name, string group)
        {
            ParameterName = name;
            ParameterComponentGroupName = group;
        }

        public string ParameterName { set; get; }
        public string ParameterComponentGroupName { set; get; }
        public object ParameterValue { set; get; }
        public object ParameterDefaultValue { get { return 0; } }
        public event ParameterChangedEventHandler ParameterChanged;

        public void ResetParameter()
        {
            ParameterValue = ParameterDefaultValue;
        }

        public void Change(object value)
        {
            ParameterValue = value;
            // The value is set first, as a user's edit would, and only then reported.
            ParameterChanged(this, new ParameterChangedEventArgs() { ComponentGroupName = ParameterComponentGroupName, ParameterName = ParameterName, NewValue = value });
        }

        public void Link() { }
        public void Unlink() { }
    }

    /// <summary>
    /// A button that is both factory and destroyer.
    /// </summary>
    public class TestButton : Control, IPhotoComponentFactory, IPhotoComponentDestroyer
    {
        public string DestructorComponentName { set; get; }
        public string DestructorGroupName { set; get; }
        public event ComponentProvidedEventHandler ComponentProvided;
        public event ComponentDestroyRequestEventHandler ComponentDestroyRequest;

        public void Provide(PhotoComponent component, string group)
        {
            ComponentProvided(this, new ComponentProvidedEventArgs() { Component = component, GroupName = group });
        }

        public void Destroy(string component)
        {
            // Only the component name is sent; the controller tests show the component then leaves
            // every group.
            ComponentDestroyRequest(this, new ComponentDestroyRequestEventArgs() { ComponentName = component });
        }

        public void Link() { }
        public void Unlink() { }
    }

    /// <summary>
    /// A panel that also hands out further manipulators.
    /// </summary>
    public class TestPanel : Panel, ILoadableManipulator
    {
        /// <summary>
        /// Empty by default, so RetrieveManipulators never returns null.
        /// </summary>
        public object[] Extra = new object[0];

        public object[] RetrieveManipulators()
        {
            return Extra;
        }
    }

    /// <summary>
    /// "plus" adds its value to red; "copy" writes red plus its value into green.
    /// </summary>
    public class ChannelFilter : IGraphicalFilter
    {
        private string name;
        public object LastValue;

        public ChannelFilter(string name)
        {
            this.name = name;
        }

        public Bitmap DoFilter(Bitmap input, object value)
        {
            // Kept exactly as passed, so a test can check what value a filter got when the
            // component stored none.
            LastValue = value;
            int v = Convert.ToInt32(value);
            for (int x = 0; x < input.Width; x++)
            {
                for (int y = 0; y < input.Height; y++)
                {
                    Color p = input.GetPixel(x, y);
                    // Only the top is clamped. Under "plus" with v 40, red 10 becomes 50; under
                    // "copy" with v 0, green takes the red value, so (50, 10, 0) becomes (50, 50,
                    // 0).
                    int r = Math.Min(255, p.R + v);
                    input.SetPixel(x, y, name == "plus" ? Color.FromArgb(r, p.G, p.B) : Color.FromArgb(p.R, r, p.B));
                }
            }
            // The input is edited in place and returned, so the caller's bitmap is the result.
            return input;
        }

        public string GetFilterName()
        {
            return name;
        }
    }

    /// <summary>
    /// Holds the worker when its value is a Gate, until the test opens it.
    /// </summary>
    public class Gate : IGraphicalFilter
    {
        public ManualResetEvent Entered = new ManualResetEvent(false);
        public ManualResetEvent Open = new ManualResetEvent(false);

        public Bitmap DoFilter(Bitmap input, object value)
        {
            // Only a Gate value blocks; any other value passes the bitmap through untouched.
            Gate g = value as Gate;
            if (g != null)
            {
                // Entered tells the test the worker is inside the filter; the worker then waits up
                // to 10 seconds for Open.
                g.Entered.Set();
                g.Open.WaitOne(10000);
            }
            return input;
        }

        public string GetFilterName()
        {
            return "gate";
        }
    }

    /// <summary>
    /// Loads a solid bitmap from the component's "width", "height" and "color" parameters.
    /// </summary>
    public class ColorLoader : IPhotoComponentLoader
    {
        public void LoadBitmapIntoComponent(PhotoComponent component)
        {
            // The casts need boxed ints; "color" holds an ARGB value such as Color.ToArgb gives.
            component.RawBitmap = Harness.Solid((int)component.Parameters["width"], (int)component.Parameters["height"],
                Color.FromArgb((int)component.Parameters["color"]));
        }

        public string Name
        {
            // The name a component stores in its Loader to pick this loader.
            get { return "ColorLoader"; }
        }
    }
}
