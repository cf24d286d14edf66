/*
 * Singleton that holds a BlackArrow cursor, built once from the resource by Util.CreateCursor when
 * Instance is created; the private constructor prevents other instances.
 */
using Microsoft.VisualBasic;

namespace Melmevan
{
    public class CursorsEx
    {
        public static CursorsEx Instance { get { return instance; } }
        private static CursorsEx instance = new CursorsEx();
        public System.Windows.Forms.Cursor BlackArrow { get; set; } = Util.CreateCursor(Resource.BlackArrow, 8, 4);
        private CursorsEx() { }
    }
}
