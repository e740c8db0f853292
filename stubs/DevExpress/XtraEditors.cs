// Stand-in for the DevExpress WinForms controls (the real library is not served here),
// written over plain WinForms: forms, editors, buttons, labels, panels and lists.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.TableLayout;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum HighlightStyle { Default, Standard, Skinned }
    public enum ImageLocation { Default, MiddleLeft }
    public enum TileItemContentAlignment { Default, TopLeft, MiddleLeft, MiddleCenter }
    public enum TileItemImageScaleMode { Default, Squeeze, ZoomInside }

    public class XtraForm : Form { }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    public class SimpleButtonImageOptions
    {
        readonly Button owner;
        internal SimpleButtonImageOptions(Button owner) { this.owner = owner; }
        public Image Image { get { return owner.Image; } set { owner.Image = value; } }
        public ImageLocation Location { get; set; }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageOptions = new SimpleButtonImageOptions(this);
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }

        public SimpleButtonImageOptions ImageOptions { get; private set; }

        /// <summary>Takes an ImageCollection, whose images ImageIndex then picks.</summary>
        public new object ImageList { set { base.ImageList = (value as ImageCollection)?.List; } }
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelAutoSizeMode AutoSizeMode
        {
            // Vertical and None both turn auto size off here. In DevExpress, Vertical keeps the
            // width and grows the height to wrap the text.
            set { AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal; }
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// This is stored only, so the panel's border never changes. DevExpress hides the border
        /// for NoBorder.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Horizontal = true puts the panels side by side; SplitterPosition is the size of
    /// Panel1, applied once the control is large enough to hold it.</summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        int position = -1;

        public SplitContainerControl() { FixedPanel = FixedPanel.Panel1; }

        public new BorderStyles BorderStyle { get; set; }

        public bool Horizontal
        {
            set
            {
                Orientation = value ? Orientation.Vertical : Orientation.Horizontal;
                ApplyPosition();
            }
        }

        public int SplitterPosition { set { position = value; ApplyPosition(); } }

        void ApplyPosition()
        {
            int room = (Orientation == Orientation.Vertical ? Width : Height) - SplitterWidth - Panel2MinSize;
            if (position >= Panel1MinSize && position <= room)
            {
                SplitterDistance = position;
                position = -1;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyPosition();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>With a RegEx mask, text that does not match the whole expression is not taken:
    /// when the box is left or Enter is pressed it goes back to the last good text (one set
    /// while the box has no focus, or one that matched).</summary>
    public class TextEdit : TextBox
    {
        string good = "";

        public TextEdit() : this(new RepositoryItemTextEdit()) { }

        internal TextEdit(RepositoryItemTextEdit properties)
        {
            Properties = properties;
            properties.Changed += delegate { Apply(); };
            Apply();
        }

        public RepositoryItemTextEdit Properties { get; private set; }
        public object EditValue { set { Text = Convert.ToString(value); } }
        public object MenuManager { get; set; }

        void TakeText()
        {
            var mask = Properties.Mask;
            if (mask.MaskType == MaskType.RegEx && !Regex.IsMatch(Text, "^(?:" + mask.EditMask + ")$"))
                Text = good;
            good = Text;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!Focused)
                good = Text;
            base.OnTextChanged(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            TakeText();
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                TakeText();
            base.OnKeyDown(e);
        }

        void Apply()
        {
            PasswordChar = Properties.PasswordChar;
            // In DevExpress, 0 means no limit. Here it gives the text box its default limit of
            // 32767 characters.
            MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
        }
    }

    /// <summary>A text box with one button beside it; HideTextEditor leaves the button alone.
    /// A click on either raises Click (and the repository item's Click); the button also raises
    /// ButtonClick.</summary>
    public class ButtonEdit : Panel
    {
        readonly TextBox box = new TextBox { Dock = DockStyle.Fill };
        readonly Button button = new Button { Dock = DockStyle.Right, Width = 24 };

        public ButtonEdit() : this(new RepositoryItemButtonEdit()) { }

        internal ButtonEdit(RepositoryItemButtonEdit properties)
        {
            Properties = properties;
            Height = 20;
            Controls.Add(box);
            Controls.Add(button);
            box.Click += (s, e) => OnClick(e);
            button.Click += (s, e) =>
            {
                OnClick(e);
                ButtonClick?.Invoke(this, new ButtonPressedEventArgs());
            };
            properties.Changed += delegate { Apply(); };
            Apply();
        }

        public RepositoryItemButtonEdit Properties { get; private set; }
        public string ToolTip { get; set; }
        public event ButtonPressedEventHandler ButtonClick;

        public override string Text { get { return box.Text; } set { box.Text = value; } }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Properties.RaiseClick(this);
        }

        void Apply()
        {
            bool hide = Properties.TextEditStyle == TextEditStyles.HideTextEditor;
            box.ReadOnly = Properties.TextEditStyle == TextEditStyles.DisableTextEditor;
            box.Visible = !hide;
            button.Dock = hide ? DockStyle.Fill : DockStyle.Right;
            // One button shows even when Buttons is empty, and only the first entry sets its
            // glyph. DevExpress draws one button per EditorButton and none for an empty list.
            bool right = Properties.Buttons.Count > 0 && Properties.Buttons[0].Kind == ButtonPredefines.Right;
            button.Text = right ? ">" : "...";
        }
    }

    /// <summary>EditValue is null when no value is set; the box then shows Properties.NullText.
    /// Values are clamped to MinValue..MaxValue (both 0: no limits).</summary>
    public class SpinEdit : NumericUpDown
    {
        const decimal Unlimited = 1000000000000m;
        bool isNull;

        public SpinEdit() : this(new RepositoryItemSpinEdit()) { }

        internal SpinEdit(RepositoryItemSpinEdit properties)
        {
            Properties = properties;
            properties.Changed += delegate { Apply(); };
            Apply();
        }

        public RepositoryItemSpinEdit Properties { get; private set; }

        public object EditValue
        {
            get { return isNull ? null : (object)Value; }
            set
            {
                if (value != null)
                {
                    Value = Convert.ToDecimal(value);
                    return;
                }
                isNull = true;
                Text = Properties.NullText ?? "";
            }
        }

        public new decimal Value
        {
            get { return base.Value; }
            set
            {
                isNull = false;
                base.Value = Math.Max(Minimum, Math.Min(Maximum, value));
                UpdateEditText();
            }
        }

        /// <summary>The value once the typed text is taken (Mono's box takes it only when it counts
        /// the text as edited, and misses the first change typed after a value is shown).</summary>
        internal decimal TypedValue()
        {
            ValidateEditText();
            return Value;
        }

        protected override void ValidateEditText()
        {
            if (!isNull || Text != (Properties.NullText ?? ""))
                base.ValidateEditText();
        }

        protected override void OnValueChanged(EventArgs e)
        {
            isNull = false;
            base.OnValueChanged(e);
        }

        void Apply()
        {
            var p = Properties;
            // With both limits 0 the value is still held within plus or minus 10^12 here.
            // DevExpress then sets no bounds at all.
            bool unlimited = p.MinValue == 0 && p.MaxValue == 0;
            Maximum = unlimited ? Unlimited : p.MaxValue;
            Minimum = unlimited ? -Unlimited : p.MinValue;
            Increment = p.Increment;
            DecimalPlaces = p.IsFloatValue ? (decimal.GetBits(p.Increment)[3] >> 16) & 0xFF : 0;
        }
    }

    /// <summary>The list shows Properties.Items; DisableTextEditor makes it a drop-down list.</summary>
    public class ComboBoxEdit : ComboBox
    {
        bool refreshing;

        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }

        internal ComboBoxEdit(RepositoryItemComboBox properties)
        {
            Properties = properties;
            properties.Changed += delegate { Apply(); };
            Apply();
        }

        public RepositoryItemComboBox Properties { get; private set; }
        public DefaultBoolean AllowHtmlTextInToolTip { get; set; }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!refreshing)
                base.OnSelectedIndexChanged(e);
        }

        void Apply()
        {
            refreshing = true;
            DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            var items = Properties.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (i >= Items.Count)
                    Items.Add(items[i]);
                else if (!Equals(Items[i], items[i]))
                    Items[i] = items[i];
            }
            while (Items.Count > items.Count)
                Items.RemoveAt(Items.Count - 1);
            refreshing = false;
        }
    }

    /// <summary>A check box; IsOn and EditValue are its Checked state, and every change of it
    /// raises EditValueChanged.</summary>
    public class ToggleSwitch : CheckBox
    {
        public ToggleSwitch()
        {
            Properties = new RepositoryItemToggleSwitch();
            Properties.Changed += delegate { ShowText(); };
        }

        public RepositoryItemToggleSwitch Properties { get; private set; }
        public bool IsOn { get { return Checked; } set { Checked = value; } }
        public object EditValue { set { Checked = Convert.ToBoolean(value); } }
        public event EventHandler EditValueChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            ShowText();
            EditValueChanged?.Invoke(this, e);
        }

        void ShowText() { Text = Checked ? Properties.OnText : Properties.OffText; }
    }

    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl()
        {
            Properties = new RepositoryItemProgressBar();
            Properties.Changed += delegate { Maximum = Properties.Maximum; };
        }

        public RepositoryItemProgressBar Properties { get; private set; }

        public int Position
        {
            get { return Value; }
            set { Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }
    }

    /// <summary>A list box. Bound to an UnboundSource it shows one item per source row, drawn
    /// from its first template: each element's field, HTML tags removed, in its template row.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        UnboundSource source;

        public ListBoxControl() { IntegralHeight = false; }

        public DefaultBoolean AllowHtmlDraw { get; set; }
        public bool ShowFocusRect { get; set; }
        public HighlightStyle HighlightedItemStyle { get; set; }
        public List<ItemTemplateBase> Templates { get; } = new List<ItemTemplateBase>();

        public new object DataSource
        {
            set
            {
                source = value as UnboundSource;
                if (source == null)
                {
                    base.DataSource = value;
                    return;
                }
                DrawMode = DrawMode.OwnerDrawFixed;
                source.Changed += delegate
                {
                    Items.Clear();
                    for (int i = 0; i < source.RowCount; i++)
                        Items.Add(i);
                };
            }
        }

        /// <summary>Kept under the 255 pixels that a list box item may have.</summary>
        public new int ItemHeight { get { return base.ItemHeight; } set { base.ItemHeight = Math.Min(value, 255); } }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (source == null || e.Index < 0 || Templates.Count == 0)
                return;
            e.DrawBackground();
            var template = Templates[0];
            foreach (var element in template.Elements)
            {
                float top = e.Bounds.Top, height = e.Bounds.Height;
                for (int r = 0; r < template.Rows.Count && r <= element.RowIndex; r++)
                {
                    height = (float)template.Rows[r].Length.Value;
                    if (r < element.RowIndex)
                        top += height;
                }
                string text = Convert.ToString(source.GetValue(element.FieldName));
                text = Regex.Replace(Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "");
                var font = element.Appearance.Normal.Options.UseFont ? element.Appearance.Normal.Font : Font;
                var bounds = new RectangleF(e.Bounds.Left + 4, top, e.Bounds.Width - 8, Math.Min(height, e.Bounds.Bottom - top));
                using (var brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(text, font, brush, bounds);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, Right }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum SpinStyles { Vertical, None }
    public enum BorderStyles { Default, NoBorder }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; private set; }
    }

    public class ButtonPressedEventArgs : EventArgs { }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, RegEx }

    public class MaskProperties
    {
        public string EditMask { get; set; }
        public MaskType MaskType { get; set; }
    }
}

namespace DevExpress.XtraEditors.TableLayout
{
    public class TableColumnDefinition { }

    public class TableDefinitionLength
    {
        public double Value { get; set; }
    }

    public class TableRowDefinition
    {
        public TableDefinitionLength Length { get; } = new TableDefinitionLength();
    }

    public class TemplatedItemElementImageOptions
    {
        public TileItemContentAlignment ImageAlignment { get; set; }
        public TileItemImageScaleMode ImageScaleMode { get; set; }
    }

    public class TemplatedItemElement
    {
        public StateAppearances Appearance { get; } = new StateAppearances();
        public string FieldName { get; set; }
        public TemplatedItemElementImageOptions ImageOptions { get; } = new TemplatedItemElementImageOptions();
        public int RowIndex { get; set; }
        public bool StretchHorizontal { get; set; }
        public string Text { get; set; }
        public TileItemContentAlignment TextAlignment { get; set; }
    }

    public class ItemTemplateBase
    {
        public string Name { get; set; }
        public List<TableColumnDefinition> Columns { get; } = new List<TableColumnDefinition>();
        public List<TableRowDefinition> Rows { get; } = new List<TableRowDefinition>();
        public List<TemplatedItemElement> Elements { get; } = new List<TemplatedItemElement>();
    }
}
