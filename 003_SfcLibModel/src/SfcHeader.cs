using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// The HEADER section, as identified by the strings HEADER and ENDSEC in the <STEP_FILE> of ISO 13567-1, 
    /// is a required section of every SFC file.
    /// </summary>
    public class SfcHeader
    {
        /// <summary>
        /// FILE_DESCRIPTION is one of the entities contained in the HEADER section.It shall be present with 
        /// a cardinality of (1:1) within the HEADER section
        /// </summary>
        public SfcFileDescription FileDescription { get; set; }

        /// <summary>
        /// FILE_NAME is one of the entities contained in the HEADER section. It shall be present with cardinality of (1:1).
        /// </summary>
        public SfcFileName FileName { get; set; }

        /// <summary>
        /// FILE_SCHEMA is one of the required entities of the HEADER section.
        /// </summary>
        public SfcFileSchema FileSchema { get; set; }

        /// <summary>
        /// Throws if any of the three header entities is null.
        /// </summary>
        public override string ToString()
        {
            var result = string.Format("{0};\n{1}\n{2}\n{3}\n{4};", "HEADER", FileDescription.ToString(), FileName.ToString(), FileSchema.ToString(), "ENDSEC");

            return result;
        }

        /// <summary>
        /// The three entities are written in a fixed order: description, then name, then schema.
        /// Each must be set, or the call throws.
        /// </summary>
        public virtual SfcWriter Write(SfcWriter writer)
        {
            writer.BeginSec("HEADER");

            this.FileDescription.Write(writer);
            this.FileName.Write(writer);
            this.FileSchema.Write(writer);

            writer.EndSec();
            return writer;
        }
    }
}
