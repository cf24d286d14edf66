/*
 * Names the table a class maps to. Prefix and postfix are functions called on every read of Name,
 * so the name can change at run time.
 */
using System;

namespace Melmevan.Db
{
    /// <summary>
    /// 汎用データベースPOJOの置きどころ用アトリビュート
    /// </summary>
    public class DbTableAttribute : Attribute
    {
        /// <summary>
        /// テーブル名 = Prefix + バテーブル名 + Postfix
        /// </summary>
        public string Name { get  { 
            // With no prefix or postfix, Name is just BaseName. If Prefix returns "t_" and
            // BaseName is "user", Name is "t_user", and a postfix is appended after that.
            string name = BaseName;
            if (Prefix != null)
                name= Prefix() + BaseName;
            if (PostFix != null)
                name += PostFix();
            return name;
        } }
        public String BaseName { get; set; }
        public Func<string> PostFix { get; set; }
        public Func<string> Prefix { get; set; }
        public DbTableAttribute(string baseName) : this(null, baseName, null) { }
        public DbTableAttribute(Func<string> prefix, string baseName) : this(prefix, baseName, null) { }
        public DbTableAttribute(string baseName, Func<string> postfix) : this(null, baseName, postfix) { }
        public DbTableAttribute(Func<string> prefix, string baseName, Func<string> postfix)
        {
            Prefix = prefix;
            BaseName = baseName;
            PostFix = postfix;
        }
    }
}
