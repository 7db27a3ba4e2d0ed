using System.Collections.Generic;
using System.Xml.Serialization;

namespace JRadarBrowser.Logic.Serialization
{
    /// <summary>
    /// Klasa reprezentująca wartości generyczne takie jak nazwa komponentu, jego typ, loader oraz parametry potrzebne caemu dekserializatorowi.
    /// </summary>
    public class SerializableComponent
    {
        /// <summary>
        /// Struktura reprezentująca wartość jednego parametru.
        /// </summary>
        [XmlInclude(typeof(System.Drawing.Rectangle))]
        public struct Parameter
        {
            public string Name;
            /// <summary>
            /// Typed as object, so XmlSerializer can write only values whose types it knows;
            /// Rectangle is declared through XmlInclude above.
            /// </summary>
            public object Value;
        }

        public string Name;
        public bool PrimalComponent;
        public string Loader;
        public List<Parameter> Parameters = new List<Parameter>();

        /// <summary>
        /// Tworzy nową instancję reprezentacji.
        /// </summary>
        public SerializableComponent() { }

        /// <summary>
        /// Tworzy nową instancję reprezentacji.
        /// </summary>
        /// <param name="component"></param>
        public SerializableComponent(PhotoComponent component)
        {
            this.Name = component.Name;
            this.PrimalComponent = component.PrimalComponent;
            this.Loader = component.Loader;

            // Parameters are copied by reference; the list keeps the same value objects as the
            // component.
            foreach (KeyValuePair<string, object> pair in component.Parameters)
            {
                Parameter p = new Parameter();
                p.Name = pair.Key;
                p.Value = pair.Value;

                this.Parameters.Add(p);
            }
        }

        /// <summary>
        /// Na podstawie danych zawartych w reprezentacji tworzy instancję komponentu.
        /// </summary>
        /// <returns></returns>
        public PhotoComponent RecreateComponent()
        {
            // Components without a name are skipped; RecreateGroups then leaves them out of every
            // group.
            if (Name == null || Name == "")
                return null;

            PhotoComponent comp = new PhotoComponent(Name, PrimalComponent);
            comp.Loader = Loader;

            foreach (Parameter p in Parameters)
            {
                comp.SetParameter(p.Name, p.Value);
            }

            return comp;
        }
    }
}
