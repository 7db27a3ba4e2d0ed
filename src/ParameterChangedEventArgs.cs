namespace JRadarBrowser
{
    /// <summary>
    /// Szczegóły zdarzenia zmiany parametru grupy komponentów
    /// </summary>
    public partial class ParameterChangedEventArgs
    {
        /// <summary>
        /// Read by the controller as the filter name passed to SetParameter.
        /// </summary>
        public string ParameterName;
        /// <summary>
        /// Name of the group whose selected component receives the value.
        /// </summary>
        public string ComponentGroupName;
        public object NewValue;
    }
}
