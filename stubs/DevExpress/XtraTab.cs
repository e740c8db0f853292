// Stand-in for the DevExpress WinForms controls (the real library is not served here),
// written over plain WinForms: a tab control whose pages can be hidden.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        bool pageVisible = true;
        internal XtraTabControl Owner;

        public bool PageVisible
        {
            get { return pageVisible; }
            set
            {
                pageVisible = value;
                Owner?.ShowPages();
            }
        }
    }

    public class XtraTabPageCollection : Collection<XtraTabPage>
    {
        readonly XtraTabControl owner;
        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }

        public void AddRange(XtraTabPage[] pages)
        {
            foreach (var page in pages)
                Add(page);
        }

        protected override void InsertItem(int index, XtraTabPage item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
            owner.ShowPages();
        }
    }

    /// <summary>TabPages holds every page; the tab control shows those with PageVisible, in
    /// their order. A page chosen before it is shown is selected once it is.</summary>
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        XtraTabPage selected;

        public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }

        public new XtraTabPageCollection TabPages { get; private set; }

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set
            {
                selected = value;
                ShowPages();
            }
        }

        /// <summary>False leaves the tab headers one pixel high.</summary>
        public DefaultBoolean ShowTabHeader
        {
            set
            {
                if (value != DefaultBoolean.False)
                    return;
                Appearance = TabAppearance.FlatButtons;
                SizeMode = TabSizeMode.Fixed;
                ItemSize = new Size(0, 1);
            }
        }

        internal void ShowPages()
        {
            int index = 0;
            foreach (var page in TabPages)
            {
                if (!page.PageVisible)
                {
                    if (page.ContainsFocus)
                        Focus();
                    if (page.Parent == this)
                        base.TabPages.Remove(page);
                    continue;
                }
                if (page.Parent != this)
                    base.TabPages.Insert(index, page);
                index++;
            }
            if (selected != null && selected.Parent == this)
            {
                SelectedTab = selected;
                selected = null;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
