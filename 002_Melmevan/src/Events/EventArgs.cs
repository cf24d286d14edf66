/*
 * Event-argument types carried by on/off switches, progress messages, mouse actions with world
 * coordinates, tagged values and undo operations.
 */
using Melmevan.Draw2d;
using Melmevan.Undo;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melmevan.Events
{
    public class SwitchEventArgs : EventArgs
    {
        public bool SwitchOn { get; private set; }

        public SwitchEventArgs(bool switchOn)
        {
            this.SwitchOn = switchOn;
        }
    }

    public class ProcessMsgEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public ProcessMsgKind Kind { get; private set; }

        public ProcessMsgEventArgs(string msg, ProcessMsgKind kind = ProcessMsgKind.Info)
        {
            this.Message = msg;
            this.Kind = kind;
        }
    }

    public class WorldMouseEventArgs
    {
        public Control Control { get; private set; }
        public MouseEventArgs InnerArgs { get; private set; }

        /// <summary>
        /// Writable so a handler can mark the event as consumed; the other properties are fixed at
        /// construction.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Both are world points supplied by the caller; the constructor takes p0 before p.
        /// </summary>
        public PointD P0 { get; private set; }
        public PointD P { get; private set; }

        public bool IsLeftButton
        {
            get
            {
                // A bit test on the flags, so it stays true while other buttons are pressed as
                // well.
                return (InnerArgs.Button & MouseButtons.Left) != 0;
            }
        }
        public bool IsRightButton
        {
            get
            {
                return (InnerArgs.Button & MouseButtons.Right) != 0;
            }
        }

        public WorldMouseEventArgs(Control control, MouseEventArgs e, PointD p0, PointD p)
        {
            this.Control = control;
            this.InnerArgs = e;
            this.P = p;
            this.P0 = p0;
        }
    }

    public class WriteableTagEvent<T> : EventArgs
    {
        /// <summary>
        /// Unlike TagEventArgs, Tag has a public setter, so a handler can replace the value.
        /// </summary>
        public T Tag { get; set; }

        public WriteableTagEvent(T tag)
        {
            this.Tag = tag;
        }
    }

    public class TagEventArgs<T> : EventArgs
    {
        public T Tag { get; private set; }

        public TagEventArgs(T tag)
        {
            this.Tag = tag;
        }
    }

    public class UndoEventArgs : EventArgs
    {
        public UndoBuffer UndoBuffer { get; protected set; }
        public List<IMememto> Mememtoes { get; protected set; }

        /// <summary>
        /// Leaves UndoBuffer and Mememtoes null for subclasses to set through their protected
        /// setters.
        /// </summary>
        protected UndoEventArgs()
        {
            
        }
        public UndoEventArgs(UndoBuffer undoBuffer):this(undoBuffer, new List<IMememto>())
        {
        }

        /// <summary>
        /// Wraps a single memento in a one-item list.
        /// </summary>
        public UndoEventArgs(UndoBuffer undoBuffer, IMememto mememto) : this(undoBuffer,
            new List<IMememto> { mememto }) { }

        public UndoEventArgs(UndoBuffer undoBuffer, List<IMememto> mememtoes)
        {
            this.UndoBuffer = undoBuffer;
            // Copies the list so later changes to the caller's list do not affect these args,
            // though the mementos themselves are shared; a null list makes this throw
            // ArgumentNullException.
            this.Mememtoes = new List<IMememto>(mememtoes);
        }
    }
}
