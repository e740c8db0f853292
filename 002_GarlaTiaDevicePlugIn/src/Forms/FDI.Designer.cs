namespace GarlaTia.DevicePlugIn.Forms
{
    partial class FDI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase1 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition1 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement1 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            this.splitVertical = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridParam = new DevExpress.XtraVerticalGrid.VGridControl();
            this.riTimer = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riDIType = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.riDIFunction = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.catDI = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowDIType = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catTimers = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOnTimer = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOffTimer = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catSwitch = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowFunctionSwitch = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOnSwitch = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOffSwitch = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catUser = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowFunctionUser = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOnUser = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOffUser = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catHeartbeat = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowMaxSendT_Switch = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_User = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionAperio = new DevExpress.XtraEditors.ListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).BeginInit();
            this.splitVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDIType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riButtonEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDIFunction)).BeginInit();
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
            this.splitVertical.SplitterPosition = 392;
            this.splitVertical.TabIndex = 47;
            this.splitVertical.Text = "splitContainerControl1";
            // 
            // gridParam
            // 
            this.gridParam.Appearance.RecordValue.Options.UseTextOptions = true;
            this.gridParam.Appearance.RecordValue.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridParam.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParam.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.BandsView;
            this.gridParam.Location = new System.Drawing.Point(0, 0);
            this.gridParam.Name = "gridParam";
            this.gridParam.OptionsBehavior.ResizeRowHeaders = false;
            this.gridParam.OptionsBehavior.ResizeRowValues = false;
            this.gridParam.RecordWidth = 137;
            this.gridParam.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riTimer,
            this.riDIType,
            this.riButtonEdit,
            this.riDIFunction});
            this.gridParam.RowHeaderWidth = 63;
            this.gridParam.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catDI,
            this.catTimers,
            this.catSwitch,
            this.catUser,
            this.catHeartbeat});
            this.gridParam.Size = new System.Drawing.Size(992, 392);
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
            this.riTimer.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            // 
            // riDIType
            // 
            this.riDIType.AutoHeight = false;
            this.riDIType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riDIType.Items.AddRange(new object[] {
            "Normalmente Aperto",
            "Normalmente Chiuso",
            "Disabilitato"});
            this.riDIType.Name = "riDIType";
            this.riDIType.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riDIType.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riButtonEdit
            // 
            this.riButtonEdit.AutoHeight = false;
            this.riButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.riButtonEdit.Name = "riButtonEdit";
            this.riButtonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riButtonEdit.Click += new System.EventHandler(this.riButtonEdit_Click);
            // 
            // riDIFunction
            // 
            this.riDIFunction.AutoHeight = false;
            this.riDIFunction.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riDIFunction.Items.AddRange(new object[] {
            "Switch",
            "Toggle",
            "Toggle con feedback",
            "Disabilitato"});
            this.riDIFunction.Name = "riDIFunction";
            this.riDIFunction.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riDIFunction.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // catDI
            // 
            this.catDI.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowDIType});
            this.catDI.Height = 20;
            this.catDI.Name = "catDI";
            this.catDI.OptionsRow.AllowFocus = false;
            this.catDI.Properties.Caption = "Parametri Ingresso Digitale";
            // 
            // rowDIType
            // 
            this.rowDIType.Height = 20;
            this.rowDIType.Name = "rowDIType";
            this.rowDIType.Properties.Caption = "Tipo di contatto";
            this.rowDIType.Properties.RowEdit = this.riDIType;
            // 
            // catTimers
            // 
            this.catTimers.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOnTimer,
            this.rowOffTimer});
            this.catTimers.Height = 20;
            this.catTimers.Name = "catTimers";
            this.catTimers.OptionsRow.AllowFocus = false;
            this.catTimers.Properties.Caption = "Filtri";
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
            // catSwitch
            // 
            this.catSwitch.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowFunctionSwitch,
            this.rowOnSwitch,
            this.rowOffSwitch});
            this.catSwitch.Height = 20;
            this.catSwitch.Name = "catSwitch";
            this.catSwitch.OptionsRow.AllowFocus = false;
            this.catSwitch.Properties.Caption = "Uscita SNVT_switch";
            // 
            // rowFunctionSwitch
            // 
            this.rowFunctionSwitch.Height = 20;
            this.rowFunctionSwitch.Name = "rowFunctionSwitch";
            this.rowFunctionSwitch.Properties.Caption = "Funzione";
            this.rowFunctionSwitch.Properties.RowEdit = this.riDIFunction;
            // 
            // rowOnSwitch
            // 
            this.rowOnSwitch.Height = 20;
            this.rowOnSwitch.Name = "rowOnSwitch";
            this.rowOnSwitch.Properties.Caption = "Valore ON";
            this.rowOnSwitch.Properties.RowEdit = this.riButtonEdit;
            // 
            // rowOffSwitch
            // 
            this.rowOffSwitch.Height = 20;
            this.rowOffSwitch.Name = "rowOffSwitch";
            this.rowOffSwitch.Properties.Caption = "Valore OFF";
            this.rowOffSwitch.Properties.RowEdit = this.riButtonEdit;
            // 
            // catUser
            // 
            this.catUser.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowFunctionUser,
            this.rowOnUser,
            this.rowOffUser});
            this.catUser.Height = 20;
            this.catUser.Name = "catUser";
            this.catUser.OptionsRow.AllowFocus = false;
            this.catUser.Properties.Caption = "Uscita User";
            // 
            // rowFunctionUser
            // 
            this.rowFunctionUser.Height = 20;
            this.rowFunctionUser.Name = "rowFunctionUser";
            this.rowFunctionUser.Properties.Caption = "Funzione";
            this.rowFunctionUser.Properties.RowEdit = this.riDIFunction;
            // 
            // rowOnUser
            // 
            this.rowOnUser.Height = 20;
            this.rowOnUser.Name = "rowOnUser";
            this.rowOnUser.Properties.Caption = "Valore ON";
            this.rowOnUser.Properties.RowEdit = this.riButtonEdit;
            // 
            // rowOffUser
            // 
            this.rowOffUser.Height = 20;
            this.rowOffUser.Name = "rowOffUser";
            this.rowOffUser.Properties.Caption = "Valore OFF";
            this.rowOffUser.Properties.RowEdit = this.riButtonEdit;
            // 
            // catHeartbeat
            // 
            this.catHeartbeat.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowMaxSendT_Switch,
            this.rowMaxSendT_User});
            this.catHeartbeat.Height = 20;
            this.catHeartbeat.Name = "catHeartbeat";
            this.catHeartbeat.OptionsRow.AllowFocus = false;
            this.catHeartbeat.Properties.Caption = "Aggiornamento periodico variabili di rete";
            // 
            // rowMaxSendT_Switch
            // 
            this.rowMaxSendT_Switch.Height = 20;
            this.rowMaxSendT_Switch.Name = "rowMaxSendT_Switch";
            this.rowMaxSendT_Switch.Properties.Caption = "nvoDIValue";
            this.rowMaxSendT_Switch.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_User
            // 
            this.rowMaxSendT_User.Height = 20;
            this.rowMaxSendT_User.Name = "rowMaxSendT_User";
            this.rowMaxSendT_User.Properties.Caption = "nvoDIUserValue";
            this.rowMaxSendT_User.Properties.RowEdit = this.riTimer;
            // 
            // lbDescriptionAperio
            // 
            this.lbDescriptionAperio.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.lbDescriptionAperio.DataSource = this.usParamDesc;
            this.lbDescriptionAperio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDescriptionAperio.ItemHeight = 343;
            this.lbDescriptionAperio.Location = new System.Drawing.Point(0, 0);
            this.lbDescriptionAperio.Name = "lbDescriptionAperio";
            this.lbDescriptionAperio.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lbDescriptionAperio.ShowFocusRect = false;
            this.lbDescriptionAperio.Size = new System.Drawing.Size(992, 168);
            this.lbDescriptionAperio.TabIndex = 42;
            itemTemplateBase1.Columns.Add(tableColumnDefinition1);
            templatedItemElement1.Appearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            templatedItemElement1.Appearance.Normal.Options.UseFont = true;
            templatedItemElement1.FieldName = "Title";
            templatedItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.Squeeze;
            templatedItemElement1.Text = "Title";
            templatedItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement2.FieldName = "Description";
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.Squeeze;
            templatedItemElement2.RowIndex = 1;
            templatedItemElement2.StretchHorizontal = true;
            templatedItemElement2.Text = "Description";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopLeft;
            itemTemplateBase1.Elements.Add(templatedItemElement1);
            itemTemplateBase1.Elements.Add(templatedItemElement2);
            itemTemplateBase1.Name = "DescTemplate";
            tableRowDefinition1.Length.Value = 40D;
            tableRowDefinition2.Length.Value = 298D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            this.lbDescriptionAperio.Templates.Add(itemTemplateBase1);
            // 
            // FDI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 566);
            this.Controls.Add(this.splitVertical);
            this.Name = "FDI";
            this.Text = "FDO";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).EndInit();
            this.splitVertical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDIType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riButtonEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDIFunction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SplitContainerControl splitVertical;
        private DevExpress.XtraVerticalGrid.VGridControl gridParam;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riTimer;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catDI;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDIType;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catTimers;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOnTimer;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOffTimer;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catSwitch;
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionAperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riDIType;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_Switch;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catUser;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOnSwitch;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOffSwitch;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOnUser;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOffUser;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_User;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit riButtonEdit;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catHeartbeat;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riDIFunction;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFunctionSwitch;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFunctionUser;
    }
}
