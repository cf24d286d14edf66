/*
 * Holds named string variables for filling a sheet: any value set is stored as its ToString text
 * (null becomes an empty string), and the typed getters parse that text back, parsing the
 * default's text when the name is absent. Several instances can be merged with Append and renamed
 * with SetKeyPrefix. The Applied event lets callers react after data has been written to a range,
 * and SetAutoHeightCells hooks a row-height step onto that event.
 */
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using static Melmevan.Excel.XlUtils;
using static Melmevan.Util;

namespace Melmevan.Excel
{
    /// <summary>
    /// 출력할 데이타
    /// </summary>
    public class XlOutputData
    {
        public string Name { get; set; } = "";

        /// <summary>
        /// 치환될 문자열 -> 문자열
        /// </summary>
        protected Dictionary<string, string> VarDict { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Reading an absent name yields an empty string rather than throwing; writing goes through
        /// SetVar, so an override in a derived class applies here too.
        /// </summary>
        public object this[string name]
        {
            get
            {
                if (!VarDict.ContainsKey(name))
                    return "";
                return VarDict[name];
            }
            set
            {
                SetVar(name, value);
            }
        }

        public List<string> Keys { get { return new List<string>(VarDict.Keys); } }

        public event EventHandler<XlDataAppliedEventArgs> Applied;

        public XlOutputData()
        {
        }

        public XlOutputData(string name)
        {
            Name = name;
        }

        public XlOutputData(Dictionary<string, string> vars)
        {
            // The given dictionary is kept by reference, not copied, so later SetVar calls also
            // change the caller's dictionary.
            VarDict = vars;
        }

        public XlOutputData(string name, Dictionary<string, string> vars)
        {
            Name = name;
            VarDict = vars;
        }

        public virtual bool Exist(string name) { return VarDict.ContainsKey(name); }

        protected virtual void SetVar(string name, object val)
        {
            if(val == null) {
                VarDict[name] = "";
                return;
            }
            this.VarDict[name] = val.ToString();
        }

        public virtual string GetString(string name, string def = "")
        {
            if (!Exist(name))
                return def;
            return this.VarDict[name];
        }

        public virtual bool GetBool(string name, bool def = false)
        {
            return StrToBool(this.GetString(name, def.ToString()));
        }

        public virtual int GetInt(string name, int def = 0)
        {
            // A missing name parses the text of def, so GetInt("x", 5) returns 5; a present value
            // that is not an integer makes Int32.Parse throw.
            return Int32.Parse(this.GetString(name, def.ToString()).ToString());
        }

        public virtual long GetLong(string name, long def = 0)
        {
            return Int64.Parse(this.GetString(name, def.ToString()).ToString());
        }

        public virtual double GetDouble(string name, double def = 0)
        {
            return Double.Parse(this.GetString(name, def.ToString()).ToString());
        }



        /// <summary>
        /// The event is raised only when at least one handler is attached.
        /// </summary>
        public virtual void FireApplied(IXLRange rng, object[] orgValues, object[] newValues)
        {
            if (this.Applied != null)
                this.Applied(this, new XlDataAppliedEventArgs(this, rng, orgValues, newValues));
        }

        public virtual void Append(XlOutputData data)
        {
            // Keys from data overwrite equal keys here, and data's handlers are added to this
            // object's Applied, so firing here also runs them.
            foreach (var key in data.VarDict.Keys) {
                this.SetVar(key, data.VarDict[key]);
            }
            if(data.Applied != null)
                this.Applied += data.Applied;
        }

        /// <summary>
        /// Both Name and every key get the prefix: with prefix "row1.", key "amt" becomes
        /// "row1.amt". An empty or null prefix leaves everything unchanged.
        /// </summary>
        public virtual void SetKeyPrefix(string prefix)
        {
            if(string.IsNullOrEmpty(prefix))
                return;
            this.Name = prefix + (this.Name == null ? "" : this.Name);
            var newDict = new Dictionary<string, string>();
            var currDic = this.VarDict;
            this.VarDict = newDict;
            foreach (var item in currDic.Keys)
            {
                newDict[prefix + item] = currDic[item];
            }
        }
        /// <summary>
        /// 자동으로 높이조절할 셀을 설정.
        /// </summary>
        /// <param name="autoHeightCells"></param>
        /// <param name="tolerance"></param>
        public virtual void SetAutoHeightCells(List<string> autoHeightCells, string prefix = "", float tolerance = 20)
        {
            // Each call adds another handler, so calling this twice runs AdjustRowHeight twice per
            // Applied event.
            Applied += (sender, evt) => {
                AdjustRowHeight(evt, autoHeightCells, prefix, tolerance);
            };
        }
    }
}
