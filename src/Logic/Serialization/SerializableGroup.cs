using System.Collections.Generic;

namespace JRadarBrowser.Logic.Serialization
{
    /// <summary>
    /// Reprezentacja grupy komponentów.
    /// </summary>
    public class SerializableGroup
    {
        public string Name;
        public string SelectedMember;
        public List<string> Members = new List<string>();

        /// <summary>
        /// Tworzy nową instancję reprezentacji
        /// </summary>
        public SerializableGroup() { }

        /// <summary>
        /// Tworzy nową instancję reprezentacji.
        /// </summary>
        /// <param name="group"></param>
        public SerializableGroup(PhotoComponentGroup group)
        {
            this.Name = group.Name;
            this.SelectedMember = group.SelectedMember;

            // Only member names are stored; the components themselves are saved separately and
            // matched back by name on load.
            foreach (string memberName in group.Members.Keys)
            {
                this.Members.Add(memberName);
            }
        }
    }
}
