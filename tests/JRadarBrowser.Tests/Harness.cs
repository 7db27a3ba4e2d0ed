using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using JRadarBrowser.Logic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JRadarBrowser.Tests
{
    /// <summary>
    /// Joins the library as its caller does, once per test run: the filters "plus", "copy" and
    /// "gate", the loaders RegionLoader and ColorLoader. The filter worker's results and completion
    /// are posted to a queue that WaitFor runs on the test's thread, in the order they were posted,
    /// as a form's message loop would.
    /// </summary>
    public static class Harness
    {
        private class QueueContext : SynchronizationContext
        {
            public BlockingCollection<KeyValuePair<SendOrPostCallback, object>> Posts = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Posts.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        private static QueueContext context = new QueueContext();
        public static ChannelFilter Plus = new ChannelFilter("plus");
        public static ChannelFilter Copy = new ChannelFilter("copy");
        public static int Started, Finished, PostsRun;

        /// <summary>
        /// Posts not run yet.
        /// </summary>
        public static int Pending
        {
            get { return context.Posts.Count; }
        }

        static Harness()
        {
            // Controls would otherwise install their own context over the queue.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            FilterProvider.RegisterFilter(Plus);
            FilterProvider.RegisterFilter(Copy);
            FilterProvider.RegisterFilter(new Gate());
            FilterProvider.BackgroundFilteringStarted += (s, e) => Started++;
            FilterProvider.BackgroundFilteringFinished += (s, e) => Finished++;
            PhotoComponentControler.GetControler().AddLoader(RegionLoader.GetLoader());
            PhotoComponentControler.GetControler().AddLoader(new ColorLoader());
        }

        /// <summary>
        /// Starts a test on this thread and returns the controller.
        /// </summary>
        public static PhotoComponentControler Begin()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            return PhotoComponentControler.GetControler();
        }

        /// <summary>
        /// Registers each manipulator with LoadManipulators.
        /// </summary>
        public static void Register(PhotoComponentControler ctrl, params object[] manipulators)
        {
            foreach (object o in manipulators)
            {
                PhotoComponentManipulatorLoader.LoadManipulators(ctrl, o);
            }
        }

        /// <summary>
        /// Runs the worker's posts until done holds; fails after 10 s.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            KeyValuePair<SendOrPostCallback, object> post;
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                if (context.Posts.TryTake(out post, 20))
                {
                    post.Key(post.Value);
                    PostsRun++;
                }
            }
        }

        /// <summary>
        /// Runs start, which sets filtering off, and waits until filtering has finished.
        /// </summary>
        public static void Filtered(Action start)
        {
            int before = Finished;
            start();
            WaitFor(() => Finished > before);
        }

        public static Bitmap Solid(int width, int height, Color color)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
            }
            return bmp;
        }

        /// <summary>
        /// A component with a solid 8x8 bitmap loaded and filtered.
        /// </summary>
        public static PhotoComponent Photo(string name, Color color)
        {
            PhotoComponent c = new PhotoComponent(name, false);
            Filtered(() => c.RawBitmap = Solid(8, 8, color));
            return c;
        }

        /// <summary>
        /// A component that RegionLoader cuts from rect of origin in group into 200x200.
        /// </summary>
        public static PhotoComponent Region(string name, string origin, string group, Rectangle rect)
        {
            PhotoComponent c = new PhotoComponent(name, false);
            c.Loader = "RegionLoader";
            c.SetParameter("origin", origin);
            c.SetParameter("originGroup", group);
            c.SetParameter("originalRectangle", rect);
            c.SetParameter("regionHeight", 200);
            c.SetParameter("regionWidth", 200);
            return c;
        }

        public static int Argb(Bitmap bmp, int x, int y)
        {
            return bmp.GetPixel(x, y).ToArgb();
        }
    }
}
