/*
 * A list of draw shapes with a lazily built grid index for rectangle queries. The index files each
 * shape's list position under every x and y grid key its bound covers. A query first gathers the
 * positions found in both the x and y keys of the query rectangle, then runs an exact test with
 * GeomCalc on each candidate. Every mutator declared here drops the index, so the next query
 * rebuilds it from the current contents. Those methods hide List's own rather than override them,
 * so changes must go through this type for the index to be reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 可显示形状列表抽象类
    /// </summary>
    public class AbstractDrawShapeList : List<AbstractDrawShape>
    {
        protected SearchIndexDict searchIndexCache;
        /// <summary>
        /// Built on first use by filing every shape under its position, then kept until a mutator
        /// clears it. Stored positions shift on any insert or removal, which is why mutators
        /// discard the index instead of patching it.
        /// </summary>
        protected SearchIndexDict SearchIndexCache
        {
            get
            {
                if (searchIndexCache == null)
                {
                    searchIndexCache = new SearchIndexDict(this);
                    for (int i = 0; i < Count; ++i)
                    {
                        searchIndexCache.SaveInfo(this[i], i);
                    }
                }
                return searchIndexCache;
            }
        }
        protected void ClearSearchIndexCache()
        {
            searchIndexCache = null;
        }
        /// <summary>
        /// Supplies the exact containment test used by the index after the grid has narrowed the
        /// candidates.
        /// </summary>
        protected GeomCalc GeomCalc { get; set; }

        #region constructor
        public AbstractDrawShapeList(GeomCalc geomCalc)
        {
            GeomCalc = geomCalc;
        }
        #endregion
        #region public method
        /// <summary>
        /// 获取包含在指定矩形范围内的形状
        /// </summary>
        public List<AbstractDrawShape> GetContainedBy(RectangleD rectD, bool onLine)
        {
            // Keeps grid candidates only when GeomCalc.IsContainedBy accepts their Bound for
            // rectD.
            return SearchIndexCache.GetContainedBy(rectD, onLine);
        }
        /// <summary>
        /// 获取与指定矩形范围相交的形状
        /// </summary>
        public List<AbstractDrawShape> GetOverlappedWith(RectangleD rectD, bool onLine)
        {
            return SearchIndexCache.GetOverlappedWith(rectD, onLine);
        }
        #region list data change methods, rewrite methods that affect ShortIndex info
        /// <summary>
        /// Each mutator below changes the list through base and then clears the index; nothing is
        /// rebuilt until the next query.
        /// </summary>
        public void Add(AbstractDrawShape item)
        {
            base.Add(item);
            ClearSearchIndexCache();
        }
        public void AddRange(IEnumerable<AbstractDrawShape> collection)
        {
            base.AddRange(collection);
            ClearSearchIndexCache();
        }
        public void Insert(int index, AbstractDrawShape item)
        {
            base.Insert(index, item);
            ClearSearchIndexCache();
        }
        public void InsertRange(int index, IEnumerable<AbstractDrawShape> collection)
        {
            base.InsertRange(index, collection);
            ClearSearchIndexCache();
        }
        public void RemoveAt(int idx)
        {
            base.RemoveAt(idx);
            ClearSearchIndexCache();
        }
        public void Remove(AbstractDrawShape item)
        {
            base.Remove(item);
            ClearSearchIndexCache();
        }
        public int RemoveAll(Predicate<AbstractDrawShape> match)
        {
            int cnt = base.RemoveAll(match);
            ClearSearchIndexCache();
            return cnt;
        }
        public void RemoveRange(int index, int count)
        {
            base.RemoveRange(index, count);
            ClearSearchIndexCache();
        }
        public void Clear()
        {
            base.Clear();
            ClearSearchIndexCache();
        }
        #endregion
        #endregion

        #region class SearchIndexDict
        /// <summary>
        /// 查找结果索引词典
        /// </summary>
        protected class SearchIndexDict
        {
            /// <summary>
            /// The owning list; every index stored in the buckets is a position in it.
            /// </summary>
            private AbstractDrawShapeList outer;
            private GeomCalc defGeomCalc { get { return outer.GeomCalc; } }

            public SearchIndexDict(AbstractDrawShapeList outer)
            {
                this.outer = outer;
            }
            #region public method
            /// <summary>
            /// Snaps the shape's Bound to grid keys and files its position in each x bucket from
            /// left to right and each y bucket from bottom to top.
            /// </summary>
            public void SaveInfo(AbstractDrawShape item, int idx)
            {
                RectangleD rect = item.Bound;
                // With the default sectionLen of 1000, a bound from x 1500 to 2300 gives keys 1000
                // and 3000, so the position lands in the 1000, 2000 and 3000 buckets.
                GetKey(rect, out double leftKey, out double rightKey, out double topKey, out double botKey);
                SaveInfo(idx, xDict, leftKey, rightKey);
                // The y walk runs from botKey up to topKey, so Bottom is taken as the smaller y;
                // if Bottom were above Top the loop would file nothing.
                SaveInfo(idx, yDict, botKey, topKey);
            }
            public List<AbstractDrawShape> GetContainedBy(RectangleD rectD, bool onLine)
            {
                List<AbstractDrawShape> rlt = new List<AbstractDrawShape>();
                List<int> rltIdx = GetIndexIn(rectD);
                rltIdx.ForEach(idx =>
                {
                    AbstractDrawShape item = outer[idx];
                    if (defGeomCalc.IsContainedBy(rectD, item.Bound, onLine))
                    {
                        rlt.Add(item);
                    }
                });
                return rlt;
            }
            public List<AbstractDrawShape> GetOverlappedWith(RectangleD rectD, bool onLine)
            {
                List<AbstractDrawShape> rlt = new List<AbstractDrawShape>();
                List<int> rltIdx = GetIndexIn(rectD);
                rltIdx.ForEach(idx =>
                {
                    AbstractDrawShape item = outer[idx];
                    // The exact test is the shape's own IsOverlappedWith, run with the outer
                    // list's GeomCalc.
                    if (item.IsOverlappedWith(rectD, onLine, defGeomCalc))
                    {
                        rlt.Add(item);
                    }
                });
                return rlt;
            }
            /// <summary>
            /// Drops the position from the same buckets SaveInfo used; buckets left empty stay in
            /// the dictionaries.
            /// </summary>
            public void RemoveInfo(int idx, AbstractDrawShape item)
            {
                RectangleD rect = item.Bound;
                GetKey(rect, out double leftKey, out double rightKey, out double topKey, out double botKey);
                RemoveInfo(idx, xDict, leftKey, rightKey);
                RemoveInfo(idx, yDict, botKey, topKey);
            }
            public void Clear()
            {
                xDict.Clear();
                yDict.Clear();
            }
            #endregion

            /// <summary>
            /// Keys are whole multiples of sectionLen, so stepping by sectionLen hits the same
            /// dictionary keys that GetKey produces.
            /// </summary>
            private void SaveInfo(int idx, Dictionary<double, List<int>> dict, double minKey, double maxKey)
            {
                for (double key = minKey; key <= maxKey; key += sectionLen)
                {
                    if (dict.ContainsKey(key))
                    {
                        dict[key].Add(idx);
                    }
                    else
                    {
                        List<int> item = new List<int>();
                        item.Add(idx);
                        dict[key] = item;
                    }
                }
            }
            private void RemoveInfo(int idx, Dictionary<double, List<int>> dict, double minKey, double maxKey)
            {
                for (double key = minKey; key <= maxKey; key += sectionLen)
                {
                    if (dict.ContainsKey(key))
                    {
                        dict[key].Remove(idx);
                    }
                }
            }
            /// <summary>
            /// Walks the x buckets the query covers into xRange and returns empty at once if none
            /// hold anything. It then walks the y buckets and keeps positions that also appear in
            /// xRange. appendDict stops a shape spanning several y buckets from being added twice.
            /// Results come in order of first y bucket, not list order, and are only candidates,
            /// since buckets are coarse.
            /// </summary>
            public List<int> GetIndexIn(RectangleD rectD)
            {
                List<int> rlt = new List<int>();
                GetKey(rectD, out double leftKey, out double rightKey, out double topKey, out double botKey);
                Dictionary<int, bool> xRange = new Dictionary<int, bool>();
                for (double key = leftKey; key <= rightKey;)
                {
                    if (!xDict.ContainsKey(key))
                    {
                        key += sectionLen;
                        continue;
                    }
                    foreach (int i in xDict[key])
                    {
                        xRange[i] = true;
                    }
                    key += sectionLen;
                }
                if (xRange.Count == 0)
                {
                    return rlt;
                }
                Dictionary<int, bool> appendDict = new Dictionary<int, bool>();
                for (double key = botKey; key <= topKey;)
                {
                    if (!yDict.ContainsKey(key))
                    {
                        key += sectionLen;
                        continue;
                    }
                    foreach (int i in yDict[key])
                    {
                        if (!appendDict.ContainsKey(i) && xRange.ContainsKey(i))
                        {
                            appendDict[i] = true;
                            rlt.Add(i);
                        }
                    }
                    key += sectionLen;
                }
                return rlt;
            }
            /// <summary>
            /// Left and bottom are floored and right and top ceiled, so the keys enclose the
            /// rectangle: Left 1500 gives 1000, Right 2300 gives 3000, and an edge already on a
            /// multiple, such as 2000, keeps that value.
            /// </summary>
            private void GetKey(RectangleD rect, out double leftKey, out double rightKey, out double topKey, out double botKey)
            {
                leftKey = Math.Floor(rect.Left / sectionLen) * sectionLen;
                rightKey = Math.Ceiling(rect.Right / sectionLen) * sectionLen;
                topKey = Math.Ceiling(rect.Top / sectionLen) * sectionLen;
                botKey = Math.Floor(rect.Bottom / sectionLen) * sectionLen;
            }

            protected Dictionary<double, List<int>> xDict = new Dictionary<double, List<int>>();
            protected Dictionary<double, List<int>> yDict = new Dictionary<double, List<int>>();
            /// <summary>
            /// Grid cell size, in the same units as the shapes' bounds.
            /// </summary>
            protected double sectionLen = 1000;
        }
        #endregion
    }
}
