/*
 * Edits a DimensionDrawOption: line style through the nested line panel, text style through the
 * font panel, the text-to-line offset, and the end-point kind (filled point or arrow) with its
 * size, length and angle. Every child change, whether a value, a radio button or a nested panel's
 * own DrawOptChanged, is forwarded as this control's single DrawOptChanged. SetDataValueToForm
 * loads an option into the controls and SetFormValueToData writes them back into a caller-supplied
 * object.
 */
using System;
using System.Windows.Forms;
using Melmevan.Draw2d;

namespace Melmevan.Forms {
	public partial class DimensionOptPanel : UserControl {

		public event EventHandler DrawOptChanged;

		/// <summary>
		/// イベント通知を止めるフラグ
		/// </summary>
		protected bool _suspendEvent;

		public DimensionOptPanel() {
			InitializeComponent();
			// Runs before the handlers are attached, so the designer default (rbPoint checked)
			// sets which inputs are enabled without raising DrawOptChanged.
			SynStatus();

			pnlLineDrawOpt.DrawOptChanged += PnlLineDrawOpt_DrawOptChanged;
			pnlTxtDrawOpt.DrawOptChanged += PnlTxtDrawOpt_DrawOptChanged;
			txtTextOffsetGear.ValueChanged += TxtTextOffsetGear_ValueChanged;
			// Both radio buttons sit in groupBox1, so switching kind unchecks one and checks the
			// other, and DrawOptChanged is raised once from each handler.
			rbPoint.CheckedChanged += RbFillPoint_CheckedChanged;
			txtPointGear.ValueChanged += TxtPointGear_ValueChanged;
			rbArrow.CheckedChanged += RbArrow_CheckedChanged;
			txtArrowLenGear.ValueChanged += TxtArrowLenGear_ValueChanged;
			txtArrowDegree.ValueChanged += TxtArrowDegree_ValueChanged;
		}

		private void TxtArrowDegree_ValueChanged(object sender, EventArgs e) {
			FireDrawOptChanged();
		}
		private void TxtArrowLenGear_ValueChanged(object sender, EventArgs e) {
			FireDrawOptChanged();
		}

		private void TxtPointGear_ValueChanged(object sender, EventArgs e) {
			FireDrawOptChanged();
		}

		private void TxtTextOffsetGear_ValueChanged(object sender, EventArgs e) {
			// When _suspendEvent is true, only this handler stays silent; the other handlers raise
			// regardless.
			if (_suspendEvent) {
				return;
			}
			FireDrawOptChanged();
		}

		private void PnlTxtDrawOpt_DrawOptChanged(object sender, EventArgs e) {
			FireDrawOptChanged();
		}

		private void PnlLineDrawOpt_DrawOptChanged(object sender, EventArgs e) {
			FireDrawOptChanged();
		}

		private void RbFillPoint_CheckedChanged(object sender, EventArgs e) {
			SynStatus();
			FireDrawOptChanged();
		}

		private void RbArrow_CheckedChanged(object sender, EventArgs e) {
			SynStatus();
			FireDrawOptChanged();
		}
		private void SynStatus() {
			// Only the inputs for the selected end-point kind are editable: the point size for a
			// filled point, the length and angle for an arrow.
			txtPointGear.Enabled = rbPoint.Checked;
			txtArrowDegree.Enabled = rbArrow.Checked;
			txtArrowLenGear.Enabled = rbArrow.Checked;
		}

		private void FireDrawOptChanged() {
			// With no subscribers there is nothing to invoke.
			if (DrawOptChanged == null) {
				return;
			}
			DrawOptChanged(this, EventArgs.Empty);
		}



		/// <summary>
		/// 画面表示項目情報をデータにセット
		/// </summary>
		/// <param name="rlt"></param>
		public void SetFormValueToData(DimensionDrawOption rlt) {
			pnlLineDrawOpt.SetFormValueToData(rlt.LineDrawOption);
			pnlTxtDrawOpt.SetFormValueToData(rlt.TextDrawOption);
			rlt.TextOffsetGear = txtTextOffsetGear.IntValue;
			// Any state other than rbPoint checked is stored as Arrow.
			rlt.Kind = rbPoint.Checked ? DimensionKind.FillPoint : DimensionKind.Arrow;
			rlt.PointSizeGear = txtPointGear.IntValue;
			rlt.ArrowLenGear = txtArrowLenGear.IntValue;
			rlt.ArrowDegree = txtArrowDegree.IntValue; 

		}
		/// <summary>
		/// 取得したデータを画面にセットする
		/// </summary>
		/// <param name="drawOpt"></param>
		public void SetDataValueToForm(DimensionDrawOption drawOpt) {
			pnlLineDrawOpt.SetDataValueToForm(drawOpt.LineDrawOption);
			pnlTxtDrawOpt.SetDataValueToForm(drawOpt.TextDrawOption);
			txtTextOffsetGear.IntValue = drawOpt.TextOffsetGear;
			// Setting Checked raises CheckedChanged when the value changes, so loading a different
			// kind re-runs SynStatus and raises DrawOptChanged.
			rbPoint.Checked = drawOpt.Kind == DimensionKind.FillPoint;
			txtPointGear.IntValue = drawOpt.PointSizeGear;
			rbArrow.Checked = drawOpt.Kind == DimensionKind.Arrow;
			txtArrowLenGear.IntValue = drawOpt.ArrowLenGear;
			// The cast drops any fraction, e.g. 30.7 shows as 30, and SetFormValueToData writes
			// back the integer.
			txtArrowDegree.IntValue = (int)drawOpt.ArrowDegree;
		}
	}
}
