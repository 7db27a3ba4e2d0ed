using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing;

namespace JRadarBrowser
{
    /// <summary>
    /// Statyczny dostawca filtrów. Udostępnia mechanizmy nakładania filtrów graficznych na obraz. Zarządza wielowątkowym.
    /// przetwarzaniem żądań filtrowania tak, aby w danym momencie nie był przetwarzany tylko jeden filtr, a jedno zlecenie.
    /// Komunikaty o nałożeniu filtrów są wysyłane poprzez <see cref="FiltersAppliedEventHandler"/>.
    /// </summary>
    public static class FilterProvider
    {
        /// <summary>
        /// Filters run in registration order, each taking the previous filter's output; a filter
        /// registered while the worker is running joins the chain from the next job.
        /// </summary>
        private static List<IGraphicalFilter> filters = new List<IGraphicalFilter>();
        private static BackgroundWorker worker = new BackgroundWorker();

        /// <summary>
        /// Keyed by caller name: one registered source bitmap per caller, replaced on
        /// re-registration.
        /// </summary>
        private static Dictionary<string, FilterBitmap> bitmaps = new Dictionary<string, FilterBitmap>();
        /// <summary>
        /// Keyed by caller, so at most one pending job per caller; a newer request overwrites the
        /// older one instead of queuing behind it.
        /// </summary>
        private static Dictionary<string, FilterJob> queue = new Dictionary<string, FilterJob>();
        /// <summary>
        /// Replaced or unregistered source bitmaps wait here instead of being disposed at once,
        /// because the worker may still be cloning them; execute() disposes them later.
        /// </summary>
        private static List<Bitmap> deathRow = new List<Bitmap>();
        /// <summary>
        /// Set false before RunWorkerAsync and true only in RunWorkerCompleted, so RunWorkerAsync
        /// is not called while the worker is busy.
        /// </summary>
        private static bool workerIdle = true;

        /// <summary>
        /// Guards filters, bitmaps, queue and deathRow between the UI thread and the worker thread.
        /// </summary>
        private static Mutex queueMutex = new Mutex();
        private static Mutex executeMutex = new Mutex();

        private static bool doNotReportProgress = false;

        private static Random stampGenerator = new Random();

        /// <summary>
        /// Właściwość określająca, czy wstrzymane jest wysyłanie informacji o rozpoczęciu i zakończeniu filtrowania w tle
        /// (<see cref="BackgroundFilteringStarted"/> oraz <see cref="BackgroundFilteringFinished"/>).
        /// </summary>
        public static bool DoNotReportProgress
        {
            get { return FilterProvider.doNotReportProgress; }
            set { FilterProvider.doNotReportProgress = value; }
        }

        static FilterProvider()
        {
            // Results are handed back through ReportProgress, so this must stay true or
            // ReportProgress throws.
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Rejestruje filtr jako używalny do filtrowania przy użyciu tego mechanizmu. 
        /// </summary>
        /// <param name="filter">Instancja klasy implementującej <see cref="IGraphicalFilter"/></param>
        public static void RegisterFilter(IGraphicalFilter filter)
        {
            queueMutex.WaitOne();
            filters.Add(filter);
            queueMutex.ReleaseMutex();
        }

        /// <summary>
        /// Struktura reprezentująca wynik filtrowania (obrazek i nazwa komponentu).
        /// </summary>
        public struct FilterResult
        {
            public Bitmap bitmap;
            public string caller;

            //Unikatowy numer zadania, tworzony przy rejestrowaniu bitmapy. Zapobiega próbom nałożenia filtra na obraz, który
            //przestał być potrzebny, a programista zapomniał o odrejestrowaniu go.
            public int stamp;
        }

        /// <summary>
        /// Sygnatura handlera eventu informującego o zakończeniu nakładania filtrów.
        /// </summary>
        /// <param name="args"></param>
        public delegate void FiltersAppliedEventHandler(object sender, FilterResult args);

        /// <summary>
        /// Event wywoływany, gdy nałożony zostanie filtr.
        /// </summary>
        public static event FiltersAppliedEventHandler FiltersApplied;

        /// <summary>
        /// Event wywoływany po rozpoczęciu filtrowania w tle.
        /// </summary>
        public static event EventHandler BackgroundFilteringStarted;

        /// <summary>
        /// Event wywoływany po zakończeniu filtrowania w tle.
        /// </summary>
        public static event EventHandler BackgroundFilteringFinished;

        /// <summary>
        /// Runs on the thread that started the worker, so FiltersApplied handlers can touch
        /// controls directly.
        /// </summary>
        private static void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            FilterResult res = (FilterResult)e.UserState;
            
            queueMutex.WaitOne();
            // Drops results whose caller was unregistered or re-registered (new stamp) while
            // filtering ran, and disposes them because nobody else will.
            if (!bitmaps.ContainsKey(res.caller) || bitmaps[res.caller].stamp != res.stamp)
            {
                res.bitmap.Dispose();

                queueMutex.ReleaseMutex();
                return; //These are not the droids we are looking for
            }

            queueMutex.ReleaseMutex();

            // From here the handler owns the result bitmap; it is not disposed here.
            if(FiltersApplied != null)
                FiltersApplied(null, res);
        }

        private static void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A filter that threw ended the run before the rest of the queue.
            if (e.Error != null)
                Logic.ExceptionLogger.Log(e.Error);

            // Jobs queued after the worker last saw an empty queue, or left by an error, start a
            // new run.
            if (queue.Count != 0)
            {
                worker.RunWorkerAsync();
                return;
            }

            workerIdle = true;

            if (BackgroundFilteringFinished != null && !doNotReportProgress)
                BackgroundFilteringFinished(null, new EventArgs());
        }

        private static void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Count is read without the mutex; the loop ends only when the queue is seen empty,
            // and a job added just after that is started again by RunWorkerCompleted.
            while (queue.Count != 0)
            {
                FilterJob job = new FilterJob();
                FilterResult result = new FilterResult();

                queueMutex.WaitOne();

                // Takes whichever job the dictionary yields first; callers get no ordering
                // guarantee.
                Dictionary<string, FilterJob>.ValueCollection.Enumerator enumerator = queue.Values.GetEnumerator();
                // The queue may have been emptied since Count was read.
                if (!enumerator.MoveNext())
                {
                    queueMutex.ReleaseMutex();
                    break;
                }

                job = enumerator.Current;

                // Removing while holding the mutex means a later request for the same caller
                // becomes a new job instead of being lost.
                queue.Remove(job.caller); //Everything's been checked and it's safe to take the job
                Bitmap bmp = bitmaps[job.caller].rawBitmap;
                result.stamp = bitmaps[job.caller].stamp;
                result.caller = job.caller;
                IGraphicalFilter[] chain = filters.ToArray();

                queueMutex.ReleaseMutex();

                // Filters work on a copy, so the registered raw bitmap stays unfiltered for the
                // next job; the clone happens after the mutex is released, which is why replaced
                // bitmaps go to deathRow rather than being disposed.
                bmp = (Bitmap)bmp.Clone(); //Making a fresh copy of clean Bitmap

                foreach(IGraphicalFilter filter in chain)
                {
                    // A filter with no entry in the parameters gets 0f as its value, so every
                    // registered filter runs on every job.
                    object value = job.parameters.ContainsKey(filter.GetFilterName()) ? job.parameters[filter.GetFilterName()] : 0f;

                    bmp = filter.DoFilter(bmp, value);
                }

                result.bitmap = bmp;

                worker.ReportProgress(100, result);

                // Disposes bitmaps retired while this job ran, now that this job no longer uses
                // its source.
                execute();
            }
        }

        /// <summary>
        /// Struktura reprezentująca zlecenie filtrowania.
        /// </summary>
        private struct FilterJob
        {
            public Dictionary<string, object> parameters;
            public string caller;
        }

        /// <summary>
        /// Zleca nałożenie filtra na obrazek, zarejestrowany wcześniej przez dany komponent.
        /// </summary>
        /// <param name="parameters">Słownik nazw filtrów oraz wartości, jakie powinien przyjąć dany parametr przed nałożeniem filtra</param>
        /// <param name="caller">Nazwa sygnująca dany komponent. Musi byc taka sama, jak użyta przy rejestracji komponentu.</param>
        public static void ApplyFiltersAsync(Dictionary<string, object> parameters, string caller)
        {
            // Checked without the mutex; the caller must have called RegisterBitmap first or an
            // exception is thrown.
            if (!bitmaps.ContainsKey(caller))
                throw new Exception("Komponent zlecający nałożenie filtra nie zarejestrował wcześniej bitmapy!");

            FilterJob job = new FilterJob();
            job.parameters = parameters;
            job.caller = caller;

            queueMutex.WaitOne();

            // Replaces a still-pending job of this caller so only its latest parameters are
            // filtered.
            if (queue.ContainsKey(caller))
                queue.Remove(caller);

            queue.Add(caller, job);

            queueMutex.ReleaseMutex();


            if (workerIdle)
            {
                workerIdle = false;

                if(BackgroundFilteringStarted != null && !doNotReportProgress)
                    BackgroundFilteringStarted(null, new EventArgs());

                worker.RunWorkerAsync();
            }
        }

        private struct FilterBitmap
        {
            public Bitmap rawBitmap;
            public string caller;
            public int stamp;
        }

        /// <summary>
        /// Rejestruje bitmapę danego komponentu. Należy wykonać to przed zleceniem nałożenia filtra.
        /// </summary>
        /// <param name="caller">Nazwa identyfikatora komponentu. Będzie go sygnował w <see cref="FiltersAppliedEventHandler"/>. Musi być unikatowa.</param>
        /// <param name="bmp">Bitmapa do zarejestrowania. Zostanie sklonowana wewnątrz metody.</param>
        public static void RegisterBitmap(string caller, Bitmap bmp)
        {
            FilterBitmap filterBitmap = new FilterBitmap();
            filterBitmap.caller = caller;
            // Random stamp lets worker_ProgressChanged tell results of an earlier registration
            // under the same name from current ones; one generator, so quick registrations differ.
            filterBitmap.stamp = stampGenerator.Next(int.MaxValue);
            // The provider keeps its own clone, so the caller may dispose or change the bitmap it
            // passed in.
            filterBitmap.rawBitmap = (Bitmap)bmp.Clone();

            queueMutex.WaitOne();

            if (bitmaps.ContainsKey(caller))
            {
                // The old bitmap may still be in use by the worker, so it is retired rather than
                // disposed; its pending job is dropped because it targets the old image.
                deathRow.Add(bitmaps[caller].rawBitmap);

                if (queue.ContainsKey(caller))
                    queue.Remove(caller);
            }

            bitmaps[caller] = filterBitmap;

            queueMutex.ReleaseMutex();

            // Only disposes retired bitmaps while no job can be using them; otherwise the worker
            // does it after its current job.
            if (workerIdle)
                execute();
        }

        /// <summary>
        /// Odrejestrowuje daną bitmapę.
        /// </summary>
        /// <param name="caller">Nazwa identyfikatora komponentu, który należy odrejestrować.</param>
        public static void UnregisterBitmap(string caller)
        {
            // Unknown names are ignored, so unregistering twice is harmless.
            if (!bitmaps.ContainsKey(caller))
                return;

            queueMutex.WaitOne();

            deathRow.Add(bitmaps[caller].rawBitmap);

            if (queue.ContainsKey(caller))
                queue.Remove(caller);

            bitmaps.Remove(caller);

            queueMutex.ReleaseMutex();

            if(workerIdle)
                execute();
        }

        private static void execute()
        {
            // Serialises disposal between the UI thread and the worker so no bitmap is disposed
            // twice, and holds queueMutex so no bitmap is retired while the list is emptied.
            executeMutex.WaitOne();
            queueMutex.WaitOne();
            for (int i = 0; i < deathRow.Count; i++)
                deathRow[i].Dispose();

            deathRow.Clear();
            queueMutex.ReleaseMutex();
            executeMutex.ReleaseMutex();
        }
    }
    
    

    
}
