/*
 * Combo box of dimension kinds whose default key–name items come from Dimension.KindNames.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Melmevan.Draw2d;

namespace Melmevan.Forms {
    public class DimensionKindComboBox : KeyNameComboBox<DimensionKind> {

        protected override List<KeyValuePair<DimensionKind, string>> GetDefaultItems() {
            return Dimension.KindNames;
        }
    }
}
