/*
 * A borderless, taskbar-hidden base form for plug-in pages that re-translates itself whenever it
 * becomes visible. It also offers an unbound source with string properties Title and Description
 * for a parameter help panel. The source's ValueNeeded event goes to a virtual handler that is
 * empty here. Subclasses override it and call UpdateParamDescription with their vertical grid,
 * which fills both values from the grid's focused row.
 */
namespace GarlaTia.DevicePlugIn.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.Data;
    using DevExpress.XtraEditors;
    using DevExpress.XtraVerticalGrid;
    using DevExpress.XtraVerticalGrid.Rows;

    public class FTemplate : XtraForm
    {
        protected MainForm m_Parent;
        protected int m_id;
        protected bool m_Init;

        #region Constructor & Destructor

        public FTemplate()
        {
            this.InitializeComponent();
        }

public virtual void InitControls()
        {
        }

        public virtual void InitControls(int id)
        {
            m_id = id;
        }

        public virtual void Translate()
        {
            PluginCulture.Translate(this);
        }

        #endregion

        /// <summary>
        /// Translation runs on every show, not just the first, so the text follows the current
        /// culture each time the page reappears.
        /// </summary>
        private void FTemplate_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == true)
            {
                this.Translate();
            }
        }

        public void CloseEditors()
        {
            // Moving focus to the form itself takes focus away from any active in-place editor.
            this.Focus();
        }

        protected void UpdateParamDescription(VGridControl gridParam, UnboundSourceValueNeededEventArgs e)
        {
            // With no focused row, e.Value is left untouched.
            if (gridParam.FocusedRow == null)
                return;
            try
            {
                string paramName = gridParam.FocusedRow.Name;
                int idx = paramName.IndexOf('_');
                // Row names are cut at the first underscore, so "Speed_2" and "Speed" share one
                // description; names without an underscore are used whole.
                if (idx >= 0)
                    paramName = paramName.Remove(idx);
                string title = gridParam.FocusedRow.Properties.Caption;
                // Key is formName.param.Desc, e.g. "FAxis.Speed.Desc", with an empty fallback.
                string str = PluginCulture.GetString(string.Format("{0}.{1}.Desc", this.Name, paramName), "");

                if (e.PropertyName == "Title")
                    e.Value = title;
                else if (e.PropertyName == "Description")
                    e.Value = str;
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Wired to usParamDesc.ValueNeeded; overrides usually forward to UpdateParamDescription.
        /// </summary>
        protected virtual void usParamDesc_ValueNeeded(object sender, UnboundSourceValueNeededEventArgs e)
        {
             
        }
 


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer to support
        /// the use of the Windows Forms designer support. Do not change the
        /// contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.Data.UnboundSourceProperty titleProperty = new DevExpress.Data.UnboundSourceProperty();
            DevExpress.Data.UnboundSourceProperty descriptionProperty = new DevExpress.Data.UnboundSourceProperty();
            this.usParamDesc = new DevExpress.Data.UnboundSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            this.SuspendLayout();
            //
            // usParamDesc
            //
            titleProperty.DisplayName = null;
            titleProperty.Name = "Title";
            titleProperty.PropertyType = typeof(string);
            titleProperty.UserTag = "";
            descriptionProperty.DisplayName = null;
            descriptionProperty.Name = "Description";
            descriptionProperty.PropertyType = typeof(string);
            descriptionProperty.UserTag = "";
            this.usParamDesc.Properties.Add(titleProperty);
            this.usParamDesc.Properties.Add(descriptionProperty);
            this.usParamDesc.ValueNeeded += new System.EventHandler<DevExpress.Data.UnboundSourceValueNeededEventArgs>(this.usParamDesc_ValueNeeded);
            // 
            // FTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 566);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FTemplate";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FTemplate";
            this.VisibleChanged += new System.EventHandler(this.FTemplate_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        protected DevExpress.Data.UnboundSource usParamDesc;
        private IContainer components;

        #endregion
    }
}
