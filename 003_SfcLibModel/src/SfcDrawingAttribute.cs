using SfcLib.Parser;
using System;

namespace SfcLib.Model
{
    /// <summary>
    /// None of the fields in drawing_attribute_feature are set to mandatory. Since this entity is only a means of identifying which multisets 
    /// of drawing_attribute_feature parameters are associated with a given drawing, all of the fields contained in this entity must be projectdependent.
    /// </summary>
    public class SfcDrawingAttribute : SfcObject
    {
        /// <summary>
        /// p_name = Name of plant (project)
        /// </summary>
        public string PName { get; set; }

        /// <summary>
        /// c_name = Name of part / component
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// C_type = Type of part / component
        /// </summary>
        public string CType { get; set; }

        /// <summary>
        /// D_title1 = Title of the drawing
        /// </summary>
        public string DTitle { get; set; }

        /// <summary>
        /// D_numbe = Drawing number, e.g. company numbering
        /// </summary>
        public string DNumber { get; set; }

        public string DType { get; set; }


        /// <summary>
        /// D_scale = Scale of the drawing
        /// </summary>
        public string DScale { get; set; }

        /// <summary>
        /// D_year = Issue date of the year, e.g. 98 or 11
        /// </summary>
        public int DYear { get; set; }

        /// <summary>
        /// D_month = Issue date of the month, e.g. 01…12
        /// </summary>
        public int DMonth { get; set; }

        /// <summary>
        /// D_day = Issue date of the day, e.g. 01…31
        /// </summary>
        public int DDay { get; set; }

        /// <summary>
        /// C_contractor = Name of the engine contractor
        /// </summary>
        public string CContractor { get; set; }

        /// <summary>
        /// C_owner = Name of the plant (project) owner
        /// </summary>
        public string COwner { get; set; }

        /// <summary>
        /// ULW Name of text font (in case of special fonts, if the name of the special 
        /// font is not stored in the general TRIBON font library FONT.UNI
        /// </summary>
        public string FontName { get; set; }

        public SfcDrawingAttribute()
        {
        }

        public override int ParamCount() => base.ParamCount() + 13;

        /// <summary>
        /// Thirteen values are read in file order: seven strings, then year, month and day as
        /// integers, then three strings.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // The zero is overwritten at once by the base offset.
            var paramIndex = 0;

            paramIndex = base.ParamCount();
            this.PName = ParseHelper.ParseString(Data[paramIndex++]);
            this.CName = ParseHelper.ParseString(Data[paramIndex++]);
            this.CType = ParseHelper.ParseString(Data[paramIndex++]);
            this.DTitle = ParseHelper.ParseString(Data[paramIndex++]);
            this.DNumber = ParseHelper.ParseString(Data[paramIndex++]);
            this.DType = ParseHelper.ParseString(Data[paramIndex++]);
            this.DScale = ParseHelper.ParseString(Data[paramIndex++]);

            // The date parts are parsed as plain integers, so a written "01" reads back as 1.
            this.DYear = ParseHelper.Parse<int>(Data[paramIndex++]);
            this.DMonth = ParseHelper.Parse<int>(Data[paramIndex++]);
            this.DDay = ParseHelper.Parse<int>(Data[paramIndex++]);

            this.CContractor = ParseHelper.ParseString(Data[paramIndex++]);
            this.COwner = ParseHelper.ParseString(Data[paramIndex++]);
            this.FontName = ParseHelper.ParseString(Data[paramIndex++]);
        }

        /// <summary>
        /// Written with the three-level feature form, in the same value order that Init reads.
        /// </summary>
        public override SfcWriter Write(SfcWriter writer)
        {
            var paramIndex = 0;

            writer.BeginFeature3("drawing_attribute_feature")
                .WriteTextValue(paramIndex++, this.PName)
                .WriteTextValue(paramIndex++, this.CName)
                .WriteTextValue(paramIndex++, this.CType)
                .WriteTextValue(paramIndex++, this.DTitle)
                .WriteTextValue(paramIndex++, this.DNumber)
                .WriteTextValue(paramIndex++, this.DType)
                .WriteTextValue(paramIndex++, this.DScale)
                .WriteNumValue(paramIndex++, this.DYear)
                .WriteNumValue(paramIndex++, this.DMonth)
                .WriteNumValue(paramIndex++, this.DDay)
                .WriteTextValue(paramIndex++, this.CContractor)
                .WriteTextValue(paramIndex++, this.COwner)
                .WriteTextValue(paramIndex++, this.FontName)
                .EndFeature3();

            return writer;
        }
    }
}
