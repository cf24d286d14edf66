/*
 * Keeps undo and redo histories as two stacks of mememtos. Push records a new change and empties
 * the redo stack. Undo pops the newest undo entry and calls Restore on it, which applies the
 * reversal and returns the mememto for the opposite direction; that result is pushed onto the redo
 * stack. Redo mirrors this in the other direction. Each operation then raises its event with the
 * mememtos involved, and MaxSize is applied to both stacks together.
 */
using Melmevan.Events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Melmevan.Undo {
    /// <summary>
    /// Undo/Redoを管理するバッファクラス。
    /// </summary>
    public class UndoBuffer {

        #region プロパティ

        /// <summary>Undo可能かどうか</summary> 
        public bool Undoable { get { return UndoStack != null && UndoStack.Count > 0; } }

        /// <summary>Redo可能かどうか</summary> 
        public bool Redoable { get { return RedoStack != null && RedoStack.Count > 0; } }

        /// <summary>バッファの最大サイズ</summary> 
        public int MaxSize { get { return UndoStack.MaxSize; } set { UndoStack.MaxSize = value; RedoStack.MaxSize = value; } }

        /// <summary>Undoバッファの数</summary> 
        public int UndoCount { get { return UndoStack.Count; } }

        /// <summary>Redoバッファの数</summary> 
        public int RedoCount { get { return RedoStack.Count; } }

        /// <summary>Undo名称一覧</summary> 
        public List<string> UndoNames { get { return GetNames(this.UndoStack); } }

        /// <summary>Redo名称一覧</summary> 
        public List<string> RedoNames { get { return GetNames(this.RedoStack); } }

        /// <summary>Undoを格納するバッファ</summary> 
        protected FixSizeStack<IMememto> UndoStack { get; set; } = new FixSizeStack<IMememto>();

        /// <summary>Redoを格納するバッファ</summary>       
        protected FixSizeStack<IMememto> RedoStack { get; set; } = new FixSizeStack<IMememto>();

        #endregion

        #region イベント

        /// <summary>Undo情報格納後に発生するイベント</summary>
        public event EventHandler<UndoEventArgs> UndoSaved;

        /// <summary>Undo実行後に発生するイベント</summary>
        public event EventHandler<UndoEventArgs> Undid;

        /// <summary>Redo実行後に発生するイベント</summary>
        public event EventHandler<UndoEventArgs> Redid;

        /// <summary>クリア後に発生するイベント</summary>
        public event EventHandler<UndoEventArgs> Cleared;    

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public UndoBuffer() {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="maxSize"><see cref="MaxSize"/></param>
        public UndoBuffer(int maxSize) {
            // Setting MaxSize through the property applies the same limit to both the undo and
            // redo stacks.
            this.MaxSize = maxSize;
        }

        /// <summary>
        /// 次Undoする<see cref="IMememto"/>を取得する。
        /// <see cref="Undoable"/> が false の場合は呼び出さないこと。
        /// </summary> 
        /// <returns>次Undoする<see cref="IMememto"/></returns>
        public IMememto PeekUndo() {
            return UndoStack.Peek();
        }

        /// <summary>
        /// 次Redoする<see cref="IMememto"/>を取得する。
        /// <see cref="Redoable"/> が false の場合は呼び出さないこと。
        /// </summary>
        /// <returns>次Redoする<see cref="IMememto"/></returns>
        public IMememto PeekRedo() {
            return RedoStack.Peek();
        }

        /// <summary>
        /// 次Undoする<see cref="IMememto"/>群を取得
        /// </summary>
        /// <param name="cnt">Peekする数量</param>
        /// <returns>次Undoする<see cref="IMememto"/>群</returns>
        public List<IMememto> PeekUndo(int cnt ) {
            return Peek(UndoStack, cnt);
        }

        /// <summary>
        /// 次Redoする<see cref="IMememto"/>群を取得
        /// </summary>
        /// <param name="cnt">Peekする数量</param>
        /// <returns>次Redoする<see cref="IMememto"/>群</returns>
        public List<IMememto> PeekRedo(int cnt)
        {
            return Peek(RedoStack, cnt);
        }

        /// <summary>
        /// Collects up to cnt entries in the stack's enumeration order without removing any. A cnt
        /// of zero or less returns an empty list, and fewer entries are returned when the stack
        /// holds fewer than cnt.
        /// </summary>
        private List<IMememto> Peek(FixSizeStack<IMememto> stack, int cnt) {
            List<IMememto> ret = new List<IMememto>();
            IEnumerator<IMememto> enumerator = stack.GetEumerator();
            while (ret.Count < cnt && enumerator.MoveNext()) {
                ret.Add(enumerator.Current);
            }
            return ret;
        }

        /// <summary>
        /// Undo情報を格納する。同時に Redo情報はすべて破棄される。
        /// </summary>
        /// <param name="mememto">Undo情報</param>
        public void Push(IMememto mememto) {
            // Redo entries describe changes that followed the old state, so they are discarded
            // once a new change is recorded. The event is raised last, so handlers see the updated
            // counts.
            UndoStack.Push(mememto);
            RedoStack.Clear();

            FireUndoSaved(mememto);
        }

        /// <summary>
        /// 1つUndoする。このメソッド呼び出し後に新しくUndo情報を Pushしないと Redoバッファはクリアされない。
        /// </summary>
        public virtual void Undo() {
            // When the undo stack is empty nothing changes and no event is raised.
            if (!Undoable) {
                return;
            }
            // The popped entry is consumed: Restore applies it and returns the inverse, so the
            // same change can later be redone from the redo stack.
            IMememto redoMememto = UndoStack.Pop().Restore();
            RedoStack.Push(redoMememto);

            FireUndid(redoMememto);
        }

        /// <summary>
        /// 1つRedoする。このメソッド呼び出し後に新しくUndo情報を Pushしないと Redoバッファはクリアされない。
        /// </summary>
        public virtual void Redo() {
            if (!Redoable) {
                return;
            }
            // Mirror of Undo: the restored result goes back onto the undo stack, so alternating
            // Undo and Redo moves one change back and forth between the two stacks.
            IMememto undoMememto = RedoStack.Pop().Restore();
            UndoStack.Push(undoMememto);

            FireRedid(undoMememto);
        }

        /// <summary>
        /// 指定した回数分Undoする。 バッファに入っている残りの回数を上回った場合は Undoバッファ数分 Undoする。
        /// </summary>
        /// <param name="count">Undo回数</param>
        public virtual void Undo(int count) {
            // Clamping keeps the loop within the stack: with count 5 and 3 undo entries, num is 3
            // and all three are undone. A zero or negative count gives num of 0 or less, so
            // nothing is undone, yet Undid is still raised with an empty list.
            int num = Math.Min(count, this.UndoCount);
            List<IMememto> redoMememto = new List<IMememto>();
            // Entries are undone newest first, and the list handed to the event keeps that order.
            for (int i = 0; i < num; i++) {
                IMememto mem = UndoStack.Pop().Restore();
                RedoStack.Push(mem);
                redoMememto.Add(mem);
            }

            // A single event covers the whole run, not one per step.
            FireUndid(redoMememto);
        }

        /// <summary>
        /// 指定した回数分Redoする。 バッファに入っている残りの回数を上回った場合は Redoバッファ数分 Redoする。
        /// </summary>
        /// <param name="count">Redo回数</param>
        public virtual void Redo(int count) {
            // Same clamping as Undo(int): with count 2 and 4 redo entries, only the two newest are
            // redone, and Redid is raised even when num is 0.
            int num = Math.Min(count, this.RedoCount);
            List<IMememto> undoMememto = new List<IMememto>();
            for (int i = 0; i < num; i++) {
                IMememto mem = RedoStack.Pop().Restore();
                UndoStack.Push(mem);
                undoMememto.Add(mem);
            }

            FireRedid(undoMememto);
        }

        /// <summary>
        /// バッファをクリアする。
        /// </summary>
        public virtual void Clear() {
            // Clearing stacks that are already empty does nothing and raises no Cleared event.
            if (!Undoable && !Redoable) {
                return;
            }
            UndoStack.Clear();
            RedoStack.Clear();

            // Handlers get only the buffer here, since no single mememto belongs to a clear.
            if (this.Cleared != null) {
                this.Cleared(this, new UndoEventArgs(this));
            }
        }

        /// <summary>
        /// Each Fire method returns early when nobody is subscribed, because invoking a null
        /// delegate would throw.
        /// </summary>
        private void FireUndoSaved(IMememto mememto) {
            if (this.UndoSaved == null) {
                return;
            }
            this.UndoSaved(this, new UndoEventArgs(this, mememto));
        }

        private void FireRedid(IMememto redoMememto) {
            if (this.Redid == null) {
                return;
            }
            this.Redid(this, new UndoEventArgs(this, redoMememto));
        }

        private void FireUndid(IMememto undoMememto) {
            if (this.Undid == null) {
                return;
            }
            this.Undid(this, new UndoEventArgs(this, undoMememto));
        }

        /// <summary>
        /// The list overloads serve the multi-step Undo and Redo, so handlers receive every mememto
        /// from one call in a single event.
        /// </summary>
        private void FireRedid(List<IMememto> mememtoes) {
            if (this.Redid == null) {
                return;
            }
            this.Redid(this, new UndoEventArgs(this, mememtoes));
        }

        private void FireUndid(List<IMememto> mememtoes) {
            if (this.Undid == null) {
                return;
            }
            this.Undid(this, new UndoEventArgs(this, mememtoes));
        }

        /// <summary>
        /// Names are collected in the stack's enumeration order, one per entry, without changing
        /// the stack.
        /// </summary>
        private static List<string> GetNames(FixSizeStack<IMememto> stack) {
            List<string> ret = new List<string>();
            IEnumerator<IMememto> enumerator = stack.GetEumerator();
            while (enumerator.MoveNext()) {
                ret.Add(enumerator.Current.Name);
            }
            return ret;
        }

        #endregion

    }
}
