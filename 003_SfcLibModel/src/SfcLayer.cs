/*
 * Holds one layer record. Init reads the layer name and flag from Data just past the base-class
 * fields, and Write emits them as a layer feature with the name in field 0 and the flag in field
 * 1. Visible treats only flag 1 as shown.
 */
using SfcLib.Parser;
using System;

namespace SfcLib.Model
{
    /// <summary>
    /// Sfcレイヤの読み込み
    /// </summary>
    public class SfcLayer : SfcTable
    {
        public override SfcTableKind TableKind => SfcTableKind.Layer;

        /// <summary>
        /// レイヤ名
        /// </summary>
        public string LayerName { get; set; }

        /// <summary>
        /// レイヤー属性
        /// </summary>
        public int Flags { get; set; }

        /// <summary> 
        /// 表示するかどうか
        /// </summary>
        public bool Visible { get => Flags == 1; set => Flags = value ? 1 : 0; }

        /// <summary>
        /// Two fields follow the base ones, so the name sits at index base.ParamCount() and the
        /// flag right after it.
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 2;

        public override void Init()
        {
            base.Init();
            var i = base.ParamCount();
            LayerName = ParseHelper.ParseString(Data[i++]);
            Flags = ParseHelper.Parse<int>(Data[i++]);
        }
        public override SfcWriter Write(SfcWriter writer)
        {
            writer.BeginFeature("layer_feature")
           .WriteTextValue(0, LayerName)
           .WriteNumValue(1, Flags)
           .EndFeature();
            return writer;
        }
    }
}
