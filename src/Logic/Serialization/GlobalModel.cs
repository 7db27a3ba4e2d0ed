/*
 * Plain structs that ModelSerializer writes to XML and reads back. GlobalModel pairs the radar
 * photo data with the component model, and RadarPhotoData nests one InternalData and one
 * PersonalData. XmlSerializer writes each public field as an element with the same name, so
 * renaming a field changes the file format, and older files no longer fill that field on load. All
 * of these are value types: the GlobalModel passed to Serialize is a copy, and changes to a nested
 * struct must be assigned back to the field that holds it.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace JRadarBrowser.Logic.Serialization
{
    /// <summary>
    /// Klasa reprezentująca dane, jakie mają być serializowane w aktualnym pliku wyjściowym. Aktualną reprezentacją dostepną
    /// w tej wersji repozytorium jest <see cref="SerializablePhotoComponentsModel"/>, jak również <see cref="RadarPhotoData"/>.
    /// </summary>
    public struct GlobalModel
    {
        /// <summary>
        /// When Deserialize reads a file that lacks some elements, the matching fields keep their
        /// defaults: null for strings and zero for numbers.
        /// </summary>
        public RadarPhotoData Data;
        /// <summary>
        /// ModelSerializer.RecreateGroups rebuilds the component groups from this part; a member
        /// name with no matching component is skipped.
        /// </summary>
        public SerializablePhotoComponentsModel ComponentModel;
    }

    public struct PersonalData
    {
        public string PlateNumber;
        public string CarModel;
        public string CarType;
        public string Names;
        public string LastName;
        public string FatherName;
        public string MotherName;
        public string MotherMaidenName;
        public string DateOfBirth;
        public string PlaceOfBirth;
        public string PESEL;
        public string Address;
        public string Country;
        public string State1;
        public string State2;
        public string State3;
        public string PostalCode;
        public string Town;
        public string Street;
        public string House;
        public string IdentityCard;
        public string LicenceNr;
        public string LicenceCat;
        public string LicenceFormNr;
        public string LicenceDate;
        public string LicenceFirstDate;
        public string LicenceIssuer;
        public string MkTyp;
        public string MkNumer;
        public string MkData;
        public string MkStawka;
        public string PodstawaPrawna;
        public string Komentarz;
        public string MkRodzaj;
        public string Status2;
        public string UjawnienieData;
        public string CarCountry;
    }

    public struct InternalData
    {
        public string Date;
        public string Time;
        /// <summary>
        /// The int fields must hold integer text in the XML, or Deserialize throws
        /// InvalidOperationException to its caller.
        /// </summary>
        public int Speed;
        public int SpeedLimit;
        public int SpeedLimitC;
        public string Location;
        public string Other1;
        public string Other2;
        public string Other3;
        public string Format;
        public int Width;
        public int Height;
        public string User;
        public string User2;
        public string CameraId;
        public string SessionId;
        public string Direction;
        public string LocationGPS;
        public string LocationCODE;
        public string RecognizedPlate;
        public string PhotoType;
        public int PhotoCount;
        public string Distance;
        public string Time1;
        public string Time2;
        public string DeviceType;
        public string FrameType;
        public string FrameNumber;
        public string ImageNumber;
        public string Lane;
        public string RecognizedCarModel;
        public string RecognizedCarType;
        public string FrameBPath;
        public string CameraUser;
        public string FilmPath;
        public string FilmPath2;
        public string RedTime;
        public string CarType;
        public string SpeedThresh;
        public string SpeedThreshC;
        public string Range;
        public string TempEXT;
        public string TempINT;
        public string Voltage;
        public string RadarID;
        public string Legal;
        public string Status;
        public string Metadata;
        public string SHA256;
        public string SIGNATURE;
    }

    public struct RadarPhotoData
    {
        public string Filename;
        public string Path;

        /// <summary>
        /// An unset rectangle is all zeros and is still written to the file.
        /// </summary>
        public System.Drawing.Rectangle PassangerRect;
        /// <summary>
        /// Each nested struct becomes a child element named after its field, with its own fields
        /// inside it.
        /// </summary>
        public InternalData Internal;
        public PersonalData Personal;
    }
}
