/*
 * Builds a snapshot of component groups that can be serialized: each component once by name, plus
 * one entry per group. The parameterless constructor and settable lists let a serializer create
 * and fill an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JRadarBrowser;

namespace JRadarBrowser.Logic.Serialization
{
	public class SerializablePhotoComponentsModel
	{
		public SerializablePhotoComponentsModel()
		{ }

		public SerializablePhotoComponentsModel(ICollection<PhotoComponentGroup> groups)
		{
			foreach (PhotoComponentGroup group in groups)
			{
				foreach (PhotoComponent component in group.Members.Values)
				{
					// A component that belongs to several groups is stored only at its first
					// occurrence, and later ones with the same name are skipped.
					if (!componentNames.Contains(component.Name))
					{
						componentNames.Add(component.Name);
						components.Add(new SerializableComponent(component));
					}
				}
				this.groups.Add(new SerializableGroup(group));
			}
		}

		public List<SerializableComponent> Components
		{
			get { return components; }
			set { components = value; }
		}

		public List<SerializableGroup> Groups
		{
			get { return groups; }
			set { groups = value; }
		}

		private List<SerializableComponent> components = new List<SerializableComponent>();
		private List<string> componentNames = new List<string>();
		private List<SerializableGroup> groups = new List<SerializableGroup>();
	}
}
