/*
 * Gathers the fixed strings and integer group codes used to read and write DXF text: section,
 * table and entity names, subclass markers, header variable names, version strings and per-record
 * group codes. The group-code classes form small inheritance chains, for example DxfArcConst from
 * DxfEntityConst, so shared codes such as Layer or ColorIndex are reachable from each specific
 * class. Several numbers repeat across classes with different meanings, such as 40 as a radius, a
 * text height or a fixed style height, so the class used tells which record a code belongs to.
 */
namespace DXFLib
{
    public class DxfConst
    {
        /// <summary>
        /// Follows the DXF rule that a coordinate's Y and Z codes are its X code plus 10 and plus
        /// 20, e.g. 10/20/30 for a first point and 11/21/31 for a second.
        /// </summary>
        public const int X = 10;
        public const int Y = 20;
        public const int Z = 30;
        /// <summary>
        /// Color index values with special meaning: 256 tells an entity to use its layer's color,
        /// and 0 its block's color.
        /// </summary>
        public const int ColorByLayer = 256;
        public const int ColorByBlock = 0;
        /// <summary>
        /// A negative value, so it cannot equal any 24-bit RGB color.
        /// </summary>
        public const int TrueColorUnset = -1;

    }

    // -------------------------- SEC CONST

    public class DxfSecConst : DxfConst
    {
        /// <summary>
        /// A section is group 0 with SectionStart, then group 2 with the section name, and is
        /// closed by group 0 with SectionEnd.
        /// </summary>
        public const int Section = 0;
        public const string SectionStart = "SECTION";
        public const string SectionEnd = "ENDSEC";
        public const int SectionNameCode = 2;

        public const string Header = "HEADER";
        public const string Tables = "TABLES";
        public const string Entities = "ENTITIES";


    }

    public class DxfTableNames
    {
        /// <summary>
        /// Each table is bracketed by group 0 TABLE and group 0 ENDTAB in the same way.
        /// </summary>
        public const string TableStart = "TABLE";
        public const string TableEnd = "ENDTAB";

        public const string LType = "LTYPE";
        public const string Style = "STYLE";
        public const string Layer = "LAYER";
    }


    //--------------------------
    public class DxfEntityNames
    {
        /// <summary>
        /// Written as the value of group code 0 to start each entity record.
        /// </summary>
        public const string Arc = "ARC";
        public const string Circle = "CIRCLE";
        public const string Line = "LINE";
        public const string MLine = "MLINE";
        public const string Text = "TEXT";
        public const string MText = "MTEXT";
        public const string LWPolyline = "LWPOLYLINE";

    }

    public class DxfSubClsMarker
    {
        /// <summary>
        /// Subclass markers are values of group code 100 (SubCls) placed ahead of the codes
        /// belonging to that subclass.
        /// </summary>
        public const string Table = "AcDbSymbolTable";
        public const string LType = "AcDbLinetypeTableRecord";
        public const string Layer = "AcDbLayerTableRecord";
        public const string Style = "AcDbTextStyleTableRecord";

        public const string Entity = "AcDbEntity";
        public const string Arc = "AcDbArc";
        public const string Circle = "AcDbCircle";
        public const string Line = "AcDbLine";
        public const string Mline = "AcDbMline";
        public const string Polyline = "AcDbPolyline";
        public const string Text = "AcDbText";
        
    }


    //--------------------------

    public class DxfHeaderConst
    {
        /// <summary>
        /// A header variable is group 9 followed by its name, such as $EXTMAX, and then its value
        /// under its own code, e.g. 1 for the version string.
        /// </summary>
        public const int VAR = 9;
        public const int ACADVER = 1;
        public const int ANGDIR = 70;

        public const int TEXTSIZE = 40;
        public const int TEXTSTYLE = 7;
    }

    public class DxfVer
    {
        public const string AC1003 = "AC1003";
        public const string AC1006 = "AC1006";
        public const string AC1009 = "AC1009";
        public const string AC1012 = "AC1012";
        public const string AC1014 = "AC1014";
        public const string AC1015 = "AC1015";
    }

    public class DxfHeaderVar
    {
        /// <summary>
        /// $EXTMIN/$EXTMAX hold the drawing extents and $LIMMIN/$LIMMAX the limits, each written as
        /// a point through codes 10/20/30.
        /// </summary>
        public const string EXTMAX = "$EXTMAX";
        public const string EXTMIN = "$EXTMIN";       
        public const string LIMMAX = "$LIMMAX";
        public const string LIMMIN = "$LIMMIN";
        public const string PLIMMAX = "$PLIMMAX";
        public const string PLIMMIN = "$PLIMMIN";

    }


    //--------------------------- TABLE CONST

    public class DxfTableConst
    {
        public const int TableStart = 0;
        public const int Name = 2;

        public const int Hdl = 5;
        /// <summary>
        /// Code 360 is the hard owner pointer to an extension dictionary; 5 is the record's handle.
        /// </summary>
        public const int InOwnerDictId = 360;
        public const int SubCls = 100;

        /// <summary>
        /// In a table header, code 70 gives the maximum entry count; inside layer records, 70 is a
        /// flag field instead.
        /// </summary>
        public const int ElemMaxCount = 70;
    }

    public class DxfLTypeConst : DxfTableConst
    {
        public const int Description = 3;
        /// <summary>
        /// Total pattern length in drawing units.
        /// </summary>
        public const int PatternLength = 49;
    }


    public class DxfLayerConst : DxfTableConst
    {
        /// <summary>
        /// A negative color index in a layer record marks the layer as off.
        /// </summary>
        public const int ColorIndex = 62;
        public const int LineStyleName = 6;
        /// <summary>
        /// Code 370 carries a lineweight enumeration value rather than a width in drawing units.
        /// </summary>
        public const int LineWidthEnum = 370;
    }
    

    public class DxfStyleConst : DxfTableConst
    {
        public const int Font = 3;
        /// <summary>
        /// A fixed height of 0 means the style's height is not fixed.
        /// </summary>
        public const int FixHeight = 40;
        public const int WidthFactor = 41;
        /// <summary>
        /// Oblique angle in degrees.
        /// </summary>
        public const int Angle = 50;
    }


    //--------------------------- ENTITY CONST

    public class DxfEntityConst
    {
        public const int EntityStart = 0;
        public const int Hdl = 5;
        /// <summary>
        /// Soft pointer to the owning block record.
        /// </summary>
        public const int BlockRecId = 330;
        public const int SubCls = 100;

        public const int Layer = 8;
        public const int LType = 6;

        public const int ColorIndex = 62;
        public const int LineWidth = 370;
        public const int LTypeScale = 48;
        /// <summary>
        /// True color is a 24-bit RGB integer laid out as 0xRRGGBB.
        /// </summary>
        public const int TrueColor = 420;
    }

    //------------------ Arc
    
    public class DxfArcConst : DxfEntityConst
    {
        /// <summary>
        /// Only the X code of the center is named; Y and Z follow as 20 and 30. Start and end
        /// angles are in degrees.
        /// </summary>
        public const int CenterX = 10;
        public const int Radius = 40;
        public const int StartAngle = 50;
        public const int EndAngle = 51;
    }

    //------------------ Circle

    

    
    public class DxfCircleConst : DxfArcConst
    {
    }

    //------------------ Line
    
    public class DxfLineConst : DxfEntityConst
    {
        /// <summary>
        /// Start point at 10/20/30 and end point at 11/21/31.
        /// </summary>
        public const int P1 = 10;
        public const int P2 = 11;
    }

    //------------------ Mline


    public class DxfMLineConst : DxfEntityConst
    {
        /// <summary>
        /// VertexCount uses code 72 and Flag uses code 71.
        /// </summary>
        public const int VertexCount = 72;
        public const int Flag = 71;
        public const int StartX = 10;
        /// <summary>
        /// Code 11, with 21 and 31, repeats once per vertex in order.
        /// </summary>
        public const int VertexX = 11;
    }

    //------------------ Lwpolyline


    public class DxfLWPolylineConst : DxfEntityConst
    {
        /// <summary>
        /// Codes 10/20 repeat once per vertex, VertexCount times; bit value 1 of Flag marks the
        /// polyline as closed.
        /// </summary>
        public const int VertexCount = 90;
        public const int Flag = 70;
        public const int VertexX = 10;
    }

    //------------------ Text


    public class DxfTextConst : DxfEntityConst
    {
        public const int FirstAlignmentX = 10;
        /// <summary>
        /// The second alignment point only matters when HAlign or VAlign is not 0.
        /// </summary>
        public const int SecondAlignmentX = 11;
        /// <summary>
        /// Extrusion direction, with 220 and 230 for its Y and Z.
        /// </summary>
        public const int NormalX = 210;

        public const int Height = 40;
        public const int WidthScale = 41;
        public const int Content = 1;
        public const int Angle = 50;
        public const int Style = 7;

        public const int HAlign = 72;
        public const int VAlign = 73;
    }

    //------------------ MText


    public class DxfMTextConst : DxfEntityConst
    {
        public const int X = 10;

        public const int Height = 40;
        /// <summary>
        /// Width of the reference rectangle that wraps the text.
        /// </summary>
        public const int RefRectWidth = 41;
        public const int Content = 1;

        /// <summary>
        /// Text longer than 250 characters is split into 250-character chunks under code 3, with
        /// the remainder under Content (1).
        /// </summary>
        public const int SubContent = 3;

        public const int Style = 7;
        public const int Angle = 50;

    }


    //------------------ Dim

    public class DxfDimConst : DxfEntityConst
    {
        public const int Ver = 280;
        public const int BlockName = 2;
        public const int DefPos = 10;
        public const int ValCenter = 11;
        public const int DimType = 70;
        /// <summary>
        /// Code 42 holds the measured value, and code 1 any text the user typed in its place.
        /// </summary>
        public const int DimValue = 42;
        public const int UserInputed = 1;
    }



}
