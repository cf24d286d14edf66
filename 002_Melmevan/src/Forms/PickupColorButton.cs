/*
 * A button whose background color is its value. Clicking it opens a standard ColorDialog preset to
 * that color, and choosing a different color stores it in BackColor and raises ColorSelected. The
 * static hooks InitSelectedColor and SelectedColorSaver are shared by every instance. They receive
 * the dialog just before it is shown and just after it closes, whatever the result. Cancelling
 * raises SelectColorCanceled, and confirming the same color raises nothing. Text is kept empty so
 * that only the color shows.
 */
using Melmevan;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// PickupColorButtonのControlクラスを定義しています。
/// </summary>
namespace Melmevan.Forms
{
    /// <summary>
    /// 色選択ボタンクラスを定義します。
    /// </summary>
    public class PickupColorButton : Button
    {
        /// <summary>
        /// ダイアログ初期化時、色選択の色を登録
        /// </summary>
        public static Action<ColorDialog> InitSelectedColor;

        /// <summary>
        /// ダイアログ閉じる時、色選択色を登録
        /// </summary>
        public static Action<ColorDialog> SelectedColorSaver;

        /// <summary>
        /// 色選択ボタンで色を選択後に発生するイベントです。
        /// </summary>
        public event EventHandler ColorSelected;

        /// <summary>
        /// 色選択ボタンでダイアログキャンセルを押下時に発生するイベントです。
        /// </summary>
        public event EventHandler SelectColorCanceled;

        /// <summary>
        /// ボタンの背景色を取得する
        /// </summary>
        public Color SelectedColor
        {
            // The selected color lives in BackColor, so no separate field is kept and setting it
            // changes the button's appearance directly.
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        /// <summary>
        /// ボタンのテキストを取得する
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new string Text
        {
            get
            {
                // The getter also blanks base.Text, so reading Text yields an empty string even if
                // base.Text had been set some other way.
                return base.Text = "";
            }
            set
            {
                // Assigned values are discarded.
                base.Text = "";
            }
        }

        /// <summary>
		/// PickupColorButtonのインスタンスを生成します。
		/// </summary>
		public PickupColorButton() : this(Color.Black)
        {
        }

        /// <summary>
        /// PickupColorButtonのインスタンスを生成します。
        /// </summary>
        /// <param name="defColor">初期色</param>
        public PickupColorButton(Color defColor)
        {
            Text = "";
            this.SelectedColor = defColor;
            // Every click opens the dialog through the overridable PickupColorButton_Click.
            this.Click += PickupColorButton_Click;
        }

        /// <summary>
        /// ボタンが押下される時、発生するイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void PickupColorButton_Click(object sender, EventArgs e)
        {
            // ダイアログを起動
            ShowPickupDialog();
        }

        /// <summary>
        /// Windows標準のカラーダイアログを起動します。
        /// </summary>
        public virtual void ShowPickupDialog()
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                // InitSelectedColor runs after this preset and can therefore override it.
                dlg.Color = SelectedColor;

                this.OnDialogShowing(dlg);
                // The dialog is shown modally, owned by the form that contains the button.
                if (dlg.ShowDialog(this.FindForm()) == DialogResult.OK)
                {
                    // 色の値に更新された時、色変更通知する
                    if (SelectedColor.ToArgb() != dlg.Color.ToArgb())
                    {
                        // Colors are compared by ARGB value, not by Color equality, so a named
                        // color and an equal unnamed one count as unchanged. For example,
                        // Color.Red against Color.FromArgb(255, 0, 0) raises no event.
                        SelectedColor = dlg.Color;
                        this.FireColorSelected();
                    }
                }
                else
                {
                    // Any result other than OK raises the cancel event, not only the dialog's
                    // Cancel button.
                    this.FireSelectColorCancled();
                }
                // The saver runs for OK and cancel alike, before the using block disposes the
                // dialog.
                this.OnColorDialogClosed(dlg);
            }
        }

        /// <summary>
        /// ダイアログをカーソル位置の右下に表示する位置を、画面内に収まるように求めます。
        /// </summary>
		protected Point AdjustDlgLocationLowerRight(Size dlgSize)
        {
            // The method starts at the cursor position and only ever pulls it left or up. For
            // example, a cursor at (1900, 1000) with the chosen working area ending at right 1920
            // and bottom 1040, and a 300x400 dialog, gives (1620, 640).
            int x = Cursor.Position.X;
            int y = Cursor.Position.Y;

            // ダイアログは最も右のスクリーンを基準に表示する
            Screen rScreen = Screen.AllScreens[0];
            // Picks the screen whose working area extends furthest to the right; ties keep the
            // earlier screen. The screen under the cursor is not considered.
            foreach (Screen scr in Screen.AllScreens)
            {
                if (scr.WorkingArea.Right > rScreen.WorkingArea.Right)
                {
                    rScreen = scr;
                }
            }
            x = Math.Min(x, rScreen.WorkingArea.Right - dlgSize.Width);
            y = Math.Min(y, rScreen.WorkingArea.Bottom - dlgSize.Height);

            Point pos = new Point(x, y);
            return pos;
        }

        /// <summary>
        /// 色を選択ダイアログを閉じる時、現在選択された色を保存する処理を登録
        /// </summary>
        /// <param name="dlg">選択色ダイアログ</param>
        protected void OnColorDialogClosed(ColorDialog dlg)
        {
            // With no hook assigned the null-conditional call does nothing.
            SelectedColorSaver?.Invoke(dlg);
        }

        /// <summary>
        /// 色を選択ダイアログを表示する時、現在選択された色を表示する処理を登録
        /// </summary>
        /// <param name="dlg">選択色ダイアログ</param>
        protected void OnDialogShowing(ColorDialog dlg)
        {
            InitSelectedColor?.Invoke(dlg);
        }

        /// <summary>
        /// プロパティ「SelectedColorCanceled」イベントを発生させます。
        /// </summary>
        protected void FireSelectColorCancled()
        {
            // The sender is this button and the args are EventArgs.Empty, so handlers read the
            // state from the button itself.
            SelectColorCanceled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// プロパティ「SelectedColor」変更時に呼び出されるイベントします。
        /// </summary>
		protected void FireColorSelected()
        {
            ColorSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
