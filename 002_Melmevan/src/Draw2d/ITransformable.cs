using System.Drawing.Drawing2D;
using Melmevan.Undo;

namespace Melmevan.Draw2d
{
    /// <summary>
    /// 行列で座標を変換できるオブジェクト
    /// </summary>
    public interface ITransformable
    {
        /// <summary>
        /// 座標の値を変更する行列で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        void Transform(Matrix matrix);

        /// <summary>
        /// 変更内容を取り消し可能な形式で座標を変換します。
        /// </summary>
        /// <param name="matrix">座標の値を変更する行列</param>
        /// <returns>取り消し情報</returns>
        IMememto TransformUndoable(Matrix matrix);
    }
}
