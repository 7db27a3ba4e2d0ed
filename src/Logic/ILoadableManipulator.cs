namespace JRadarBrowser.Logic
{
    /// <summary>
    /// Interfejs klasy umożliwiającej dodanie tagów za pomocą zewnętrznej klasy.
    /// W tym celu należy zaimplementować jeszcze <seealso cref="IPhotoComponentView"/>,
    /// <seealso cref="IPhotoComponentSelector"/>, <seealso cref="IPhotoComponentDestroyer"/>
    /// oraz <see cref="IPhotoComponentFactory"/>.
    /// </summary>
    public interface ILoadableManipulator
    {
        /// <summary>
        /// Returns objects that the caller checks against the component interfaces listed above.
        /// </summary>
        object[] RetrieveManipulators();
    }
}
