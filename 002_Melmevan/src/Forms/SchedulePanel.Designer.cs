using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan.Forms {
	public class SchedulePanel : UserControl {
		private System.ComponentModel.IContainer components = null;
		private DataGridViewEx monGrid;
		private DataGridViewEx dayGrid;
		private SplitContainer splitContainer1;
		public DataGridViewEx LeftGrid;

		public SchedulePanel() {
			InitializeComponent();

			monGrid.AllowUserToAddRows = false;
			monGrid.ScrollBars = ScrollBars.None;
			monGrid.Height = monGrid.ColumnHeadersHeight;

			var tm = DateTime.Now;
			FirstDay = new DateTime(tm.Year, tm.Month, 1);
			DayCount = DateTime.DaysInMonth(tm.Year, tm.Month);

			dayGrid.ScrollBars = ScrollBars.Both;
			dayGrid.Scroll += new ScrollEventHandler(this.DayGrid_Scroll);

			this.Layout += SchedulePanel_Layout;
		}

		protected class DayColumn : DataGridViewColumn {
			protected SchedulePanel Grid { get; set; }
			public bool Holiday { get; set; }

			public DateTime Day {
				get { return (DateTime)this.Tag; }
				set {
					this.Tag = value;
					this.HeaderText = value.Day.ToString();
					this.DefaultCellStyle.BackColor = GetDayColor();
					this.CellTemplate = new DataGridViewTextBoxCell();
				}
			}

			public DayColumn(SchedulePanel grid) : this(grid, DateTime.Now, false) { }

			public DayColumn(SchedulePanel grid, DateTime day, bool holiday) {				
				this.Grid = grid;
				this.Holiday = holiday;

				Day = day;
			}

			private Color GetDayColor() {
				if (Holiday) {
					return Grid.HolidayColor;
				}
				if (Day.DayOfWeek == DayOfWeek.Sunday) {
					return Grid.SundayColor;
				}
				if (Day.DayOfWeek == DayOfWeek.Saturday) {
					return Grid.SaturdayColor;
				}
				return Grid.WorkdayColor;
			}
		}

		#region property
		public DateTime FirstDay {
			get { return GetDay(0); }
			set {
				if (dayGrid.Columns.Count == 0) {
					monGrid.Columns.Add(new DataGridViewColumn(new DataGridViewTextBoxCell()));
					dayGrid.Columns.Add(new DayColumn(this, value, false));
				}

				this.monGrid.Columns[0].HeaderText = value.Month.ToString();
				((DayColumn)dayGrid.Columns[0]).Day = value;

				ResetDayColumns();

				if (this.DayChanged != null) DayChanged?.Invoke(null, EventArgs.Empty);
			}
		}

		public Color WorkdayColor { get; set; } = Color.White;
		public Color HolidayColor { get; set; } = Color.LightCoral;
		public Color SundayColor { get; set; } = Color.LightCoral;
		public Color SaturdayColor { get; set; } = Color.LightPink;

		private int dayColumnWith = 40;
		public int DayColumnWith {
			get { return dayColumnWith; }
			set {
				dayColumnWith = value;
				for (int i = 0; i < dayGrid.Columns.Count; i++) {
					dayGrid.Columns[i].Width = DayColumnWith;
					monGrid.Columns[i].Width = DayColumnWith;
				}
			}
		}

		public int DayCount {
			get { return dayGrid.Columns.Count; }
			set {
				if (value < 0 || value == dayGrid.Columns.Count) return;
				if (value > dayGrid.Columns.Count) {
					for (var cnt = dayGrid.Columns.Count; cnt < value; cnt++) {
						monGrid.Columns.Add(new DataGridViewColumn(new DataGridViewTextBoxCell()));
						dayGrid.Columns.Add(new DayColumn(this));
					}
				}
				else {
					for (var cnt = dayGrid.Columns.Count - 1; cnt >= value; cnt--) {
						monGrid.Columns.RemoveAt(cnt);
						dayGrid.Columns.RemoveAt(cnt);
					}
				}
				ResetDayColumns();
				if (this.DayChanged != null) DayChanged?.Invoke(null, EventArgs.Empty);
			}
		}

		public bool CalHeaderVisible {
			get { return monGrid.Visible; }
			set {
				monGrid.Visible = value;
				dayGrid.ColumnHeadersVisible = value;
			}
		}

		public event EventHandler DayChanged;

		public int DataCount {
			get { return dayGrid.Rows.Count; }
			set {
				if (value > dayGrid.Rows.Count) {
					for (int r = dayGrid.Rows.Count; r < value; r++) {
						dayGrid.Rows.Add();
					}
				}
				else if (value < dayGrid.Rows.Count) {
					for (int r = dayGrid.Rows.Count - 1; r >= value; r--) {
						dayGrid.Rows.RemoveAt(r);
					}
				}
			}
		}
		#endregion

		protected void ResetDayColumns() {
			var day = FirstDay;
			for (int i = 0; i < DayCount; i++) {
				((DayColumn)dayGrid.Columns[i]).Day = day;
				monGrid.Columns[i].HeaderText = day.Month.ToString();
				day = day.AddDays(1);
			}

			DayColumnWith = this.dayColumnWith;
		}

		public DateTime GetDay(int idx) {
			if (dayGrid.ColumnCount == 0) return default(DateTime);
			if (idx < 0 || idx >= dayGrid.Columns.Count) return default(DateTime);

			return ((DayColumn)dayGrid.Columns[idx]).Day;
		}

		private void SchedulePanel_Layout(object sender, LayoutEventArgs e) {
			monGrid.Width = monGrid.Parent.Width;
			monGrid.Left = 0;
			monGrid.Top = 0;

			dayGrid.Left = monGrid.Left;
			dayGrid.Width = monGrid.Width;
			dayGrid.Top = monGrid.Top + monGrid.ColumnHeadersHeight - 3;
			dayGrid.Height = dayGrid.Parent.Height - dayGrid.Top;
			dayGrid.Width = monGrid.Width;
		}

		private void DayGrid_Scroll(object sender, ScrollEventArgs e) {
			if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll) {
				monGrid.HorizontalScrollingOffset = dayGrid.HorizontalScrollingOffset;
				monGrid.Invalidate();
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.dayGrid = new DataGridViewEx();
			this.monGrid = new DataGridViewEx();
			this.splitContainer1 = new SplitContainer();
			this.LeftGrid = new DataGridViewEx();
			((ISupportInitialize)(this.dayGrid)).BeginInit();
			((ISupportInitialize)(this.monGrid)).BeginInit();
			((ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((ISupportInitialize)(this.LeftGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// dayGrid
			// 
			this.dayGrid.AllowUserToAddRows = false;
			this.dayGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dayGrid.Location = new Point(9, 12);
			this.dayGrid.Name = "dayGrid";
			this.dayGrid.RowNumberVisible = true;
			this.dayGrid.RowTemplate.Height = 21;
			this.dayGrid.ScrollBars = ScrollBars.Vertical;
			this.dayGrid.Size = new Size(636, 217);
			this.dayGrid.TabIndex = 4;
			// 
			// monGrid
			// 
			this.monGrid.AllowUserToAddRows = false;
			this.monGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedHeaders;
			this.monGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.monGrid.Location = new Point(9, -4);
			this.monGrid.Name = "monGrid";
			this.monGrid.RowNumberVisible = true;
			this.monGrid.RowTemplate.Height = 21;
			this.monGrid.ScrollBars = ScrollBars.Vertical;
			this.monGrid.Size = new Size(636, 22);
			this.monGrid.TabIndex = 3;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.LeftGrid);
			this.splitContainer1.Panel2.Controls.Add(this.dayGrid);
			this.splitContainer1.Panel2.Controls.Add(this.monGrid);
			this.splitContainer1.Size = new Size(996, 233);
			this.splitContainer1.SplitterDistance = 332;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 5;
			// 
			// LeftGrid
			// 
			this.LeftGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.LeftGrid.Dock = DockStyle.Fill;
			this.LeftGrid.Location = new Point(0, 0);
			this.LeftGrid.Name = "LeftGrid";
			this.LeftGrid.RowNumberVisible = true;
			this.LeftGrid.RowTemplate.Height = 21;
			this.LeftGrid.Size = new Size(332, 233);
			this.LeftGrid.TabIndex = 0;
			// 
			// SchedulePanel
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "SchedulePanel";
			this.Size = new Size(996, 233);
			((ISupportInitialize)(this.dayGrid)).EndInit();
			((ISupportInitialize)(this.monGrid)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((ISupportInitialize)(this.LeftGrid)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
