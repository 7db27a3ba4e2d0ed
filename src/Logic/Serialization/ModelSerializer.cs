using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows;
using System.Xml.Serialization;
using System.Linq;
using System.Windows.Forms;
using JRadarBrowser.Logic.Serialization;

namespace JRadarBrowser.Logic.Serialization
{
    /// <summary>
    /// Statyczna klasa umożliwiająca zapis modelu do pliku XML lub tekstu, jego odczyt z pliku
    /// oraz odtworzenie grup komponentów na podstawie zserializowanej reprezentacji.
    /// </summary>
    public static class ModelSerializer
    {
        /// <summary>
        /// Serializuje zadaną klasę do pliku wyjściowego.
        /// </summary>
        /// <param name="model">Instancja klasy, którą chcemy zserializować. Zwykle <see cref="SerializablePhotoComponentsModel"/>.</param>
        /// <param name="filename">Plik wyjściowy</param>
        public static void Serialize(GlobalModel model, string filename)
        {
            XmlSerializer ser = new XmlSerializer(typeof(GlobalModel));
            StreamWriter file = null;

            try
            {
                // Overwrites an existing file and writes UTF-8.
                file = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
                ser.Serialize(file, model);
            }
            catch (Exception e)
            {
                // The failure is logged with its details and passed on, so the caller knows the
                // save failed.
                ExceptionLogger.Log(e);
                throw;
            }
            finally
            {
                if(file != null)
                    file.Close();
            }
        }

        public static string SerializeToString(GlobalModel model)
        {
            XmlSerializer ser = new XmlSerializer(typeof(GlobalModel));
            MemoryStream memStr = null;
            StreamWriter strWrt = null;
            byte[] bytes = null;
            char[] chars = null;

            string ret = "";

            try
            {
                memStr = new MemoryStream();
                // The writer must be flushed before ToArray; bytes still held in its buffer are
                // not in the stream yet. No byte order mark, as the text is not a file.
                strWrt = new StreamWriter(memStr, new UTF8Encoding(false));

                ser.Serialize(strWrt, model);
                bytes = memStr.ToArray();

                chars = Encoding.UTF8.GetChars(bytes);

                ret = new String(chars);
            }
            catch (IOException)
            {
                // Only IOException is caught; other serialization errors reach the caller.
                MessageBox.Show("Nieudany zapis pliku z danymi.");
                ExceptionLogger.Log(new Exception("Nieudany zapis pliku z danymi."));
            }
            finally
            {
                if(strWrt != null)
                    strWrt.Close();
                if(memStr != null)
                    memStr.Close();
            }

            return ret;
        }

        /// <summary>
        /// Deserializuje plik wejściowy do klasy.
        /// </summary>
        /// <param name="filename">Plik wejściowy do deserializacji</param>
        /// <returns>Instancja zdeserializowanej klasy (<see cref="SerializablePhotoComponentsModel"/>)</returns>
        public static GlobalModel Deserialize(string filename)
        {
            StreamReader reader = new StreamReader(filename);
            XmlSerializer deser = new XmlSerializer(typeof(GlobalModel));

            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are ignored and no external resources are resolved while reading.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlReader xmlReader = XmlReader.Create(reader, settings);

            // Malformed XML throws InvalidOperationException to the caller; the readers are
            // closed either way.
            GlobalModel model;
            try
            {
                model = (GlobalModel)deser.Deserialize(xmlReader);
            }
            finally
            {
                xmlReader.Close();
                reader.Close();
            }

            return model;
        }

        /// <summary>
        /// Builds groups from saved components and groups, matching members by component name.
        /// </summary>
        public static System.Collections.Generic.ICollection<PhotoComponentGroup> RecreateGroups(SerializablePhotoComponentsModel model)
        {
            Dictionary<string, PhotoComponent> components = new Dictionary<string, PhotoComponent>();
            List<PhotoComponentGroup> groups = new List<PhotoComponentGroup>();

            foreach (var component in model.Components)
            {
                PhotoComponent temp = component.RecreateComponent();

                if(temp != null)
                    components.Add(component.Name, temp);
            }

            foreach (var group in model.Groups)
            {
                PhotoComponentGroup tempGr = new PhotoComponentGroup(group.Name);

                foreach (var memberName in group.Members)
                {
                    // Members whose component is missing or had no name are skipped without error.
                    if(components.ContainsKey(memberName))
                        tempGr.AddMember(components[memberName]);
                }

                // Restored as saved, even if that member was skipped above.
                tempGr.SelectedMember = group.SelectedMember;

                groups.Add(tempGr);
            }

            return groups;
        }
    }
}
