/*
 * Joins a surface options panel and a font panel into one editor for a FullDrawOption, re-raising
 * their events with this panel as sender. A DrawOptChanged from either child raises this panel's
 * DrawOptChanged; only the surface panel's colour dialog events are forwarded. SetDataValueToForm
 * loads the text and surface options into the two child panels and SetFormValueToData writes them
 * back, text first in both.
 */
using System;
using System.Windows.Forms;
using Melmevan.Draw2d;

namespace Melmevan.Forms {
    /// <summary>
    /// 描画オプション設定一式の入力パネル
    /// </summary>
    public partial class FullDrawOptPanel : UserControl {
        #region イベント
        public event EventHandler DrawOptChanged;
        public event EventHandler ColorDialogShowing;
        public event EventHandler ColorDialogClosed;
        #endregion

        public FullDrawOptPanel() {
            InitializeComponent();
            // The child panels exist only after InitializeComponent, so the subscriptions must
            // follow it.
            this.pnlSurface.DrawOptChanged += PnlSurface_DrawOptChanged;
            this.pnlSurface.ColorDialogClosed += OnColorDialogClosed;
            this.pnlSurface.ColorDialogShowing += OnColorDialogShowing;

            this.pnlTxtDrawOpt.DrawOptChanged += PnlTxtDrawOpt_DrawOptChanged; ;
        }


        private void PnlTxtDrawOpt_DrawOptChanged(object sender, EventArgs e) {
            this.FireDrawOptChanged();
        }

        private void PnlSurface_DrawOptChanged(object sender, EventArgs e) {
            this.FireDrawOptChanged();
        }

        /// <summary>
        /// Virtual so a subclass can act before the event is raised again; the child's EventArgs
        /// are passed on unchanged.
        /// </summary>
        protected virtual void OnColorDialogClosed(object sender, EventArgs e) {
            this.FireColorDialogClosed(e);
        }
        protected virtual void OnColorDialogShowing(object sender, EventArgs e) {
            this.FireColorDialogShowing(e);
        }


        #region イベント発行
        protected void FireColorDialogClosed(EventArgs e) {
            if (ColorDialogClosed != null) {
                ColorDialogClosed(this, e);
            }
        }
        protected void FireColorDialogShowing(EventArgs e) {
            if (ColorDialogShowing != null) {
                ColorDialogShowing(this, e);
            }
        }
        /// <summary>
        /// Always sends EventArgs.Empty, whichever child reported the change.
        /// </summary>
        private void FireDrawOptChanged() {
            if (DrawOptChanged == null) {
                return;
            }
            DrawOptChanged(this, EventArgs.Empty);
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// drawOpt must not be null; its TextDrawOpt and SurfaceDrawOpt go to the font and surface
        /// panels respectively.
        /// </summary>
        public void SetFormValueToData(FullDrawOption drawOpt) {
            this.pnlTxtDrawOpt.SetFormValueToData(drawOpt.TextDrawOpt);
            this.pnlSurface.SetFormValueToData(drawOpt.SurfaceDrawOpt);
        }
        public void SetDataValueToForm(FullDrawOption drawOpt) {
            this.pnlTxtDrawOpt.SetDataValueToForm(drawOpt.TextDrawOpt);
            this.pnlSurface.SetDataValueToForm(drawOpt.SurfaceDrawOpt);
        }

        #endregion
    }
}
