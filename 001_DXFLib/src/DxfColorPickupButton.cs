/*
 * Turns a WinForms button into a color swatch: the button's background is the chosen color, and
 * clicking it opens a picker. With EnableTrueColor off, a click shows DxfColorSelectForm and works
 * in indexed colors through ColorIndex. With it on, a click shows the standard ColorDialog and
 * keeps any RGB value. Both paths raise ColorDialogShowing before the dialog appears, then either
 * ColorSelected or SelectColorCanceled, and finally ColorDialogClosed. SelectedColor, ColorIndex
 * and the hidden BackColor all read and write the same base BackColor, so every assignment passes
 * through one setter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace DXFLib
{
    public class DxfColorPickupButton : Button
    {
        // Event
        public event EventHandler ColorSelected;
        public event EventHandler SelectColorCanceled;
        public event EventHandler ColorDialogShowing;
        public event EventHandler ColorDialogClosed;

        /// <summary>
        /// Chooses which dialog OnClick opens and whether BackColor assignments pass through
        /// DxfColor.ToDxfSafeColor; changing it does not re-round the color already shown.
        /// </summary>
        public bool EnableTrueColor { get; set; }
        /// <summary>
        /// Derived on each read from the current background via DxfColor.FromColor; setting it
        /// converts the index with DxfColor.FromIndex and then goes through the BackColor setter
        /// below.
        /// </summary>
        public int ColorIndex
        {
            get { return DxfColor.FromColor(this.BackColor); }
            set { this.BackColor = DxfColor.FromIndex(value); }
        }

        public System.Drawing.Color SelectedColor
        {
            get { return BackColor; }
            set { this.BackColor = value; }
        }
        /// <summary>
        /// Hides rather than overrides Button.BackColor, so the rounding only applies when the
        /// control is used through this type; a Button-typed reference writes the base property
        /// directly.
        /// </summary>
        public new System.Drawing.Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                if (EnableTrueColor)
                {
                    base.BackColor = value;
                    return;
                }
                else
                {
                    // In indexed mode every assigned color, including those set through
                    // SelectedColor and ColorIndex, is passed through ToDxfSafeColor before it is
                    // stored.
                    base.BackColor = DxfColor.ToDxfSafeColor(value);
                }
            }
        }

        

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new string Text { get { return base.Text = ""; } set { base.Text = ""; } }

            

        public DxfColorPickupButton() : this(System.Drawing.Color.Black)
        {
        }

        /// <summary>
        /// EnableTrueColor is still false while this runs, so defColor always goes through
        /// ToDxfSafeColor, even if the caller turns true color on afterwards.
        /// </summary>
        public DxfColorPickupButton(System.Drawing.Color defColor)
        {
            this.Text = "";
            SelectedColor = defColor;
        }

        protected override void OnClick(EventArgs e)
        {
            if (EnableTrueColor)
            {
                ShowTrueColorDialog();
            }
            else
            {
                ShowDxfColorDialog();
            }
        }

        protected virtual void ShowDxfColorDialog()
        {
            DxfColorSelectForm frm = new DxfColorSelectForm();
            frm.ColorIndex = this.ColorIndex;
            // Positioning is done in Load, once the form knows its size, and ColorDialogShowing is
            // raised from here with the form as sender.
            frm.Load += (sender, evt) =>
            {
                // Overwrite default location
                frm.Location = JustDlgLocationLowerRight(frm.Size);
                if (ColorDialogShowing != null)
                {
                    ColorDialogShowing(sender, evt);
                }
            };

            var ret = frm.ShowDialog(this.FindForm());

            if (ret == DialogResult.OK)
            {
                // ColorSelected is raised on OK even when the index did not change, unlike the
                // true-color path.
                this.ColorIndex = frm.ColorIndex;
                if (ColorSelected != null)
                {
                    ColorSelected(this, EventArgs.Empty);
                }
            }
            else
            {
                if (SelectColorCanceled != null)
                {
                    SelectColorCanceled(this, EventArgs.Empty);
                }
            }
            // The sender is the dialog form, not this button, and the event fires after OK and
            // cancel alike.
            if(ColorDialogClosed != null)
            {
                ColorDialogClosed(frm, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts at the cursor and only pulls the point left or up so the dialog fits inside the
        /// working area of the screen that reaches farthest right. Example: cursor (1800, 1000),
        /// that screen's right 1920 and bottom 1040, dialog 300x200 gives X = min(1800, 1620) =
        /// 1620 and Y = min(1000, 840) = 840.
        /// </summary>
        private Point JustDlgLocationLowerRight(Size dlgSize)
        {
            // Default to left/bottom corner of mouse ptr
            int destX = Cursor.Position.X;
            int destY = Cursor.Position.Y;

            // Pick the screen whose working area reaches farthest right
            Screen temp = Screen.AllScreens[0];
            foreach (Screen screen in Screen.AllScreens)
            {
                if(screen.WorkingArea.Right > temp.WorkingArea.Right)
                {
                    temp = screen;
                }
            }
            destX = Math.Min(destX, temp.WorkingArea.Right - dlgSize.Width);
            destY = Math.Min(destY, temp.WorkingArea.Bottom - dlgSize.Height);

            return new Point(destX, destY);
        }

        protected virtual void ShowTrueColorDialog()
        {
            
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = this.SelectedColor;

                if (ColorDialogShowing != null)
                {
                    ColorDialogShowing(dlg, EventArgs.Empty);
                }
                var ret = dlg.ShowDialog(this.FindForm());

                if (ret == DialogResult.OK)
                {
                    // Compares ARGB values, so OK with an unchanged color raises neither
                    // ColorSelected nor SelectColorCanceled.
                    if (this.SelectedColor.ToArgb() != dlg.Color.ToArgb())
                    {
                        this.SelectedColor = dlg.Color;
                        if (ColorSelected != null)
                        {
                            ColorSelected(this, EventArgs.Empty);
                        }
                    }
                }
                else
                {
                    if (SelectColorCanceled != null)
                    {
                        SelectColorCanceled(this, EventArgs.Empty);
                    }
                }

                if (ColorDialogClosed != null)
                {
                    // The ColorDialog itself is the sender here, and it is disposed when the using
                    // block ends, so handlers cannot keep using it.
                    ColorDialogClosed(dlg, EventArgs.Empty);
                }

            }
        }
    }
}
