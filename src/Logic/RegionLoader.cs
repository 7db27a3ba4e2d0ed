using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace JRadarBrowser.Logic
{
    /// <summary>
    /// Loader implementujący komponent opisujący wycinek obrazka (regionalny).
    /// </summary>
    public class RegionLoader : IPhotoComponentLoader
    {
        /// <summary>
        /// The loader has no state, so one shared instance is used and the constructor is private.
        /// </summary>
        private static RegionLoader template = new RegionLoader();


        private RegionLoader()
        {}

        /// <summary>
        /// Udostępnia statyczną instancję ze względu na bezstanowość obiektu.
        /// </summary>
        /// <returns></returns>
        public static RegionLoader GetLoader()
        {
            return RegionLoader.template;
        }

        private Bitmap obtainRegion(Bitmap srcBitmap, Rectangle srcRect, int height, int width)
        {
            int regionHeight = height;
            int regionWidth = width;

            // Fits the source rectangle inside width x height keeping its aspect ratio: source
            // 400x100 into 200x200 gives 200x50; source 100x400 gives 50x200.
            if ((double)srcRect.Width / (double)srcRect.Height > (double)regionWidth / (double)regionHeight)
            {
                regionHeight = (int)((double)(regionWidth * srcRect.Height) / (double)srcRect.Width);
            }
            else
            {
                regionWidth = (int)((double)(regionHeight * srcRect.Width) / (double)srcRect.Height);
            }


            Rectangle regionRect = new Rectangle(0, 0, regionWidth, regionHeight);
            // Output is always 24-bit RGB with no alpha, whatever the source format.
            Bitmap region = new Bitmap(regionWidth, regionHeight, PixelFormat.Format24bppRgb);

            Graphics gr = Graphics.FromImage(region);

            gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Scales the srcRect part of the source into the whole output bitmap.
            gr.DrawImage(srcBitmap, regionRect, srcRect, GraphicsUnit.Pixel);

            gr.Dispose();

            return region;
        }

        /// <summary>
        /// Oczekiwane parametry serializiowanego komponentu.
        /// origin - String - Nazwa komponentu, z którego ma sie odbyć wycinanie. 
        /// originGroup - String - Nazwa grupy, z której posłuży komponent macierzysty.
        /// originalRectangle - Rectangle - Struktura określająca obszar macierzystego komponentu, którym ma być dokonane wycięcie.
        /// regionHeight - Int - Wysokość wyciętego komponentu.
        /// regionWidth - Int - Szerokość wyciętego komponentu;
        /// </summary>
        /// <param name="component"></param>
        public void LoadBitmapIntoComponent(PhotoComponent component)
        {
            try
            {
                // All five parameters must be present; otherwise the component's bitmap is left as
                // it was.
                if (component.Parameters.ContainsKey("origin")
                    && component.Parameters.ContainsKey("originalRectangle")
                    && component.Parameters.ContainsKey("originGroup")
                    && component.Parameters.ContainsKey("regionHeight")
                    && component.Parameters.ContainsKey("regionWidth"))
                {
                    // The origin component must be loaded already, since its RawBitmap is cut
                    // from.
                    PhotoComponentControler ctrl = PhotoComponentControler.GetControler();
                    PhotoComponent original = ctrl.GetComponentFromGroup((string)component.Parameters["originGroup"],
                        (string)component.Parameters["origin"]);

                    component.RawBitmap = obtainRegion(original.RawBitmap, (Rectangle)component.Parameters["originalRectangle"],
                        (int)component.Parameters["regionHeight"], (int)component.Parameters["regionWidth"]);
                }
            }
            catch (Exception e)
            {
                // A missing origin or a parameter of the wrong type leaves the bitmap as it was.
                ExceptionLogger.Log(e);
            }
        }

        /// <summary>
        /// Zwraca nazwę loadera.
        /// </summary>
        public string Name
        {
            get { return "RegionLoader"; }
        }

        /// <summary>
        /// Obsługa niestandardowego załadowania obrazka do komponentu.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="src"></param>
        public void LoadRawBitmapIntoComponent(PhotoComponent component, Bitmap src)
        {
            // The src bitmap is stored as given, without cutting or scaling.
            PhotoComponentControler ctrl = PhotoComponentControler.GetControler();
            PhotoComponent original = ctrl.GetComponentFromGroup((string)component.Parameters["originGroup"],
                (string)component.Parameters["origin"]);

            component.RawBitmap = src;
        }
    }
}
