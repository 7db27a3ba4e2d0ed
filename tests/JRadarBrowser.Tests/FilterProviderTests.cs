/*
 * Checks FilterProvider, which filters bitmaps registered by caller name on a background worker
 * and reports each result and the worker's completion through posted messages. Handlers for
 * FiltersApplied are attached only around each test's own work and detached afterwards, because
 * the provider's events are static and outlive the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Xunit;

namespace JRadarBrowser.Tests
{
    public class FilterProviderTests
    {
        [Fact]
        public void ApplyFiltersForCallerWithoutBitmapThrows()
        {
            Harness.Begin();

            Assert.Throws<Exception>(() => FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>(), "fp-none"));
        }

        [Fact]
        public void ResultForCallerUnregisteredWhileFilteredIsDropped()
        {
            Harness.Begin();
            List<string> callers = new List<string>();
            FilterProvider.FiltersAppliedEventHandler record = (s, r) => callers.Add(r.caller);
            Gate gate = new Gate();
            FilterProvider.RegisterBitmap("fp-drop", Harness.Solid(2, 2, Color.Black));
            FilterProvider.RegisterBitmap("fp-kept", Harness.Solid(2, 2, Color.Black));
            FilterProvider.FiltersApplied += record;

            // The "gate" filter holds the worker on fp-drop while fp-kept waits behind it; once
            // Entered shows the worker is inside, fp-drop is unregistered and then released.
            Harness.Filtered(() =>
            {
                FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>() { { "gate", gate } }, "fp-drop");
                FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>(), "fp-kept");
                gate.Entered.WaitOne(10000);
                FilterProvider.UnregisterBitmap("fp-drop");
                gate.Open.Set();
            });
            FilterProvider.FiltersApplied -= record;

            // Only fp-kept is reported; the finished result for the unregistered caller is
            // dropped.
            Assert.Equal(new[] { "fp-kept" }, callers);
        }

        [Fact]
        public void RequestMadeWhileWorkerEndsIsStillFiltered()
        {
            Harness.Begin();
            List<string> callers = new List<string>();
            FilterProvider.FiltersAppliedEventHandler record = (s, r) => callers.Add(r.caller);
            FilterProvider.RegisterBitmap("fp-first", Harness.Solid(2, 2, Color.Black));
            FilterProvider.RegisterBitmap("fp-late", Harness.Solid(2, 2, Color.Black));
            FilterProvider.FiltersApplied += record;
            int pending = Harness.Pending;

            Harness.Filtered(() =>
            {
                FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>(), "fp-first");
                // The worker has posted its result and its completion, and neither has run yet.
                SpinWait.SpinUntil(() => Harness.Pending == pending + 2, 10000);
                // Requested while the worker's last posts are still queued, fp-late must still be
                // filtered and reported after fp-first.
                FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>(), "fp-late");
            });
            FilterProvider.FiltersApplied -= record;

            Assert.Equal(new[] { "fp-first", "fp-late" }, callers);
        }

        [Fact]
        public void BackgroundFilteringEventsAreRaisedUnlessDoNotReportProgress()
        {
            Harness.Begin();
            FilterProvider.RegisterBitmap("fp-report", Harness.Solid(2, 2, Color.Black));
            int started = Harness.Started;

            Harness.Filtered(() => FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>(), "fp-report"));

            // Started rises by one for each run of the worker.
            Assert.Equal(started + 1, Harness.Started);

            int finished = Harness.Finished;
            int posts = Harness.PostsRun;
            // Waiting for both posts makes sure the unreported run has ended before finally resets
            // the flag.
            FilterProvider.DoNotReportProgress = true;
            try
            {
                FilterProvider.ApplyFiltersAsync(new Dictionary<string, object>(), "fp-report");
                // The worker posts the result, then its completion.
                Harness.WaitFor(() => Harness.PostsRun == posts + 2);
            }
            finally
            {
                FilterProvider.DoNotReportProgress = false;
            }

            // Neither Started nor Finished was raised for the unreported run.
            Assert.Equal(started + 1, Harness.Started);
            Assert.Equal(finished, Harness.Finished);
        }
    }
}
