/*
 * Gives a WinForms form undo and redo of text box and combo box edits. The constructor walks the
 * control tree, stores a memento of each editable control's current value and hooks its change
 * event. Each later change pushes the previous value onto the undo buffer and records the new
 * value. Undo and redo set a flag while the base buffer restores values, so the change events
 * raised by those restores update the stored values without pushing new entries.
 */
using Melmevan.Events;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melmevan.Undo
{
    public class FormUndoBuffer : UndoBuffer
    {
        /// <summary>
        /// True only while an undo or redo is running. The change handlers check it so that the
        /// restore's own edits are not pushed.
        /// </summary>
        private bool Restoring { get; set; }

        /// <summary>
        /// Each control's memento of its value before the next change, as the change events fire
        /// after the value has changed.
        /// </summary>
        private Dictionary<Control, IMememto> Before { get; } = new Dictionary<Control, IMememto>();

        protected FormUndoBuffer() : base() { }

        /// <summary>
        /// Only controls present at construction are hooked.
        /// </summary>
        public FormUndoBuffer(Control ctrl)
            : base()
        {
            ListenValueChange(ctrl);
        }

        /*監聽TextBox*/
        private void ListenValueChange(Control ctrl)
        {
            // The children of a ContainerControl, Panel or GroupBox are walked.
            if (ctrl is ContainerControl || ctrl is Panel || ctrl is GroupBox)
            {
                // The recursion reaches nested panels and group boxes at any depth. Other control
                // types are neither walked nor hooked.
                for (int i = 0; i < ctrl.Controls.Count; i++)
                    ListenValueChange(ctrl.Controls[i]);
            }
            else if (ctrl is TextBox)
            {
                // The starting value is stored here so that the first edit has a before-value to
                // push.
                Before[ctrl] = new TextBoxMememto((TextBox)ctrl);
                ((TextBox)ctrl).TextChanged +=
                    new EventHandler(OnTextBoxChanged);
            }
            else if (ctrl is ComboBox)
            {
                Before[ctrl] = new ComboBoxMememto((ComboBox)ctrl);
                ((ComboBox)ctrl).SelectedIndexChanged +=
                    new EventHandler(FormUndoBuffer_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Only selection changes are hooked for combo boxes. Text typed into one does not push
        /// here.
        /// </summary>
        void FormUndoBuffer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Pushes the value before the change and keeps the new value for the next change.
            var mm = new ComboBoxMememto((ComboBox)sender);
            // During undo or redo the entry is still replaced, so the next user edit pushes the
            // restored value.
            if (!Restoring)
                this.Push(Before[(Control)sender]);
            Before[(Control)sender] = mm;
        }

        private void OnTextBoxChanged(object sender, EventArgs e)
        {
            var mm = new TextBoxMememto((TextBox)sender);
            if (!Restoring)
                this.Push(Before[(Control)sender]);
            Before[(Control)sender] = mm;
        }

        /// <summary>
        /// The finally clears Restoring even if a restore throws, so later edits are recorded
        /// again.
        /// </summary>
        public override void Redo()
        {
            try
            { Restoring = true; base.Redo(); }
            finally { Restoring = false; }
        }

        public override void Redo(int count)
        {
            try
            { Restoring = true; base.Redo(count); }
            finally { Restoring = false; }
        }

        public override void Undo()
        {
            try
            { Restoring = true; base.Undo(); }
            finally { Restoring = false; }
        }

        public override void Undo(int count)
        {
            try
            { Restoring = true; base.Undo(count); }
            finally { Restoring = false; }
        }

        /// <summary>
        /// Memento of a control's Text. Name mirrors the control's name and ignores any assignment.
        /// </summary>
        internal class CtrlValueMemto<T> : IMememto where T : Control
        {
            public event EventHandler<TagEventArgs<IMememto>> Restored;

            public virtual string Name { get { return Ctrl?.Name ?? ""; } set { } }

            public T Ctrl { get; set; }
            public string Text { get; set; }

            protected CtrlValueMemto() : base() { }

            public CtrlValueMemto(T ctrl)
                : base()
            {
                Ctrl = ctrl;
                Text = ctrl.Text;
            }

            public virtual IMememto Restore()
            {
                // The inverse captures the control's text before it is overwritten, which makes it
                // the redo memento.
                var rlt = new CtrlValueMemto<T>(Ctrl);
                // The text is assigned only when it differs, so an unchanged control raises no
                // TextChanged.
                if (Ctrl.Text != this.Text)
                    Ctrl.Text = this.Text;
                Ctrl.Focus();
                FireRestored();
                SetRestoredTo(rlt);
                return rlt;
            }

            private void SetRestoredTo(CtrlValueMemto<T> rlt)
            {
                if (Restored != null)
                    rlt.Restored += this.Restored;
            }

            private void FireRestored()
            {
                if (Restored != null)
                    Restored(this, new TagEventArgs<IMememto>(this));
            }
        }

        internal class TextBoxMememto : CtrlValueMemto<TextBox>
        {
            public TextBoxMememto(TextBox ctrl) : base(ctrl) { }
        }

        internal class ComboBoxMememto : CtrlValueMemto<ComboBox>
        {
            public int SelectedIndex { get; set; }
            public ComboBoxMememto(ComboBox ctrl)
                : base(ctrl)
            {
                // SelectedIndex is -1 when nothing is selected, and restoring -1 clears the
                // selection.
                SelectedIndex = ctrl.SelectedIndex;
            }
            /// <summary>
            /// Selection is restored before text. Setting SelectedIndex can change Text, so the
            /// saved text is applied afterwards and takes precedence.
            /// </summary>
            public override IMememto Restore()
            {
                var rlt = new ComboBoxMememto(Ctrl);
                rlt.Name = Name;
                if (this.SelectedIndex != Ctrl.SelectedIndex)
                    Ctrl.SelectedIndex = this.SelectedIndex;
                if (this.Text != Ctrl.Text)
                    Ctrl.Text = this.Text;
                Ctrl.Focus();
                return rlt;
            }
        }
    }
}
