// Stand-in for the DevExpress WinForms controls (the real library is not served here),
// written over plain WinForms: repository items, the editor settings that grid rows share.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of an editor. Editors made from an item follow its changes (Changed);
    /// a grid row makes its editor with CreateEditor and reads and writes it through
    /// GetValue and SetValue.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public event EventHandler EditValueChanged;
        internal event EventHandler Changed;

        protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
        internal void RaiseEditValueChanged(object editor) { EditValueChanged?.Invoke(editor, EventArgs.Empty); }

        internal virtual Control CreateEditor(EventHandler edited)
        {
            var editor = new TextBox();
            editor.TextChanged += edited;
            return editor;
        }

        internal virtual object GetValue(Control editor) { return editor.Text; }
        internal virtual void SetValue(Control editor, object value) { editor.Text = Convert.ToString(value); }

        /// <summary>
        /// This is empty here, so setters that notify still raise Changed during initialisation. In
        /// DevExpress, BeginInit holds updates back until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { OnChanged(); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        char passwordChar;
        int maxLength;

        public MaskProperties Mask { get; } = new MaskProperties();
        public char PasswordChar { get { return passwordChar; } set { passwordChar = value; OnChanged(); } }
        public int MaxLength { get { return maxLength; } set { maxLength = value; OnChanged(); } }

        internal override Control CreateEditor(EventHandler edited)
        {
            var editor = new TextEdit(this);
            editor.TextChanged += edited;
            return editor;
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles textEditStyle;

        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public TextEditStyles TextEditStyle { get { return textEditStyle; } set { textEditStyle = value; OnChanged(); } }
        public event EventHandler Click;

        internal void RaiseClick(object editor) { Click?.Invoke(editor, EventArgs.Empty); }

        internal override Control CreateEditor(EventHandler edited) { return new ButtonEdit(this); }
    }

    /// <summary>Combo items; any change reaches the editors that show them.</summary>
    public class ComboBoxItemCollection : Collection<object>
    {
        readonly Action changed;
        internal ComboBoxItemCollection(Action changed) { this.changed = changed; }

        public void AddRange(object[] items)
        {
            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); changed(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); changed(); }
        protected override void ClearItems() { base.ClearItems(); changed(); }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items = new ComboBoxItemCollection(OnChanged); }

        public ComboBoxItemCollection Items { get; private set; }
        public int DropDownRows { get; set; }
        public HighlightStyle HighlightedItemStyle { get; set; }

        internal override Control CreateEditor(EventHandler edited)
        {
            var editor = new ComboBoxEdit(this);
            editor.SelectedIndexChanged += edited;
            return editor;
        }

        internal override object GetValue(Control editor)
        {
            var combo = (ComboBox)editor;
            return combo.SelectedIndex >= 0 && combo.Text == Convert.ToString(combo.SelectedItem) ? combo.SelectedItem : combo.Text;
        }

        internal override void SetValue(Control editor, object value)
        {
            var combo = (ComboBox)editor;
            combo.SelectedIndex = Items.IndexOf(value);
            if (combo.SelectedIndex < 0 && combo.DropDownStyle == ComboBoxStyle.DropDown)
                combo.Text = Convert.ToString(value);
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        decimal minValue, maxValue, increment = 1;
        bool isFloatValue = true;

        public decimal MinValue { get { return minValue; } set { minValue = value; OnChanged(); } }
        public decimal MaxValue { get { return maxValue; } set { maxValue = value; OnChanged(); } }
        public decimal Increment { get { return increment; } set { increment = value; OnChanged(); } }
        public bool IsFloatValue { get { return isFloatValue; } set { isFloatValue = value; OnChanged(); } }
        public string NullText { get; set; }
        public SpinStyles SpinStyle { get; set; }
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();

        internal override Control CreateEditor(EventHandler edited)
        {
            var editor = new SpinEdit(this);
            editor.ValueChanged += edited;
            return editor;
        }

        internal override object GetValue(Control editor) { return ((SpinEdit)editor).TypedValue(); }
        internal override void SetValue(Control editor, object value) { ((SpinEdit)editor).EditValue = value; }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();

        internal override Control CreateEditor(EventHandler edited)
        {
            var editor = new DateTimePicker();
            editor.ValueChanged += edited;
            return editor;
        }

        internal override object GetValue(Control editor) { return ((DateTimePicker)editor).Value; }

        internal override void SetValue(Control editor, object value)
        {
            var picker = (DateTimePicker)editor;
            // A null value shows the current time in this stub. A DevExpress DateEdit shows an
            // empty box for null.
            var date = value == null ? DateTime.Now : Convert.ToDateTime(value);
            picker.Value = date < picker.MinDate ? picker.MinDate : date > picker.MaxDate ? picker.MaxDate : date;
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string Caption { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }

        /// <summary>
        /// Caption is never put on the check box here. A DevExpress CheckEdit shows it beside the
        /// glyph.
        /// </summary>
        internal override Control CreateEditor(EventHandler edited)
        {
            var editor = new CheckBox();
            editor.CheckedChanged += edited;
            return editor;
        }

        internal override object GetValue(Control editor) { return ((CheckBox)editor).Checked; }
        internal override void SetValue(Control editor, object value) { ((CheckBox)editor).Checked = value != null && Convert.ToBoolean(value); }
    }

    public class RepositoryItemToggleSwitch : RepositoryItem
    {
        string onText, offText;

        public string OnText { get { return onText; } set { onText = value; OnChanged(); } }
        public string OffText { get { return offText; } set { offText = value; OnChanged(); } }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        int maximum = 100;

        public int Maximum { get { return maximum; } set { maximum = value; OnChanged(); } }
        public bool PercentView { get; set; }
        public int Step { get; set; }
        public bool ShowTitle { get; set; }
    }
}
