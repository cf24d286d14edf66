/*
 * A WinForms control that draws one or more line series with axes, tick labels, a title and a
 * legend. Draw(...) turns a value matrix into Chart series, updates both axis ranges and discards
 * the cached transform and layer list. OnPaint rebuilds them lazily: first InitTransform, then
 * MakeDrawLayerList, which converts world coordinates to plot-local pixels through ToDrawnCoord.
 * Resizing discards the same caches. The same file defines SfcWriterInfo, which hands out SFC
 * codes for colors, line types, widths and fonts and reuses a code for any repeated input, and
 * DxfWriterInfo, which holds the DXF writer objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Melmevan.Draw2d;
using System.Data;
using System.Management;
using System.Collections.Concurrent;
using SfcLib;
using ClosedXML.Excel;
using Melmevan.Undo;

namespace Melmevan.Draw2d {
    public class PolyLineChartPanel :UserControl{
	
		public Padding ChartPadding { get;set; }

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public TextDrawOption ChartNameDrawOpt { get; set; }

		public StringAlignment ChartNameAligment { get; set; }

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public XCoordOption XCoordOpt { get; set; }

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public YCoordOption YCoordOpt { get; set; }

		public double SymbleSize { get; set; } = 10;
		public virtual Font SymbleFont { get; set; } = new Font( Control.DefaultFont , FontStyle.Regular );
		public int ChartCoordPointSize { get; set; } = 2;

		public string ChartName { get; set; } = "折れ線チャート";
		public bool ChartNameVisible { get; set; } = true;
		public StringAlignment ChartNameLineAligment { get; set; } = StringAlignment.Center;

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual List<Chart> Charts { get; set; } = new List<Chart>();

		/// <summary>行列</summary>
		protected Matrix Matrix { get; set; }
		/// <summary>逆行列</summary>
		protected Matrix InvertedMatrix { get; set; }

		/// <summary>
		/// These are pixels per world unit, set by InitTransform; they stay 1 until the first
		/// transform is built.
		/// </summary>
		protected double DrawXScale { get; set; } = 1;
		protected double DrawYScale { get; set; } = 1;



		protected GeomCalc GeomCalc { get; set; }
		protected AbstractDrawLayerList<PolylineChartLayerKind> DrawLayerList { get; set; }

		public float ChartLineWidth { get; set; } = 2;

		public int SymblePadding { get; set; } = 10;


		public PolyLineChartPanel() {
			this.Init();
        }

		protected virtual void Init() {
			this.BackColor = Color.White;
			this.GeomCalc = new GeomCalc();
			// The padding is left, top, right and bottom. The 100 px right margin is where the
			// legend and the X-axis name land, since they are placed right of XCoordOpt.MaxCoord.
			this.ChartPadding = new Padding( 3 , 20 , 100 , 40 );
			this.ChartNameDrawOpt = new TextDrawOption {
				Color = Color.Black ,
				Alignment = StringAlignment.Near ,
				LineAligment = StringAlignment.Center ,
				Font = Control.DefaultFont ,
			};
			this.XCoordOpt = new XCoordOption {
				Name = "X" ,
				TextDrawOpt = new TextDrawOption {
					Color = Color.Black ,
					Alignment = StringAlignment.Near ,
					LineAligment = StringAlignment.Far ,
					Font = Control.DefaultFont ,
				} ,
				LineDrawOpt = new LineDrawOption {
					Color = Color.Black ,
					Style = LineStyle.Solid ,
                    Width = 0 ,
				} ,
			};
			this.YCoordOpt = new YCoordOption {
				Name = "Y" ,
				TextDrawOpt = new TextDrawOption {
					Color = Color.Black ,
					Alignment = StringAlignment.Near ,
					LineAligment = StringAlignment.Far ,
					Font = Control.DefaultFont ,
				} ,
				LineDrawOpt = new LineDrawOption {
					Color = Color.Black ,
					Style = LineStyle.Solid ,
                    Width = 0 ,
				} ,
			};

			this.DrawLayerList = new AbstractDrawLayerList<PolylineChartLayerKind>( this.GeomCalc );
		}

		/// <summary>
		/// Reserves room left of the plot for the wider of the formatted Y max and min labels, plus
		/// 3 px and SymblePadding. For example, labels "1000" and "0" size the gap by "1000".
		/// </summary>
		protected virtual Rectangle CalcChartRect() {
			var maxAdjusted = this.YCoordOpt.CoordFormatter( this.YCoordOpt.MaxCoord );
			var minAdjusted = this.YCoordOpt.CoordFormatter( this.YCoordOpt.MinCoord );
			var textAdjusted = maxAdjusted.Length > minAdjusted.Length ? maxAdjusted : minAdjusted;

			var textSize = Util.GetTextSize( this.YCoordOpt.TextDrawOpt.Font , textAdjusted );
			var adjustedTextLen = (int)Math.Ceiling( textSize.Width ) + 3 + this.SymblePadding;

			// Width subtracts both horizontal paddings and the label gap, so a narrow client can
			// yield zero or negative width.
			var chartRect = new Rectangle {
                X = this.ChartPadding.Left + adjustedTextLen,
				Y = this.ChartPadding.Top,
				Width = this.ClientSize.Width - this.ChartPadding.Horizontal - adjustedTextLen,
				Height = this.ClientSize.Height - this.ChartPadding.Vertical,
			};

			return chartRect;
		}

		/// <summary>
		/// The scales map world ranges to pixels: a 400 px plot over X from 0 to 100 gives 4. The
		/// Matrix itself only moves the origin to the plot's bottom-left and flips Y; ToDrawnCoord
		/// applies the scaling. An axis whose MaxCoord equals MinCoord divides by zero in floating
		/// point, giving infinity or NaN rather than an exception.
		/// </summary>
		protected virtual void InitTransform() {
			var chartRect = this.CalcChartRect();
			var width = this.XCoordOpt.MaxCoord - this.XCoordOpt.MinCoord;
			this.DrawXScale = chartRect.Width / width;
			var height = this.YCoordOpt.MaxCoord - this.YCoordOpt.MinCoord;
			this.DrawYScale = chartRect.Height / height;


			this.Matrix = new Matrix();
			this.Matrix.Translate( chartRect.Left , chartRect.Bottom );
			this.Matrix.Scale( 1f , -1f );

			// The inverse maps the client rectangle back into drawing coordinates for Draw.
			this.InvertedMatrix = this.Matrix.Clone();
			this.InvertedMatrix.Invert();
		}

		protected virtual PointD ToDrawnCoord( double x , double y ) {
			return ToDrawnCoord( new PointD( x , y ) );
		}
		/// <summary>
		/// The result is pixels from the plot's bottom-left with Y pointing up. With MinCoord 0 and
		/// scale 4, x = 25 gives 100. The Matrix later flips Y to screen direction.
		/// </summary>
		protected virtual PointD ToDrawnCoord( PointD worldP ) {
			return new PointD(
				 ( worldP.X - this.XCoordOpt.MinCoord ) * this.DrawXScale,
				 ( worldP.Y - this.YCoordOpt.MinCoord ) * this.DrawYScale
			);
		}

		/// <summary>
		/// valuesArr is indexed [x index, series index], so it needs at least xcoords.Count rows
		/// and names.Length columns, and drawOpts must be as long as names. The min and max start
		/// at the double extremes so the first series sets them; with no names they reach the axis
		/// updates unchanged.
		/// </summary>
		public void Draw( string chartName
		, int xSplitCnt , double xMinStep , int ySplitCnt , double yMinStep
		, string[] names , TextDrawOption[] drawOpts
		, double[,] valuesArr
		, List<double> xcoords ) {

			this.ChartName = chartName;

			var minX = Double.MaxValue;
			var maxX = Double.MinValue;
			var minY = Double.MaxValue;
			var maxY = Double.MinValue;

			this.Charts = new List<Chart>();
			for( var i = 0 ; i < names.Length ; i++ ) {
				var chart = new Chart {
					Name = names[i] ,
					NameDrawOpt = drawOpts[i] ,
				};
				for( var j = 0 ; j < xcoords.Count ; j++ ) {
					var x = xcoords.ElementAt( j );
					var y = valuesArr[j , i];
					chart.ChartCoords.Add( new ChartCoord( x , y ) );
				}

				minX = Math.Min( minX , chart.MinX );
				maxX = Math.Max( maxX , chart.MaxX );
				minY = Math.Min( minY , chart.MinY );
				maxY = Math.Max( maxY , chart.MaxY );


				this.Charts.Add( chart );
			}

			this.XCoordOpt.Update( xSplitCnt , xMinStep , minX , maxX );
			this.YCoordOpt.Update( ySplitCnt , yMinStep , minY , maxY );

			// Nothing here calls Invalidate, so the new data shows on the next paint.
			this.ClearDrawLayerList();
		}

		/// <summary>
		/// A null Matrix makes OnPaint call InitTransform, and a null DrawLayerList makes it call
		/// MakeDrawLayerList.
		/// </summary>
		private void ClearDrawLayerList() {
			this.Matrix = null;
			this.InvertedMatrix = null;
			this.DrawLayerList = null;
		}

		/// <summary>
		/// A new size changes the plot rectangle, so the scales and every cached drawn position are
		/// out of date.
		/// </summary>
		protected override void OnClientSizeChanged( EventArgs e ) {
			base.OnClientSizeChanged( e );

			this.ClearDrawLayerList();
		}

		protected override void OnPaint( PaintEventArgs e ) {
			base.OnPaint( e );


			// The transform must exist before the layer list is built, because building it uses
			// DrawXScale and DrawYScale through ToDrawnCoord.
			if( this.Matrix == null ) {
				this.InitTransform();
			}


			// TextShape.InverseCoordY is static and shared. It is switched on while this panel's
			// layers are built and drawn under the Y-flipped Matrix, and the previous value is
			// restored in finally even if drawing throws.
			var tmpCoordYInverse = TextShape.InverseCoordY;

			try {
				TextShape.InverseCoordY = true;

				if( this.DrawLayerList == null ) {
					this.MakeDrawLayerList();
				}

				this.Draw( e.Graphics );
			} finally {
				TextShape.InverseCoordY = tmpCoordYInverse;
			}
		}

		/// <summary>
		/// The background is filled before any transform. The container keeps the Matrix from
		/// leaking into later drawing on the same Graphics.
		/// </summary>
		protected virtual void Draw( Graphics g ) {

			using( var backBrush = new SolidBrush( this.BackColor ) ) {
				g.FillRectangle( backBrush , this.ClientRectangle );
			}

			var gContainer = g.BeginContainer();

			try {
				// The client rectangle is mapped through the inverse so the layer list receives
				// the visible area in drawing coordinates.
				var drawRect = RectangleD.From( this.ClientRectangle );
				drawRect.Transform( this.InvertedMatrix );


				g.MultiplyTransform( this.Matrix );


				//描画
				this.DrawLayerList.Draw( g , drawRect , 1f , this.GeomCalc );

			} finally {
				g.EndContainer( gContainer );
			}
		}

		/// <summary>
		/// Layers are added as title, axes, then each series in index order; the index also picks
		/// the legend row.
		/// </summary>
		protected virtual void MakeDrawLayerList() {

			this.DrawLayerList = new AbstractDrawLayerList<PolylineChartLayerKind>( this.GeomCalc );
			this.DrawChartName();
			this.DrawXCoord();
			this.DrawYCoord();

			for( var i = 0 ; i < this.Charts.Count ; i++ ) {
				this.DrawChart( i , this.Charts[i] );
			}
		}

		/// <summary>
		/// ChartNameLineAligment picks X: Near puts it at the Y-axis position, Center at the axis
		/// center, and Far at X max. ChartNameAligment picks Y. The result is in world units and is
		/// converted by DrawChartName.
		/// </summary>
		protected virtual PointD CalcChartNamePos() {

			var x = 0d;
			switch( this.ChartNameLineAligment ) {
				case StringAlignment.Near: {
						// The Y axis is clamped to the X range, as in DrawYCoord.
						x = Math.Max( XCoordOpt.MinCoord , YCoordOpt.XLocation );
					break;
				}
				case StringAlignment.Center: {
						x = XCoordOpt.Center;
					break;
				}
				default: {
						x = XCoordOpt.MaxCoord;
					break;
				}
			}

			var y = 0d;
			switch( this.ChartNameAligment ) {
				case StringAlignment.Near: {
						// Near puts the title 30 px below the X axis, clamped as in DrawXCoord; pixels
						// are turned into world units through DrawYScale.
						y = Math.Max( YCoordOpt.MinCoord , XCoordOpt.YLocation ) - 30d / DrawYScale;
					break;
				}
				case StringAlignment.Center: {
						y = YCoordOpt.Center;
					break;
				}
				default: {
						// The far case puts the title 3 px above Y max; with DrawYScale 2 that is
						// 1.5 world units.
						y = YCoordOpt.MaxCoord + 3 / DrawYScale;
					break;
				}
			}

			return new PointD( x , y );
		}

		protected virtual void DrawChartName() {
			var p = this.ToDrawnCoord( this.CalcChartNamePos() );

			this.DrawLayerList.AddText( this , PolylineChartLayerKind.CoordText , this.ChartName , p , this.ChartNameDrawOpt );
		}

		protected virtual void DrawXCoord() {
			// The X axis sits at YLocation but never below the Y minimum: MinCoord 10 with
			// YLocation 0 draws it at 10.
			var coordY = Math.Max( YCoordOpt.MinCoord , XCoordOpt.YLocation );


			this.DrawXCoordLine( coordY );

			this.DrawXCoordNames( coordY );
		}
		protected virtual void DrawXCoordLine( double coordY ) {
			var p1 = this.ToDrawnCoord( this.XCoordOpt.MinCoord , coordY );
			var p2 = this.ToDrawnCoord( this.XCoordOpt.MaxCoord , coordY );

			this.DrawLayerList.AddLine( this , PolylineChartLayerKind.CoordLine , p1.X , p1.Y , p2.X , p2.Y , this.XCoordOpt.LineDrawOpt );
		}

		protected virtual void DrawYCoord() {
			// The Y axis sits at XLocation but never left of the X minimum, so it stays inside the
			// plot.
			var coordX = Math.Max( XCoordOpt.MinCoord , YCoordOpt.XLocation );

			this.DrawYCoordLine( coordX );
			this.DrawYCoordNames( coordX );
		}
		protected virtual void DrawYCoordLine( double coordX ) {
			var p1 = this.ToDrawnCoord( coordX , this.YCoordOpt.MinCoord );
			var p2 = this.ToDrawnCoord( coordX , this.YCoordOpt.MaxCoord );

			this.DrawLayerList.AddLine( this , PolylineChartLayerKind.CoordLine , p1.X , p1.Y , p2.X , p2.Y , this.YCoordOpt.LineDrawOpt );
		}

		protected virtual void DrawXCoordNames( double coordY ) {
			var step = this.XCoordOpt.Step;
			var x = this.XCoordOpt.MinCoord;
			// Labels sit SymblePadding pixels below the axis: 10 px at DrawYScale 2 is 5 world
			// units.
			var targetY = coordY - SymblePadding / this.DrawYScale;

			// SplitCount + 1 labels are drawn from MinCoord in Step increments, so SplitCount 4
			// gives 5 labels including both ends.
			for( var i = 0 ; i <= this.XCoordOpt.SplitCount ; i++ ) {

				var name = this.XCoordOpt.CoordFormatter( x );

				var p = ToDrawnCoord( x , targetY );

				this.DrawLayerList.AddText( this , PolylineChartLayerKind.CoordText , name , p , this.XCoordOpt.TextDrawOpt );
				x += step;
			}

            if (this.XCoordOpt.NameVisible && !String.IsNullOrEmpty(this.XCoordOpt.Name))
            {
                // The clone keeps this change from altering the option shared by the tick labels.
                var textOpt = this.XCoordOpt.TextDrawOpt.Clone() as TextDrawOption;
                textOpt.LineAligment = StringAlignment.Near;
                var p = this.ToDrawnCoord( XCoordOpt.MaxCoord + SymblePadding / DrawXScale, coordY);
                // Drawn coordinates still have Y up before the Matrix flip, so subtracting moves
                // the name SymblePadding pixels below the axis line, right of X max.
                p.Y -= SymblePadding;

                this.DrawLayerList.AddText(this, PolylineChartLayerKind.CoordText, this.XCoordOpt.Name, p, textOpt);
            }
		}
		protected virtual void DrawYCoordNames( double coordX ) {
			// Y tick labels sit SymblePadding pixels left of the Y axis.
			var targetX = coordX - SymblePadding / this.DrawXScale;

			var y = this.YCoordOpt.MinCoord;
			var step = this.YCoordOpt.Step;
			for( var i = 0 ; i <= this.YCoordOpt.SplitCount ; i++ ) {
				var name = this.YCoordOpt.CoordFormatter( y );

				var p = this.ToDrawnCoord( targetX , y );


				this.DrawLayerList.AddText( this , PolylineChartLayerKind.CoordText , name , p , this.YCoordOpt.TextDrawOpt );
				y += step;
			}

			if( this.YCoordOpt.NameVisible && !String.IsNullOrEmpty( this.YCoordOpt.Name ) ) {
				var textOpt = this.YCoordOpt.TextDrawOpt.Clone() as TextDrawOption;
				textOpt.Alignment = StringAlignment.Near;
				textOpt.LineAligment = StringAlignment.Near;
                var p = this.ToDrawnCoord(coordX, YCoordOpt.MaxCoord + SymblePadding / DrawYScale);
                // The Y-axis name goes SymblePadding pixels above Y max and the same distance
                // right of the axis.
                p.X += SymblePadding;

                this.DrawLayerList.AddText(this, PolylineChartLayerKind.CoordText, this.YCoordOpt.Name, p, textOpt);
            }
		}

		/// <summary>
		/// The legend entry is added before the line. Each data point is then paired with its drawn
		/// position for DrawChartLine.
		/// </summary>
		protected virtual void DrawChart( int idx , Chart chart ) {
			this.DrawSymble( idx , chart );

			var pairs = new List<KeyValuePair<ChartCoord , PointD>>();
			for( var i = 0 ; i < chart.ChartCoords.Count ; i++ ) {
				var coord = chart.ChartCoords[i];
				var drawCoord = ToDrawnCoord( coord.X , coord.Y );

				pairs.Add( new KeyValuePair<ChartCoord , PointD>( coord , drawCoord ) );
			}

			this.DrawChartLine( chart , pairs );
		}

		protected virtual void DrawChartLine( Chart chart , List<KeyValuePair<ChartCoord , PointD>> pairs ) {
			// A line needs at least two points, but every point, even a lone one, still gets a
			// marker below.
			if( pairs.Count > 1 ) {
				var polyline = new Polyline();
				polyline.Vertexes.AddRange( pairs.Select( i => i.Value ) );

				// The line style is cloned from the series' symbol option so that overriding its
				// width leaves the symbol's line unchanged.
				var chartLineDrawOpt = chart.SymbleDrawOpt.LineDrawOption.Clone() as LineDrawOption;
				chartLineDrawOpt.Width = this.ChartLineWidth;

				DrawLayerList.AddPolyline( chart , PolylineChartLayerKind.ChartLine , polyline ,
				chartLineDrawOpt , true , false );

			}


			for( var i = 0 ; i < pairs.Count ; i++ ) {

				var pair = pairs[i];

				//座標
				var arc = new Arc( pair.Value , this.ChartCoordPointSize );

				// Each point gets an arc of ChartCoordPointSize at its drawn position, styled like
				// the series.
				this.DrawLayerList.AddArc( chart , PolylineChartLayerKind.ChartLine , arc , chart.SymbleDrawOpt.LineDrawOption , true , false );

			}
		}

		protected virtual void DrawSymble( int idx , Chart chart ) {
			// An unnamed series gets no legend entry, but its line is still drawn.
			if( string.IsNullOrEmpty( chart.Name ) ) {
				return;
			}

			var symble = this.SymbleSize;
			var coordX = this.XCoordOpt.MaxCoord + SymblePadding / DrawXScale;

			// Legend rows stack down from Y max, each SymbleSize + SymblePadding pixels high: with
			// 10 and 10, index 2 starts 40 px below the top.
			var coordY = this.YCoordOpt.MaxCoord - idx * ( SymbleSize + SymblePadding ) / DrawYScale;
			var p1 = this.ToDrawnCoord( coordX , coordY );


			// The swatch is SymbleSize pixels square in drawn coordinates, so it does not depend
			// on the axis scales.
			var symbleRect = new RectangleD( p1.X , p1.Y , symble , symble );
			this.DrawLayerList.AddRect( chart , PolylineChartLayerKind.SymbleSurface , symbleRect ,
				chart.SymbleDrawOpt , true , false , true , true );



			var textOpt = chart.NameDrawOpt.Clone() as TextDrawOption;
			textOpt.LineAligment = StringAlignment.Near;
			// Legend text is always black, whatever color the series' name option carries.
			textOpt.Color = Color.Black;
			this.DrawLayerList.AddText( chart , PolylineChartLayerKind.SymbleText ,
				chart.Name , new PointD( symbleRect.Right + 3 , symbleRect.Bottom ) , textOpt , true , false );
		}

        public override string ToString() {
			return this.ChartName;
        }
	}

	/// <summary>
	/// Caches the codes used when exporting to SFC. Each lookup returns the code already given to
	/// the same color, line style, width or font name, and only assigns a new one on first use.
	/// </summary>
	public class SfcWriterInfo: AbstractDrawShapeExportWriter {

        public SfcWriter Writer { get;protected set; }

		public Dictionary<int , int> PredefinedColorCodeDict { get; private set; }
		public Dictionary<int , int> UserDefinedColorCodeDict { get; private set; }

		public Dictionary<LineStyle , int> PredefinedLineTypeCodeDict { get; private set; }
		public Dictionary<LineStyle , DashStyle> LineStyleDashDict { get; private set; }
		public Dictionary<string , int> UserDefinedLineTypeCodeDict { get; private set; }
        public Dictionary<Double,Int32> LineWidthCodeDict{ get;private set; }


		public Dictionary<String , Int32> TextFontCodeDict { get; private set; }
		public double HatchLinePeriod { get; set; } = 200;

        public double ZeroAsWidth { get ; set; } = 0.01;

        /// <summary>
        /// User-defined width codes start at SfcWidth.UserCodeStart and go up by one for each new
        /// width.
        /// </summary>
        protected Int32 NextLineWidthCode { get; set; } = SfcLib.Model.SfcWidth.UserCodeStart;

        public double LineWidthScale { get; set; } = 0.2;

		public SfcWriterInfo( GeomCalc geomCalc , SfcWriter writer ) {
			this.GeomCalc = geomCalc;
			this.Writer = writer;

			this.Init();
		}
		protected void Init() {
			this.PredefinedColorCodeDict = new Dictionary<int , int>();
			this.UserDefinedColorCodeDict = new Dictionary<int , int>();

			this.PredefinedLineTypeCodeDict = new Dictionary<LineStyle , int>();
			this.LineStyleDashDict = new Dictionary<LineStyle , DashStyle> {
				{LineStyle.Solid,DashStyle.Solid },
				{LineStyle.Dot,DashStyle.Dot },
				{LineStyle.Dash,DashStyle.Dash },
				{LineStyle.DashDot,DashStyle.DashDot },
				{LineStyle.DashDotDot,DashStyle.DashDotDot },
			};
			this.UserDefinedLineTypeCodeDict = new Dictionary<string , int>();

            this.LineWidthCodeDict = new Dictionary<double , int>();
            // The predefined pairs are stored reversed, as width to code; if two codes share a
            // width, the later pair wins.
            SfcLib.Model.SfcWidth.PreDefindCodeWidthPairs.ForEach( p => {
                this.LineWidthCodeDict[p.Value] = p.Key;
            } );

			this.TextFontCodeDict = new Dictionary<string , int>();
		}


		public virtual int GetColorCode( Color color ) {
			return this.GetColorCode( color.ToArgb() );
		}
		/// <summary>
		/// The order is: cached predefined, then cached user-defined, then a predefined match, then
		/// a new user code. User codes start at 17, so the first new color gets 17 and the second
		/// 18. Keys are full ARGB values, so the same RGB with a different alpha gets its own code.
		/// </summary>
		public virtual int GetColorCode( int argb ) {
			//定義済みの値が存在する場合
			if( this.PredefinedColorCodeDict.ContainsKey( argb ) ) {
				return this.PredefinedColorCodeDict[argb];
			}

			if( this.UserDefinedColorCodeDict.ContainsKey( argb ) ) {
				return this.UserDefinedColorCodeDict[argb];
			}

			//定義済みにあるかを調べ、なければユーザー定義に加える
			var code = SfcLib.Model.SfcPredefinedColour.CodeFrom( argb );
			if( code != -1 ) {
				this.PredefinedColorCodeDict[argb] = code;
				return code;
			}

			code = 17 + this.UserDefinedColorCodeDict.Count;
			this.UserDefinedColorCodeDict[argb] = code;
			return code;
		}

		/// <summary>
		/// LineStyleDashDict covers only five styles; any other style throws KeyNotFoundException.
		/// </summary>
		public virtual int GetLineTypeCode( LineStyle style ) {
			if( this.PredefinedLineTypeCodeDict.ContainsKey( style ) ) {
				return this.PredefinedLineTypeCodeDict[style];
			}


			var code = SfcLib.Model.SfcPredefinedLinetype.GetCodeFrom(
				this.LineStyleDashDict[style] );
			this.PredefinedLineTypeCodeDict[style] = code;

			return code;
		}

        /// <summary>
        /// DXF⇔ＳＦＣの太さに変換する
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public double ScaleLineWidth( double width) {
            // With the default scale 0.2, a width of 5 becomes 1.
            return width * this.LineWidthScale;
        }
		/// <summary>
		/// The scaled width is the dictionary key, so widths match only when their doubles are
		/// exactly equal.
		/// </summary>
		public virtual int GetLineWidthCode( double lineWidth ) {
            var sfcWidth = this.ScaleLineWidth(lineWidth);

            if( this.LineWidthCodeDict.ContainsKey( sfcWidth ) ) {
                return this.LineWidthCodeDict[ sfcWidth ];
            }

            var userDefinedWidthCode = this.NextLineWidthCode++;

            this.LineWidthCodeDict[ sfcWidth ] = userDefinedWidthCode;

            return userDefinedWidthCode;
        }

        public virtual int GetTextFontCode(System.Drawing.Font font) {
			return this.GetTextFontCode( font?.Name );
        }
		/// <summary>
		/// A null or empty name gives -1. Other names get codes from 1 upward in order of first
		/// use.
		/// </summary>
		public virtual int GetTextFontCode( string name) {
			if( string.IsNullOrEmpty( name ) ) {
				return -1;
			}
			if( this.TextFontCodeDict.ContainsKey( name ) ) {
				return this.TextFontCodeDict[name];
			}
            //Sfcフォント番号は、1から使うっぽい。
			var code = this.TextFontCodeDict.Count + 1;
			this.TextFontCodeDict[ name ] = code;

			return code;
		}
	}
	public class DxfWriterInfo : AbstractDrawShapeExportWriter {

		/// <summary>
		/// Holds the DXF id generator and writer, plus getters that map line styles and fonts to
		/// DXF table entries; no codes are assigned here.
		/// </summary>
		public DXFLib.DxfIdGenerator IdGen { get; protected set; }
		public DXFLib.DxfWriter Writer { get; protected set; }

		public Func<LineStyle , DXFLib.Table.DxfLType> DxfLTypeGetter { get; set; }
		public Func<Font , DXFLib.Table.DxfStyle> DxfStyleGetter { get; set; }

		public double HatchLinePeriod { get; set; } = 200;


		public DxfWriterInfo( GeomCalc geomCalc , DXFLib.DxfIdGenerator idGen ,DXFLib.DxfWriter writer ) {
			this.GeomCalc = geomCalc;

			this.IdGen = idGen;
			this.Writer = writer;

		}

	}
}
