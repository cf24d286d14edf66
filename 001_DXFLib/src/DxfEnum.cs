namespace DXFLib
{
    public enum DxfHAlign
    {
        Left,
        Center,
        Right,
        TwoSide
    }

    public enum DxfVAlign
    {
        BaseLine,
        Bottom,
        Center,
        Top
    }

    public enum DxfDimType
    {
        /// <summary>
        /// Values 0 through 6 are consecutive kinds; the later values are single bits above them,
        /// so one integer can hold a kind plus these bits without overlap.
        /// </summary>
        Line = 0x0000,
        Aligned = 0x0001,
        Angle = 0x0002,
        Diameter = 0x0003,
        Radium = 0x0004,
        Angle3P = 0x0005,
        Coor = 0x0006,
        RefBlock = 0x0020,

        CoorType = 0x0040,
        TextPosByUser = 0x0080,
    }

    public enum DxfMLineFlag
    {
        /// <summary>
        /// Each nonzero member is a distinct bit, so members can be combined with bitwise OR.
        /// </summary>
        None = 0,
        MoreThanOneVertex = 0x001,
        Closed = 0x0002,
        NoStartCap = 0x0004,
        NoEndCap = 0x0008
    }

    public enum DxfAngDir
    {
        /// <summary>
        /// Implicitly 0, the default value.
        /// </summary>
        AntiClockwise, // Counter-clockwise
        Clockwise,
    }
}
