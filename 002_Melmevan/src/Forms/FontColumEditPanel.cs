using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// DataGridViewFontColumn の編集コントロール。
    /// セルにはフォント名を表示し、セルの下にフォント入力パネルと OK/キャンセルを開く。
    /// </summary>
    public class FontColumEditPanel : UserControl, IDataGridViewEditingControl
    {
        private readonly Label lblName;
        private readonly FontPanel pnlFont;
        private readonly Button btnOk;
        private readonly Button btnCancel;
        private readonly ToolStripDropDown dropDown;

        /// <summary>OK 押下イベント</summary>
        public event EventHandler OkClick;

        /// <summary>キャンセル押下イベント</summary>
        public event EventHandler CancelClick;

        /// <summary>
        /// 編集中のフォント属性（取得のたびに画面の値から作る）
        /// </summary>
        public FontAttrib FontAttrib
        {
            get { return pnlFont.SelectedFontAttrib; }
            set
            {
                if (value == null) return;
                pnlFont.SelectedFontAttrib = value;
                lblName.Text = value.Name;
            }
        }

        public FontColumEditPanel()
        {
            lblName = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            Controls.Add(lblName);

            pnlFont = new FontPanel() { Location = new Point(0, 0), Size = new Size(202, 50) };
            btnOk = new Button() { Text = Resource.BtnOK, Bounds = new Rectangle(46, 52, 75, 23) };
            btnCancel = new Button() { Text = "キャンセル", Bounds = new Rectangle(124, 52, 75, 23) };
            var pnlPopup = new Panel() { Size = new Size(202, 78) };
            pnlPopup.Controls.AddRange(new Control[] { pnlFont, btnOk, btnCancel });
            dropDown = new ToolStripDropDown() { Padding = Padding.Empty };
            dropDown.Items.Add(new ToolStripControlHost(pnlPopup) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = pnlPopup.Size });

            btnOk.Click += (sender, e) =>
            {
                dropDown.Close();
                OkClick?.Invoke(this, e);
            };
            btnCancel.Click += (sender, e) =>
            {
                dropDown.Close();
                CancelClick?.Invoke(this, e);
            };
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // 編集が終わってセルが隠れたら入力パネルも閉じる
            if (!Visible) dropDown.Close();
            base.OnVisibleChanged(e);
        }

        #region IDataGridViewEditingControl メンバ
        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get { return FontAttrib; }
            set { FontAttrib = value as FontAttrib; }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor { get { return Cursor; } }

        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            BackColor = dataGridViewCellStyle.BackColor;
            ForeColor = dataGridViewCellStyle.ForeColor;
            Font = dataGridViewCellStyle.Font;
        }

        /// <summary>キーはすべてグリッドに任せる</summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            return false;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>編集開始時にセルの下へ入力パネルを開く</summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            dropDown.Show(this, new Point(0, Height));
        }
        #endregion
    }
}
