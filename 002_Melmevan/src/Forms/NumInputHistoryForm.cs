/*
 * History popup for a NumTextBox holding decimal values, which writes a chosen entry into the
 * box's Value. Because decimal is never null, SaveItem records every value read on hide.
 */
using System.Windows.Forms;
using Melmevan;

namespace Melmevan.Forms {
    public class NumInputHistoryForm : InputHistoryForm<decimal, NumTextBox> {
        public NumInputHistoryForm() : base() {
        }
        public NumInputHistoryForm(NumTextBox inputCtrl)
            : base(inputCtrl) {
            if(inputCtrl.TextAlign == HorizontalAlignment.Right) {
                // Mirrors right-aligned input, so listed numbers sit on the same side as the box's
                // text.
                ListBox.RightToLeft = RightToLeft.Yes;
            }
        }

        /// <summary>
        /// Reads the input through the control's own Value parser, which handles empty text and
        /// custom symbols.
        /// </summary>
        protected override decimal GetInputingValue() {
            InputCtrl.Text = InputCtrl.Text;
            return InputCtrl.Value;
        }

        protected override void InitEventHandlers() {
            base.InitEventHandlers();
        }

        protected override void OnItemSelected() {
            // The value is set before the base call, so ItemSelected handlers already see it in
            // the box.
            InputCtrl.Value = SelectedItem;
            base.OnItemSelected();
        }
    }
}
