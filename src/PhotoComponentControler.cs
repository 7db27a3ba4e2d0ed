using System;
using System.Collections.Generic;
using System.Drawing;

namespace JRadarBrowser
{
    /// <summary>
    /// Singleton reprezentujący kontroler komponentów zdjęć.
    /// </summary>
    public class PhotoComponentControler
    {
        /// <summary>
        /// Created eagerly when the type loads; GetControler always returns this one instance.
        /// </summary>
        private static PhotoComponentControler template = new PhotoComponentControler();
        /// <summary>
        /// When true, most callbacks and link/unlink operations do nothing, so the controls are not
        /// updated.
        /// </summary>
        private bool cutoffManipulators = false;
        private Dictionary<string, List<IPhotoComponentView>> viewControls = new Dictionary<string,List<IPhotoComponentView>>();
        private Dictionary<string, List<IPhotoComponentParameter>> parameterControls = new Dictionary<string,List<IPhotoComponentParameter>>();
        private Dictionary<string, PhotoComponentGroup> componentGroups = new Dictionary<string, PhotoComponentGroup>();
        private Dictionary<string, Dictionary<string, List<IPhotoComponentSelector>>> componentSelectors = new Dictionary<string, Dictionary<string, List<IPhotoComponentSelector>>>();
        private List<IPhotoComponentFactory> componentFactories = new List<IPhotoComponentFactory>();
        private List<IPhotoComponentDestroyer> componentDestroyers = new List<IPhotoComponentDestroyer>();
        private Dictionary<string, IPhotoComponentLoader> componentLoaders = new Dictionary<string, IPhotoComponentLoader>();
        private bool noBitmapsLoaded = true;

        /// <summary>
        /// Konstruktor kontrolera
        /// </summary>
        private PhotoComponentControler()
        {

        }
        /// <summary>
        /// Pobierz kontroler. Jedyne prawidłowe wywołanie
        /// </summary>
        /// <returns>Zawsze ten sam</returns>
        public static PhotoComponentControler GetControler()
        {
            return template;
        }
        /// <summary>
        /// Zwraca wszystkie grupy komponentów
        /// </summary>
        public Dictionary<string, PhotoComponentGroup> ComponentGroups
        {
            get { return componentGroups; }
        }
        /// <summary>
        /// Wartość true określa czy odpiąć komponenty odpowidzialne za manipulowanie zdjęciami
        /// </summary>
        public bool CutoffManipulators
        {
            get
            {
                return cutoffManipulators;
            }
            set
            {
                cutoffManipulators = value;
            }
        }
        /// <summary>
        /// Dodaje grupę komponentów nazwana "name" do kontrolera
        /// </summary>
        /// <param name="name">Nazwa grupy</param>
        private void addGroup(string name)
        {
            PhotoComponentGroup g = new PhotoComponentGroup(name);
            addGroup(g);
        }
        /// <summary>
        /// Dodaje grupę do kontrollera
        /// </summary>
        /// <param name="g">Grupa komponentów</param>
        private void addGroup(PhotoComponentGroup g)
        {
            // Adding a group whose name already exists throws ArgumentException.
            componentGroups.Add(g.Name, g);
            g.BitmapChanged += new BitmapChangedEventHandler(BitmapChangedCallback);
            g.ComponentDeselected += new ComponentSelectedEventHandler(g_ComponentDeselectedCallback);
            g.ComponentSelected += new ComponentSelectedEventHandler(g_ComponentSelectedCallback);
        }
        /// <summary>
        /// Usuwa grupę komponentów
        /// </summary>
        /// <param name="name">Nazwa grupy</param>
        private void removeGroup(string name)
        {
            // The group is removed before its controls are unlinked, and unlinking uses only the
            // control dictionaries.
            componentGroups.Remove(name);
            unlinkGroupControls(name);
        }
        /// <summary>
        /// Podpięcie kontrolek do grupy. Wywoływane jest gdy pojedynczy komponent zostaje załadowany
        /// </summary>
        /// <param name="name">Nazwa grupy</param>
        private void linkGroupControls(string name)
        {
            // Links the views, selectors and parameter controls of one group to that group's
            // selected component; a group with nothing selected is left unlinked.
            if (cutoffManipulators || componentGroups[name].GetSelectedComponent() == null) return;
            if (viewControls.ContainsKey(name))
            {
                foreach (IPhotoComponentView v in viewControls[name])
                {
                    Bitmap b = componentGroups[name].GetSelectedComponent().Bitmap;
                    v.ViewLoadBitmap(b);
                    v.Link();
                }
            }
            if (componentSelectors.ContainsKey(name))
            {
                foreach (ICollection<IPhotoComponentSelector> l in componentSelectors[name].Values)
                {
                    foreach (IPhotoComponentSelector s in l)
                    {
                        // Selectors for components that are not in the group are neither linked
                        // nor changed.
                        if (componentGroups[name].Members.ContainsKey(s.SelectorComponentName))
                        {
                            if (componentGroups[name].SelectedMember == s.SelectorComponentName)
                            {
                                s.SelectorSelected = true;
                            }
                            else
                            {
                                s.SelectorSelected = false;
                            }
                            s.Link();
                        }
                    }
                }
            }
            if (parameterControls.ContainsKey(name))
            {
                // An exception from a parameter control is logged, and later controls in the list
                // are left unlinked.
                try
                {
                    foreach (IPhotoComponentParameter p in parameterControls[name])
                    {
                        PhotoComponent c = componentGroups[name].GetSelectedComponent();
                        if (c.Parameters.ContainsKey(p.ParameterName))
                        {
                            p.ParameterValue = c.Parameters[p.ParameterName];
                        }
                        else
                        {
                            // A control for a parameter the component does not have is reset
                            // rather than keeping a stale value.
                            p.ResetParameter();
                        }
                        p.Link();
                    }
                }
                catch (Exception e)
                {
                    Logic.ExceptionLogger.Log(e);
                }
            }
        }
        /// <summary>
        /// Odpięcie kontrolek od grupy
        /// </summary>
        /// <param name="name">Nazwa grupy</param>
        private void unlinkGroupControls(string name)
        {
            // The property is used here, while linkGroupControls reads the field; both give the
            // same value.
            if (CutoffManipulators) return;
            if (viewControls.ContainsKey(name))
            {
                foreach (IPhotoComponentView v in viewControls[name])
                {
                    v.Unlink();
                }
            }
            if (componentSelectors.ContainsKey(name))
            {
                foreach (ICollection<IPhotoComponentSelector> l in componentSelectors[name].Values)
                {
                    foreach (IPhotoComponentSelector s in l)
                    {
                        s.Unlink();
                    }
                }
            }
            if (parameterControls.ContainsKey(name))
            {
                foreach (IPhotoComponentParameter p in parameterControls[name])
                {
                    p.Unlink();
                }
            }
        }
        /// <summary>
        /// Dodaje komponent do grupy. Tworzy grupę jeśli nie istnieje
        /// </summary>
        /// <param name="c">Komponent</param>
        /// <param name="group">Nazwa grupy do której zostanie włączony komponent</param>
        private void addComponent(PhotoComponent c, string group)
        {
            // The component is added to the named group and also to a group named after itself, so
            // it can be picked by its own name.
            if (!componentGroups.ContainsKey(group))
            {
                addGroup(group);
            }
            componentGroups[group].AddMember(c);
            linkGroupControls(group);

            // When the group name equals the component name, it is added only once.
            if (c.Name != group)
            {
                if (!componentGroups.ContainsKey(c.Name))
                {
                    addGroup(c.Name);
                }
                componentGroups[c.Name].AddMember(c);
                linkGroupControls(c.Name);

            }
        }
        /// <summary>
        /// Rozładowanie wszystkich grup komponentów
        /// </summary>
        public void UnloadGroups()
        {
            // The groups are unloaded only when manipulators are attached; otherwise their bitmaps
            // are not unloaded, only dropped.
            if (componentGroups == null) return;
            if (!CutoffManipulators)
            {
                foreach (PhotoComponentGroup g in componentGroups.Values)
                {
                    unlinkGroupControls(g.Name);
                    foreach (PhotoComponent c in g.Members.Values)
                    {
                        c.UnloadBitmap();
                    }
                }
            }
            // The dictionary is replaced rather than cleared. Anyone holding the old
            // ComponentGroups reference keeps a stale dictionary.
            componentGroups = null;
            noBitmapsLoaded = true;
            // The GC is forced so the large bitmaps are collected now.
            GC.Collect();
            componentGroups = new Dictionary<string, PhotoComponentGroup>();
        }
        /// <summary>
        /// Załaduj grupy komponentów
        /// </summary>
        /// <param name="groups">Grupy</param>
        /// <param name="dataOnly">Wartość true określa czy ładować tylko dane o komponentach (true), czy także zdjęcia(false)</param>
        public void LoadGroups(ICollection<PhotoComponentGroup> groups, bool dataOnly)
        {
            // Loading always replaces all groups, because componentGroups is never null here.
            if (componentGroups != null) UnloadGroups();
            foreach (PhotoComponentGroup g in groups)
            {
                addGroup(g);
                if (!dataOnly)
                {
                    // Primal components are loaded first, then the rest, so derived components can
                    // depend on an original that is already loaded.
                    foreach (PhotoComponent c in g.Members.Values)
                    {
                        // Like the pass below, this skips components that have no loader name.
                        if ((!c.BitmapLoaded) && (c.PrimalComponent) && (c.Loader != null))
                        {
                            if (!componentLoaders.ContainsKey(c.Loader))
                            {
                                // A missing loader is reported and logged, and loading continues
                                // with the next component.
                                System.Windows.Forms.MessageBox.Show("Loader " + c.Loader + " nie jest załadowany!");
                                Logic.ExceptionLogger.Log(new Exception("Loader " + c.Loader + " nie jest załadowany!"));
                            }
                            else
                            {
                                componentLoaders[c.Loader].LoadBitmapIntoComponent(c);
                            }
                        }
                    }
                    foreach (PhotoComponent c in g.Members.Values)
                    {
                        // This pass skips components that have no loader name.
                        if ((!c.BitmapLoaded) && (c.Loader != null))
                        {
                            if (!componentLoaders.ContainsKey(c.Loader))
                            {
                                System.Windows.Forms.MessageBox.Show("Loader " + c.Loader + " nie jest załadowany!");
                                Logic.ExceptionLogger.Log(new Exception("Loader " + c.Loader + " nie jest załadowany!"));
                            }
                            else
                            {
                                componentLoaders[c.Loader].LoadBitmapIntoComponent(c);
                            }
                        }
                    }
                }
            }
            // After a data-only load, LinkControls does nothing until a full load.
            noBitmapsLoaded = dataOnly;
        }
        /// <summary>
        /// Ręczne przypięcie wszystkich komponentów
        /// </summary>
        public void LinkControls()
        {
            // Linking without bitmaps would fail on GetSelectedComponent or Bitmap, so it is
            // skipped.
            if (noBitmapsLoaded) return;
            foreach (PhotoComponentGroup g in componentGroups.Values)
            {
                linkGroupControls(g.Name);
            }
        }
        /// <summary>
        /// Ręczne odpięcie wszystkich komponentów
        /// </summary>
        public void UnlinkControls()
        {
            foreach (PhotoComponentGroup g in componentGroups.Values)
            {
                unlinkGroupControls(g.Name);
            }
        }
        /// <summary>
        /// Dodaj fabrykę
        /// </summary>
        /// <param name="f">Fabryka</param>
        public void AddFactory(IPhotoComponentFactory f)
        {
            componentFactories.Add(f);
            f.ComponentProvided += new ComponentProvidedEventHandler(ComponentProvidedCallback);
        }
        /// <summary>
        /// Dodaj narzędzie do wyboru aktualnie edytowanego komponentu
        /// </summary>
        /// <param name="s">Narzędzie</param>
        public void AddSelector(IPhotoComponentSelector s)
        {
            // A selector creates its group if needed, so controls can be registered before any
            // component exists.
            if (!componentGroups.ContainsKey(s.SelectorGroupName))
            {
                addGroup(s.SelectorGroupName);
            }
            if (!componentSelectors.ContainsKey(s.SelectorGroupName))
            {
                componentSelectors.Add(s.SelectorGroupName, new Dictionary<string, List<IPhotoComponentSelector>>());
            }
            if (!componentSelectors[s.SelectorGroupName].ContainsKey(s.SelectorComponentName))
            {
                componentSelectors[s.SelectorGroupName].Add(s.SelectorComponentName, new List<IPhotoComponentSelector>());
            }
            componentSelectors[s.SelectorGroupName][s.SelectorComponentName].Add(s);
            s.ComponentSelected += new ComponentSelectedEventHandler(ComponentSelectedCallback);
            // A new selector always starts deselected, whatever the group's current selection is.
            s.SelectorSelected = false;
        }
        /// <summary>
        /// Dodaj narzędzie określające sposób wyświetlania grupy
        /// </summary>
        /// <param name="v">Narzędzie</param>
        public void AddViewControl(IPhotoComponentView v)
        {
            if (!componentGroups.ContainsKey(v.ViewComponentGroupName))
            {
                addGroup(v.ViewComponentGroupName);
            }
            if (!viewControls.ContainsKey(v.ViewComponentGroupName))
            {
                viewControls.Add(v.ViewComponentGroupName, new List<IPhotoComponentView>());
            }
            viewControls[v.ViewComponentGroupName].Add(v);
        }
        /// <summary>
        /// Dodaj narzędzie do manipulowania parametrami grupy
        /// </summary>
        /// <param name="p">Narzędzie</param>
        public void AddParameterControl(IPhotoComponentParameter p)
        {
            if (!componentGroups.ContainsKey(p.ParameterComponentGroupName))
            {
                addGroup(p.ParameterComponentGroupName);
            }
            if (!parameterControls.ContainsKey(p.ParameterComponentGroupName))
            {
                parameterControls.Add(p.ParameterComponentGroupName, new List<IPhotoComponentParameter>());
            }
            parameterControls[p.ParameterComponentGroupName].Add(p);
            // A parameter change is applied with redraw=true to the group's selected component.
            p.ParameterChanged += new ParameterChangedEventHandler(p_ParameterChanged);
        }
        /// <summary>
        /// Dodaj narzędzie do niszczenia komponentów
        /// </summary>
        /// <param name="d">Narzędzie</param>
        public void AddDestroyer(IPhotoComponentDestroyer d)
        {
            componentDestroyers.Add(d);
            d.ComponentDestroyRequest += new ComponentDestroyRequestEventHandler(d_ComponentDestroyRequestCallback);
        }
        /// <summary>
        /// Dodaj narzędzie do dowolnego ładowania komponentów
        /// </summary>
        /// <param name="l">Narzędzie</param>
        public void AddLoader(IPhotoComponentLoader l)
        {
            // Registering two loaders with the same name throws ArgumentException.
            componentLoaders.Add(l.Name, l);
        }
        /// <summary>
        /// Pozwala na pobranie wybranego komponentu z widoku danej grupy  
        /// </summary>
        /// <param name="group">Grupa</param>
        /// <returns>Komponent</returns>
        public PhotoComponent GetComponentByGroup(string group)
        {
            if (!componentGroups.ContainsKey(group))
            {
                return null;
            }
            else
            {
                return componentGroups[group].GetSelectedComponent();
            }
        }
        /// <summary>
        /// Pozwala na pobranie wskazanego komponentu z danej grupy  
        /// </summary>
        /// <param name="group">Grupa</param>
        /// <param name="component">Nazwa komponentu</param>
        /// <returns>Komponent</returns>
        public PhotoComponent GetComponentFromGroup(string group, string component)
        {
            if (!componentGroups.ContainsKey(group))
            {
                return null;
            }
            else
            {
                return componentGroups[group].GetComponent(component);
            }
        }
        /// <summary>
        /// Callback od manipulatora, który zwraca komponent zdjęcia
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz ComponentProvidedEventArgs</param>
        private void ComponentProvidedCallback(object sender, ComponentProvidedEventArgs args)
        {
            addComponent(args.Component, args.GroupName);
        }
        /// <summary>
        /// Callback od manipulatora grupy komponentów
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz BitmapChangedEventArgs</param>
        private void BitmapChangedCallback(object sender, BitmapChangedEventArgs args)
        {
            if (CutoffManipulators) return;
            // Only views registered under the group's name get the bitmap, because the group
            // replaces the component name with its own.
            if (!viewControls.ContainsKey(args.ComponentName))
            {
                return;
            }
            foreach (IPhotoComponentView v in viewControls[args.ComponentName])
            {
                v.ViewLoadBitmap(args.NewBitmap);
            }
        }
        /// <summary>
        /// Callback od grupy komponentów gdy komponent przestaje być wybrany
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz ComponentSelectedEventArgs</param>
        private void g_ComponentDeselectedCallback(object sender, ComponentSelectedEventArgs args)
        {
            if (CutoffManipulators) return;
            if ((componentSelectors.ContainsKey(args.GroupName)) && (componentSelectors[args.GroupName].ContainsKey(args.ComponentName)))
            {
                foreach (IPhotoComponentSelector s in componentSelectors[args.GroupName][args.ComponentName])
                {
                    s.SelectorSelected = false;
                }
            }
        }
        /// <summary>
        /// Callback od grupy komponentów gdy komponent zostaje wybrany
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz ComponentSelectedEventArgs</param>
        private void g_ComponentSelectedCallback(object sender, ComponentSelectedEventArgs args)
        {
            if (CutoffManipulators) return;
            if ((componentSelectors.ContainsKey(args.GroupName)) && (componentSelectors[args.GroupName].ContainsKey(args.ComponentName)))
            {
                foreach (IPhotoComponentSelector s in componentSelectors[args.GroupName][args.ComponentName])
                {
                    s.SelectorSelected = true;
                }
            }
        }
        /// <summary>
        /// Callback od manipulatora demontującego komponenty zdjęcia
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz ComponentDestroyRequestEventArgs</param>
        private void d_ComponentDestroyRequestCallback(object sender, ComponentDestroyRequestEventArgs args)
        {
            if (cutoffManipulators) return;
            // The component is found through the group named after it, which addComponent always
            // creates.
            if (!componentGroups.ContainsKey(args.ComponentName)) return;
            PhotoComponent c = componentGroups[args.ComponentName].GetComponent(args.ComponentName);
            if (c == null) return;
            c.UnloadBitmap();
            // Groups left empty are collected first and removed after the loop, because removing
            // them inside the loop would change the dictionary being enumerated.
            List<string> l = new List<string>();
            foreach (PhotoComponentGroup g in componentGroups.Values)
            {
                if (g.Members.ContainsKey(args.ComponentName))
                {
                    g.RemoveMember(args.ComponentName);
                    if (g.GetMemberCount() == 0)
                    {
                        l.Add(g.Name);
                    }
                    else
                    {
                        // A group that still has members is unlinked, because its selection may
                        // now be empty.
                        unlinkGroupControls(g.Name);
                    }
                }
            }
            foreach (string s in l)
            {
                removeGroup(s);
            }
        }
        /// <summary>
        /// Callback od manipulatora wyboru komponentu
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz ComponentSelectedEventArgs</param>
        private void ComponentSelectedCallback(object sender, ComponentSelectedEventArgs args)
        {
            if (cutoffManipulators) return;
            SelectComponent(args.GroupName, args.ComponentName);
        }
        /// <summary>
        /// Wybierz komponent z grupy
        /// </summary>
        /// <param name="group">Grupa</param>
        /// <param name="component">Komponent</param>
        public void SelectComponent(string group, string component)
        {
            // Selecting in a group that does not exist creates the group.
            if (!componentGroups.ContainsKey(group))
            {
                addGroup(group);
            }
            componentGroups[group].SelectedMember = component;
            // The setter makes sure the member exists, so this is never null. An unloaded
            // selection unlinks the controls instead of linking them.
            if (componentGroups[group].GetSelectedComponent().BitmapLoaded)
            {
                linkGroupControls(group);
            }
            else
            {
                unlinkGroupControls(group);
            }
        }
        /// <summary>
        /// Callback od manipulatora parametrów grupy 
        /// </summary>
        /// <param name="sender">Nadawca zdarzenia</param>
        /// <param name="args">Lista parametrów zdarzenia. Patrz ParameterChangedEventArgs</param>
        private void p_ParameterChanged(object sender, ParameterChangedEventArgs args)
        {
            if (cutoffManipulators) return;
            if (componentGroups.ContainsKey(args.ComponentGroupName))
            {
                // If nothing is selected, the change is dropped; group SetParameter would throw on
                // the "" key.
                if (componentGroups[args.ComponentGroupName].GetSelectedComponent() == null) return;
                componentGroups[args.ComponentGroupName].SetParameter(args.ParameterName, args.NewValue, true);
            }
        }
    }
}
