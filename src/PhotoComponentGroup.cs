using System.Collections.Generic;
using System.Drawing;

namespace JRadarBrowser
{
    /// <summary>
    /// Grupa komponentów. Jeden komponent można wybrać jako "wybrany", resztę schować. Źródło wszystkich zdarzeń jest fałszowane w taki sposób jakby to grupa generowała, nie komponent
    /// </summary>
    public class PhotoComponentGroup
    {
        private string name;
        private Dictionary<string, PhotoComponent> members = new Dictionary<string, PhotoComponent>();
        /// <summary>
        /// "" means nothing is selected; GetParameters and GetSelectedComponent check for this
        /// value.
        /// </summary>
        private string selectedMember = "";

        /// <summary>
        /// Konstruktor grupy
        /// </summary>
        /// <param name="name">Nazwa grupy</param>
        public PhotoComponentGroup(string name)
        {
            this.name = name;
        }
        /// <summary>
        /// Nazwa grupy
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Callback manipulatorów przerabiających zdjęcia
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Szczegóły zdarzenia. Jeśli dotyczą innego komponentu niż wybrany, zdarzenie zostaje przechwycone i nie informuje delegatów</param>
        private void BitmapChangedCallback(object sender, BitmapChangedEventArgs args)
        {
            // Events from components that are not selected are dropped, so views see only the
            // selected bitmap.
            if (args.ComponentName != selectedMember) return;
            if (BitmapChanged != null)
            {
                BitmapChangedEventArgs gArgs = new BitmapChangedEventArgs();
                gArgs.NewBitmap = args.NewBitmap;
                // The group name replaces the component name, so listeners receive events as if
                // the group raised them.
                gArgs.ComponentName = this.name;
                BitmapChanged(this, gArgs);
            }
        }

        public event ComponentSelectedEventHandler ComponentSelected;
        public event ComponentSelectedEventHandler ComponentDeselected;
        public event BitmapChangedEventHandler BitmapChanged;
        /// <summary>
        /// Callback od manipulatorów parametrów
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Szczegóły zdarzenia. Jeśli dotyczą innego komponentu niż wybrany, zdarzenie zostaje przechwycone i nie informuje delegatów</param>
        private void ParametersResetCallback(object sender, ParametersResetEventArgs args)
        {
            // This handler follows the same filtering as BitmapChangedCallback; nothing
            // subscribes it to anything.
            if (args.ComponentName != selectedMember) return;
            if (ParametersReset != null)
            {
                ParametersResetEventArgs gArgs = new ParametersResetEventArgs();
                gArgs.Parameters = args.Parameters;
                gArgs.ComponentName = this.name;
                ParametersReset(this, gArgs);
            }
        }
        public event ParametersResetEventHandler ParametersReset;
        /// <summary>
        /// Zaladowanie nowego komponentu
        /// </summary>
        /// <param name="component">Komponent</param>
        public void AddMember(PhotoComponent component)
        {
            // Adding a name that already exists unloads the old component's bitmaps before
            // replacing it.
            if (members.ContainsKey(component.Name))
            {
                members[component.Name].UnloadBitmap();
                members.Remove(component.Name);
            }
            members.Add(component.Name, component);
            // A member added while nothing is selected (the first one, or one added after the
            // selected member was removed) becomes selected; a later add does not change an
            // existing selection.
            if (members.Count == 1 || selectedMember == "")
            {
                selectedMember = component.Name;
            }
            // The group listens to every member, but only the selected member's events are passed
            // on.
            component.BitmapChanged += new BitmapChangedEventHandler(BitmapChangedCallback);
        }
        /// <summary>
        /// Usuwa komponent z listy
        /// </summary>
        /// <param name="component">Nazwa komponentu</param>
        public void RemoveMember(string component)
        {
            if (!members.ContainsKey(component)) return;
            // Listeners are told about the deselect before the selection is cleared, while the
            // name is still valid.
            if (selectedMember == component)
            {
                ComponentSelectedEventArgs args = new ComponentSelectedEventArgs();
                args.ComponentName = component;
                args.GroupName = name;
                if (ComponentDeselected != null)
                    ComponentDeselected(this, args);
                selectedMember = "";
            }
            // The member is removed but its bitmap is not unloaded here; the caller does that.
            members.Remove(component);
        }
        /// <summary>
        /// Nakłada filtr na bitmapę
        /// </summary>
        /// <param name="name">Nazwa filtra</param>
        /// <param name="value">Parametr</param>
        /// <param name="redraw">Wartość true określa czy filtr powinien być zaaplikowany na bieżąco</param>
        public void SetParameter(string name, object value, bool redraw)
        {
            if (members.Count == 0) return;
            // If selectedMember is "" while members exist, this lookup throws
            // KeyNotFoundException.
            members[selectedMember].SetParameter(name, value, redraw);
        }

        /// <summary>
        /// Zwraca parametry filtrów wybranego komponentu
        /// </summary>
        /// <returns>Parametry wybranego filtra</returns>
        public Dictionary<string, object> GetParameters()
        {
            if (selectedMember == "") return new Dictionary<string, object>();
            // Returns the live dictionary, so changes made by the caller alter the component's
            // parameters.
            return members[selectedMember].Parameters;
        }
        /// <summary>
        /// Zwraca referencję do wybranego komponentu
        /// </summary>
        /// <returns>Zdjęcie</returns>
        public PhotoComponent GetSelectedComponent()
        {
            if (selectedMember == "") return null;
            return members[selectedMember];
        }
        /// <summary>
        /// Zwraca referencję do wskazanego komponentu
        /// </summary>
        /// <param name="component">Nazwa komponentu</param>
        /// <returns>Zdjęcie/null jeśli komponentu nie ma w grupie</returns>
        public PhotoComponent GetComponent(string component)
        {
            if (!members.ContainsKey(component)) return null;
            return members[component];
        }
        /// <summary>
        /// Zwraca ilość komponentów w grupie
        /// </summary>
        /// <returns>Ilość komponentów</returns>
        public int GetMemberCount()
        {
            return members.Count;
        }
        /// <summary>
        /// Najważniejsza właściwość, ustawiająca aktualnie wybrany komponent.
        /// </summary>
        public string SelectedMember
        {
            get
            {
                return selectedMember;
            }
            set
            {
                // Deselect fires only when there is a previous selection that differs from the new
                // value.
                if (selectedMember != "" && selectedMember != value && ComponentDeselected != null)
                {
                    ComponentSelectedEventArgs args = new ComponentSelectedEventArgs();
                    args.ComponentName = selectedMember;
                    args.GroupName = name;
                    ComponentDeselected(this, args);
                }
                // Selecting an unknown name creates an empty non-primal member. Its constructor
                // throws if that name already exists anywhere in the program.
                selectedMember = value;
                if (!members.ContainsKey(value))
                {
                    AddMember(new PhotoComponent(value, false));
                }
                // Selected fires even when the same member is selected again.
                if (ComponentSelected != null)
                {
                    ComponentSelectedEventArgs args = new ComponentSelectedEventArgs();
                    args.ComponentName = selectedMember;
                    args.GroupName = name;
                    ComponentSelected(this, args);
                }
            }
        }
        /// <summary>
        /// Wszystkie komponenty w grupie
        /// </summary>
        public Dictionary<string, PhotoComponent> Members
        {
            get
            {
                return members;
            }
        }
    }

    /// <summary>
    /// Szczegóły zdarzenia zresetowania parametrów komponentu
    /// </summary>
    public partial class ParametersResetEventArgs
    {
        public string ComponentName;
        public Dictionary<string, object> Parameters;
    }

    /// <summary>
    /// Szczegóły zdarzenia zmiany bitmapy komponentu
    /// </summary>
    public partial class BitmapChangedEventArgs
    {
        public string ComponentName;
        public Bitmap NewBitmap;
    }
}
