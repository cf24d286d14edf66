/*
 * Four-part version number plus a beta flag, stored as XML attributes, with ordering, a text form
 * and parsing. The Version property converts to and from System.Version. Comparison puts a beta
 * before the release of the same number.
 */
using System;
using System.Xml.Serialization;

namespace Melmevan
{
    [Serializable]
    public class VerInfo : ICloneable, IComparable<VerInfo>
    {
        [XmlAttribute("Major")]
        public int Major { get; set; }

        [XmlAttribute("Minor")]
        public int Minor { get; set; }

        [XmlAttribute("Build")]
        public int Build { get; set; }

        [XmlAttribute("Revision")]
        public int Revision { get; set; }

        [XmlIgnore]
        public Version Version
        {
            get { return new Version(Major, Minor, Build, Revision); }
            set
            {
                Major = value.Major;
                Minor = value.Minor;
                // System.Version reports -1 for a Build or Revision it wasn't given. Clamping to 0
                // keeps the getter's four-argument constructor, which rejects negatives, working,
                // so 1.2 is stored as 1.2.0.0.
                Build = Math.Max(0, value.Build);
                Revision = Math.Max(0, value.Revision);
            }
        }

        [XmlAttribute("IsBeta")]
        public bool IsBeta { get; set; } = true;

        public VerInfo()
        { }

        public VerInfo(Version ver, bool isBeta)
        {
            Version = ver;
            IsBeta = isBeta;
        }

        public virtual object Clone() => MemberwiseClone() as VerInfo;

        public int CompareTo(VerInfo other)
        {
            int rlt = Util.Compare(Version, other.Version);
            if (rlt != 0)
                return rlt;
            if (IsBeta && !other.IsBeta)
                return -1;
            if (!IsBeta && other.IsBeta)
                return 1;
            return 0;
        }

        public override string ToString()
        {
            // Appends β after the four-part number, the form that Parse reads back.
            var rlt = Version.ToString();
            if (IsBeta) rlt += "β";
            return rlt;
        }

        public static VerInfo Parse(string verTxt)
        {
            VerInfo rlt = new VerInfo();
            if (verTxt == null) return rlt;
            // Trace: "1.2.3β" gives Major 1, Minor 2, Build 3, Revision 0 and IsBeta true. Parts
            // past the fourth are ignored, and a non-numeric part makes int.Parse throw.
            var parts = verTxt.Replace("β", "").Split('.');
            int index = 0;
            if (index < parts.Length) rlt.Major = int.Parse(parts[index++]);
            if (index < parts.Length) rlt.Minor = int.Parse(parts[index++]);
            if (index < parts.Length) rlt.Build = int.Parse(parts[index++]);
            if (index < parts.Length) rlt.Revision = int.Parse(parts[index++]);
            rlt.IsBeta = verTxt.Contains("β");
            return rlt;
        }
    }
}
