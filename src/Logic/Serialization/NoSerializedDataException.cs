using System;

namespace JRadarBrowser.Logic.Serialization
{
    /// <summary>
    /// Wyjątek reprezentujący żądanie dek- lub serializacji komponentów na wartości, których one nie zawierają.
    /// </summary>
    public class NoSerializedDataException : Exception
    {
        /// <summary>
        /// Tworzy nową instancję wyjątku.
        /// </summary>
        public NoSerializedDataException()
        {}
    }
}
