namespace GarlaTia.DevicePlugIn.Forms
{
    partial class FNodeObj
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ture se le risorse gestite devono essere eliminate; false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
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
            this.riDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.riTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.catInstall = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowInstallDate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowLocation = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catHeartbeat = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowMaxSendT_nvoDateTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionAperio = new DevExpress.XtraEditors.ListBoxControl();
            this.rowMaxSendT_nvoMasterAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).BeginInit();
            this.splitVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDateEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDateEdit.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).BeginInit();
            this.SuspendLayout();
            // 
            // splitVertical
            // 
            this.splitVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitVertical.Horizontal = false;
            this.splitVertical.Location = new System.Drawing.Point(0, 0);
            this.splitVertical.Name = "splitVertical";
            this.splitVertical.Panel1.Controls.Add(this.gridParam);
            this.splitVertical.Panel1.Text = "Panel1";
            this.splitVertical.Panel2.Controls.Add(this.lbDescriptionAperio);
            this.splitVertical.Panel2.Text = "Panel2";
            this.splitVertical.Size = new System.Drawing.Size(992, 566);
            this.splitVertical.SplitterPosition = 422;
            this.splitVertical.TabIndex = 48;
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
            this.riDateEdit,
            this.riTextEdit});
            this.gridParam.RowHeaderWidth = 63;
            this.gridParam.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catInstall,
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
            // riDateEdit
            // 
            this.riDateEdit.AutoHeight = false;
            this.riDateEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riDateEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riDateEdit.Name = "riDateEdit";
            this.riDateEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.riDateEdit.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riTextEdit
            // 
            this.riTextEdit.AutoHeight = false;
            this.riTextEdit.Name = "riTextEdit";
            // 
            // catInstall
            // 
            this.catInstall.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowInstallDate,
            this.rowLocation});
            this.catInstall.Height = 20;
            this.catInstall.Name = "catInstall";
            this.catInstall.OptionsRow.AllowFocus = false;
            this.catInstall.Properties.Caption = "Dati di installazione";
            // 
            // rowInstallDate
            // 
            this.rowInstallDate.Height = 20;
            this.rowInstallDate.Name = "rowInstallDate";
            this.rowInstallDate.Properties.Caption = "Data di installazione";
            this.rowInstallDate.Properties.RowEdit = this.riDateEdit;
            // 
            // rowLocation
            // 
            this.rowLocation.Height = 20;
            this.rowLocation.Name = "rowLocation";
            this.rowLocation.Properties.Caption = "Posizione fisica";
            this.rowLocation.Properties.RowEdit = this.riTextEdit;
            // 
            // catHeartbeat
            // 
            this.catHeartbeat.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowMaxSendT_nvoDateTime,
            this.rowMaxSendT_nvoMasterAlm});
            this.catHeartbeat.Height = 20;
            this.catHeartbeat.Name = "catHeartbeat";
            this.catHeartbeat.OptionsRow.AllowFocus = false;
            this.catHeartbeat.Properties.Caption = "Aggiornamenti periodici variabili di rete";
            // 
            // rowMaxSendT_nvoDateTime
            // 
            this.rowMaxSendT_nvoDateTime.Height = 20;
            this.rowMaxSendT_nvoDateTime.Name = "rowMaxSendT_nvoDateTime";
            this.rowMaxSendT_nvoDateTime.Properties.Caption = "nvoDateTime";
            this.rowMaxSendT_nvoDateTime.Properties.RowEdit = this.riTimer;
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
            this.lbDescriptionAperio.Size = new System.Drawing.Size(992, 139);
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
            // rowMaxSendT_nvoMasterAlm
            // 
            this.rowMaxSendT_nvoMasterAlm.Height = 20;
            this.rowMaxSendT_nvoMasterAlm.Name = "rowMaxSendT_nvoMasterAlm";
            this.rowMaxSendT_nvoMasterAlm.Properties.Caption = "nvoMasterAlm";
            this.rowMaxSendT_nvoMasterAlm.Properties.RowEdit = this.riTimer;
            // 
            // FNodeObj
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 566);
            this.Controls.Add(this.splitVertical);
            this.Name = "FNodeObj";
            this.Text = "FNodeObj";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).EndInit();
            this.splitVertical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDateEdit.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riDateEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SplitContainerControl splitVertical;
        private DevExpress.XtraVerticalGrid.VGridControl gridParam;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riTimer;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit riDateEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riTextEdit;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catInstall;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowInstallDate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowLocation;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catHeartbeat;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoDateTime;
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionAperio;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoMasterAlm;
    }
}
