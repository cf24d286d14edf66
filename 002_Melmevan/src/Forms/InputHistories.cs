/*
 * Process-wide store of input histories keyed by string, each key holding a list of objects,
 * serialized to an XML file named "InputHistories" in the application data folder. The first read
 * of Instance loads that file, or starts empty if the file is missing or fails to load. It also
 * registers a handler that saves the instance when the application exits. Get filters a key's list
 * to one type, Set replaces the list and Add appends to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Melmevan.Forms {
    [Serializable]
    [XmlInclude(typeof(Argb))]
    public class InputHistories {
        private static InputHistories instance;
        [XmlElement("AllValues")]
        public DictionaryEx<string, List<object>> AllValues { get; set; } = new DictionaryEx<string, List<object>>();
        public static InputHistories Instance {
            get {
                if (instance == null) {
                    Load();
                    // Subscribed only once, because instance is non-null after Load.
                    Application.ApplicationExit += Application_ApplicationExit;
                }
                return instance;
            }
        }
        private static void Application_ApplicationExit(object sender, EventArgs e) {
            if (instance != null) {
                instance.Save();
            }
        }
        public List<T> Get<T>(string key) {
            List<T> rlt = new List<T>();
            if (AllValues.ContainsKey(key)) {
                AllValues[key].ForEach(i => {
                    // Entries of other types under the same key are skipped; an unknown key gives
                    // an empty list.
                    if (i is T) {
                        rlt.Add((T)i);
                    }
                });
            }
            return rlt;
        }
        public void Set<T>(string key, List<T> values) {
            List<object> wkValues = new List<object>();
            values.ForEach(i => {
                wkValues.Add(i);
            });
            AllValues[key] = wkValues;
        }
        public void Add(string key, object value) {
            if (!AllValues.ContainsKey(key)) {
                AllValues[key] = new List<object>();
            }
            AllValues[key].Add(value);
        }
        private static string HistoryFileName {
            get {
                return Path.Combine(Util.GetUseAppDataPath(""), "InputHistories");
            }
        }
        private void Save() {
            Save(HistoryFileName);
        }
        public void Save(string fileName) {
            XmlUtils.SaveToXml(this, fileName);
        }
        private static void Load() {
            instance = null;
            if (File.Exists(HistoryFileName)) {
                try {
                    instance = Load(HistoryFileName);
                } catch {
                }
            }
            if (instance == null) {
                instance = new InputHistories();
            }
        }
        public static InputHistories Load(string fileName) {
            return XmlUtils.LoadFromPlainText<InputHistories>(fileName);
        }
    }
}
