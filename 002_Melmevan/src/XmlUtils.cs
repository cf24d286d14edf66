/*
 * Saves and loads objects as XML through XmlSerializer, as plain files, as strings or inside zip
 * archives. The zip helpers write XML into a temporary folder, zip the folder and delete it.
 * Loading unzips into a temporary folder, deserializes the named file and deletes the folder. File
 * save and load errors are rethrown as a plain Exception whose message combines a resource text,
 * the file name and the cause.
 */
using Melmevan;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Melmevan
{
    public class XmlUtils
    {
        /// <summary>
        /// IOUtils.GetTmpFolder places the temporary folder next to the zip. Only the file-name
        /// part of xmlFileName is used inside it, and the whole folder is zipped with the password
        /// and then removed.
        /// </summary>
        public static void SaveToXmlPwdZip(object obj, string xmlFileName, string zipFileName, string pwd)
        {
            var tmpZipFolder = IOUtils.GetTmpFolder(Path.GetDirectoryName(zipFileName));
            var tmpXmlFile = Path.Combine(tmpZipFolder, Path.GetFileName(xmlFileName));
            SaveToXml(obj, tmpXmlFile);
            IOUtils.PrepareDstFile(zipFileName);
            IOUtils.ZipFolder(tmpZipFolder, zipFileName, true, pwd);
            Directory.Delete(tmpZipFolder, true);
        }

        public static T LoadFromXmlPwdZip<T>(string zipFileName, string xmlFileName, string pwd)
        {
            // Returns default(T) when the zip or the named entry is missing. The finally deletes
            // the unzipped folder on every path, including a failed load.
            if (!File.Exists(zipFileName))
                return default(T);
            var tmpZipFolder = IOUtils.UnzipToTmpFolder(zipFileName, pwd);
            try
            {
                var tmpXmlFile = Path.Combine(tmpZipFolder, xmlFileName);
                if (!File.Exists(tmpXmlFile))
                    return default(T);
                return LoadFromPlainText<T>(tmpXmlFile);
            }
            finally
            {
                Directory.Delete(tmpZipFolder, true);
            }
        }

        public static void SaveToXmlZip(object obj, string xmlFileName, string zipFileName, Action<string> beforeZipAction = null)
        {
            // GetTempFileName creates an empty file with a unique name. Deleting that file frees
            // the path for use as the temporary folder.
            var tmpZipFolder = Path.GetTempFileName();
            File.Delete(tmpZipFolder);
            var tmpXmlFile = Path.Combine(tmpZipFolder, Path.GetFileName(xmlFileName));
            SaveToXml(obj, tmpXmlFile);
            // The callback gets the folder path before zipping, so callers can add more files to
            // the archive.
            if (beforeZipAction != null)
                beforeZipAction(tmpZipFolder);
            IOUtils.PrepareDstFile(zipFileName);
            // CreateFromDirectory throws if the zip file already exists. PrepareDstFile is applied
            // to that path just before it.
            System.IO.Compression.ZipFile.CreateFromDirectory(tmpZipFolder, zipFileName);
            Directory.Delete(tmpZipFolder, true);
        }

        public static void SaveToXmlZip(List<KeyValuePair<object, string>> objXmlFileNamePairs, string zipFileName,
            Action<string> beforeZipAction = null, Action<KeyValuePair<object, string>> beforeSaveAction = null, Action<KeyValuePair<object, string>> afterSaveAction = null)
        {
            var tmpZipFolder = Path.GetTempFileName();
            File.Delete(tmpZipFolder);
            // Each pair's object is written under the file-name part of its string. For each pair
            // the hooks run in the order beforeSave, write, afterSave, and beforeZip then runs
            // once for the whole folder.
            foreach (var kv in objXmlFileNamePairs)
            {
                if (beforeSaveAction != null)
                    beforeSaveAction(kv);
                var tmpXmlFile = Path.Combine(tmpZipFolder, Path.GetFileName(kv.Value));
                SaveToXml(kv.Key, tmpXmlFile);
                if (afterSaveAction != null)
                    afterSaveAction(kv);
            }
            if (beforeZipAction != null)
                beforeZipAction(tmpZipFolder);
            IOUtils.PrepareDstFile(zipFileName);
            System.IO.Compression.ZipFile.CreateFromDirectory(tmpZipFolder, zipFileName);
            Directory.Delete(tmpZipFolder, true);
        }

        public static long ReadAttributeLong(XmlReader reader, string name, long defaultValue = 0)
        {
            var rlt = defaultValue;
            // A missing attribute gives null, which TryParse rejects, so the default is returned.
            // For example, "42" gives 42 and "4.2" gives defaultValue.
            if (long.TryParse(reader.GetAttribute(name), out rlt))
                return rlt;
            return defaultValue;
        }

        static Dictionary<Type, XmlSerializer> _typeXmlSerializerDict = new Dictionary<Type, XmlSerializer>();
        /// <summary>
        /// Keeps one serializer per type for ReadObject and WriteObject. The other methods build a
        /// new serializer on each call.
        /// </summary>
        private static XmlSerializer GetXmlSerializer<K>()
        {
            XmlSerializer xs = null;
            var type = typeof(K);
            if (!_typeXmlSerializerDict.TryGetValue(type, out xs))
            {
                xs = new XmlSerializer(typeof(K));
                _typeXmlSerializerDict[type] = xs;
            }
            return xs;
        }

        public static K ReadObject<K>(XmlReader reader)
        {
            var serializer = GetXmlSerializer<K>();
            return (K)serializer.Deserialize(reader);
        }

        public static void WriteObject<K>(XmlWriter writer, K obj)
        {
            var serializer = GetXmlSerializer<K>();
            serializer.Serialize(writer, obj);
        }

        /// <summary>
        /// Writing through a StringWriter makes the XML declaration name utf-16, whatever encoding
        /// the text is later stored in.
        /// </summary>
        public static string SaveToString(object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            using (var strWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(strWriter))
                {
                    serializer.Serialize(writer, obj);
                    return strWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Output is indented UTF-8, and the file is opened without sharing. Any failure, including
        /// one from PrepareDstFile, is rethrown as an Exception naming the file, with the inner
        /// exception's message appended when there is one.
        /// </summary>
        public static void SaveToXml(object obj, string xmlFileName)
        {
            try
            {
                IOUtils.PrepareDstFile(xmlFileName);
                FileStream fs = null;
                XmlTextWriter xmlWriter = null;
                try
                {
                    fs = File.Open(xmlFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                    xmlWriter = new XmlTextWriter(fs, Encoding.UTF8);
                    xmlWriter.Formatting = Formatting.Indented;
                    var xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(xmlWriter, obj);
                }
                finally
                {
                    if (xmlWriter != null)
                        xmlWriter.Close();
                    if (fs != null)
                        fs.Close();
                }
            }
            catch (Exception ex)
            {
                var exMsg = ex.Message;
                if (ex.InnerException != null) exMsg += Environment.NewLine + ex.InnerException?.Message;
                throw new Exception(string.Format(Resource.ErrorSaveFileFailed, xmlFileName, exMsg));
            }
        }

        /// <summary>
        /// Only top-level files of the unzipped folder are searched, and the entry name is matched
        /// without regard to case. With no match the result stays default(T). The callback sees the
        /// result and the folder before the folder is deleted.
        /// </summary>
        public static T LoadFromZip<T>(string zipFilename, string xmlFilename, Action<T, string> afterLoadedAction = null)
        {
            T rlt = default(T);
            if (string.IsNullOrEmpty(zipFilename) || !File.Exists(zipFilename))
                return rlt;
            var tmpDir = IOUtils.UnzipToTmpFolder(zipFilename);
            var files = Directory.GetFiles(tmpDir);
            var fileNameLower = xmlFilename.ToLower();
            foreach (var file in files)
            {
                if (Path.GetFileName(file).ToLower() != fileNameLower)
                    continue;
                rlt = LoadFromPlainText<T>(file);
                break;
            }
            if (afterLoadedAction != null)
                afterLoadedAction(rlt, tmpDir);
            Directory.Delete(tmpDir, true);
            return rlt;
        }

        public static T LoadFromPlainText<T>(string xmlFileName)
        {
            T rlt = default(T);
            // A null, empty or missing path returns default(T) without throwing.
            if (string.IsNullOrEmpty(xmlFileName) || !File.Exists(xmlFileName))
                return rlt;
            try
            {
                FileStream fs = null;
                XmlTextReader xmlReader = null;
                try
                {
                    fs = File.Open(xmlFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    xmlReader = new XmlTextReader(fs);
                    // A null resolver keeps the reader from fetching external DTDs or entities.
                    // Whitespace-only nodes are skipped.
                    xmlReader.XmlResolver = null;
                    xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    rlt = (T)xmlSerializer.Deserialize(xmlReader);
                    return rlt;
                }
                finally
                {
                    if (xmlReader != null)
                        xmlReader.Close();
                    if (fs != null)
                        fs.Close();
                }
            }
            catch (Exception ex)
            {
                var exMsg = Util.GetExceptionMsgWithInner(ex);
                throw new Exception(string.Format(Resource.ErrorLoadFileFailed, xmlFileName, exMsg));
            }
        }

        public static T FromXml<T>(string xml)
        {
            using (System.IO.TextReader tr = new System.IO.StringReader(xml))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(tr);
            }
        }

        /// <summary>
        /// Checks only for an XML declaration at the very start, in lower or upper case and
        /// followed by a space. Leading whitespace, or XML without a declaration such as
        /// "&lt;root/&gt;", returns false.
        /// </summary>
        public static bool IsXml(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return false;
            return txt.StartsWith("<?xml ") || txt.StartsWith("<?XML ");
        }
    }
}
