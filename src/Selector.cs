using System;

namespace JRadarBrowser
{
    /// <summary>
    /// Klasa wiadomości udostępnianych przez mechanizm komponentów wizualnych, gdy wybrany został jeden z komponentów.
    /// </summary>
    public class ComponentSelectedEventArgs
    {
        public string ComponentName;
        public string GroupName;
    }

    /// <summary>
    /// Sygnatura handlera eventu wybrania komponentu przez <see cref="IPhotoComponentSelector"/>
    /// </summary>
    /// <param name="args"></param>
    public delegate void ComponentSelectedEventHandler(Object sender, ComponentSelectedEventArgs args);

    /// <summary>
    /// Interfejs klas umożliwiających kontrolowanie, który komponent jest używany do przetwarzania. 
    /// </summary>
    public interface IPhotoComponentSelector
    {
        /// <summary>
        /// Together with SelectorGroupName this names which component of which group the selector
        /// controls.
        /// </summary>
        string SelectorComponentName { set; get; }
        string SelectorGroupName { set; get; }
        event ComponentSelectedEventHandler ComponentSelected;
        bool SelectorSelected { set; get; }
        /// <summary>
        /// Link and Unlink attach and detach the selector from the component mechanism.
        /// </summary>
        void Link();
        void Unlink();
    }
}
