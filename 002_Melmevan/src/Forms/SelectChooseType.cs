namespace Melmevan.Forms
{
    /// <summary>
    /// 項目の選び方
    /// </summary>
    public class SelectChooseType
    {
        /// <summary>選び方の種類</summary>
        public enum ChooseType
        {
            /// <summary>マウスで選んだ</summary>
            Mouse,
            /// <summary>キーボードで選んだ</summary>
            Keyboard,
            /// <summary>プログラムから選んだ</summary>
            Code,
        }
    }
}
