namespace Melmevan.Undo {
    /// <summary>
    /// 複数行い操作した場合、その操作を１つにまとめて、
    /// 複数回のUndo/Redoにしない機能スタブクラスです。
    /// Tagを保持出来ます。
    /// </summary>
    public class TagMememtoBatch<T> : MememtoBatch {

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TagMememtoBatch() : this("") {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">名前</param>
        public TagMememtoBatch(string name) : this(name, new IMememto[] { }) {
        }

        /// <summary>タグ</summary>
        public T Tag { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="mememtoes"><see cref="IMememto"/>配列</param>
        public TagMememtoBatch(string name, IMememto[] mememtoes) : base(name, mememtoes) {
        }

        /// <summary>
        /// Undo/Redo実行処理。 格納された個々の <see cref="IMememto"/> を実行し、
        /// 逆の操作を行う <see cref="IMememto"/> を格納したBatchを生成する。
        /// </summary>
        /// <returns>逆の操作を行う <see cref="IMememto"/> を格納したBatch</returns>
        public override IMememto Restore() {
            // As in the base batch, children are restored newest first; the tag is copied so it
            // survives each undo and redo.
            TagMememtoBatch<T> ret = new TagMememtoBatch<T>(this.Name);
            ret.Name = this.Name;
            ret.Tag = this.Tag;

            SetRestoredTo(ret);

            if (this.Mememtoes == null) {
                return ret;
            }
            for (int i = this.Mememtoes.Count - 1; i >= 0; i--) {
                ret.Add(Mememtoes[i].Restore());
            }

            FireRestored();

            return ret;
        }

        #endregion

    }
}
