/*
 * A settable pair of double X and Y coordinates, made empty or from both values.
 */
namespace DXFLib
{
    /// <summary>
    /// DXFの2次元座標
    /// </summary>
    public class DxfPoint2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public DxfPoint2D()
        {
        }

        public DxfPoint2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
