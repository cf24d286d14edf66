using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// Named group of entities. Flag and SifgOrgKind share one stored value.
    /// </summary>
    public class SfcSfigOrg : SfcAssembly
    {
        public override SfcAssemblyKind AssemblyKind => SfcAssemblyKind.Group;

        public SfcSfigOrg()
        {

        }

        // Parameter 0   Name of block
        public string Name { get; set; }

        /// <summary>
        /// Whether the geometric entities reflect a physical view of the part or an abstract representation.
        /// </summary>
        public SfcSfigOrgKind SifgOrgKind { get; set; }

        /// <summary>
        /// Flag stores the enum value cast to int. No range check is made, so undefined numbers are
        /// kept as they are.
        /// </summary>
        public int Flag
        {
            get { return (int)this.SifgOrgKind; }
            set { this.SifgOrgKind = (SfcSfigOrgKind)value; }
        }

        /// <summary>
        /// Two own parameters are declared: the name and the flag.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 2;

        public override void Init()
        {
            base.Init();
            var paramIndex = base.ParamCount();
            // Reading restarts at index 0 rather than at the base offset.
            paramIndex = 0;
            this.Name = ParseHelper.ParseString(this.Data[paramIndex++]);
            this.Flag = ParseHelper.Parse<int>(this.Data[paramIndex++]);
        }

        public override SfcWriter Write(SfcWriter writer)
        {
            var paramIndex = 0;

            writer.BeginFeature("sfig_org_feature")
                .WriteTextValue(paramIndex++, Name)
                .WriteNumValue<int>(paramIndex++, Flag)
                .EndFeature();

            return writer;
        }

    }
}
