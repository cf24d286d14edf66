using Melmevan;
using System;
using System.Windows.Forms;

/// <summary>
/// ウィザード定義クラスの名前空間です。
/// </summary>
namespace Melmevan.Forms
{
    /// <summary>
    /// ウィザードで必要になる手順を定義するクラス
    /// </summary>
    public class WizardStep
    {
        /// <summary>
        /// ウィザードStep定義インスタンスを作成します。
        /// </summary>
        public WizardStep()
        { }

        /// <summary>
        /// ウィザードStep定義インスタンスを作成します。
        /// </summary>
        /// <param name="title">見出し</param>
        /// <param name="panel">パネル</param>
        /// <param name="validator">チェックデリゲート</param>
        public WizardStep(string title, Control panel, Func<bool> validator)
        {
            Title = title;
            Panel = panel;
            Validator = validator;
        }

        /// <summary>
        /// タイトルを取得または設定します。
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Controlを取得または設定します。
        /// </summary>
        public Control Panel { get; set; }

        /// <summary>
        /// Step内容バリデータを取得または設定します
        /// </summary>
        public Func<bool> Validator { get; set; }
    }
}
