using System.Drawing;

namespace JRadarBrowser
{
    /// <summary>
    /// Interfejs przeznaczony do implementacji klasy filtra graficznego. Rejestracja filtra przebiega za pomocą
    /// <see cref="FilterProvider"/>.
    /// </summary>
    public interface IGraphicalFilter
    {
        /// <summary>
        /// May return a new bitmap or the input; FilterProvider always continues with the returned
        /// one.
        /// </summary>
        Bitmap DoFilter(Bitmap input, object value);
        /// <summary>
        /// Key looked up in the job's parameter dictionary; it must match the keys callers use.
        /// </summary>
        string GetFilterName();
    }
}
