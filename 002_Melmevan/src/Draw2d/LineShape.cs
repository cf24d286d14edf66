/*
 * Serializable pairing of a Line with a LineDrawOption. Every assignment to DrawOption is passed
 * through DrawOptionDict, which returns the option to keep and its id, so equal options can be
 * shared and referred to by DrawOptionId. SyncSameDrawOptionFromDict repeats that lookup for the
 * current option, and InitDrawOptionById restores the option from a stored id. Geometry changes
 * (Transform, Scale) act only on the Line.
 */
using System;
using System.Drawing.Drawing2D;

namespace Melmevan.Draw2d
{
    [Serializable]
    public class LineShape : AbstractShape, ITransformable
    {
        LineDrawOption _drawOption;

        [System.Xml.Serialization.XmlElement("Line")]
        public Line Line
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElement("DrawOption")]
        public virtual LineDrawOption DrawOption
        {
            get
            {
                return _drawOption; 
            } 
            set
            {
                long id = 0;
                // When there is no dictionary, the value is stored as given and the id stays 0.
                _drawOption = DrawOptionDict?.GetLineDrawOption(value, out id) ?? value;
                DrawOptionId = id;
            }
        }

        #region constructor
        /// <summary>
        /// XmlSerializer needs a parameterless constructor. Line and DrawOption start as null here.
        /// </summary>
        public LineShape()
            : this(null, null)
        { }

        public LineShape(Line line, LineDrawOption drawOption)
        {
            Line = line;
            DrawOption = drawOption;
        }
        #endregion

        #region implement abstract method
        public override object Clone()
        {
            LineShape rlt = (LineShape)this.MemberwiseClone();
            rlt.Line = (Line)Line?.Clone();
            // Assigning through the setter sends the cloned option through the dictionary again,
            // which also refreshes the clone's DrawOptionId.
            rlt.DrawOption = (LineDrawOption)DrawOption?.Clone();

            return rlt;
        }

        public override Undo.IMememto TransformUndoable(Matrix matrix)
        {
            // The snapshot is taken before Transform, so the returned memento holds the line's
            // pre-transform state; swapping the two steps would capture the already moved line.
            Undo.EditedMememto em = Undo.MememtoUtil.TakeShot(Line, "", true);
            Transform(matrix);
            return em;
        }

        public override void Transform(Matrix matrix)
        {
            GeomCalc.Transform(matrix, Line);
        }

        public override void Scale(double scale)
        {
            Line.Scale(scale);
        }

        public override void SyncSameDrawOptionFromDict()
        {
            long id = 0;
            // Unlike the setter, this has no null check on DrawOptionDict.
            _drawOption = DrawOptionDict.GetLineDrawOption(_drawOption, out id);
            DrawOptionId = id;
        }

        public override void InitDrawOptionById()
        {
            _drawOption = DrawOptionDict.GetLineDrawOption(DrawOptionId);
        }
        #endregion
    }
}
