namespace Melmevan.Draw2d
{
    /// <summary>
    /// 折れ線グラフの描画レイヤの種類
    /// </summary>
    public enum PolylineChartLayerKind
    {
        /// <summary>座標軸の線</summary>
        CoordLine,
        /// <summary>座標軸の文字</summary>
        CoordText,
        /// <summary>グラフの線</summary>
        ChartLine,
        /// <summary>凡例の文字</summary>
        SymbleText,
        /// <summary>凡例の面</summary>
        SymbleSurface,
    }
}
