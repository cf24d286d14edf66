/*
 * Snapshots selected properties of an owner object by reflection at construction, and Restore
 * writes them back. Before writing, Restore takes a new snapshot of the same properties, which
 * becomes the redo memento.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Melmevan.Undo
{
    public class PropertiesMememto : AbstractMememto
    {
        public object Owner { get; protected set; }

        /// <summary>
        /// Util.GetPropertyInfoes turns the property names into PropertyInfo objects for the
        /// owner's runtime type.
        /// </summary>
        public PropertiesMememto(object owner, List<string> propNames, string name = "")
            : this(owner, Util.GetPropertyInfoes(owner.GetType(), propNames), name)
        { }
        public Dictionary<PropertyInfo, object> PropValueDict { get; protected set; } = new Dictionary<PropertyInfo, object>();

        public PropertiesMememto(object owner, List<PropertyInfo> propInfoes, string name = "")
            : base(name)
        {
            Owner = owner;
            SaveValues(owner, propInfoes);
        }

        /// <summary>
        /// Values are read at once, so the memento holds the state at construction time. A property
        /// listed twice is stored only once.
        /// </summary>
        protected virtual void SaveValues(object owner, List<PropertyInfo> propInfoes)
        {
            propInfoes.ForEach(i =>
            {
                PropValueDict[i] = i.GetValue(owner);
            });
        }

        public override IMememto Restore()
        {
            // The new memento is built before the SetValue loop, so it holds the current values
            // that this restore replaces.
            var rlt = new PropertiesMememto(Owner, new List<PropertyInfo>(PropValueDict.Keys), Name);
            SetRestoredTo(rlt);
            foreach (var key in PropValueDict.Keys)
            {
                key.SetValue(Owner, PropValueDict[key]);
            }
            FireRestored();
            return rlt;
        }
    }
}
