/*
 * Models license records for XML serialization, where LicenseDoc holds a list of License entries
 * and an Updated value. Deadline is stored as DateTime ticks, and the XmlIgnore properties compute
 * display and expiry values from the stored fields when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Melmevan
{
    [Serializable]
    public class License
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlElement("No")]
        public string No { get; set; }
        [XmlIgnore]
        public string NoWithTrialFlag
        {
            get
            {
                // Adds a trial marker to No for display; when IsTrial is false, No is returned
                // unchanged.
                return IsTrial ? No + "(試用)" : No;
            }
        }
        [XmlAttribute("IsTrial")]
        public bool IsTrial { get; set; }
        [XmlAttribute("Pc")]
        public string Pc { get; set; }
        [XmlAttribute("PcId")]
        public string PcId { get; set; }
        [XmlAttribute("User")]
        public string User { get; set; }

        /// <summary>
        /// Holds DateTime ticks, and zero means no deadline, as ExistDeadline and Expired treat it.
        /// </summary>
        [XmlAttribute("Deadline")]
        public long Deadline { get; set; }
        [XmlIgnore]
        public string DeadlineDateTime
        {
            get
            {
                return new DateTime(Deadline).ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        [XmlIgnore]
        public string DeadlineDate
        {
            get
            {
                return new DateTime(Deadline).ToString("yyyy-MM-dd");
            }
        }
        [XmlIgnore]
        public bool ExistDeadline
        {
            get
            {
                return Deadline > 0;
            }
        }
        [XmlIgnore]
        public int RemainedDays
        {
            get
            {
                var rem = new DateTime(Deadline) - DateTime.Today;
                // The added day counts the deadline day itself: a deadline of today at midnight
                // gives a difference of 0, whose ceiling plus one is 1 day; a deadline of
                // yesterday gives 0.
                return Math.Max(0, (int)Math.Ceiling(rem.TotalDays + 1));
            }
        }
        [XmlIgnore]
        public bool Expired
        {
            get
            {
                // Zero is checked first because RemainedDays for zero ticks is 0, which would
                // otherwise read as expired.
                return Deadline == 0 ? false : RemainedDays <= 0;
            }
        }

        public License() { }

        public License(string id, string pc, string user)
        {
            Id = id;
            Pc= pc;
            User = user; 
        }
    }
    [Serializable]
    public class LicenseDoc
    {
        [XmlAttribute("Updated")]
        public long Updated { get; set; }
        [XmlArray("Licenses")]
        [XmlArrayItem("License")]
        public List<License> Licenses { get; set; }

        public LicenseDoc() 
        {
            // Starts with an empty list so entries can be added without a null check.
            Licenses = new List<License>();
        }
    }
}
