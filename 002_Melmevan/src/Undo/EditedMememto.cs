/*
 * Holds the old values of a target object's properties, keyed by PropertyInfo, plus nested
 * mementos for sub-objects. Restore first takes a fresh snapshot of the target through
 * MememtoUtil.TakeShot, which becomes the redo memento. It then writes every saved value back
 * through reflection and recurses into the sub-mementos.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Melmevan.Undo
{
    public class EditedMememto : AbstractMememto
    {
        public object Target { get; protected set; }

        public bool Deep { get; protected set; }

        /// <summary>
        /// Reading a property with no saved value returns null, which can't be told apart from a
        /// saved null. Setting a value adds it or replaces the old one.
        /// </summary>
        public object this[PropertyInfo propInfo]
        {
            get
            {
                if (PropertyDict != null && PropertyDict.ContainsKey(propInfo))
                    return PropertyDict[propInfo];
                return null;
            }
            set
            {
                if (PropertyDict == null)
                    PropertyDict = new Dictionary<PropertyInfo, object>();
                PropertyDict[propInfo] = value;
            }
        }

        public int Count { get { return PropertyDict.Count; } }

        protected List<EditedMememto> SubMemetoes { get; set; }

        public EditedMememto(object target) : this("", target) { }

        public EditedMememto(string name, object target) : this(name, target, true) { }

        public Dictionary<PropertyInfo, object> PropertyDict { get; protected set; } = new Dictionary<PropertyInfo, object>();

        public EditedMememto(string name, object target, bool deep)
            : base(name)
        {
            Target = target;
            Deep = deep;
        }

        public void AddSubMememto(EditedMememto sub)
        {
            if (this.SubMemetoes == null)
                this.SubMemetoes = new List<EditedMememto>();
            this.SubMemetoes.Add(sub);
        }

        public override IMememto Restore()
        {
            // The snapshot must be taken before the writes below, so that it holds the values
            // being replaced.
            var rlt = MememtoUtil.TakeShot(Target, Name, Deep);
            SetRestoredTo(rlt);
            RestoreAllProperties();
            FireRestored();
            return rlt;
        }

        /// <summary>
        /// Sub-mementos are restored after this object's own properties, each against its own
        /// Target. They raise no Restored event of their own.
        /// </summary>
        protected virtual void RestoreAllProperties()
        {
            foreach (var key in PropertyDict.Keys)
            {
                var orgVal = this[key];
                key.SetValue(Target, orgVal);
            }
            if (SubMemetoes != null)
                SubMemetoes.ForEach(i => i.RestoreAllProperties());
        }
    }
}
