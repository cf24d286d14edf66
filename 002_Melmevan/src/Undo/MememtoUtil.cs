/*
 * Reflection helpers for undo records. TakeShot copies the values of an object's public
 * read-write, non-static, non-indexed properties into an EditedMememto, skipping those marked with
 * NotMememtoAttribute. When deep is set, it recurses into property values that are neither
 * primitive nor collections. A thread-static list of the objects currently being snapshotted stops
 * that recursion from looping on cycles. The Invoke methods call Add, RemoveAt or Insert by name
 * on any container object and throw a plain Exception when the method cannot be found.
 */
using Melmevan.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Melmevan.Undo {
    /// <summary>
    /// <see cref="IMememto"/>周りで便利な機能を提供するUtilクラス。
    /// </summary>
    public class MememtoUtil {

        /// <summary>
        /// 再帰中のスナップショット対象（祖先）の並び。
        /// </summary>
        [ThreadStatic]
        private static List<object> shotPath;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        protected MememtoUtil() {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 指定されたオブジェクトの値のスナップショットを <see cref="EditedMememto"/>として生成して返します。
        /// <paramref name="t"/> が null または プリミティブ型の場合は null が返ります。
        /// </summary>
        /// <param name="t">対象</param> 
        /// <param name="name">アンドゥ／リドゥの名前</param>
        /// <param name="deep">参照関係のあるオブジェクトを複写するかどうか。</param>
        /// <returns>生成したスナップショット</returns>
        public static EditedMememto TakeShot(object t, string name = "" , bool deep=true) {
            // Null and primitive values have no properties to record, so no snapshot is made; the
            // recursive call below relies on this to drop such values.
            if(t == null || Util.IsPrimitiveType(t)) {
                return null;
            }

            // 対象のスナップショットを作る
            EditedMememto ret = new EditedMememto(name, t ,deep);

            // プロパティへの収集
            foreach (PropertyInfo p in t.GetType().GetProperties()) {

                // 読み書きできないもの、静的なものは無視
                if (!p.CanRead || !p.CanWrite || p.GetGetMethod().IsStatic || p.GetIndexParameters().Length > 0) {
                    // Only properties with both a getter and a setter and no index parameters are
                    // kept, so each recorded value has a setter it can be written back through.
                    continue;
                }
 
                // Attribute [NotMememtoAttribute] があるものは無視
                if (p.GetCustomAttribute(typeof(NotMememtoAttribute)) != null) {
                    continue;
                }

                // The getter runs through reflection; an exception thrown inside it arrives
                // wrapped in a TargetInvocationException and aborts the whole snapshot.
                object val = p.GetGetMethod().Invoke(t, new object[] { });
                // Values are keyed by their PropertyInfo, so each property appears at most once
                // per snapshot.
                ret[p] = val;

                // deep が指定された場合は再帰的にスナップショットを取る
                if (deep) {
                    // IsOnShotPath must stay the last test in this condition: it creates the
                    // thread's shotPath list, and the Add below runs only after it has been
                    // evaluated.
                    if (!Util.IsPrimitiveType(val) && !(val is ICollection) && !IsOnShotPath(val, t)) {
                        // The caller's name is not passed down, so nested snapshots are unnamed. A
                        // value that is already being snapshotted higher up is not recursed into.
                        EditedMememto subMememto;
                        // The owner is pushed before recursing so that a descendant pointing back
                        // to it is caught, for example a child whose property refers to the object
                        // being snapshotted.
                        shotPath.Add(t);
                        try {
                            subMememto = TakeShot(val,deep: true);
                        } finally {
                            // Popping in finally keeps the path balanced even when a nested getter
                            // throws, so later snapshots on the same thread see no stale
                            // ancestors.
                            shotPath.RemoveAt(shotPath.Count - 1);
                        }
                        // A null value that reaches the recursive call comes back as null and is
                        // skipped here.
                        if(subMememto != null) {
                            ret.AddSubMememto(subMememto);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// コレクションオブジェクトを対象のコレクション<paramref name="container"/>へ
        /// 追加するメソッドを実行するためのメソッドです。
        /// </summary>
        /// <param name="item">追加したいアイテム</param>
        /// <param name="container">対象のコレクション</param>
        /// <exception cref="Exception"><paramref name="container"/> に
        /// 「Add」メソッドが見つからない場合</exception>
        public static void InvokeAddMethod(object item, object container) {
            Type t = container.GetType();
            MethodInfo m = Util.FindPublicMethod(t, "Add", 1);
            // A container without a matching Add is reported as a plain Exception naming the type
            // and the method.
            if (m == null) {
                throw new Exception(string.Format(Resource.ExceptionMethodNotFound, t, "Add"));
            }
            m.Invoke(container, new object[] { item });
        }

        /// <summary>
        /// コレクションオブジェクトを対象のコレクション<paramref name="container"/>から
        /// 削除するメソッドを実行するためのメソッドです。
        /// </summary>
        /// <param name="item">削除したいアイテム</param>
        /// <param name="container">対象のコレクション</param>
        /// <exception cref="Exception"><paramref name="container"/> に
        /// 「IndexOf」「RemoveAt」メソッドが見つからない場合</exception>
        public static void InvokeRemoveAtMethod(object item, object container) {
            Type t = container.GetType();
            MethodInfo indexOfMethod = Util.FindPublicMethod(t, "IndexOf", 1);
            if (indexOfMethod == null) {
                throw new Exception(string.Format(Resource.ExceptionMethodNotFound, t, "IndexOf"));
            }
            // The item's position is looked up first and then removed by index. For List<T> this
            // removes the first equal item, and an absent item gives -1, which is handed to
            // RemoveAt unchanged.
            int index = (int)indexOfMethod.Invoke(container, new object[] { item });

            MethodInfo m = Util.FindPublicMethod(t, "RemoveAt", 1);
            if (m == null) {
                throw new Exception(string.Format(Resource.ExceptionMethodNotFound, t, "RemoveAt"));
            }
            m.Invoke(container, new object[] { index });
        }

        /// <summary>
        /// コレクションオブジェクトを対象のコレクション<paramref name="container"/>の
        /// 指定位置位置<paramref name="index"/>へ追加するメソッドを実行するためのメソッドです。
        /// </summary>
        /// <param name="item">追加したいアイテム</param>
        /// <param name="container">対象のコレクション</param>
        /// <param name="index">挿入位置</param>
        /// <exception cref="Exception"><paramref name="container"/> に
        /// 「Insert」メソッドが見つからない場合</exception>
        public static void InvokeInsertMethod(object item, object container, int index) {
            Type t = container.GetType();
            MethodInfo m = t.GetMethod("Insert", BindingFlags.Public | BindingFlags.Instance);
            if (m == null) {
                throw new Exception(string.Format(Resource.ExceptionMethodNotFound, t, "Insert"));
            }
            // Arguments go as index then item, to match an Insert(int, item) signature.
            m.Invoke(container, new object[] { index, item });
        }

        /// <summary>
        /// Reports whether val is the object being snapshotted or one of its ancestors, comparing
        /// by reference so that overridden Equals cannot cut recursion short. The list is created
        /// lazily here because a [ThreadStatic] field initializer would run on only the first
        /// thread.
        /// </summary>
        private static bool IsOnShotPath(object val, object owner) {
            if (shotPath == null) {
                shotPath = new List<object>();
            }
            if (ReferenceEquals(val, owner)) {
                return true;
            }
            foreach (object o in shotPath) {
                if (ReferenceEquals(o, val)) {
                    return true;
                }
            }
            return false;
        }

        #endregion

    }
}
