/*
 * Serializable record of a product's versions: its app version, the minimum app version it
 * requires and its data format version. Each is kept as four int XML attributes, plus a beta flag.
 * The three Version properties are derived views over those ints and are ignored by XML
 * serialization, so only the numbers reach the file.
 */
using Melmevan.Undo;
using System;
using System.Xml.Serialization;

namespace Melmevan
{
    public class VersionData
    {
        [XmlAttribute("Product")]
        public string Product { get; set; }

        [XmlAttribute("AppMajor")]
        public int AppMajor { get; set; }

        [XmlAttribute("AppMinor")]
        public int AppMinor { get; set; }

        [XmlAttribute("AppBuild")]
        public int AppBuild { get; set; }

        [XmlAttribute("AppRevision")]
        public int AppRevision { get; set; }

        [XmlAttribute("RequiredAppMajor")]
        public int RequiredAppMajor { get; set; }

        [XmlAttribute("RequiredAppMinor")]
        public int RequiredAppMinor { get; set; }

        [XmlAttribute("RequiredAppBuild")]
        public int RequiredAppBuild { get; set; }

        [XmlAttribute("RequiredAppRevision")]
        public int RequiredAppRevision { get; set; }

        [XmlAttribute("DataMajor")]
        public int DataMajor { get; set; }

        [XmlAttribute("DataMinor")]
        public int DataMinor { get; set; }

        [XmlAttribute("DataBuild")]
        public int DataBuild { get; set; }

        [XmlAttribute("DataRevision")]
        public int DataRevision { get; set; }

        [XmlIgnore, NotMememto]
        public Version AppVersion
        {
            // Each read builds a new Version from the four fields, and the Version constructor
            // throws if any of them is negative.
            get { return new Version(AppMajor, AppMinor, AppBuild, AppRevision); }
            set
            {
                // Assignment splits the value into the four attribute properties. The other two
                // Version properties map to their own fields in the same way.
                AppMajor = value.Major;
                AppMinor = value.Minor;
                AppBuild = value.Build;
                AppRevision = value.Revision;
            }
        }

        [XmlIgnore, NotMememto]
        public Version RequiredAppVersion
        {
            get { return new Version(RequiredAppMajor, RequiredAppMinor, RequiredAppBuild, RequiredAppRevision); }
            set
            {
                RequiredAppMajor = value.Major;
                RequiredAppMinor = value.Minor;
                RequiredAppBuild = value.Build;
                RequiredAppRevision = value.Revision;
            }
        }

        [XmlIgnore, NotMememto]
        public Version DataVersion
        {
            get { return new Version(DataMajor, DataMinor, DataBuild, DataRevision); }
            set
            {
                DataMajor = value.Major;
                DataMinor = value.Minor;
                DataBuild = value.Build;
                DataRevision = value.Revision;
            }
        }

        /// <summary>
        /// Defaults to true, so data that lacks the attribute deserializes as beta.
        /// </summary>
        [XmlAttribute("IsBeta")]
        public bool IsBeta { get; set; } = true;
    }
}
