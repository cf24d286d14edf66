/*
 * Declares a class that has no members, state or behavior.
 */
using System.Windows.Forms;

namespace Melmevan
{
    class NumTxtValidator
    {
    }
}
