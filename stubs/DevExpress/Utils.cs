// Stand-in for the DevExpress WinForms controls (the real library is not served here),
// written over plain WinForms: utilities, look and feel, skins, unbound data source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum WordWrap { Default, NoWrap, Wrap }
    public enum DefaultBoolean { True, False, Default }
    public enum ToolTipType { Default, Standard, SuperTip }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public Color BackColor { get; set; }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class StateAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    public class ImageCollectionStreamer { }

    /// <summary>Naming an image that the list lacks puts a blank one in its place.</summary>
    public class ImageCollectionImages
    {
        readonly ImageList list;
        internal ImageCollectionImages(ImageList list) { this.list = list; }

        public void SetKeyName(int index, string name)
        {
            while (list.Images.Count <= index)
                list.Images.Add(new Bitmap(list.ImageSize.Width, list.ImageSize.Height));
            list.Images.SetKeyName(index, name);
        }
    }

    /// <summary>Holds its images in an ImageList, which a SimpleButton takes as its own. The
    /// serialised ImageStream is not read.</summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        internal readonly ImageList List = new ImageList();
        public ImageCollection(IContainer container) { container.Add(this); Images = new ImageCollectionImages(List); }
        public Size ImageSize { get { return List.ImageSize; } set { List.ImageSize = value; } }
        public ImageCollectionStreamer ImageStream { get; set; }
        public ImageCollectionImages Images { get; private set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ToolTipController
    {
        public int AutoPopDelay { get; set; }
        public int InitialDelay { get; set; }
        public bool Rounded { get; set; }
        public bool ShowBeak { get; set; }
        public ToolTipType ToolTipType { get; set; }
    }

    public class DefaultToolTipController : Component
    {
        public DefaultToolTipController(IContainer container) { container.Add(this); }
        public ToolTipController DefaultController { get; } = new ToolTipController();
        public void SetAllowHtmlText(Control control, DefaultBoolean value) { }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        /// <summary>
        /// Setting a skin name changes nothing in this stub. In DevExpress it repaints the controls
        /// in that skin.
        /// </summary>
        public string SkinName { get; set; }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel(IContainer container) { container.Add(this); }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    public static class LookAndFeelHelper
    {
        public static void ForceDefaultLookAndFeelChanged() { }
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        /// <summary>
        /// This does nothing here. In DevExpress it turns on skins for XtraForm frames.
        /// </summary>
        public static void EnableFormSkins() { }
    }
}

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        /// <summary>
        /// This is empty here, so no extra skins exist. DevExpress registers its bonus skins for
        /// use by name.
        /// </summary>
        public static void Register() { }
    }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class UnboundSourceProperty
    {
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public Type PropertyType { get; set; }
        public object UserTag { get; set; }
    }

    public class UnboundSourceValueNeededEventArgs : EventArgs
    {
        internal UnboundSourceValueNeededEventArgs(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>A list of rows whose values are asked for through ValueNeeded; lists bound to it
    /// learn of a new row count through Changed.</summary>
    public class UnboundSource : Component, ISupportInitialize
    {
        public UnboundSource(IContainer container) { container.Add(this); }
        public List<UnboundSourceProperty> Properties { get; } = new List<UnboundSourceProperty>();
        public event EventHandler<UnboundSourceValueNeededEventArgs> ValueNeeded;
        internal event EventHandler Changed;
        internal int RowCount { get; private set; }

        public void SetRowCount(int count)
        {
            RowCount = count;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal object GetValue(string propertyName)
        {
            var e = new UnboundSourceValueNeededEventArgs(propertyName);
            ValueNeeded?.Invoke(this, e);
            return e.Value;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView
    {
        public string Name { get; set; }
        public List<DevExpress.XtraGrid.Columns.GridColumn> Columns { get; } = new List<DevExpress.XtraGrid.Columns.GridColumn>();
    }
}

// Namespaces that the plug-in imports without using a type from them.
namespace DevExpress.XtraTreeList.Nodes { internal class Unused { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal class Unused { } }
namespace DevExpress.XtraEditors.SpinEditors { internal class Unused { } }
namespace DevExpress.XtraVerticalGrid.Repository { internal class Unused { } }
namespace DevExpress.XtraBars.Ribbon.ViewInfo { internal class Unused { } }
