using SfcLib.Parser;
using System.Collections.Generic;

namespace SfcLib.Model
{
    /// <summary>
    /// The FILE_SCHEMA is one of the required entities of the HEADER section. The HEADER section information reflects the content and give further context information about the data in the file. The entries in the HEADER section provide information about the file itself and not the geometric or topological context the file communicates or contains.
    /// The FILE_SCHEMA statement identifies various parsing and validation context information, such as the application context and schema used to describe (map) the data.
    /// </summary>
    public class SfcFileSchema : SfcHeaderBase
    {
        /// <summary>
        /// Schemas are used to identify any applicable model or parse schemas that are required to be used in the context of the ISO 13567 - compliant file. Details about specific schemas are not provided in this document. It is expected that a corresponding SFC STEP appendix will be created for each unique schema.
        /// </summary>
        public IList<string> Schemas { get; set; } = new List<string> { "ASSOCIATIVE_DRAUGHTING" };

        /// <summary>
        /// Parameterless construction keeps the default schema list, so a header built in code
        /// still writes one schema.
        /// </summary>
        public SfcFileSchema()
        {
        }

        /// <summary>
        /// There is one own parameter, the schema list, after the base parameters.
        /// </summary>
        public override int ParamCount()
        {
            return base.ParamCount() + 1;
        }

        /// <summary>
        /// The list read from the file replaces the default schema list entirely.
        /// </summary>
        public override void Init()
        {
            base.Init();
            var paramIndex = base.ParamCount();
            this.Schemas = ParseHelper.ParseList<string>(Data[paramIndex++]);
        }

        /// <summary>
        /// Write numbers parameters from zero, independent of the base offset that Init uses.
        /// </summary>
        public override SfcWriter Write(SfcWriter writer)
        {
            var paramIndex = 0;

            writer.Write("FILE_SCHEMA(")
                .WriteTextListValueWithoutSlash(paramIndex++, Schemas)
                .WriteLine(");");

            return writer;
        }
    }
}
