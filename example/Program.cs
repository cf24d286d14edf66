using System;
using DXFLib;
using DXFLib.Table;

namespace Example
{
    /// <summary>
    /// A caller of the libraries: reads the DXF file named by the first argument, prints each layer with
    /// the number of its entities, and writes the drawing to the file named by the second argument.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example.exe <in.dxf> [out.dxf]");
                return 1;
            }
            var doc = new DxfReader().Load(args[0]);
            foreach (var layer in doc.LayerDict.Values)
                Console.WriteLine($"{layer.Name}\t{layer.Entities.Count}");
            if (args.Length > 1)
                WriteDxf(doc, args[1]);
            return 0;
        }

        private static void WriteDxf(DxfDoc doc, string path)
        {
            var ids = new DxfIdGenerator();
            var tables = new DxfTables();
            foreach (var ltype in doc.LTypeDict.Values) tables.LTypes.Add(ltype);
            foreach (var layer in doc.LayerDict.Values) tables.Layers.Add(layer);
            foreach (var style in doc.StyleDict.Values) tables.Styles.Add(style);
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
            writer.WriteSectionEnd().WriteLine(0, "EOF", false);
            writer.Close();
        }
    }
}
