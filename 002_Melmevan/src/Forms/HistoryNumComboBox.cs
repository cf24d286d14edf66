/*
 * Numeric combo box whose value lives in a private NumTextBox; range, decimal places and every
 * typed value property read and write that box. Text typed into the combo is parsed as a decimal
 * and passed to the box. The box's ValueChanged event then writes the value back as the combo's
 * selected item, so both directions end in the base class's SelectedItem.
 */
using Melmevan;
using System;
using System.Windows.Forms;

namespace Melmevan.Forms {
    public class HistoryNumComboBox : FixTypeComboBox<decimal> {
        /// <summary>
        /// Holds the value and the limits that the properties below forward to; the combo's own
        /// text is parsed into it.
        /// </summary>
        private NumTextBox NumTextBox { get;  set; } = new NumTextBox();
        public decimal Minimum {
            get {
                return NumTextBox.Minimum;
            }
            set {
                NumTextBox.Minimum = value;
            }
        }
        public decimal Maximum {
            get {
                return NumTextBox.Maximum;
            }
            set {
                NumTextBox.Maximum = value;
            }
        }
        public int DecimalPlaces {
            get {
                return NumTextBox.DecimalPlaces;
            }
            set {
                NumTextBox.DecimalPlaces = value;
            }
        }
        public decimal Value {
            get {
                return NumTextBox.Value;
            }
            set {
                NumTextBox.Value = value;
            }
        }
        public int IntValue {
            get {
                return NumTextBox.IntValue;
            }
            set {
                NumTextBox.IntValue = value;
            }
        }
        public double DoubleValue {
            get {
                return NumTextBox.DoubleValue;
            }
            set {
                NumTextBox.DoubleValue = value;
            }
        }
        public float FloatValue {
            get {
                return NumTextBox.FloatValue;
            }
            set {
                NumTextBox.FloatValue = value;
            }
        }
        public HistoryNumComboBox()
            : base() {
            DropDownStyle = ComboBoxStyle.DropDown;
            NumTextBox.ValueChanged += NumTextBox_ValueChanged;
            ComboBoxEx.TextChanged += ComboBox_TextChanged;
        }
        private void ComboBox_TextChanged(object sender, EventArgs e) {
            decimal value;
            // Text that does not parse as a decimal, such as an empty box or a lone "-", leaves
            // the current value unchanged.
            if (decimal.TryParse(ComboBoxEx.Text, out value)) {
                NumTextBox.Value = value;
            }
        }
        private void ComboBox_KeyDown(object sender, KeyEventArgs e) {

        }
        private void NumTextBox_ValueChanged(object sender, EventArgs e) {
            // Assigns through base.SelectedItem with the box's current value each time it changes.
            base.SelectedItem = NumTextBox.Value;
        }
    }
}
