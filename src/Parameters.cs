using System;

namespace JRadarBrowser
{
    /// <summary>
    /// Klasa wiadomości przekazywanych za pomocą handlerów związanych z eventami zmiany wartości parametru.
    /// </summary>
    public partial class ParameterChangedEventArgs
    {
        /// <summary>
        /// Identifies which group's parameter changed and to what value.
        /// </summary>
        public string GroupName;
    }

    /// <summary>
    /// Klasa wiadomości dostarczanych przez handler eventu wyzerowania parametrów.
    /// </summary>
    public partial class ParametersResetEventArgs
    {
        /// <summary>
        /// Group whose parameters were reset to defaults.
        /// </summary>
        public string GroupName;
    }

    /// <summary>
    /// Sygantura eventu informującego o zmianie parametru.
    /// </summary>
    /// <param name="args"></param>
    public delegate void ParameterChangedEventHandler(Object sender, ParameterChangedEventArgs args);

    /// <summary>
    /// Sygnatura eventu wyzerowania mechanizmu parametrów.
    /// </summary>
    /// <param name="args"></param>
    public delegate void ParametersResetEventHandler(Object sender, ParametersResetEventArgs args);

    /// <summary>
    /// Interfejs klas umożliwiających zmianę wartości parametru grupy komponentów.
    /// </summary>
    public interface IPhotoComponentParameter
    {
        /// <summary>
        /// A parameter is tied to one group by name; ParameterName should match the filter name it
        /// drives.
        /// </summary>
        string ParameterName { set; get; }
        string ParameterComponentGroupName { set; get; }
        object ParameterValue { set; get; }
        object ParameterDefaultValue { get; }
        /// <summary>
        /// Sets the value back to ParameterDefaultValue.
        /// </summary>
        void ResetParameter();
        void Link();
        void Unlink();
        event ParameterChangedEventHandler ParameterChanged;
    }
}
