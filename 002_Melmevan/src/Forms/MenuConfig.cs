/*
 * Describes menu entries as configuration objects that build WinForms ToolStrip items on demand.
 * MenuConfig pairs a MenuItemConfig with optional child configs: it creates the parent item, then
 * creates each child, which may itself be a MenuConfig and so recurse, and places the children in
 * the parent's drop-down. MenuItemConfig creates a clickable ToolStripMenuItem from its name,
 * shortcut keys and enabled flag, and MenuSeparator creates a separator. Every Create call builds
 * new item instances.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melmevan.Forms
{
    /// <summary>
    /// 子を持つMenuItemを作るためのクラス
    /// </summary>
    public class MenuConfig : IToolStripItemConfig
    {
        /// <summary>メニューアイテム</summary>
        public MenuItemConfig Menu { get; set; }

        /// <summary>子アイテム</summary>
        public List<IToolStripItemConfig> Subs { get; set; }

        /// <summary>子アイテムが存在するか</summary>
        public bool ExistSub => Subs != null && Subs.Count > 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuConfig()
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuConfig(MenuItemConfig menu) : this(menu, null)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="subs"></param>
        public MenuConfig(MenuItemConfig menu, List<IToolStripItemConfig> subs)
        {
            Menu = menu;
            // Subs may be null; ExistSub treats null and an empty list alike, and both give an
            // item without a drop-down.
            Subs = subs;
        }

        /// <summary>
        /// MenuItem作成メソッド
        /// </summary>
        /// <returns></returns>
        public virtual ToolStripItem Create()
        {
            // The cast requires Menu.Create to return a ToolStripMenuItem, which MenuItemConfig
            // does; a null Menu throws here.
            var item = (ToolStripMenuItem)Menu.Create();
            // Replaces the tag set by MenuItemConfig.Create, so the parent item points to this
            // MenuConfig rather than to its inner MenuItemConfig.
            item.Tag = this;
            if (ExistSub)
            {
                var subItems = new List<ToolStripItem>();
                // Children are created in list order, which becomes their order in the drop-down.
                Subs.ForEach(i =>
                {
                    var subItem = i.Create();
                    subItems.Add(subItem);
                });
                // The collected items are added in a single AddRange call.
                item.DropDownItems.AddRange(subItems.ToArray());
            }
            return item;
        }
    }

    /// <summary>
    /// メニューアイテムクリック
    /// </summary>
    public class MenuItemConfig : ToolStripItemConfig
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuItemConfig() : base()
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuItemConfig(string name) : this(name, true)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuItemConfig(string name, bool enabled) : this(name, enabled, Keys.None)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuItemConfig(string name, Keys shortcutKeys) : this(name, true, shortcutKeys)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuItemConfig(string name, bool enabled, Keys shortcutKeys) : base(name, enabled, shortcutKeys)
        { }

        /// <summary>
        /// MenuItem作成メソッド
        /// </summary>
        /// <returns></returns>
        public override ToolStripItem Create()
        {
            // Name is used as the displayed text of the item.
            var item = new ToolStripMenuItem(Name)
            {
                ShortcutKeys = ShortcutKeys,
                Enabled = Enabled
            };

            // Clicks are routed to the inherited Item_Clicked handler.
            item.Click += Item_Clicked;
            // Lets a click handler get from the item back to the config that built it.
            item.Tag = this;
            return item;
        }
    }

    /// <summary>
    /// セパレータ
    /// </summary>
    public class MenuSeparator : IToolStripItemConfig
    {
        #region メソッド
        /// <summary>
        /// ToolStripSeparator作成メソッド
        /// </summary>
        /// <returns></returns>
        public ToolStripItem Create()
        {
            // Separators carry no tag or handler.
            var item = new ToolStripSeparator();
            return item;
        }
        #endregion
    }
}
