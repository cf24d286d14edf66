using SfcLib.Parser;
using System.Collections.Generic;
using System.Linq;

namespace SfcLib.Model
{
    /// <summary>
    /// FILE_NAME is one of the entities contained in the HEADER section. It shall be present with cardinality of (1:1).
    /// </summary>
    public class SfcFileName : SfcHeaderBase
    {
        /// <summary>
        /// File name 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Time_stamp indicates the time and data on which the SFC file was created in one of two date_time formats provided 
        /// by the char_string data type, as defined in 6.9.3.3 DT1, yyyy-mm-ddThh:mm:ss and in 6.9.3.4 DT2, yyyy-mm-ddThh:mm:ss-hh-mm, 
        /// where the hour offset parameter provides the time zone information (using UTC +/- hh:mm:ss) relative to coordinated 
        /// universal time (UTC)
        /// </summary>
        public string TimeStamp { get; set; }

        /// <summary>
        /// Author is specified to permit identification of the person(s) who created the design data.
        /// </summary>
        public IList<string> Author { get; set; }

        /// <summary>
        /// Organization is specified to permit information concerning the organization(s) to which the author is associated to be made available.
        /// </summary>
        public IList<string> Organization { get; set; }


        /// <summary>
        /// Preprocessor_version is provided to identify the source from which the SFC file was created, for example, software name and version number,
        /// revision date, and site installation number if applicable.
        /// </summary>
        public string PreprocessorVersion { get; set; }

        /// <summary>
        /// Originating_system (sometimes referred to as the post processor) is provided to identify the source from which the SFC file was created, 
        /// for example, software name and version number, revision date, and site installation number if applicable.
        /// </summary>
        public string OriginatingSystem { get; set; }

        /// <summary>
        /// Authorization is provided to record information indicating that the originating organization is authorized to represent the product data, 
        /// and can be affirmation (either explicit or implied) of potential recipient(s) of the design data or a contractual identifier.
        /// </summary>
        public string Authorization { get; set; }

        /// <summary>
        /// Seven own parameters follow those of the base object, so the base count is also the
        /// index of the first of them.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 7;

        /// <summary>
        /// Fields are read in file order starting right after the base parameters. Changing their
        /// order or count here must match ParamCount and Write.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // The base parameter count is the offset of Name. With a base count of 2, Name is
            // Data[2] and Authorization is Data[8].
            var paramIndex = base.ParamCount();
            this.Name = ParseHelper.ParseString(this.Data[paramIndex++]);
            this.TimeStamp = ParseHelper.ParseString(Data[paramIndex++]);
            this.Author = ParseHelper.ParseList<string>(Data[paramIndex++]);
            this.Organization = ParseHelper.ParseList<string>(Data[paramIndex++]);
            this.PreprocessorVersion = ParseHelper.ParseString(Data[paramIndex++]);
            this.OriginatingSystem = ParseHelper.ParseString(Data[paramIndex++]);
            this.Authorization = ParseHelper.ParseString(Data[paramIndex++]);
        }

        /// <summary>
        /// The value order here mirrors Init. Every value except Authorization is written with the
        /// two extra true flags, so the last value gets no trailing separator before the closing
        /// ");".
        /// </summary>
        public override SfcWriter Write(SfcWriter writer)
        {
            writer.Write("FILE_NAME(")
                .WriteTextValueWithoutSlash(0, this.Name, true, true)
                .WriteTextValueWithoutSlash(0, TimeStamp, true, true)
                .WriteTextListValueWithoutSlash(0, Author, true, true)
                .WriteTextListValueWithoutSlash(0, Organization, true, true)
                .WriteTextValueWithoutSlash(0, PreprocessorVersion, true, true)
                .WriteTextValueWithoutSlash(0, OriginatingSystem, true, true)
                .WriteTextValueWithoutSlash( 0, Authorization)        
                .WriteLine(");");

            return writer;
        }
    }
}
