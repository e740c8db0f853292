/*
 * Edits the digital-output settings held in Config.LONConfig.doObj through a vertical grid, with a
 * description list underneath for the focused parameter. InitControls copies the six stored values
 * into the grid rows while m_Init is set, so the CellValueChanged handler does not write them
 * straight back. Any user edit then writes all six rows back to the configuration. Focus changes
 * and Translate reset usParamDesc to zero rows and then to one, so the list asks for its text
 * again through usParamDesc_ValueNeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraVerticalGrid.Events;

using Echelon.GarlaTia.Common;

namespace GarlaTia.DevicePlugIn.Forms {
    public class FDO : FTemplate {
        #region Private data members

        private MainForm m_main;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SplitContainerControl splitVertical;
        private DevExpress.XtraVerticalGrid.VGridControl gridParam;
        /// <summary>
        /// The spin editor shared by all five timer rows. Its decimal int arrays carry scale one,
        /// so it steps by 0.1 up to 6553.5.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riTimer;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catRelay;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDefState;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catTimers;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOnTimer;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOffTimer;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowReturnOnTimer;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catHeartbeat;
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionAperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riDefState;
        private EditorRow rowMaxSendT_nvoDOValueFb;
        private EditorRow rowReturnOffTimer;
        #endregion

        public FDO(MainForm main_form) {
            InitializeComponent();
            m_main = main_form;
        }

        /// <summary>
        /// Translate custom messages and strings to a different culture.
        /// Remember to call this method from outside after creating the winform.
        /// </summary>
        public override void Translate() {
            base.Translate();
            PluginCulture.TranslateVGridControl(this, gridParam);
            PluginCulture.TranslateRepositoryItemComboBox(this, riDefState);
            // Reloads the rows after the combo items have been translated, so the default-state
            // value is looked up in the translated item list.
            InitControls();

            // Force update of parameter description
            usParamDesc.SetRowCount(0);
            // Dropping to zero rows first makes the source discard its cached row, so asking for
            // one row raises ValueNeeded again.
            usParamDesc.SetRowCount(1);
            // http://www.devexpress.com/Support/Center/Question/Details/A2422
            base.Update();
        }



        #region Interface with form

        /// <summary>
        /// Initialize controls to current data being displayed.
        /// </summary>
        public override void InitControls() {
            // Suppresses the write-back in gridParam_CellValueChanged while the rows are filled
            // one by one, so a half-loaded grid never overwrites the configuration.
            m_Init = true;

            // Maps the stored byte state to the matching combo item, for example 1 to "ON".
            rowDefState.Properties.Value        = Utility.GetRepositoryItemComboBoxValue(riDefState, Config.LONConfig.doObj.DefState);
            rowOnTimer.Properties.Value         = Config.LONConfig.doObj.OnDelay;
            rowOffTimer.Properties.Value        = Config.LONConfig.doObj.OffDelay;
            rowReturnOnTimer.Properties.Value   = Config.LONConfig.doObj.ReturnOnDelay;
            rowReturnOffTimer.Properties.Value  = Config.LONConfig.doObj.ReturnOffDelay;
            rowMaxSendT_nvoDOValueFb.Properties.Value = Config.LONConfig.doObj.nvoDOValueFb_MaxSendT;
            
            m_Init = false;
        }

        private void gridParam_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e) {
            // Writes every row back, not just the changed cell. This stays correct whichever row
            // raised the event.
            if (!m_Init) {
                // The combo index becomes the byte state: "OFF" gives 0 and "ON" gives 1.
                Config.LONConfig.doObj.DefState             = (byte) Utility.GetRepositoryItemComboBoxIndex(riDefState, rowDefState.Properties.Value, false);
                // Convert.ToDecimal turns a null cell value into 0, so an emptied timer is stored
                // as zero.
                Config.LONConfig.doObj.OnDelay              = System.Convert.ToDecimal(rowOnTimer.Properties.Value);
                Config.LONConfig.doObj.OffDelay             = System.Convert.ToDecimal(rowOffTimer.Properties.Value);
                Config.LONConfig.doObj.ReturnOnDelay        = System.Convert.ToDecimal(rowReturnOnTimer.Properties.Value);
                Config.LONConfig.doObj.ReturnOffDelay       = System.Convert.ToDecimal(rowReturnOffTimer.Properties.Value);
                Config.LONConfig.doObj.nvoDOValueFb_MaxSendT= System.Convert.ToDecimal(rowMaxSendT_nvoDOValueFb.Properties.Value);
                
            }
        }



        #endregion

        #region VGrid management

        // Hack to prevent the grid from keeping the last edited row
        // highlighted while switching control to another FB
        private void gridParam_Leave(object sender, System.EventArgs e) {
            gridParam.CloseEditor();
        }

        // The FocusedRowChanged event is fired when the user navigates through the
        // properties table. Whenever the row is switched, the control fires this
        // event and updates parameter properties in the lower box
        private void gridParam_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e) {
            // The new row has no cached description yet, so the same zero-then-one reset as in
            // Translate forces a fresh lookup.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        // This method is the counterpart of RepositoryItem.EditValueChanged.
        // It is invoked whenever the user pushes a button or when it selects a different item.
        private void Repository_EditValueChanged(object sender, EventArgs e) {
            // VGridControls retain the highlighted row after the control has lost
            // focus; rows are highlighted by calling their repository control
            // EditValueChanged. If you intend to forcefully drop the highlighted the row
            // as the event occurs, call gridControl.CloseEditor()
            gridParam.CloseEditor();
        }
        #endregion


        /// <summary>
        /// Retrieve the description from the device template for one specific
        /// configuration property.
        /// </summary>
        protected override void usParamDesc_ValueNeeded(object sender, UnboundSourceValueNeededEventArgs e) {
            // Passes this form's grid so the shared helper can read which row has focus.
            UpdateParamDescription(gridParam, e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The container is disposed only on an explicit Dispose call, never during
            // finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase1 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition1 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement1 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            this.splitVertical = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridParam = new DevExpress.XtraVerticalGrid.VGridControl();
            this.riTimer = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riDefState = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.catRelay = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowDefState = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catTimers = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOnTimer = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOffTimer = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowReturnOnTimer = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowReturnOffTimer = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catHeartbeat = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowMaxSendT_nvoDOValueFb = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionAperio = new DevExpress.XtraEditors.ListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).BeginInit();
            this.splitVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDefState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).BeginInit();
            this.SuspendLayout();
            // 
            // splitVertical
            // 
            this.splitVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitVertical.Horizontal = false;
            this.splitVertical.Location = new System.Drawing.Point(0, 0);
            this.splitVertical.Name = "splitVertical";
            // 
            // splitVertical.Panel1
            // 
            this.splitVertical.Panel1.Controls.Add(this.gridParam);
            this.splitVertical.Panel1.Text = "Panel1";
            // 
            // splitVertical.Panel2
            // 
            this.splitVertical.Panel2.Controls.Add(this.lbDescriptionAperio);
            this.splitVertical.Panel2.Text = "Panel2";
            this.splitVertical.Size = new System.Drawing.Size(992, 566);
            this.splitVertical.SplitterPosition = 422;
            this.splitVertical.TabIndex = 47;
            this.splitVertical.Text = "splitContainerControl1";
            // 
            // gridParam
            // 
            this.gridParam.Appearance.RecordValue.Options.UseTextOptions = true;
            this.gridParam.Appearance.RecordValue.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridParam.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParam.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.gridParam.Location = new System.Drawing.Point(0, 0);
            this.gridParam.Name = "gridParam";
            this.gridParam.OptionsBehavior.ResizeRowHeaders = false;
            this.gridParam.OptionsBehavior.ResizeRowValues = false;
            this.gridParam.RecordWidth = 137;
            this.gridParam.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riTimer,
            this.riDefState});
            this.gridParam.RowHeaderWidth = 63;
            this.gridParam.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catRelay,
            this.catTimers,
            this.catHeartbeat});
            this.gridParam.Size = new System.Drawing.Size(992, 422);
            this.gridParam.TabIndex = 35;
            this.gridParam.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.gridParam_FocusedRowChanged);
            this.gridParam.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.gridParam_CellValueChanged);
            this.gridParam.Leave += new System.EventHandler(this.gridParam_Leave);
            // 
            // riTimer
            // 
            this.riTimer.AutoHeight = false;
            this.riTimer.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riTimer.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.riTimer.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            65536});
            this.riTimer.Name = "riTimer";
            this.riTimer.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            // 
            // riDefState
            // 
            this.riDefState.AutoHeight = false;
            this.riDefState.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riDefState.Items.AddRange(new object[] {
            "OFF",
            "ON"});
            this.riDefState.Name = "riDefState";
            this.riDefState.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.riDefState.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // catRelay
            // 
            this.catRelay.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowDefState});
            this.catRelay.Height = 20;
            this.catRelay.Name = "catRelay";
            this.catRelay.OptionsRow.AllowFocus = false;
            this.catRelay.Properties.Caption = "Parametri Relay";
            // 
            // rowDefState
            // 
            this.rowDefState.Height = 20;
            this.rowDefState.Name = "rowDefState";
            this.rowDefState.Properties.Caption = "Stato di default";
            this.rowDefState.Properties.RowEdit = this.riDefState;
            // 
            // catTimers
            // 
            this.catTimers.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOnTimer,
            this.rowOffTimer,
            this.rowReturnOnTimer,
            this.rowReturnOffTimer});
            this.catTimers.Height = 20;
            this.catTimers.Name = "catTimers";
            this.catTimers.OptionsRow.AllowFocus = false;
            this.catTimers.Properties.Caption = "Filtri e minuterie";
            // 
            // rowOnTimer
            // 
            this.rowOnTimer.Height = 20;
            this.rowOnTimer.Name = "rowOnTimer";
            this.rowOnTimer.Properties.Caption = "ON Timer";
            this.rowOnTimer.Properties.RowEdit = this.riTimer;
            // 
            // rowOffTimer
            // 
            this.rowOffTimer.Height = 20;
            this.rowOffTimer.Name = "rowOffTimer";
            this.rowOffTimer.Properties.Caption = "OFF Timer";
            this.rowOffTimer.Properties.RowEdit = this.riTimer;
            // 
            // rowReturnOnTimer
            // 
            this.rowReturnOnTimer.Height = 20;
            this.rowReturnOnTimer.Name = "rowReturnOnTimer";
            this.rowReturnOnTimer.Properties.Caption = "Minuteria ON";
            this.rowReturnOnTimer.Properties.RowEdit = this.riTimer;
            // 
            // rowReturnOffTimer
            // 
            this.rowReturnOffTimer.Name = "rowReturnOffTimer";
            this.rowReturnOffTimer.Properties.Caption = "Minuteria OFF";
            this.rowReturnOffTimer.Properties.RowEdit = this.riTimer;
            // 
            // catHeartbeat
            // 
            this.catHeartbeat.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowMaxSendT_nvoDOValueFb});
            this.catHeartbeat.Height = 20;
            this.catHeartbeat.Name = "catHeartbeat";
            this.catHeartbeat.OptionsRow.AllowFocus = false;
            this.catHeartbeat.Properties.Caption = "Aggiornamenti periodici variabili di rete";
            // 
            // rowMaxSendT_nvoDOValueFb
            // 
            this.rowMaxSendT_nvoDOValueFb.Height = 20;
            this.rowMaxSendT_nvoDOValueFb.Name = "rowMaxSendT_nvoDOValueFb";
            this.rowMaxSendT_nvoDOValueFb.Properties.Caption = "nvoDOValueFb";
            this.rowMaxSendT_nvoDOValueFb.Properties.RowEdit = this.riTimer;
            // 
            // lbDescriptionAperio
            // 
            this.lbDescriptionAperio.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.lbDescriptionAperio.DataSource = this.usParamDesc;
            this.lbDescriptionAperio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDescriptionAperio.ItemHeight = 205;
            this.lbDescriptionAperio.Location = new System.Drawing.Point(0, 0);
            this.lbDescriptionAperio.Name = "lbDescriptionAperio";
            this.lbDescriptionAperio.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lbDescriptionAperio.ShowFocusRect = false;
            this.lbDescriptionAperio.Size = new System.Drawing.Size(992, 138);
            this.lbDescriptionAperio.TabIndex = 42;
            itemTemplateBase1.Columns.Add(tableColumnDefinition1);
            templatedItemElement1.Appearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            templatedItemElement1.Appearance.Normal.Options.UseFont = true;
            templatedItemElement1.FieldName = "Title";
            templatedItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement1.Text = "Title";
            templatedItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement2.FieldName = "Description";
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement2.RowIndex = 1;
            templatedItemElement2.StretchHorizontal = true;
            templatedItemElement2.Text = "Description";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopLeft;
            itemTemplateBase1.Elements.Add(templatedItemElement1);
            itemTemplateBase1.Elements.Add(templatedItemElement2);
            itemTemplateBase1.Name = "DescTemplate";
            tableRowDefinition1.Length.Value = 40D;
            tableRowDefinition2.Length.Value = 161D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            this.lbDescriptionAperio.Templates.Add(itemTemplateBase1);
            // 
            // FDO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 566);
            this.Controls.Add(this.splitVertical);
            this.Name = "FDO";
            this.Text = "FDO";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).EndInit();
            this.splitVertical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDefState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
