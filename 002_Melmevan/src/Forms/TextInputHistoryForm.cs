/*
 * History popup for a plain TextBox that treats empty text as no input, so nothing is saved for
 * it, and writes a chosen entry into the box's Text.
 */
using System.Windows.Forms;
using Melmevan;

namespace Melmevan.Forms {
    public class TextInputHistoryForm : InputHistoryForm<string, TextBox> {
        public TextInputHistoryForm() : base() {
        }
        public TextInputHistoryForm(TextBox inputCtrl)
            : base(inputCtrl) {
        }

        protected override string GetInputingValue() {
            return string.IsNullOrEmpty(InputCtrl.Text) ? null : InputCtrl.Text;
        }
        protected override void InitEventHandlers() {
            base.InitEventHandlers();
        }

        protected override void OnItemSelected() {
            // Set before the base call so ItemSelected handlers already see the new text.
            InputCtrl.Text = SelectedItem;
            base.OnItemSelected();
        }
    }
}
