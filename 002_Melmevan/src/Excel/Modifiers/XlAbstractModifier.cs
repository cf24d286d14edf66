/*
 * Base for named template modifiers: a caller passes Execute a list of string arguments, the
 * subclass reads them through the getters and leaves its output in Result. Execute here only
 * stores the list, so each override must call base.Execute before any getter, or Arguments is
 * still null. GetParams checks the upper index bound and throws a message built from a resource
 * text, Name and the index; the other getters index and parse directly.
 */
namespace Melmevan.Excel.Modifiers
{
    using System;
    using System.Collections.Generic;
    public abstract class XlAbstractModifier
    {

        #region Members
        public abstract String Name { get; }
        public XlTemplate Tpl { get; protected set; }
        protected List<String> Arguments { get; set; }
        public String Result { get; set; }
        #endregion

        #region Constructors
        public XlAbstractModifier(XlTemplate tpl)
        {
            this.Tpl = tpl;
        }
        #endregion

        #region Methods
        public virtual void Execute(List<String> args)
        {
            this.Arguments = args;
        }

        public virtual String GetParams(int idx)
        {
            if (idx >= this.Arguments.Count)
            {
                throw new Exception(
                    string.Format(Resource.XlTplModifierXx1IndexXx2ParamNotFound, this.Name, idx));
            }
            // A negative idx passes the check above and fails at the list indexer with
            // ArgumentOutOfRangeException.
            return this.Arguments[idx];
        }

        public String GetString(int idx)
        {
            return this.Arguments[idx];
        }

        public bool GetBool(int idx)
        {
            return XlUtils.StrToBool(this.Arguments[idx]);
        }

        public Int32 GetInt(int idx)
        {
            // These parse with the current culture and throw FormatException on non-numeric text.
            return Int32.Parse(this.Arguments[idx]);
        }

        public Int64 GetLong(int idx)
        {
            return Int64.Parse(this.Arguments[idx]);
        }

        public Double GetDouble(int idx)
        {
            return Double.Parse(this.Arguments[idx]);
        }

        //  判斷是否為bool字串
        protected virtual bool IsBoolString(String str)
        {
            return XlUtils.IsBoolString(str);
        }
        #endregion
    }
}
