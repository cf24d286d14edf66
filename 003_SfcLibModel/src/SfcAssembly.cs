using System.Collections.Generic;

namespace SfcLib.Model
{
    /// <summary>
    /// Base of the records that gather features: sheet, symbol definition and composite curve.
    /// The reader hands each one the features written before it.
    /// </summary>
    public abstract class SfcAssembly : SfcObject
    {
        public abstract SfcAssemblyKind AssemblyKind { get; }

        public List<SfcFeature> Features { get; set; } = new List<SfcFeature>();

        protected SfcAssembly()
        {
        }
    }
}
