/*
 * Panel that edits a line's color, style and width and copies these values to and from a
 * LineDrawOption. SetDataValueToForm loads values into the controls with change notifications
 * suppressed and then refreshes the preview, and SetFormValueToData writes the controls' current
 * values back. A user edit in any of the three controls raises DrawOptChanged, and color or width
 * edits also update the sample lines drawn in the style combo. The layout properties move child
 * controls rather than holding state of their own.
 */
using Melmevan.Draw2d;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public partial class LineDrawOptPanel : UserControl
    {
        #region フィールド
        /// <summary>
        /// True while SetDataValueToForm pushes values into the controls, so the change handlers
        /// they trigger do not raise DrawOptChanged for a programmatic load.
        /// </summary>
        protected bool _suspendEvnet;
        #endregion

        #region ユーザー定義イベント
        /// <summary>
        /// データ変更イベント
        /// </summary>
        public event EventHandler DrawOptChanged;

        /// <summary>
        /// Raised through FireColorDialogShowing with this panel as sender.
        /// </summary>
        public event EventHandler ColorDialogShowing;

        public event EventHandler ColorDialogClosed;
        #endregion

        #region プロパティ
        /// <summary>
        /// Exposed to the designer and stored as the group box caption.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return gpMain.Text; }
            set { gpMain.Text = value; }
        }

        public int Col2LeftPadding
        {
            // Gap in pixels between the style label's right edge and the combo; with the designer
            // layout, lblStyle.Right is 6 + 37 = 43 and the combo starts at 48, so this returns 5.
            get { return cmbStyle.Left - lblStyle.Right; }
            set
            {
                cmbStyle.Left = lblStyle.Right + value;
                // Stretches the combo so it ends 8 px inside the group box; e.g. a value of 10
                // gives Left = 43 + 10 = 53 and Width = 171 - 53 - 8 = 110.
                cmbStyle.Width = gpMain.Width - cmbStyle.Left - 8;
            }
        }

        public bool GroupBoxVisible
        {
            get { return gpMain.Visible; }
            set
            {
                // Visibility is applied before the early return, so a repeated call still sets it
                // even when the controls are not moved.
                gpMain.Visible = value;
                var controls = new System.Collections.Generic.List<Control>
                {
                    lblStyle, cmbStyle, lblWidth, txtWidth, lblColor, btnColor
                };
                Control parent = gpMain;
                // When the group box is hidden, the six controls are moved onto the panel itself
                // so they stay visible.
                if (!value) parent = this;
                // Returns if the controls already sit under the target parent, so repeated calls
                // do not shift them by 8 px again.
                if (parent == lblStyle.Parent) return;
                for (int i = 0; i < controls.Count; i++)
                {
                    var ctl = controls[i];
                    ctl.Parent = parent;
                    // Shifts controls up 8 px when leaving the group box and down 8 px when
                    // returning, offsetting the space taken by the group box caption.
                    if (parent == this) ctl.Top -= 8;
                    else ctl.Top += 8;
                }
            }
        }

        public bool ColorVisible
        {
            get { return btnColor.Visible; }
            set
            {
                int width = btnColor.Right;
                btnColor.Visible = value;
                lblColor.Visible = value;
                // When hidden, the width box is right-aligned where the button ended (Right stays
                // valid while invisible); e.g. 163 gives txtWidth.Left 140 and lblWidth.Left 104.
                // When shown, it ends 3 px before the color label: 120 - 3 = 117, Left 94, label
                // at 58.
                if (!value) width = btnColor.Right;
                else width = lblColor.Left - 3;
                txtWidth.Left = width - txtWidth.Width;
                lblWidth.Left = txtWidth.Left - 3 - lblWidth.Width;
            }
        }
        #endregion

        #region コンストラクタ
        public LineDrawOptPanel()
        {
            InitializeComponent();
            // Overrides the designer minimum so the width cannot be entered below zero.
            txtWidth.Minimum = 0;
            // Handlers are attached after InitializeComponent, so the designer's initial values
            // raise no events.
            txtWidth.ValueChanged += TxtWidth_ValueChanged;
            btnColor.ColorSelected += BtnColor_ColorSelected;
            cmbStyle.SelectedIndexChanged += CmbStyle_SelectedIndexChanged;
        }
        #endregion

        #region メソッド
        public void SetFormValueToData(LineDrawOption drawOpt)
        {
            // Fills the caller's object in place; the width is read as FloatValue and narrowed to
            // float.
            drawOpt.Argb = new Argb(btnColor.SelectedColor);
            drawOpt.Style = cmbStyle.SelectedItem;
            drawOpt.Width = (float)txtWidth.FloatValue;
        }

        public void SetDataValueToForm(LineDrawOption value)
        {
            _suspendEvnet = true;
            btnColor.SelectedColor = value.Argb.Color;
            txtWidth.FloatValue = value.Width;
            cmbStyle.SelectedItem = value.Style;
            _suspendEvnet = false;
            // Called explicitly because the handlers run no update when the loaded values equal
            // the current ones.
            UpdatePreview();
        }

        private void FireDrawOptChanged()
        {
            if (_suspendEvnet) return;
            DrawOptChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnColorDialogClosed(object sender, EventArgs e)
        {
            FireColorDialogClosed(e);
        }

        protected virtual void OnColorDialogShowing(object sender, EventArgs e)
        {
            FireColorDialogShowing(e);
        }

        protected void FireColorDialogClosed(EventArgs e)
        {
            ColorDialogClosed?.Invoke(this, e);
        }

        protected void FireColorDialogShowing(EventArgs e)
        {
            ColorDialogShowing?.Invoke(this, e);
        }

        /// <summary>
        /// Color and width change how the sample lines look, so they refresh the preview before
        /// notifying.
        /// </summary>
        protected virtual void BtnColor_ColorSelected(object sender, EventArgs e)
        {
            UpdatePreview();
            FireDrawOptChanged();
        }

        protected virtual void CmbStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The style combo draws its own selected style, so only the notification is needed.
            FireDrawOptChanged();
        }

        protected virtual void TxtWidth_ValueChanged(object sender, EventArgs e)
        {
            UpdatePreview();
            FireDrawOptChanged();
        }

        protected virtual void UpdatePreview()
        {
            cmbStyle.LineColor = btnColor.SelectedColor;
            cmbStyle.LineWidth = (float)txtWidth.FloatValue;
            // Copies color and width into the combo and repaints it so every item is drawn with
            // them.
            cmbStyle.Invalidate(true);
        }
        #endregion
    }
}
