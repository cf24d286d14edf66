/*
 * Declares the LAYER table and the LTYPE table. The LTYPE table builds seven shared static
 * linetypes once, from ByLayer to Dot, collects them in Reserves, and merges added linetypes by
 * name instead of storing duplicates.
 */
using System;
using System.Collections.Generic;

namespace DXFLib.Table
{
    public class DxfLayerTable : DxfTable<DxfLayer>
    {
        public override string TableName { get { return "LAYER"; } }
    }

    public class DxfLTypeTable : DxfTable<DxfLType>
    {
        public static readonly DxfLType ByLayer;
        public static readonly DxfLType ByBlock;
        public static readonly DxfLType Continuous;
        public static readonly DxfLType Center;
        public static readonly DxfLType DashDot;
        public static readonly DxfLType Dashed;
        public static readonly DxfLType Dot;
        public static readonly List<DxfLType> Reserves;

        public override string TableName { get { return "LTYPE"; } }

        /// <summary>
        /// Runs once per process before first use. For example, Center's pattern gives
        /// PatternLenSum 2.0 and Dashed's gives 0.75.
        /// </summary>
        static DxfLTypeTable()
        {
            ByLayer = new DxfLType("ByLayer");
            ByBlock = new DxfLType("ByBlock");
            Continuous = new DxfLType("Continuous", "Solid line");

            Center = new DxfLType("Center") { Descrip = "Center, ____ _ ____ _ ____ _ ____ _ ____ _ ____", Pattern = new[] { 1.25f, -0.25f, 0.25f, -0.25f } };
            DashDot = new DxfLType("Dashdot") { Descrip = "Dash dot, __ . __ . __ . __ . __ . __ . __ . __", Pattern = new[] { 0.5f, -0.25f, 0f, -0.25f } };
            Dashed = new DxfLType("Dashed") { Descrip = "Dashed, __ __ __ __ __ __ __ __ __ __ __ __ __ _", Pattern = new[] { 0.5f, -0.25f } };
            Dot = new DxfLType("Dot") { Descrip = "Dot, . . . . . . . . . . . . . . . . . . . . . . . .", Pattern = new[] { 0f, -0.25f } };

            Reserves = new List<DxfLType> { ByLayer, ByBlock, Continuous, Center, DashDot, Dashed, Dot, };
        }
        /// <summary>
        /// Names match case-insensitively, so adding CONTINUOUS when Continuous is already present
        /// keeps the first object and only copies over the new Hdl. The reserved linetypes are
        /// static, so a table holding one of them shares that object, and this merge changes its
        /// Hdl for every user.
        /// </summary>
        public override void Add(DxfLType ltype)
        {
            var found = Find(l => l.Name.Equals(ltype.Name, StringComparison.InvariantCultureIgnoreCase));
            if (found == null) base.Add(ltype);
            else found.Hdl = ltype.Hdl; //Hdlのみ維持
        }
    }

}
