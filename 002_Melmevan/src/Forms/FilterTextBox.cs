/*
 * Text box that drops typed or pasted characters outside the set AllowKind chooses: letters,
 * digits or both. WndProc catches key input and paste before the native control sees them. Both
 * paths go through IsPermitted, which looks up the lower-cased character in that set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Forms
{
    public class FilterTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// EnNum is 0, so a new box allows letters and digits.
        /// </summary>
        public enum AllowKindType { EnNum = 0, En = 1, Num = 2 }

        public AllowKindType AllowKind { get; set; }

        private static string enChars = "abcdefghijklmnopqrstuvwxyz";
        private static string numChars = "0123456789";
        private static Dictionary<AllowKindType, string> AllowKindChars = new  Dictionary<AllowKindType, string>()
        {
            { AllowKindType.En, enChars },
            { AllowKindType.Num, numChars },
            { AllowKindType.EnNum, enChars + numChars },
        };
        public FilterTextBox() : base()
        {
        }

        protected override void WndProc( ref System.Windows.Forms.Message m )
        {
            switch( m.Msg )
            {
                // Returning without calling base drops a rejected character, so it never reaches
                // the text.
                case 0x0102:  //WM_CHAR
                    System.Windows.Forms.KeyPressEventArgs e = new System.Windows.Forms.KeyPressEventArgs( (char)m.WParam.ToInt32() );
                    OnChar( e );
                    if( e.Handled ) return;
                    break;

                case 0x0302:  //WM_PASTE
                    // Paste is handled entirely here and the native paste does not run, so only
                    // the filtered text is inserted.
                    OnPaste( System.EventArgs.Empty );
                    return;
            }
            base.WndProc( ref m );
        }

        protected virtual void OnChar( System.Windows.Forms.KeyPressEventArgs e )
        {
            // Control characters such as Backspace pass without filtering.
            if( char.IsControl( e.KeyChar ) ) return;

            e.Handled = !IsPermitted( e.KeyChar );
        }

        protected virtual void OnPaste( System.EventArgs empty )
        {
            // When the clipboard holds no text, the string is empty and the paste only deletes the
            // selection.
            string text = System.Windows.Forms.Clipboard.GetDataObject()?.GetData( System.Windows.Forms.DataFormats.Text )?.ToString() ?? "";
            SelectedText = GetPermittedString( text );
        }



        protected virtual string GetPermittedString( string str )
        {
            string result = "";
            foreach( char c in str )
            {
                // Example with AllowKind Num: "a-1B2" becomes "12".
                if( IsPermitted( c ) ) result += c.ToString();
            }
            return result;
        }

        protected virtual bool IsPermitted( char ch )
        {
            // Lower-casing lets capitals pass: 'Q' becomes 'q', which is in the letter set for En
            // and EnNum.
            var newch = char.ToLower( ch );
            return AllowKindChars[ AllowKind ].Contains( newch );
        }
    }


}
