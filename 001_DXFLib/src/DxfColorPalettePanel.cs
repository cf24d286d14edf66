/*
 * Draws a grid of 256 colored squares, one per color index, and reports which index the mouse
 * hovers over, clicks or double-clicks. On the first paint the cell list is filled once with
 * rectangles computed from ItemSize, ItemPadding and ColumnCount. Each later paint fills every
 * cell with the color its index maps to. The mouse handlers search the same list for the cell
 * under the pointer and raise the matching event with that cell's index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DXFLib {
  public partial class DxfColorPalettePanel : UserControl {
    #region Properties
    public int ItemSize { get; set; } = 12;
    public int ItemPadding { get; set; } = 1;

    protected int ColumnCount { get; set; } = 24;
    /// <summary>
    /// With the default 24 columns this is ceil(256 / 24) = 11, that is ten full rows plus one
    /// short row.
    /// </summary>
    protected int RowCount => (int)Math.Ceiling(256d / ColumnCount);
    /// <summary>
    /// Reading ignores the base height and returns the height the grid needs; the setter discards
    /// the assigned value and applies that computed height instead.
    /// </summary>
    public int Height {
      get {
        return CalcPaletteHeight();
      }
      set {
        base.Height = CalcPaletteHeight();
      }
    }
    public int Width {
      get {
        return CalcPaletteWidth();
      }
      set {
        base.Width = CalcPaletteWidth();
      }
    }
    private int CalcPaletteHeight() {
      // Padding sits before every row and after the last, hence RowCount + 1 gaps: with defaults
      // 12 * 11 + 1 * 12 = 144.
      return (ItemSize * RowCount) + (ItemPadding * (RowCount + 1));
    }
    private int CalcPaletteWidth() {
      // With defaults 12 * 24 + 1 * 25 = 313, matching the size the form layout gives the panel.
      return (ItemSize * ColumnCount) + (ItemPadding * (ColumnCount + 1));
    }
    /// <summary>
    /// Like Width and Height, the setter ignores the given Size and applies the computed one.
    /// </summary>
    public new Size Size {
      get {
        return new Size(Width, Height);
      }
      set {
        base.Size = new Size(Width, Height);
      }
    }
    /// <summary>
    /// Filled lazily by InitDrawItems and shared by painting and hit testing; rectangles are
    /// computed once, so later changes to ItemSize, ItemPadding or ColumnCount don't move cells
    /// already in the list.
    /// </summary>
    protected List<ColorDrawItem> DrawItems { get; set; } = new List<ColorDrawItem>();
    #endregion

    #region MouseEvent
    /// <summary>
    /// カラーインデックス用マウスオーバーイベント 
    /// </summary>
    public event EventHandler<int> ColorHovered;
    /// <summary>
    /// カラーインデックス用マウスクリックイベント
    /// </summary>
    public event EventHandler<int> ColorClicked;
    /// <summary>
    /// カラーインデックス用ダブルクリックイベント
    /// </summary>
    public event EventHandler<int> ColorDoubleClicked;
    #endregion

    #region Controls_Event
    public DxfColorPalettePanel() {
      InitializeComponent();

      // イベント 
      MouseMove += DxfColorPalettePanel_MouseMove;
      MouseClick += DxfColorPalettePanel_MouseClick;
      MouseDoubleClick += DxfColorPalettePanel_MouseDoubleClick;
    }

    /// <summary>
    /// マウスオーバー
    /// </summary>
    private void DxfColorPalettePanel_MouseMove(object sender, MouseEventArgs e) {
      // With no subscriber the hit test is skipped entirely.
      if (ColorHovered == null) {
        return;
      }

      // Gaps between cells fall in no rectangle, so moving over padding raises nothing.
      var item = DrawItems?.Find(i => i.Contains(e.Location));
      if (item == null) {
        return;
      }

      ColorHovered.Invoke(this, item.Index);
    }
    
    /// <summary>
    /// マウスクリック
    /// </summary>
    private void DxfColorPalettePanel_MouseClick(object sender, MouseEventArgs e) {
      if (ColorClicked == null) {
        return;
      }

      var item = DrawItems?.Find(i => i.Contains(e.Location));
      if (item == null) {
        return;
      }
      
      ColorClicked.Invoke(this, item.Index);
    }
    
    /// <summary>
    /// マウスダブルクリック
    /// </summary>
    private void DxfColorPalettePanel_MouseDoubleClick(object sender, MouseEventArgs e) {
      if (ColorDoubleClicked == null) {
        return;
      }

      var item = DrawItems?.Find(i => i.Contains(e.Location));
      if (item == null) {
        return;
      }
      
      ColorDoubleClicked.Invoke(this, item.Index);
    }
    #endregion

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);

      DrawColors(e.Graphics);
    }

    protected virtual void DrawColors(Graphics graphics) {
      // 描画オブジェクトの初期化
      if (DrawItems == null || DrawItems.Count == 0) {
        // Runs only while the list is empty, so the layout is built on the first paint and reused
        // afterwards.
        InitDrawItems();
      }

      // 描画
      DrawItems.ForEach(i => {
        // Divの描画
        i.Draw(graphics);
      });
    }
    /// <summary>
    /// 描画オブジェクトとなる色インデックスごとのidivを初期化する
    /// </summary>
    private void InitDrawItems() {
      // All rows but the last hold indices 10 to 249 column by column: each column has ten
      // consecutive indices for rows 0 to 9, so row 2, column 3 gets 10 + 2 + 30 = 42. The formula
      // fits only while RowCount - 1 is 10.
      for (var row = 0; row < RowCount - 1; ++row) {
        // idiv初期化
        var top = ItemPadding * (row + 1) + ItemSize * row;
        for (var column = 0; column < ColumnCount; ++column) {
          // idiv初期化
          var left = ItemPadding * (column + 1) + ItemSize * column;
          var rect = new Rectangle(left, top, ItemSize, ItemSize);
          var drawItem = new ColorDrawItem(10 + row + 10 * column, rect);
          DrawItems.Add(drawItem);
        }
      }

      // 最終行
      var lastRow = ItemPadding * RowCount + ItemSize * (RowCount - 1);
      // The short last row puts indices 0 to 9 in its first ten cells.
      for (var c = 0; c < 10; ++c) {
        var left = ItemPadding * (c + 1) + ItemSize * c; // 左上の位置
        var rect = new Rectangle(left, lastRow, ItemSize, ItemSize);
        var drawItem = new ColorDrawItem(c, rect);
        DrawItems.Add(drawItem);
      }
      // Cells 10 to 15 continue the same row but carry indices 250 to 255 (c + 240), which brings
      // the total to 256 indices.
      for (var c = 10; c < 16; ++c) {
        var left = ItemPadding * (c + 1) + ItemSize * c; // 左上の位置
        var rect = new Rectangle(left, lastRow, ItemSize, ItemSize);
        var drawItem = new ColorDrawItem(c + 240, rect); // グレースケールは250-255
        DrawItems.Add(drawItem);
      }
    }

    #region DrawItem

    /// <summary>
    /// 色描画アイテムクラス
    /// </summary>
    protected class ColorDrawItem {
      #region Property
      /// <summary>
      /// 色インデックス
      /// </summary>
      public int Index { get; set; }
      /// <summary>
      /// 色
      /// </summary>
      public Color Color => DxfColor.FromIndex(Index);
      /// <summary>
      /// 矩形
      /// </summary>
      public Rectangle Rect { get; protected set; }
      #endregion

      #region Contructor
      /// <summary>
      /// Color取得に<see cref="DxfColor.FromIndex(int)"/>を使用しているため、
      /// 色インデックスの情報はこのクラスと共有するしかない。
      /// </summary>
      public ColorDrawItem(int index, Rectangle rect) {
        Index = index;
        Rect = rect;
      }
      #endregion
      /// <summary>
      /// 描画する
      /// </summary>
      public void Draw(Graphics g) {
        // A brush is created and disposed on every draw, and the color is looked up from Index
        // each time.
        using (var brush = new SolidBrush(Color)) {
          g.FillRectangle(brush, Rect);
        }
      }
      /// <summary>
      /// 指定した座標がこのアイテムに含まれているかどうか
      /// </summary>
      public bool Contains(Point p) {
        // Rectangle.Contains excludes the right and bottom edges, so a point at left + ItemSize
        // falls in the padding, not in this cell.
        return Rect.Contains(p);
      }
    }

    #endregion
  }
}
