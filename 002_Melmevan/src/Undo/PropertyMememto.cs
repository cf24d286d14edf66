/*
 * Memento for one named property of an owner, restored the same way as the multi-property memento.
 */
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public class PropertyMememto : PropertiesMememto
    {
        public PropertyMememto(object owner, string propName, string name = "")
            : base(owner, new List<string>() { propName }, name)
        { }
    }
}
