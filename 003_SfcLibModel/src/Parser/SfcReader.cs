using SfcLib.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SfcLib.Parser
{
    /// <summary>
    /// Reads SFC text into an SfcDocument: the HEADER entries, then every #id = name(...) record
    /// of the DATA sections, bare or inside the /*SXF ... SXF*/ (or /*SXF3 ... SXF3*/) comments.
    /// </summary>
    public class SfcReader
    {
        private static readonly Regex CommentMark = new Regex(@"^/\*SXF3?\s*|\s*SXF3?\*/$");
        private static readonly Regex RecordForm = new Regex(@"^#(\d+)\s*=\s*(\w+)\s*\((.*)\)$", RegexOptions.Singleline);
        private static readonly Regex HeaderForm = new Regex(@"^(\w+)\s*\((.*)\)$", RegexOptions.Singleline);

        public SfcReader()
        {
        }

        /// <summary>
        /// The stream is read to its end and left open for the caller to close.
        /// </summary>
        public SfcDocument Parse(Stream stream)
        {
            var doc = new SfcDocument { Header = new SfcHeader(), Data = new SfcData() };
            // Features wait here until the assembly record that follows them takes them.
            var features = new List<SfcFeature>();

            var text = new StreamReader(stream).ReadToEnd();
            foreach (var statement in ParseHelper.Split(text, ';'))
            {
                var s = CommentMark.Replace(statement, "");

                var record = RecordForm.Match(s);
                if (record.Success)
                {
                    var name = record.Groups[2].Value;
                    Type type;
                    if (!ParseHelper.TableEntityTypes.TryGetValue(name, out type) && !ParseHelper.EntityTypes.TryGetValue(name, out type))
                        continue;

                    var obj = Create(type, name, record.Groups[3].Value, long.Parse(record.Groups[1].Value));
                    doc.Data.Add(obj);

                    if (obj is SfcFeature)
                        features.Add((SfcFeature)obj);
                    else if (obj is SfcAssembly)
                    {
                        ((SfcAssembly)obj).Features = features;
                        features = new List<SfcFeature>();
                    }
                    continue;
                }

                var header = HeaderForm.Match(s);
                if (!header.Success)
                    continue;
                switch (header.Groups[1].Value)
                {
                    case "FILE_DESCRIPTION":
                        doc.Header.FileDescription = (SfcFileDescription)Create(typeof(SfcFileDescription), "FILE_DESCRIPTION", header.Groups[2].Value, 0);
                        break;
                    case "FILE_NAME":
                        doc.Header.FileName = (SfcFileName)Create(typeof(SfcFileName), "FILE_NAME", header.Groups[2].Value, 0);
                        break;
                    case "FILE_SCHEMA":
                        doc.Header.FileSchema = (SfcFileSchema)Create(typeof(SfcFileSchema), "FILE_SCHEMA", header.Groups[2].Value, 0);
                        break;
                }
            }
            return doc;
        }

        private static SfcObject Create(Type type, string name, string parameters, long id)
        {
            var obj = (SfcObject)Activator.CreateInstance(type);
            // The id comes first: a colour takes its code from it in Init.
            obj.Id = id;
            obj.Type = name;
            obj.Data = ParseHelper.Split(parameters, ',');
            if (obj.Data.Count != obj.ParamCount())
                throw new Exception(string.Format("{0} has {1} parameters, {2} expected.", name, obj.Data.Count, obj.ParamCount()));
            obj.Init();
            return obj;
        }
    }
}
