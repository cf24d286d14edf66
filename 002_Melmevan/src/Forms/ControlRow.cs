/*
 * Groups controls that sit on one horizontal row and aligns their tops to a shared baseline plus
 * the row's top margin. It reports the lowest bottom edge so the caller can place the next row
 * beneath it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Melmevan.Forms {
	public class ControlRow {
		#region ### Properties - Public ###

		/// <summary>Labelやコンボボックスなどのコントロールリストを取得・設定する</summary>
		public List<Control> Items {
			get; protected set;
		} = new List<Control>();

		/// <summary>コントロール周囲のマージンを取得設定する</summary>
		public Padding Margin {
			get; set;
		} = new Padding(3);

		#endregion/////////////////////////////////////////////////
		#region ### Constructors ###

		/// <summary>デフォルトコンストラクタ</summary>
		public ControlRow() {}

		/// <summary>マージン付きのコンストラクタ</summary>
		public ControlRow(Control item, Padding margin) {
			this.Items.Add(item);
			this.Margin = margin;
		}
		/// <summary>マージン無しのコンストラクタ</summary>
		public ControlRow(Control item) {
			this.Items.Add(item);
		}

		/// <summary>マージン無しのコンストラクタ</summary>
		public ControlRow(List<Control> items) {
			// Keeps the given list itself rather than a copy, so later changes the caller makes to
			// that list show up in the row.
			this.Items = items;
		}

		/// <summary>マージン付きのコンストラクタ</summary>
		public ControlRow(List<Control> items, Padding margin) {
			this.Items = items;
			this.Margin = margin;
		}
		#endregion/////////////////////////////////////////////////
		#region ### Methods - Public ###

		/// <summary>
		/// コントロールをベースラインの下に配置し、最下端を返す
		/// </summary>
		public void LayoutToUp(int baseLine, out int maxBot) {
			// Starting at int.MinValue means any control's Bottom replaces it, so with no Items
			// the method returns int.MinValue.
			maxBot = int.MinValue;
			foreach (Control ctrl in this.Items) {
				// Only Top moves and each control keeps its height, so Bottom = baseLine +
				// Margin.Top + Height; for example, baseline 10, margin 3 and height 20 give 33.
				ctrl.Top = baseLine + this.Margin.Top;

				maxBot = Math.Max(maxBot, ctrl.Bottom);
			}
		}
		#endregion/////////////////////////////////////////////////
	}
}
