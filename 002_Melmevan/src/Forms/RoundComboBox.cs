/*
 * Drop-down for picking a RoundKind, with its items and display names taken from Round.Names
 * through GetDefaultItems.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    public class RoundComboBox : KeyNameComboBox<RoundKind>
    {
        #region コンストラクタ
        public RoundComboBox() : base()
        {
        }
        #endregion

        #region メソッド
        protected override List<KeyValuePair<RoundKind, string>> GetDefaultItems()
        {
            return Round.Names;
        }
        #endregion
    }
}
