using System;
using System.Linq;
using DXFLib;
using DXFLib.Table;
using Melmevan.Excel;
using SfcLib.Model;

namespace Example
{
    /// <summary>
    /// A caller of the libraries: reads the DXF file named by the first argument, prints each layer with
    /// the number of its entities, and writes the drawing to the file named by the second argument.
    /// Given an SFC file (.sfc), it prints each layer with the number of its features; given an Excel
    /// template (.xlsx), an output file and name=value pairs, it fills the template and saves the output.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example.exe <in.dxf> [out.dxf] | <in.sfc> | <template.xlsx> <out.xlsx> [name=value ...]");
                return 1;
            }
            if (args[0].EndsWith(".sfc", StringComparison.OrdinalIgnoreCase))
                return PrintSfc(args[0]);
            if (args[0].EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) && args.Length > 1)
                return FillTemplate(args[0], args[1], args.Skip(2));
            var doc = new DxfReader().Load(args[0]);
            foreach (var layer in doc.LayerDict.Values)
                Console.WriteLine($"{layer.Name}\t{layer.Entities.Count}");
            if (args.Length > 1)
                WriteDxf(doc, args[1]);
            return 0;
        }

        private static int PrintSfc(string path)
        {
            var sfc = new SfcDocument();
            sfc.LoadFile(path);
            var code = 0;
            foreach (SfcLayer layer in sfc.Data.LayerList())
                Console.WriteLine($"{layer.LayerName}\t{sfc.Data.EntitiesList<SfcFeature>(++code).Count}");
            return 0;
        }

        private static int FillTemplate(string template, string output, System.Collections.Generic.IEnumerable<string> pairs)
        {
            var tpl = new XlTemplate();
            tpl.Load(template);
            var data = new XlOutputData();
            foreach (var pair in pairs)
            {
                var p = pair.Split(new[] { '=' }, 2);
                data[p[0]] = p[1];
            }
            tpl.ApplyDataToBook(data);
            tpl.SaveTo(output);
            tpl.Close();
            return 0;
        }

        private static void WriteDxf(DxfDoc doc, string path)
        {
            var ids = new DxfIdGenerator();
            var tables = new DxfTables();
            foreach (var ltype in doc.LTypeDict.Values) tables.LTypes.Add(ltype);
            foreach (var layer in doc.LayerDict.Values) tables.Layers.Add(layer);
            foreach (var style in doc.StyleDict.Values) tables.Styles.Add(style);
            var header = doc.Header;
            header.ACADVer ??= "AC1015";
            header.ExtMin ??= new DxfPoint3D();
            header.ExtMax ??= new DxfPoint3D();
            header.LimMin ??= new DxfPoint3D();
            header.LimMax ??= new DxfPoint3D();
            var writer = new DxfWriter(path);
            doc.Header.Write(writer);
            tables.Write(writer);
            writer.WriteSectionStart("ENTITIES");
            foreach (var layer in doc.LayerDict.Values)
                foreach (var entity in layer.Entities)
                {
                    entity.Hdl = ids.NextId;
                    entity.Write(writer);
                }
            writer.WriteSectionEnd();
            writer.Close();
        }
    }
}
