namespace JRadarBrowser
{
    /// <summary>
    /// Interfejs loaderów komponentów. Udostępnia przynajmniej metodę ładowania bitmapy do komponentu. 
    /// </summary>
    public interface IPhotoComponentLoader
    {
        /// <summary>
        /// Fills the component's RawBitmap from its Parameters; the loader is chosen by matching
        /// Name with the component's Loader string.
        /// </summary>
        void LoadBitmapIntoComponent(PhotoComponent component);
        string Name { get; }
    }
}
