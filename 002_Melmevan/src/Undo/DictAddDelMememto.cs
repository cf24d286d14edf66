/*
 * Records key–value pairs added to or removed from a dictionary. With ForDel true, Restore writes
 * the saved pairs back and overwrites any value already present for a key; with ForDel false it
 * removes those keys. The returned memento flips ForDel and shares the saved pairs.
 */
using System.Collections.Generic;

namespace Melmevan.Undo
{
    public class DictAddDelMememto<TKey, TVal> : AbstractMememto
    {
        public DictAddDelMememto(Dictionary<TKey, TVal> dict, bool forDel, string name = "")
            : base(name)
        {
            Dict = dict;
            ForDel = forDel;
        }
        protected Dictionary<TKey, TVal> Dict { get; set; }
        protected bool ForDel { get; set; }

        protected Dictionary<TKey, TVal> SaveInfoDict { get; set; } = new Dictionary<TKey, TVal>();

        public bool Empty
        {
            get { return SaveInfoDict.Count == 0; }
        }

        public virtual void Add(TKey key, TVal val)
        {
            // For a repeated key, only the last value given is kept.
            SaveInfoDict[key] = val;
        }

        public override IMememto Restore()
        {
            var rlt = new DictAddDelMememto<TKey, TVal>(Dict, !ForDel, Name);
            rlt.SaveInfoDict = this.SaveInfoDict;
            SetRestoredTo(rlt);
            if (ForDel)
            {
                foreach (var key in SaveInfoDict.Keys)
                {
                    Dict[key] = SaveInfoDict[key];
                }
            }
            else
            {
                var keys = SaveInfoDict.Keys;
                foreach (var key in keys)
                {
                    // Removing a key that is already absent does nothing.
                    Dict.Remove(key);
                }
            }
            FireRestored();
            return rlt;
        }
    }
}
