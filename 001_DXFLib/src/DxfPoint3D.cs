/*
 * A settable triple of double X, Y and Z coordinates; the constructor's z defaults to 0 when
 * omitted.
 */
namespace DXFLib
{
    /// <summary>
    /// DXFの3次元座標
    /// </summary>
    public class DxfPoint3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DxfPoint3D()
        {
        }

        public DxfPoint3D(double x, double y, double z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
