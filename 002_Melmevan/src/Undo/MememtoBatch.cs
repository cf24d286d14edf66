using System.Collections;
using System.Collections.Generic;

namespace Melmevan.Undo {
    /// <summary>
    /// 複数行い操作した場合、その操作を１つにまとめて、
    /// 複数回のUndo/Redoにしない機能スタブクラスです。
    /// <see cref="IMememto"/> を複数格納することで可能にします。
    /// </summary>
    public class MememtoBatch :AbstractMememto ,IEnumerable<IMememto> {

        #region プロパティ

        /// <summary>格納された <see cref="IMememto"/> の数</summary>
        public int Count { get{ return this.Mememtoes.Count; } }

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MememtoBatch() : this("") {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">名前</param>
        public MememtoBatch(string name) : this(name, new IMememto[] { }) {
        }

        /// <summary>
        /// Undo履歴を格納するコレクション。
        /// </summary>
        protected List<IMememto> Mememtoes { get; set; } = new List<IMememto>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="mememtoes"><see cref="IMememto"/>配列</param>
        public MememtoBatch(string name, IMememto[] mememtoes) : base(name) {
            this.Mememtoes.AddRange(mememtoes);
        }

        /// <summary>
        /// <see cref="IMememto"/> を格納します。
        /// </summary>
        /// <param name="mememto"><see cref="IMememto"/></param>
        public void Add(IMememto mememto) {
            // The collection can be replaced through the protected setter, so Add recreates it
            // when it is null.
            if (Mememtoes == null) {
                Mememtoes = new List<IMememto>();
            }
            Mememtoes.Add(mememto);
        }

        /// <summary>
        /// Undo/Redo実行処理。 格納された個々の <see cref="IMememto"/> を実行し、
        /// 逆の操作を行う <see cref="IMememto"/> を格納したBatchを生成する。
        /// </summary>
        /// <returns>逆の操作を行う <see cref="IMememto"/> を格納したBatch</returns>
        public override IMememto Restore() {
            // The returned batch holds the inverse of every child, so undo and redo can swap
            // batches indefinitely.
            MememtoBatch ret = new MememtoBatch(this.Name);
            ret.Name = this.Name;

            SetRestoredTo(ret);

            if (this.Mememtoes == null) {
                return ret;
            }
            // Children are restored newest first, so a later step that depends on an earlier one
            // is undone before it. The inverse batch then holds them in the reverse order, so
            // restoring it replays the original order.
            for (int i = this.Mememtoes.Count - 1; i >= 0; i--) {
                ret.Add(Mememtoes[i].Restore());
            }

            // Raised only after every child has been restored; on the null path no event is
            // raised.
            FireRestored();

            return ret;
        }

        /// <summary>
        /// <see cref="IMememto"/> を 取得する <see cref="IEnumerator"/> を返す
        /// </summary>
        /// <returns><see cref="IEnumerator"/></returns>
        public IEnumerator<IMememto> GetEnumerator() {
            return ((IEnumerable<IMememto>)Mememtoes).GetEnumerator();
        }

        /// <summary>
        /// <see cref="IMememto"/> を 取得する <see cref="IEnumerator"/> を返す
        /// </summary>
        /// <returns><see cref="IEnumerator"/></returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable<IMememto>)Mememtoes).GetEnumerator();
        }

        #endregion

    }
}
