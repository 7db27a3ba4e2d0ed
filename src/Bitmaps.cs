using System;

namespace JRadarBrowser
{
    /// <summary>
    /// Klasa wiadomości związanych z załadowaniem nowej bitmapy do komponentu.
    /// </summary>
    public partial class BitmapChangedEventArgs
    {
        /// <summary>
        /// Names where the new bitmap came from.
        /// </summary>
        public string Source;
    }

    /// <summary>
    /// Sygnatura handlera eventu zmiany bitmapy.
    /// </summary>
    /// <param name="args"></param>
    public delegate void BitmapChangedEventHandler(Object sender, BitmapChangedEventArgs args);


}
