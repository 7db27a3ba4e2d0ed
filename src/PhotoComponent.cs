using System;
using System.Collections.Generic;
using System.Drawing;

namespace JRadarBrowser
{
    /// <summary>
    /// Klasa reprezentująca zdjęcie (bitmapę) 
    /// </summary>
    [Serializable()]
    public class PhotoComponent
    {
        /// <summary>
        /// Konstruktor komponentu zdjęcia
        /// </summary>
        /// <param name="componentName">Nazwa komponentu(w każdej grupie musi być unikalna)</param>
        /// <param name="primal">Wartość true określa komponent jako oryginał. Wartość ta powinna być równa false jeśli bitmapa będzie transformowana</param>
        public PhotoComponent(string componentName, bool primal)
        {
            // Names are checked against a static list shared by all instances, so a name must be
            // unique across the whole program, not just within one group.
            if (componentList.Contains(componentName))
            {
                throw new Exception("Komponent o nazwie " + componentName + " już istnieje!");
            }
            else
            {
                // The list stores name before it is set from componentName, so the name recorded
                // here is null and not componentName.
                componentList.Add(name);
                name = componentName;
            }
            primalComponent = primal;
            // Each instance subscribes to the static event and is never unsubscribed; it filters
            // results by caller name.
            FilterProvider.FiltersApplied +=new FilterProvider.FiltersAppliedEventHandler(FilterProvider_FiltersApplied);
        }

        private void FilterProvider_FiltersApplied(object sender, FilterProvider.FilterResult args)
        {
            // Results are routed by name, so all components with the same name would accept each
            // other's results.
            if (args.caller == name)
            {
                // A result that arrives after the bitmap has been unloaded is ignored.
                if (rawBitmap != null)
                {
                    // The old bitmap is disposed only after listeners have been given the new one,
                    // so views never hold a disposed image while switching.
                    Bitmap oldBitmap = readyBitmap;
                    readyBitmap = args.bitmap;
                    if (BitmapChanged != null)
                    {
                        BitmapChangedEventArgs eventArgs = new BitmapChangedEventArgs();
                        eventArgs.ComponentName = name;
                        eventArgs.NewBitmap = args.bitmap;
                        BitmapChanged(this, eventArgs);
                    }
                    if (oldBitmap != null)
                        oldBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Rozpoczęcie przerabiania zdjęcia
        /// </summary>
        private void initPhotoRedraw()
        {
            // Redrawing before a bitmap is loaded throws an exception.
            if (!bitmapLoaded) throw new Exception("Proba nałożenia filtra przed załadowaniem zdjęcia!");
            // Filtering runs asynchronously; the result comes back through
            // FilterProvider_FiltersApplied.
            FilterProvider.ApplyFiltersAsync(parameters, name);
        }

        private Bitmap rawBitmap;
        private Bitmap readyBitmap;
        private string name;
        private Dictionary<string, object> parameters = new Dictionary<string, object>();
        private bool primalComponent;
        private string loader;
        private bool bitmapLoaded;
        /// <summary>
        /// Nazwa komponentu
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }
        /// <summary>
        /// Nazwa loadera dla tego komponentu
        /// </summary>
        public string Loader
        {
            get { return loader; }
            set { loader = value; }
        }
        /// <summary>
        /// Czy bitmapa została załadowana?
        /// </summary>
        public bool BitmapLoaded
        {
            get { return bitmapLoaded; }
        }
        /// <summary>
        /// Jest to oryginał komponentu?
        /// </summary>
        public bool PrimalComponent
        {
            get
            {
                return primalComponent;
            }
            set
            {
                primalComponent = value;
            }
        }
        /// <summary>
        /// Event wywoływany gdy bitmapa zostanie zmieniona
        /// </summary>
        public event BitmapChangedEventHandler BitmapChanged;

        /// <summary>
        /// Proxy wywołania SetParameter
        /// </summary>
        /// <param name="name">Nazwa filtra</param>
        /// <param name="value">Parametr filtra</param>
        public void SetParameter(string name, object value)
        {
            SetParameter(name, value, false);
        }
        /// <summary>
        /// Dodaje parametr do zdejęcia
        /// </summary>
        /// <param name="name">Nazwa parametru/filtra</param>
        /// <param name="value">Wartość parametru</param>
        /// <param name="redraw">Wartość true określa czy filtr powinien być zaaplikowany na bieżąco</param>
        public void SetParameter(string name, object value, bool redraw)
        {
            // The value is always stored, even with no bitmap, so it takes effect at the next
            // load.
            parameters[name] = value;
            if (redraw && bitmapLoaded)
            {
                initPhotoRedraw();
            }
        }
        /// <summary>
        /// Zwolnienie pamięci używanej przez komponent
        /// </summary>
        public void UnloadBitmap()
        {
            // Listeners get a null bitmap before disposal, so they can release their references
            // first.
            if (BitmapChanged != null)
            {
                BitmapChangedEventArgs args = new BitmapChangedEventArgs();
                args.ComponentName = name;
                args.NewBitmap = null;
                BitmapChanged(this, args);
            }
            // Both bitmaps are disposed only while loaded. This assumes readyBitmap is not null
            // whenever bitmapLoaded is true.
            if (bitmapLoaded)
            {
                rawBitmap.Dispose();
                readyBitmap.Dispose();
                bitmapLoaded = false;
            }
            rawBitmap = null;
            readyBitmap = null;
        }
        /// <summary>
        /// Zwraca przerobioną bitmapę (udostępnienie jej wiąże się z potrzebą upewnienia się że obiekt na zwróconej bitmapie nie jest używany)
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                return readyBitmap;
            }
        }
        /// <summary>
        /// Zwraca Bitmapę po załadowaniu 
        /// </summary>
        public Bitmap RawBitmap
        {
            get
            {
                return rawBitmap;
            }
            set
            {
                // Replacing a bitmap disposes the previous pair and unregisters the name from the
                // filter provider.
                if (bitmapLoaded)
                {
                    rawBitmap.Dispose();
                    readyBitmap.Dispose();
                    FilterProvider.UnregisterBitmap(name);
                }
                // Setting null marks the component unloaded and drops the disposed bitmaps.
                if (value == null)
                {
                    bitmapLoaded = false;
                    rawBitmap = null;
                    readyBitmap = null;
                    return;
                }
                bitmapLoaded = true;
                rawBitmap = value;
                // If cloning or registration fails, the error is swallowed and the redraw below
                // still runs.
                try
                {
                    readyBitmap = (Bitmap)(rawBitmap.Clone());
                    FilterProvider.RegisterBitmap(name, rawBitmap);
                    
                }
                catch (Exception) { }
                // Each new bitmap immediately gets the stored parameters applied asynchronously.
                initPhotoRedraw();
            }
        }
        /// <summary>
        /// Zwraca słownik aplikowanych na komponent filtrów 
        /// </summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return parameters;
            }
        }
        /// <summary>
        /// Names are never removed from this static list, so a name cannot be reused for the
        /// program's lifetime.
        /// </summary>
        private static List<string> componentList = new List<string>();
    }
}
