/*
 * Adds ColorId, an integer read from the first Data entry after those SfcFeature counts. Every
 * drawing feature shown here except SfcSfigLocate builds on it.
 */
using SfcLib.Parser;

namespace SfcLib.Model
{
    // ﾚｲﾔ , 色指定
    public abstract class SfcNormalFeature : SfcFeature
    {
        public int ColorId { get; set; }

        public SfcNormalFeature()
        {
        }
        public override int ParamCount()
        {
            return base.ParamCount() + 1;
        }
        public override void Init()
        {
            base.Init();
            int i = base.ParamCount();
            ColorId = ParseHelper.Parse<int>(Data[i++]);
        }
    }
}
