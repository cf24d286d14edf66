using System.Windows.Forms;
using Melmevan;

namespace Melmevan.Forms {
    public class NumInputHistoryForm : InputHistoryForm<decimal, NumTextBox> {
        public NumInputHistoryForm() : base() {
        }
        public NumInputHistoryForm(NumTextBox inputCtrl)
            : base(inputCtrl) {
            // Right-aligned input shows its history list right-to-left so the numbers line up.
            if(inputCtrl.TextAlign == HorizontalAlignment.Right) {
                ListBox.RightToLeft = RightToLeft.Yes;
            }
        }

        /// <summary>
        /// Parse throws on empty or non-numeric text, so hiding the popup with invalid input will
        /// throw.
        /// </summary>
        protected override decimal GetInputingValue() {
            InputCtrl.Text = InputCtrl.Text;
            return decimal.Parse(InputCtrl.Text);
        }

        protected override void InitEventHandlers() {
            base.InitEventHandlers();
        }

        /// <summary>
        /// The chosen value is written to the input before the popup hides and raises ItemSelected.
        /// </summary>
        protected override void OnItemSelected() {
            InputCtrl.Value = SelectedItem;
            base.OnItemSelected();
        }
    }
}
