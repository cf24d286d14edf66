/*
 * Attaches one change handler to each control whose value can change, choosing the event that
 * suits the control's type. Listen first tries the control itself. Only when its type is not
 * recognised does Listen visit its sub-controls through FormUtil.VisitAllSubControls, trying each
 * one. shouldSkip excludes a control from getting a handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Melmevan.Forms
{
    public class GuiValueChangedListener
    {
        public static void Listen( List<Control> ctrls, EventHandler handler, Predicate<Component> shouldSkip = null)
        {
            foreach( var c in ctrls )
            {
                Listen( c, handler, shouldSkip );
            }
        }

        public static bool Listen( Control ctrl, EventHandler handler, Predicate<Component> shouldSkip = null)
        {
            // A skipped control gets no handler, and its sub-controls are not visited.
            if( shouldSkip?.Invoke( ctrl ) == true ) return false;

            // A recognised control ends the search, so its own sub-controls get no handler. Every
            // path here returns false.
            if( TryToListen( ctrl, handler ) ) return false;

            // The visitor attaches the handler as a side effect. It returns true only for a
            // sub-control that is neither skipped nor recognised.
            FormUtil.VisitAllSubControls<Control>( ctrl, subCtrl => shouldSkip?.Invoke(subCtrl) != true && !TryToListen( subCtrl, handler ), shouldSkip );
            return false;
        }

        public static bool TryToListen( Control ctrl, EventHandler handler)
        {
            // Checks run in order and the first match wins, so a control matching several types
            // gets only the first matching case's event.
            if( ctrl is SurfaceDrawOptPanel sp ) { sp.DrawOptChanged += handler; return true; }
            else if( ctrl is DimensionOptPanel dp ) { dp.DrawOptChanged += handler; return true; }
            else if( ctrl is LineDrawOptPanel lp ) { lp.DrawOptChanged += handler; return true; }
            else if( ctrl is FontPanel fp ) { fp.DrawOptChanged += handler; return true; }
            else if( ctrl is NumTextBox ud ) { ud.ValueChanged += handler; return true; }
            else if( ctrl is TextBox tb ) { tb.TextChanged += handler; return true; }
            else if( ctrl is ComboBox cb )
            {
                // A DropDownList box changes value only by selection, while an editable box can
                // also be typed into, so its text is watched.
                if( cb.DropDownStyle == ComboBoxStyle.DropDownList ) cb.SelectedIndexChanged += handler;
                else cb.TextChanged += handler;
                return true;
            }
            else if( ctrl is RadioButton rb ) { rb.CheckedChanged += handler; return true; }
            else if( ctrl is PickupColorButton pcb ) { pcb.ColorSelected += handler; return true; }
            else if( ctrl is PickupColorButton cpb ) { cpb.ColorSelected += handler; return true; }
            else if( ctrl is Button btn ) { btn.Click += handler; return true; }
            else if( ctrl is CheckBox chk ) { chk.CheckedChanged += handler; return true; }
            else if( ctrl is CheckBox bln ) { bln.CheckedChanged += handler; return true; }
            else if( ctrl is DataGridViewEx dgv )
            {
                (ctrl as DataGridViewEx).CellEndEdit += ( sender, e ) => handler.Invoke( sender, e );
                (ctrl as DataGridViewEx).CellValueChanged += ( sender, e ) => handler.Invoke( sender, e );
                (ctrl as DataGridViewEx).RowExChanged += ( sender, e ) => handler.Invoke( sender, e );
                // The three grid events are wrapped in lambdas, so a later -= handler on them does
                // not remove these subscriptions.
                return true;
            }

            // False for any other type tells Listen to look at the sub-controls.
            return false;
        }
    }
}
