/*
 * A TabControl that can owner-draw its tab headers. Each tab is filled with a background and
 * centered, ellipsis-trimmed text, and the strip beyond the last tab is painted in EmptyTabColor.
 * Colors start from SelTabBkColor and SelTabTextColor for the selected tab, or from the control
 * defaults otherwise. They then pass through the optional TabBgColorGetter and TabTextColorGetter
 * delegates, which receive the tab page and the color chosen so far. Setting HorizontalTabText
 * switches DrawMode, so OnDrawItem runs only while owner drawing is on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Melmevan.Forms
{
    /// <summary>
    /// 拡張タブコントロールクラスを定義します。
    /// </summary>
    public class TabControlEx : TabControl
    {
        /// <summary>
        /// The field starts true without touching DrawMode, so owner drawing begins only once the
        /// property is assigned.
        /// </summary>
        private bool horizontalTabText = true;

        /// <summary>
        /// タブのテキストを水平方向に出力するかどうかを取得または設定します。
        /// </summary>
        public bool HorizontalTabText
        {
            get
            {
                return this.horizontalTabText;
            }

            set
            {
                this.horizontalTabText = value;
                this.DrawMode = value ? TabDrawMode.OwnerDrawFixed : TabDrawMode.Normal;
            }
        }

        /// <summary>
        /// タブの背景色を取得または設定するデリゲートを取得または設定します。　
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<TabPage, Color, Color> TabBgColorGetter { get; set; }

        /// <summary>
        /// タブの文字色を取得または設定するデリゲートを取得または設定します。　
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<TabPage, Color, Color> TabTextColorGetter { get; set; }

        /// <summary>
        /// 選択されたタブの背景色を取得または設定します。　
        /// </summary>
        public virtual Color SelTabBkColor { get; set; } = Color.Blue;

        /// <summary>
        /// 選択されたタブの文字色を取得または設定します。　
        /// </summary>
        public virtual Color SelTabTextColor { get; set; } = Color.White;

        /// <summary>
        /// 空欄のタブ色を取得または設定します。　
        /// </summary>
        public virtual Color EmptyTabColor { get; set; } = Color.White;

        /// <summary>
        /// One StringFormat shared by all instances: text is centered both ways, kept on one line
        /// and trimmed with an ellipsis when it is too wide.
        /// </summary>
        private static StringFormat StrFmt { get; set; } = new StringFormat()
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap
        };

        /// <summary>
        /// TabControlExのインスタンスを生成します。
        /// </summary>
        public TabControlEx() : base()
        {
        }

        /// <summary>
        /// Paints the specified control in a background.
        /// </summary>
        /// <param name="pevent">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);

            // With no tabs there is no last tab rectangle to measure from.
            if (TabPages.Count == 0)
            {
                return;
            }

            Rectangle lastRect = GetTabRect(TabPages.Count - 1);
            // The fill is offset by the control's Left and Top. For example, a last tab ending at
            // x=200 with Left=10 and Width=500 fills from x=210, 300 wide.
            RectangleF remainingRect = new RectangleF(lastRect.X + lastRect.Width + this.Left, this.Top + lastRect.Y, this.Width - (lastRect.X + lastRect.Width), lastRect.Height);
            pevent.Graphics.FillRectangle(new SolidBrush(this.EmptyTabColor), remainingRect);
        }

        /// <summary>
        /// タブの描画。
        /// </summary>
        /// <param name="e">イベント引数。</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Indexes outside the current pages are ignored.
            if (e.Index < 0 || e.Index >= this.TabPages.Count)
            {
                return;
            }

            var g = e.Graphics;
            var tg = this.TabPages[e.Index];
            var text = tg.Text;

            // タブの文字を描画
            Brush txBrush = null;
            Color bgColor;
            Color txColor;
            // State is compared for exact equality with Selected, so a selected tab with extra
            // state flags such as Focus gets the unselected colors.
            if (e.State == DrawItemState.Selected)
            {
                // 選択中のタブの色を設定
                bgColor = this.SelTabBkColor;
                txColor = this.SelTabTextColor;
            }
            else
            {
                // DefaultBackColor and DefaultForeColor are Control's static defaults, not this
                // control's BackColor and ForeColor.
                bgColor = DefaultBackColor;
                txColor = DefaultForeColor;
            }
            if (TabBgColorGetter != null)
            {
                // The getter gets the page and the color chosen so far and returns the one to use,
                // so returning the second argument keeps the default.
                bgColor = TabBgColorGetter(tg, bgColor);
            }
            if (TabTextColorGetter != null)
            {
                txColor = TabTextColorGetter(tg, txColor);
            }
            g.FillRectangle(new SolidBrush(bgColor), e.Bounds);
            txBrush = new SolidBrush(txColor);
            g.DrawString(text, this.Font, txBrush, e.Bounds, StrFmt);

            // 空欄のタブを描画
            DrawEmptyTab(e);
        }

        /// <summary>
        /// Draw empty tab
        /// </summary>
        /// <param name="e">引数</param>
        protected virtual void DrawEmptyTab(DrawItemEventArgs e)
        {
            // Runs after each tab is drawn, repainting the area right of the last tab each time,
            // in the control's own coordinates.
            Rectangle lastRect = GetTabRect(TabPages.Count - 1);
            RectangleF remainingRect = new RectangleF(lastRect.Right, lastRect.Y, this.Width - lastRect.Right, lastRect.Height);

            switch (this.Alignment)
            {
                // Top alignment grows the fill 5 px up and 1 px left. For example, a last tab at
                // (120, 2, 80, 20) in a 500-wide control gives (199, -3, 301, 25).
                case TabAlignment.Top:
                    remainingRect.Y -= 5;
                    remainingRect.Height += 5;
                    remainingRect.X -= 1;
                    remainingRect.Width += 1;
                    break;

                case TabAlignment.Bottom:
                    remainingRect.Height += 5;
                    remainingRect.X -= 1;
                    remainingRect.Width += 1;
                    break;

                // Left and Right alignment only widen the fill by 5 px, extending it leftward for
                // Left; its starting point still comes from the last tab's right edge.
                case TabAlignment.Left:
                    remainingRect.X -= 5;
                    remainingRect.Width += 5;
                    break;

                case TabAlignment.Right:
                    remainingRect.Width += 5;
                    break;
            }

            var brush = new SolidBrush(this.EmptyTabColor);
            e.Graphics.FillRectangle(brush, remainingRect);
        }
    }
}
