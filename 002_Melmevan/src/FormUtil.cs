using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Melmevan
{
    /// <summary>
    /// フォームとコントロールの共通処理
    /// </summary>
    public static class FormUtil
    {
        /// <summary>
        /// デザイナーの中で動いているかどうか
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                return LicenseManager.UsageMode == LicenseUsageMode.Designtime
                    || Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        /// <summary>
        /// 親をたどって最初の<typeparamref name="T"/>を返す。なければnull
        /// </summary>
        public static T FindAncestor<T>(Control ctrl) where T : Control
        {
            for (var p = ctrl?.Parent; p != null; p = p.Parent)
            {
                if (p is T rlt) return rlt;
            }
            return null;
        }

        /// <summary>
        /// マウスカーソルの下にあるもっとも内側のコントロール、ツールストリップの上ならその項目を返す
        /// </summary>
        public static Component FindComponentAtPoint(Control ctrl)
        {
            Point p = Cursor.Position;
            Control c = ctrl.GetChildAtPoint(ctrl.PointToClient(p));
            while (c != null)
            {
                if (c is ToolStrip ts)
                    return ts.GetItemAt(ts.PointToClient(p));
                var child = c.GetChildAtPoint(c.PointToClient(p));
                if (child == null) return c;
                c = child;
            }
            return null;
        }

        /// <summary>
        /// コントロールのある画面の作業領域の大きさ
        /// </summary>
        public static Size GetScreenSize(Control ctrl)
        {
            return Screen.FromControl(ctrl).WorkingArea.Size;
        }

        /// <summary>
        /// 枠線の種類ごとの枠の太さ
        /// </summary>
        public static Size GetBorderSize(BorderStyle style)
        {
            switch (style)
            {
                case BorderStyle.FixedSingle: return SystemInformation.BorderSize;
                case BorderStyle.Fixed3D: return SystemInformation.Border3DSize;
                default: return Size.Empty;
            }
        }

        public static void ChangeImeMode(Control ctrl, ImeMode mode)
        {
            ctrl.ImeMode = mode;
        }

        /// <summary>
        /// 子孫のコントロールを訪れる。<paramref name="visitor"/>がfalseを返したコントロールの子は訪れない。
        /// <paramref name="shouldSkip"/>がtrueを返したコントロールとその子は飛ばす
        /// </summary>
        public static void VisitAllSubControls<T>(Control ctrl, Func<T, bool> visitor, Predicate<Component> shouldSkip = null) where T : Control
        {
            foreach (Control sub in ctrl.Controls)
            {
                if (shouldSkip?.Invoke(sub) == true) continue;
                if (sub is T t && !visitor(t)) continue;
                VisitAllSubControls(sub, visitor, shouldSkip);
            }
        }

        #region 位置と大きさの保存（StatusStore）

        /// <summary>
        /// コントロールの位置と大きさ。最大化、最小化されたフォームは元の位置と大きさ
        /// </summary>
        public static PosSize GetCtrlPosSize(this Control ctrl)
        {
            var bounds = ctrl.Bounds;
            if (ctrl is Form frm && frm.WindowState != FormWindowState.Normal)
                bounds = frm.RestoreBounds;
            return new PosSize
            {
                X = bounds.X,
                Y = bounds.Y,
                Width = bounds.Width,
                Height = bounds.Height,
                ScreenName = Screen.FromControl(ctrl).DeviceName
            };
        }

        public static void RestoreCtrlPosSize(this Control ctrl, PosSize posSize)
        {
            if (ctrl is Form frm)
                frm.StartPosition = FormStartPosition.Manual;
            ctrl.Bounds = new Rectangle(posSize.Pos, posSize.Size);
        }

        public static void SetSplitterDistance(this SplitContainer ctrl, int distance)
        {
            ctrl.SplitterDistance = distance;
        }

        #endregion
    }
}
