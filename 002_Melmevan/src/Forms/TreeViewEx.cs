/*
 * TreeView that draws each node's text area itself, so background and text colours can depend on
 * state and on the node. OnDrawNode picks default colours from whether the node is selected and
 * whether the tree has focus. It then passes each colour through its optional setter, which
 * receives the tree, the node and the colour chosen so far, and returns the colour to use.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Melmevan.Forms
{
    public class TreeViewEx : TreeView
    {
        /// <summary>
        /// Hidden from the designer so no delegate is written into designer code; set it in code.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Func<TreeViewEx, TreeNode, Color, Color> NodeBgColorSetter { get; set; }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Func<TreeViewEx, TreeNode, Color, Color> NodeTextColorSetter { get; set; }

        public Color NodeBgColor { get; set; } = Color.White;
        public Color NodeTextColor { get; set; } = Color.Black;
        public Color SelectedNodeBgColor { get; set; } = Color.FromArgb( 51, 153, 255 );
        public Color SelectedNodeTextColor { get; set; } = Color.White;
        /// <summary>
        /// Used for the selected node while the tree lacks focus. By default it equals
        /// SelectedNodeBgColor.
        /// </summary>
        public Color UnFocusNodeBgColor { get; set; } = Color.FromArgb( 51, 153, 255 );

        public TreeViewEx() : base()
        {
            // With HideSelection false, the selection stays drawn without focus. OwnerDrawText
            // lets the tree draw lines and icons while OnDrawNode paints only the text bounds.
            HideSelection = false;
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        protected override void OnDrawNode( DrawTreeNodeEventArgs e )
        {
            // base.OnDrawNode is not called, so DrawNode event subscribers are not raised.
            var bgClr = NodeBgColor;
            var txtClr = NodeTextColor;

            if( e.Node == SelectedNode )
            {
                if( Focused ) bgClr = SelectedNodeBgColor;
                else bgClr = UnFocusNodeBgColor;

                txtClr = SelectedNodeTextColor;
            }

            // The setters run after the state defaults, so they can also override the selected
            // look.
            if( NodeBgColorSetter != null ) bgClr = NodeBgColorSetter( this, e.Node, bgClr );
            if( NodeTextColorSetter != null ) txtClr = NodeTextColorSetter( this, e.Node, txtClr );

            // A node without its own font uses the tree's font.
            var font = e.Node.NodeFont ?? e.Node.TreeView.Font;

            e.Graphics.FillRectangle( new SolidBrush( bgClr ), e.Bounds );
            // The selected node gets a focus rectangle whether or not the tree has focus.
            if( e.Node == SelectedNode ) ControlPaint.DrawFocusRectangle( e.Graphics, e.Bounds, SystemColors.HighlightText, SystemColors.Highlight );

            TextRenderer.DrawText( e.Graphics, e.Node.Text, font, e.Bounds, txtClr, TextFormatFlags.Default );
        }
    }
}
