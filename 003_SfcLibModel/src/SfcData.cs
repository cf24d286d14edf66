/*
 * Keeps parsed objects in two indexes: table objects grouped by a mapped type and then by Id, and
 * entities grouped by layer code and then by Id. Add routes each object by looking up its Type in
 * the ParseHelper maps. The query methods build new collections filtered by CLR type. Write emits
 * the DATA section's tables in a fixed order, each sorted by Id.
 */
using SfcLib.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SfcLib.Model
{
    public class SfcData
    {
        /// <summary>
        /// Outer key is the type taken from ParseHelper.TableEntityTypes; inner key is the object
        /// Id.
        /// </summary>
        private IDictionary<Type, IDictionary<long, SfcObject>> Tables = new Dictionary<Type, IDictionary<long, SfcObject>>();
        /// <summary>
        /// Outer key is LayerCode, so entities of every kind on one layer share one inner
        /// dictionary keyed by Id.
        /// </summary>
        private IDictionary<int, IDictionary<long, SfcObject>> Entities = new Dictionary<int, IDictionary<long, SfcObject>>();

        public IList<SfcObject> LayerList()
        {
            if (!this.Tables.ContainsKey(typeof(SfcLayer)))
                return new List<SfcObject>();

            var layerMap = this.Tables[typeof(SfcLayer)];

            if (layerMap == null)
                return new List<SfcObject>();

            return layerMap.Values.ToList();
        }

        public void Add(SfcObject entity)
        {
            if (entity == null) return;

            if (ParseHelper.TableEntityTypes.ContainsKey(entity.Type))
            {
                var key = ParseHelper.TableEntityTypes[entity.Type];
                if (!this.Tables.ContainsKey(key))
                    this.Tables[key] = new Dictionary<long, SfcObject>();

                // Dictionary.Add throws ArgumentException when this table already holds the same
                // Id.
                this.Tables[key].Add(entity.Id, entity);

                return;
            }

            // Reached only for types not in TableEntityTypes; a Type found in neither map leaves
            // the object unstored.
            if (ParseHelper.EntityTypes.ContainsKey(entity.Type))
            {
                var key = ParseHelper.EntityTypes[entity.Type];
                // Any object whose Type is in EntityTypes must be an SfcFeature, or this cast
                // throws InvalidCastException.
                var layerID = ((SfcFeature)entity).LayerCode;
                if (!this.Entities.ContainsKey(layerID))
                    this.Entities[layerID] = new Dictionary<long, SfcObject>();

                this.Entities[layerID].Add(entity.Id, entity);
                return;
            }

        }

        public IDictionary<long, T> TableEntities<T>() where T : SfcObject
        {
            if (!this.Tables.ContainsKey(typeof(T)))
                return new Dictionary<long, T>();

            var resultList = this.Tables[typeof(T)];
            if (resultList == null)
                return new Dictionary<long, T>();

            // OfType drops entries that are not T, and the result is rebuilt keyed by Id on every
            // call.
            return resultList.Values.OfType<T>().ToDictionary(p => p.Id);
        }

        public IList<T> EntitiesList<T>(int layerID) where T : SfcObject
        {
            if (!this.Entities.ContainsKey(layerID))
                return new List<T>();

            return this.Entities[layerID].Values.OfType<T>().ToList();
        }

        /// <summary>
        /// Write SFC DATA section
        /// </summary>
        /// <param name="writer"></param>
        public virtual SfcWriter Write(SfcWriter writer)
        {
            writer.BeginSec("DATA");

            // Predefined colours come from the static list, not from stored objects, and precede
            // the user-defined ones.
            SfcPredefinedColour.WriteAllPredefined(writer);
            this.WriteTable<SfcUserdefinedColour>(writer);

            SfcPredefinedLinetype.WriteAllPredefined(writer);
            this.WriteTable<SfcUserdefinedLinetype>(writer);

            this.WriteTable<SfcWidth>(writer);
            this.WriteTable<SfcTextFont>(writer);
            this.WriteTable<SfcLayer>(writer);

            writer.EndSec();
            return writer;
        }

        private void WriteTable<T>(SfcWriter writer) where T : SfcObject
        {
            var tableEntities = this.TableEntities<T>();
            var ids = tableEntities.Keys.ToList();
            // Sorting the Ids makes the output order independent of insertion order.
            ids.Sort();

            foreach (var id in ids)
                tableEntities[id].Write(writer);
        }

    }
}
