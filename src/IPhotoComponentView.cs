using System.Drawing;

namespace JRadarBrowser
{
    /// <summary>
    /// Interfejs klas wyświetlających bitmapę wybranego komponentu danej grupy.
    /// </summary>
    public interface IPhotoComponentView
    {
        /// <summary>
        /// The view shows the selected component of the group with this name.
        /// </summary>
        string ViewComponentGroupName { set; get; }
        /// <summary>
        /// Receives the bitmap to show, such as a filtered result.
        /// </summary>
        void ViewLoadBitmap(Bitmap bmp);
        void Link();
        void Unlink();
    }
}
