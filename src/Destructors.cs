using System;

namespace JRadarBrowser
{
    /// <summary>
    /// Ogólny interfejs mechanizmu umożliwiającego usuwanie obiektów.
    /// </summary>
    public interface IPhotoComponentDestroyer
    {
        /// <summary>
        /// Names the component and group that a destroy request refers to.
        /// </summary>
        string DestructorComponentName { set; get; }
        string DestructorGroupName { set; get; }
        /// <summary>
        /// Raised to ask for removal; the destroyer does not remove anything itself.
        /// </summary>
        event ComponentDestroyRequestEventHandler ComponentDestroyRequest;
        void Link();
        void Unlink();
    }

    /// <summary>
    /// Klasa argumentów używanych przez mechanizm usuwania.
    /// </summary>
    public class ComponentDestroyRequestEventArgs
    {
        /// <summary>
        /// Component and group that should be removed.
        /// </summary>
        public string ComponentName;
        public string GroupName;
    }

    /// <summary>
    /// Sygnatura handlera eventu związanego z żadaniem usunięcia obiektu.
    /// </summary>
    /// <param name="args"></param>
    public delegate void ComponentDestroyRequestEventHandler(Object sender, ComponentDestroyRequestEventArgs args);

    
}
