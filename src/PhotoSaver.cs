using System.Xml.Serialization;

namespace JRadarBrowser
{
    /// <summary>
    /// Klasa odpowiedzialna za zapis zdjęcia do pliku z rozszerzeniem .jrb
    /// </summary>
    public class PhotoSaver
    {
        /// <summary>
        /// Funkcja zapisuje zdjęcie do pliku
        /// </summary>
        /// <param name="filename"> Nazwa pliku do którgo ma być zapisane zdjęcie</param>
        /// <param name="data"> Dane photo, szczegóły patrz RadarPhotoData</param>
        public void PhotoSave(string filename, Logic.Serialization.RadarPhotoData data)
        {
            // Group data comes from the singleton controller, so whatever groups are loaded at
            // call time are saved with the photo data.
            Logic.Serialization.ModelSerializer.Serialize(new Logic.Serialization.GlobalModel() {
                Data = data,
				ComponentModel = new Logic.Serialization.SerializablePhotoComponentsModel(PhotoComponentControler.GetControler().ComponentGroups.Values)
            }, filename);
        }
        /// <summary>
        /// Funkcja zapisuje zdjęcie jako string
        /// </summary>
        /// <param name="data"> Szczególy istotne dla photo </param>
        /// <returns> xmlString </returns>
        public static string PhotoSaveToString(Logic.Serialization.RadarPhotoData data)
        {
            // Builds the same model as PhotoSave, but returns the serialized text instead of
            // writing a file.
            string xmlString = Logic.Serialization.ModelSerializer.SerializeToString(new Logic.Serialization.GlobalModel()
            {
                Data = data,
                ComponentModel = new Logic.Serialization.SerializablePhotoComponentsModel(PhotoComponentControler.GetControler().ComponentGroups.Values)
            });
            // The caller gets the whole photo and its groups as a single string.
            return xmlString;
        }
    }
}
