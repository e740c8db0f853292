// Stand-in for the DevExpress WinForms controls (the real library is not served here),
// written over plain WinForms: bar items shown as tool strip items, the ribbon as a tool bar,
// popup menus, the status bar and the bar manager's tool bar.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarButtonStyle { Default, Check, DropDown }
    public enum BarDockStyle { None, Top, Bottom, Left, Right }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarItemPaintStyle { Standard, Caption, CaptionGlyph }
    public enum BarItemVisibility { Always, Never }

    public class ItemClickEventArgs : EventArgs
    {
        internal ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemImageOptions
    {
        readonly BarItem owner;
        Image image;
        internal BarItemImageOptions(BarItem owner) { this.owner = owner; }
        public Image Image { get { return image; } set { image = value; owner.Refresh(); } }
    }

    /// <summary>A command; each link to it in a tool bar, menu or status bar is a tool strip
    /// item that shows its state.</summary>
    public class BarItem : Component
    {
        string caption;
        BarItemVisibility visibility;
        internal readonly List<BarItemLink> Links = new List<BarItemLink>();
        internal BarItems Manager;

        public BarItem() { ImageOptions = new BarItemImageOptions(this); }

        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public string Caption { get { return caption; } set { caption = value; Refresh(); } }
        public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; Refresh(); } }
        public BarItemImageOptions ImageOptions { get; private set; }
        public Image Glyph { set { ImageOptions.Image = value; } }
        public StateAppearances ItemAppearance { get; } = new StateAppearances();
        public RibbonItemStyles RibbonStyle { get; set; }
        public int LargeWidth { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public event ItemClickEventHandler ItemClick;

        internal virtual ToolStripItem CreateToolStripItem(bool menu)
        {
            return menu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
        }

        internal virtual void Update(BarItemLink link)
        {
            link.Tsi.Text = link.Caption;
            link.Tsi.Image = ImageOptions.Image;
            link.Tsi.Available = visibility != BarItemVisibility.Never;
        }

        internal void Refresh()
        {
            foreach (var link in Links)
                Update(link);
        }

        internal virtual void OnClick(BarItemLink link)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        }
    }

    /// <summary>Check buttons with the same GroupIndex are down one at a time; ActAsDropDown
    /// with a DropDownControl opens that menu.</summary>
    public class BarButtonItem : BarItem
    {
        bool down;

        public BarButtonStyle ButtonStyle { get; set; }
        public int GroupIndex { get; set; }
        public bool AllowAllUp { get; set; }
        public bool ActAsDropDown { get; set; }
        public PopupMenu DropDownControl { get; set; }

        public bool Down
        {
            get { return down; }
            set
            {
                down = value;
                if (value && GroupIndex != 0 && Manager != null)
                    foreach (var other in Manager.OfType<BarButtonItem>())
                        if (other != this && other.GroupIndex == GroupIndex && other.down)
                            other.Down = false;
                Refresh();
            }
        }

        internal override ToolStripItem CreateToolStripItem(bool menu)
        {
            if (menu)
                return base.CreateToolStripItem(true);
            ToolStripItem item = ActAsDropDown && DropDownControl != null
                ? new ToolStripDropDownButton { DropDown = DropDownControl.Menu }
                : (ToolStripItem)new ToolStripButton();
            item.TextImageRelation = TextImageRelation.ImageAboveText;
            return item;
        }

        internal override void Update(BarItemLink link)
        {
            base.Update(link);
            var button = link.Tsi as ToolStripButton;
            if (button != null)
                button.Checked = down;
        }

        internal override void OnClick(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.Check)
                Down = GroupIndex == 0 || AllowAllUp ? !Down : true;
            base.OnClick(link);
        }
    }

    public class BarStaticItem : BarItem
    {
        internal override ToolStripItem CreateToolStripItem(bool menu) { return new ToolStripStatusLabel(); }
    }

    public class BarSubItem : BarItem { }

    /// <summary>An editor in a bar; the plug-in's one is a progress bar that shows EditValue.</summary>
    public class BarEditItem : BarItem
    {
        object editValue;

        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public object EditValue { get { return editValue; } set { editValue = value; Refresh(); } }

        /// <summary>
        /// This is always a progress bar, whatever Edit holds. In DevExpress the editor in the bar
        /// follows the Edit repository item.
        /// </summary>
        internal override ToolStripItem CreateToolStripItem(bool menu) { return new ToolStripProgressBar(); }

        internal override void Update(BarItemLink link)
        {
            base.Update(link);
            var bar = (ToolStripProgressBar)link.Tsi;
            // Mono leaves the control of a hidden host shown where it was, over the items beside it.
            bar.Control.Visible = bar.Available;
            bar.Width = EditWidth;
            bar.Maximum = (Edit as RepositoryItemProgressBar)?.Maximum ?? 100;
            bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Convert.ToInt32(editValue ?? 0)));
        }
    }

    public class BarItems : Collection<BarItem>
    {
        public void AddRange(BarItem[] items)
        {
            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, BarItem item)
        {
            item.Manager = this;
            base.InsertItem(index, item);
        }
    }

    public class BarItemLink
    {
        internal readonly BarItem Item;
        internal readonly bool BeginGroup;
        internal ToolStripItem Tsi;
        string caption;

        internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }

        public string Caption { get { return caption ?? Item.Caption; } set { caption = value; Item.Refresh(); } }

        public Rectangle ScreenBounds
        {
            get { return Tsi?.Owner == null ? Rectangle.Empty : Tsi.Owner.RectangleToScreen(Tsi.Bounds); }
        }

        internal void Show(ToolStrip strip, bool menu)
        {
            if (BeginGroup && strip.Items.Count > 0)
                strip.Items.Add(new ToolStripSeparator());
            Tsi = Item.CreateToolStripItem(menu);
            Tsi.Click += delegate { Item.OnClick(this); };
            Item.Links.Add(this);
            Item.Update(this);
            strip.Items.Add(Tsi);
        }
    }

    /// <summary>Links of a menu, status bar or ribbon group; those with a strip show at once.</summary>
    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        readonly ToolStrip strip;
        readonly bool menu;

        internal BarItemLinkCollection(ToolStrip strip, bool menu) { this.strip = strip; this.menu = menu; }

        public void Add(BarItem item) { Add(item, false); }

        public void Add(BarItem item, bool beginGroup)
        {
            var link = new BarItemLink(item, beginGroup);
            Add(link);
            if (strip != null)
                link.Show(strip, menu);
        }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        internal readonly ContextMenuStrip Menu = new ContextMenuStrip();

        public PopupMenu(IContainer container)
        {
            container.Add(this);
            ItemLinks = new BarItemLinkCollection(Menu, true);
        }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public string Name { get; set; }
        public RibbonControl Ribbon { get; set; }

        public void ShowPopup(Point point) { Menu.Show(point); }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        internal BarItem Item { get; private set; }
    }

    public class BarOptions
    {
        /// <summary>
        /// These options are stored only and no strip built in EndInit reads them. In DevExpress
        /// they change how the bar lays out and is customised.
        /// </summary>
        public bool AllowQuickCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
        public BarOptions OptionsBar { get; } = new BarOptions();
        public string Text { get; set; }
    }

    public class BarDockControl : Control { }

    /// <summary>On EndInit each bar becomes a tool strip in the dock control on its side.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container) { container.Add(this); }

        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public ContainerControl Form { get; set; }
        public BarItems Items { get; } = new BarItems();
        public Bar MainMenu { get; set; }
        public int MaxItemId { get; set; }

        public void BeginInit() { }

        public void EndInit()
        {
            foreach (var bar in Bars)
            {
                var dock = DockControls.FirstOrDefault(d => d.Dock == (DockStyle)bar.DockStyle);
                if (dock == null)
                    continue;
                var strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };
                foreach (var info in bar.LinksPersistInfo)
                    new BarItemLink(info.Item, false).Show(strip, false);
                dock.Controls.Add(strip);
            }
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonItemStyles { Default, Large }
    public enum ShowPageHeadersMode { Default, Show, Hide }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

    public class RibbonExpandCollapseItem : BarItem
    {
        public bool AllowDrawArrow { get; set; }
        public bool AllowDrawArrowInMenu { get; set; }
        public bool AllowRightClickInMenu { get; set; }
    }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
    }

    public class RibbonPageGroup : Component
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection(null, false);
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowCaptionButton { get; set; }
    }

    public class RibbonPage : Component
    {
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    /// <summary>A tool bar at the top holding the links of every page group, a separator between
    /// groups. It takes the focus, so that an open editor elsewhere posts its value.</summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };

        public RibbonControl()
        {
            SetStyle(ControlStyles.Selectable, true);
            Dock = DockStyle.Top;
            Controls.Add(strip);
            strip.MouseEnter += (s, e) => OnMouseEnter(e);
        }

        public BarItems Items { get; } = new BarItems();
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public RibbonExpandCollapseItem ExpandCollapseItem { get; } = new RibbonExpandCollapseItem();
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public bool AllowMinimizeRibbon { get; set; }
        public string ApplicationButtonText { get; set; }
        public int MaxItemId { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public DefaultBoolean ShowDisplayOptionsMenuButton { get; set; }
        public DefaultBoolean ShowExpandCollapseButton { get; set; }
        public ShowPageHeadersMode ShowPageHeadersMode { get; set; }
        public bool ShowQatLocationSelector { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; }

        public void BeginInit() { }

        /// <summary>
        /// No page tabs are shown: every group of every page lands in one strip. A DevExpress
        /// ribbon shows one page at a time.
        /// </summary>
        public void EndInit()
        {
            strip.Items.Clear();
            foreach (var page in Pages)
                foreach (var group in page.Groups)
                {
                    if (strip.Items.Count > 0)
                        strip.Items.Add(new ToolStripSeparator());
                    foreach (var link in group.ItemLinks)
                        link.Show(strip, false);
                }
        }
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar() { ItemLinks = new BarItemLinkCollection(this, false); }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public RibbonControl Ribbon { get; set; }
    }
}
