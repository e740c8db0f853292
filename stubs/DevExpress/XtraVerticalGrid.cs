// Stand-in for the DevExpress WinForms controls (the real library is not served here),
// written over plain WinForms: the vertical grid, a column of captions beside one working
// editor per row.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
    public enum LayoutViewStyle { BandsView, SingleRecordView }

    public class VGridAppearances
    {
        /// <summary>
        /// This appearance is never applied to the editors here, unlike DevExpress, where it styles
        /// the record values.
        /// </summary>
        public AppearanceObject RecordValue { get; } = new AppearanceObject();
    }

    public class VGridOptionsBehavior
    {
        /// <summary>
        /// Both options are stored but never read, so the user cannot resize headers or values
        /// here, unlike DevExpress.
        /// </summary>
        public bool ResizeRowHeaders { get; set; }
        public bool ResizeRowValues { get; set; }
    }

    /// <summary>Lays its rows out top to bottom: a header for each category, indented by
    /// nesting, and for each editor row its caption and an editor made from Properties.RowEdit.
    /// An edit is posted to Properties.Value (raising CellValueChanged) by CloseEditor, by Enter or
    /// when the editor loses focus.</summary>
    public class VGridControl : Panel, ISupportInitialize
    {
        bool initializing;

        public VGridControl()
        {
            Rows = new VGridRows(this);
            AutoScroll = true;
            BackColor = SystemColors.Window;
        }

        public VGridRows Rows { get; private set; }
        public VGridAppearances Appearance { get; } = new VGridAppearances();
        public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();
        /// <summary>
        /// Stored but never read: this stub always lays out one record with captions beside the
        /// editors, while in DevExpress the style picks the layout.
        /// </summary>
        public LayoutViewStyle LayoutStyle { get; set; }
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public int RecordWidth { get; set; } = 100;
        public int RowHeaderWidth { get; set; } = 100;
        public BaseRow FocusedRow { get; private set; }
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CellValueChangedEventHandler CellValueChanged;

        public void CloseEditor()
        {
            Post(Rows);
        }

        static void Post(VGridRows rows)
        {
            foreach (var row in rows)
            {
                (row as EditorRow)?.Post();
                Post(row.ChildRows);
            }
        }

        internal void SetFocusedRow(BaseRow row)
        {
            if (FocusedRow == row)
                return;
            FocusedRow = row;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs());
        }

        internal void RaiseCellValueChanged(EditorRow row)
        {
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(row));
        }

        /// <summary>Adds the controls of new rows and places all of them.</summary>
        internal void Arrange()
        {
            if (initializing)
                return;
            SuspendLayout();
            int tabIndex = 0;
            AddControls(Rows, ref tabIndex);
            ResumeLayout(false);
            PerformLayout();
        }

        void AddControls(VGridRows rows, ref int tabIndex)
        {
            foreach (var row in rows)
            {
                if (row.Header.Parent != this)
                    Controls.Add(row.Header);
                var editor = (row as EditorRow)?.Editor;
                if (editor != null)
                {
                    if (editor.Parent != this)
                        Controls.Add(editor);
                    editor.TabIndex = tabIndex++;
                }
                AddControls(row.ChildRows, ref tabIndex);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int y = AutoScrollPosition.Y;
            Place(Rows, 0, true, ClientSize.Width, ref y);
            if (y - AutoScrollPosition.Y > ClientSize.Height && !VerticalScroll.Visible)
            {
                y = AutoScrollPosition.Y;
                Place(Rows, 0, true, ClientSize.Width - SystemInformation.VerticalScrollBarWidth, ref y);
            }
        }

        void Place(VGridRows rows, int level, bool visible, int width, ref int y)
        {
            int headerWidth = width * RowHeaderWidth / Math.Max(1, RowHeaderWidth + RecordWidth);
            foreach (var row in rows)
            {
                bool shown = visible && row.Visible;
                var editor = (row as EditorRow)?.Editor;
                row.Header.Visible = shown;
                if (editor != null)
                    editor.Visible = shown;
                if (shown)
                {
                    int height = Math.Max(row.Height, 22), indent = level * 12;
                    if (editor == null)
                        row.Header.SetBounds(indent, y, width - indent, height);
                    else
                    {
                        row.Header.SetBounds(indent + 4, y, headerWidth - indent - 4, height);
                        editor.SetBounds(headerWidth, y, width - headerWidth, height);
                    }
                    y += height + 1;
                }
                Place(row.ChildRows, level + 1, shown, width, ref y);
            }
        }

        public void BeginInit() { initializing = true; }

        public void EndInit()
        {
            initializing = false;
            Arrange();
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    /// <summary>Rows of a grid or the children of a row.</summary>
    public class VGridRows : Collection<BaseRow>
    {
        readonly object owner;
        internal VGridRows(object owner) { this.owner = owner; }

        public void AddRange(BaseRow[] rows)
        {
            foreach (var row in rows)
                Add(row);
        }

        protected override void InsertItem(int index, BaseRow item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
            item.Grid?.Arrange();
        }
    }

    public class VGridOptionsRow
    {
        /// <summary>
        /// None of these options is read by this stub, while in DevExpress they govern focusing,
        /// moving and sizing the row.
        /// </summary>
        public bool AllowFocus { get; set; }
        public bool AllowMove { get; set; }
        public bool AllowMoveToCustomizationForm { get; set; }
        public bool AllowSize { get; set; }
    }

    public class RowProperties
    {
        readonly BaseRow row;
        internal RowProperties(BaseRow row) { this.row = row; }
        public string Caption { get { return row.Header.Text; } set { row.Header.Text = value; } }
        /// <summary>
        /// Never read here, so the editor stays editable; in DevExpress a false value makes the row
        /// read-only.
        /// </summary>
        public bool AllowEdit { get; set; }
    }

    public abstract class BaseRow
    {
        internal object Owner;
        internal readonly Label Header = new Label { AutoEllipsis = true, TextAlign = ContentAlignment.MiddleLeft };
        bool visible = true;

        protected BaseRow()
        {
            ChildRows = new VGridRows(this);
            Properties = new RowProperties(this);
        }

        public string Name { get; set; }
        public int Height { get; set; }
        public VGridRows ChildRows { get; private set; }
        public bool HasChildren { get { return ChildRows.Count > 0; } }
        public RowProperties Properties { get; protected set; }
        public VGridOptionsRow OptionsRow { get; } = new VGridOptionsRow();
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                Grid?.PerformLayout();
            }
        }

        internal VGridControl Grid { get { return Owner as VGridControl ?? (Owner as BaseRow)?.Grid; } }
    }

    public class CategoryRow : BaseRow
    {
        public CategoryRow()
        {
            Header.Font = new Font(Header.Font, FontStyle.Bold);
            Header.BackColor = SystemColors.ControlLight;
        }
    }

    public class EditorRowProperties : RowProperties
    {
        readonly EditorRow row;
        object value;
        RepositoryItem rowEdit;

        internal EditorRowProperties(EditorRow row) : base(row) { this.row = row; }

        public UnboundColumnType UnboundType { get; set; }

        public RepositoryItem RowEdit
        {
            get { return rowEdit; }
            set
            {
                rowEdit = value;
                row.CreateEditor();
            }
        }

        /// <summary>Setting it shows it in the editor and raises the grid's CellValueChanged.</summary>
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                row.ShowValue();
                row.Grid?.RaiseCellValueChanged(row);
            }
        }
    }

    public class EditorRow : BaseRow
    {
        internal Control Editor;
        bool enabled = true, pending, showing;

        public EditorRow()
        {
            Properties = new EditorRowProperties(this);
            Header.Click += delegate { Editor?.Focus(); };
        }

        public new EditorRowProperties Properties { get { return (EditorRowProperties)base.Properties; } private set { base.Properties = value; } }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Header.Enabled = value;
                if (Editor != null)
                    Editor.Enabled = value;
            }
        }

        internal void CreateEditor()
        {
            Editor?.Dispose();
            Editor = Properties.RowEdit?.CreateEditor(OnEdited);
            if (Editor == null)
                return;
            Editor.Enabled = enabled;
            Editor.Enter += delegate { Grid?.SetFocusedRow(this); };
            Editor.Leave += delegate { Post(); };
            Editor.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Post(); };
            Editor.TextChanged += delegate { pending |= !showing && Editor.ContainsFocus; };
            ShowValue();
            Grid?.Arrange();
        }

        internal void ShowValue()
        {
            if (Editor == null)
                return;
            showing = true;
            Properties.RowEdit.SetValue(Editor, Properties.Value);
            showing = false;
            pending = false;
        }

        /// <summary>A user edit (the editor has the focus; a form that walks its controls and sets
        /// their Text makes none): pending until posted on Leave or Enter, as is text typed into
        /// the editor; the repository item's EditValueChanged handlers may post it at once
        /// through CloseEditor.</summary>
        void OnEdited(object sender, EventArgs e)
        {
            if (showing || !Editor.ContainsFocus)
                return;
            pending = true;
            Properties.RowEdit.RaiseEditValueChanged(Editor);
        }

        internal void Post()
        {
            if (!pending)
                return;
            // Reading a spin editor takes its typed text, which may post it through EditValueChanged.
            object value = Properties.RowEdit.GetValue(Editor);
            if (!pending)
                return;
            pending = false;
            Properties.Value = value;
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public class CellValueChangedEventArgs : EventArgs
    {
        internal CellValueChangedEventArgs(BaseRow row) { Row = row; }
        public BaseRow Row { get; private set; }
    }

    public class FocusedRowChangedEventArgs : EventArgs { }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}
