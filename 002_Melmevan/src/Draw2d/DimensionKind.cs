namespace Melmevan.Draw2d
{
    /// <summary>
    /// 寸法線の端の種類
    /// </summary>
    public enum DimensionKind
    {
        /// <summary>矢印</summary>
        Arrow,
        /// <summary>塗りつぶした点</summary>
        FillPoint,
    }
}
