/*
 * A DateTimePicker that can show an empty field, exposed as the nullable Value2. Blank is shown by
 * switching to a one-space custom format; the previous Format and CustomFormat are saved in
 * BakInfo and restored once a real date is set. Delete or Escape clears the value when
 * AllowNullDate is on, and value changes and dropdown close copy Value into Value2.
 */
using System;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// null書式文字列に対するDateTimePickerキーボード特定処理を無効にして
    /// null書式文字列にする機能
    /// </summary>
    public class DateTimePickerEx : DateTimePicker
    {
        protected const string BlankDateFormat = " ";
        /// <summary>
        /// DateTimeのフォーマットが
        /// パターン書式文字列からnull書式文字列に変更時
        /// パターン書式文字列にに変更した時のシステム既定の書式文字列を覚えておく。
        /// </summary>
        protected DateTimePickerBakInfo BakInfo { get; set; }
        protected class DateTimePickerBakInfo
        {
            public DateTimePickerFormat Format { get; set; }
            public String CustomFormat { get; set; }
            public DateTimePickerBakInfo(DateTimePickerEx picker)
            {
                Format = picker.Format;
                CustomFormat = picker.CustomFormat;
            }
            public void Restore(DateTimePickerEx picker)
            {
                picker.Format = Format;
                picker.CustomFormat = CustomFormat;
            }
        }
        protected DateTime? value2;
        /// <summary>Delete/Escキーでnull(空欄)にできる時true</summary>
        public bool AllowNullDate { get; set; } = true;
        /// <summary>null(空欄)を許容する日付値</summary>
        public DateTime? Value2
        {
            get { return value2; }
            set
            {
                var bak = value2;
                value2 = value;
                // A date with zero ticks (DateTime.MinValue) is treated as blank as well.
                if (value == null || value.Value.Ticks == 0)
                {
                    SetBlank();
                }
                else
                {
                    if (BakInfo != null)
                    {
                        // The saved format is restored before Value is set, so the date displays
                        // in its earlier format.
                        BakInfo.Restore(this);
                        BakInfo = null;
                    }
                    if (this.CustomFormat == BlankDateFormat)
                    {
                        //ここで措置しないと変更してもnullで変更できないことがある。
                        this.CustomFormat = "";
                    }
                    // Setting Value can re-enter Value2 through OnValueChanged with the same date;
                    // value2 is already updated, so that inner call raises no event.
                    this.Value = value.Value;
                }
                // Value2Changed fires only when the stored value actually differs, e.g. clearing
                // an already blank picker raises nothing.
                if (value2 != bak)
                {
                    Value2Changed?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler Value2Changed;
        protected virtual void SetBlank()
        {
            // Only the first switch to blank saves the format, so later calls cannot overwrite it
            // with the blank format.
            if (BakInfo == null)
            {
                BakInfo = new DateTimePickerBakInfo(this);
            }
            this.Format = DateTimePickerFormat.Custom;
            this.CustomFormat = BlankDateFormat;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (AllowNullDate)
            {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Escape)
                {
                    Value2 = null;
                    // Marking the key handled and returning keeps the base control from also
                    // acting on Delete or Escape.
                    e.Handled = true;
                    return;
                }
            }
            base.OnKeyDown(e);
        }
        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
            Value2 = this.Value;
        }
        // ドロップダウンが閉じた時のイベント
        protected override void OnCloseUp(EventArgs eventargs)
        {
            base.OnCloseUp(eventargs);
            // Copying again on close lets a blank picker become non-null when the date picked
            // equals the current Value, a case that raises no ValueChanged.
            Value2 = this.Value;
        }
    }
}
