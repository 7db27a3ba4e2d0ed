namespace JRadarBrowser
{
    /// <summary>
    /// Klasa wiadomości używanych przez mechanizm fabryk komponentów.
    /// </summary>
    public class ComponentProvidedEventArgs
    {
        /// <summary>
        /// The new component and the group it should be added to.
        /// </summary>
        public PhotoComponent Component;
        public string GroupName;
    }

    /// <summary>
    /// Sygnatura eventu informującego o dostarczeniu nowego komponentu przez providera o
    /// interfejsie <see cref="IPhotoComponentFactory"/>
    /// </summary>
    public delegate void ComponentProvidedEventHandler(object sender, ComponentProvidedEventArgs args);

    /// <summary>
    /// Interfejs umożliwiający udostępnianie indywidualnego komponentu.
    /// </summary>
    public interface IPhotoComponentFactory
    {
        event ComponentProvidedEventHandler ComponentProvided;
    }
}
