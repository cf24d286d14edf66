using SfcLib.Parser;

namespace SfcLib.Model
{
    /// <summary>
    /// Main Infomation for Feature.
    /// </summary>
    public abstract class SfcFeature : SfcObject
    {
        /// <summary>
        /// Base of every feature: adds the layer code as the first slot after the object's own
        /// parameters.
        /// </summary>
        public SfcFeature() : base()
        {
        }

        /// <summary>
        /// Layer code
        /// </summary>
        public int LayerCode { get; set; }

        /// <summary>
        /// It returns the parameter count including "layer code".
        /// </summary>
        public override int ParamCount() => base.ParamCount() + 1;

        /// <summary>
        /// Every subclass calls base.Init() first and then reads from base.ParamCount(), which
        /// relies on this layout.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // LayerCode occupies exactly the slot at base.ParamCount(), hence the +1 above.
            var f = base.ParamCount();
            LayerCode = ParseHelper.Parse<int>(this.Data[f++]);
        }

        /// <summary>
        /// It clones a feature.
        /// </summary>
        public override object Clone() => base.Clone() as SfcFeature;
    }
}
