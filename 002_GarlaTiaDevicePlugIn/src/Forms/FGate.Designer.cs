namespace GarlaTia.DevicePlugIn.Forms
{
    partial class FGate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            this.riExtEvent = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.riTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.catGeneral = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowUseFb = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowExtEvent = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catReader = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowReaderFilter_1 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowFormat_1 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowReaderFilter_2 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowFormat_2 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowBadgePinTimeout = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catFC = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowFC_1 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowFC_2 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowFC_3 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catComm = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowCommReader1 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowCommReader2 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowCommSecLock = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowCommTimeout = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catAlarm = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowNoTransitTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowSilentTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPreAlarmOn = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPreAlarmOff = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catHeartbeat = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowMaxSendT_nvoDisabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoFreeAccess = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoOpenCmd = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoGateBusy = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoGateLocked = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoLeftOpenAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoIntrusionAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoSabotageAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoNoTransitAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoSilentAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMaxSendT_nvoCommAlm = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionAperio = new DevExpress.XtraEditors.ListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).BeginInit();
            this.splitVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riExtEvent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).BeginInit();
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
            this.splitVertical.SplitterPosition = 461;
            this.splitVertical.TabIndex = 47;
            this.splitVertical.Text = "splitContainerControl1";
            // 
            // gridParam
            // 
            this.gridParam.Appearance.RecordValue.Options.UseTextOptions = true;
            this.gridParam.Appearance.RecordValue.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParam.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.gridParam.Location = new System.Drawing.Point(0, 0);
            this.gridParam.Name = "gridParam";
            this.gridParam.OptionsBehavior.ResizeRowHeaders = false;
            this.gridParam.OptionsBehavior.ResizeRowValues = false;
            this.gridParam.RecordWidth = 137;
            this.gridParam.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riTimer,
            this.riExtEvent,
            this.riCheckEdit,
            this.riTextEdit});
            this.gridParam.RowHeaderWidth = 63;
            this.gridParam.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catGeneral,
            this.catComm,
            this.catAlarm,
            this.catHeartbeat});
            this.gridParam.Size = new System.Drawing.Size(992, 461);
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
            // riExtEvent
            // 
            this.riExtEvent.AutoHeight = false;
            this.riExtEvent.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riExtEvent.Items.AddRange(new object[] {
            "Non utilizzato",
            "Memorizza Evento",
            "Libero Accesso",
            "Mappatura lettore per richieste TBS",
            "Ignora stato varco"});
            this.riExtEvent.Name = "riExtEvent";
            this.riExtEvent.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riExtEvent.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riCheckEdit
            // 
            this.riCheckEdit.AutoHeight = false;
            this.riCheckEdit.Caption = "";
            this.riCheckEdit.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riCheckEdit.Name = "riCheckEdit";
            this.riCheckEdit.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riTextEdit
            // 
            this.riTextEdit.AutoHeight = false;
            this.riTextEdit.Name = "riTextEdit";
            // 
            // catGeneral
            // 
            this.catGeneral.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowUseFb,
            this.rowExtEvent,
            this.catReader,
            this.catFC});
            this.catGeneral.Height = 20;
            this.catGeneral.Name = "catGeneral";
            this.catGeneral.OptionsRow.AllowFocus = false;
            this.catGeneral.Properties.Caption = "Parametri generali";
            // 
            // rowUseFb
            // 
            this.rowUseFb.Height = 20;
            this.rowUseFb.Name = "rowUseFb";
            this.rowUseFb.Properties.Caption = "Utilizza lo stato del varco";
            this.rowUseFb.Properties.RowEdit = this.riCheckEdit;
            // 
            // rowExtEvent
            // 
            this.rowExtEvent.Height = 20;
            this.rowExtEvent.Name = "rowExtEvent";
            this.rowExtEvent.Properties.Caption = "Evento esterno";
            this.rowExtEvent.Properties.RowEdit = this.riExtEvent;
            // 
            // catReader
            // 
            this.catReader.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowReaderFilter_1,
            this.rowFormat_1,
            this.rowReaderFilter_2,
            this.rowFormat_2,
            this.rowBadgePinTimeout});
            this.catReader.Height = 20;
            this.catReader.Name = "catReader";
            this.catReader.OptionsRow.AllowFocus = false;
            this.catReader.Properties.Caption = "Lettori";
            // 
            // rowReaderFilter_1
            // 
            this.rowReaderFilter_1.Height = 20;
            this.rowReaderFilter_1.Name = "rowReaderFilter_1";
            this.rowReaderFilter_1.Properties.Caption = "Filtro Lettore 1";
            this.rowReaderFilter_1.Properties.RowEdit = this.riTimer;
            // 
            // rowFormat_1
            // 
            this.rowFormat_1.Height = 20;
            this.rowFormat_1.Name = "rowFormat_1";
            this.rowFormat_1.Properties.Caption = "Formato dati lettore 1";
            this.rowFormat_1.Properties.RowEdit = this.riTextEdit;
            // 
            // rowReaderFilter_2
            // 
            this.rowReaderFilter_2.Height = 20;
            this.rowReaderFilter_2.Name = "rowReaderFilter_2";
            this.rowReaderFilter_2.Properties.Caption = "Filtro Lettore 2";
            this.rowReaderFilter_2.Properties.RowEdit = this.riTimer;
            // 
            // rowFormat_2
            // 
            this.rowFormat_2.Height = 20;
            this.rowFormat_2.Name = "rowFormat_2";
            this.rowFormat_2.Properties.Caption = "Formato dati lettore 2";
            this.rowFormat_2.Properties.RowEdit = this.riTextEdit;
            // 
            // rowBadgePinTimeout
            // 
            this.rowBadgePinTimeout.Height = 20;
            this.rowBadgePinTimeout.Name = "rowBadgePinTimeout";
            this.rowBadgePinTimeout.Properties.Caption = "Badge/PIN Timeout";
            this.rowBadgePinTimeout.Properties.RowEdit = this.riTimer;
            // 
            // catFC
            // 
            this.catFC.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowFC_1,
            this.rowFC_2,
            this.rowFC_3});
            this.catFC.Height = 20;
            this.catFC.Name = "catFC";
            this.catFC.OptionsRow.AllowFocus = false;
            this.catFC.Properties.Caption = "Codici Azienda";
            // 
            // rowFC_1
            // 
            this.rowFC_1.Height = 20;
            this.rowFC_1.Name = "rowFC_1";
            this.rowFC_1.Properties.Caption = "Codice Azienda 1";
            this.rowFC_1.Properties.RowEdit = this.riTextEdit;
            // 
            // rowFC_2
            // 
            this.rowFC_2.Height = 20;
            this.rowFC_2.Name = "rowFC_2";
            this.rowFC_2.Properties.Caption = "Codice Azienda 2";
            this.rowFC_2.Properties.RowEdit = this.riTextEdit;
            // 
            // rowFC_3
            // 
            this.rowFC_3.Height = 20;
            this.rowFC_3.Name = "rowFC_3";
            this.rowFC_3.Properties.Caption = "Codice Azienda 3";
            this.rowFC_3.Properties.RowEdit = this.riTextEdit;
            // 
            // catComm
            // 
            this.catComm.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowCommReader1,
            this.rowCommReader2,
            this.rowCommSecLock,
            this.rowCommTimeout});
            this.catComm.Height = 20;
            this.catComm.Name = "catComm";
            this.catComm.OptionsRow.AllowFocus = false;
            this.catComm.Properties.Caption = "Controllo Comunicazione";
            // 
            // rowCommReader1
            // 
            this.rowCommReader1.Height = 20;
            this.rowCommReader1.Name = "rowCommReader1";
            this.rowCommReader1.Properties.Caption = "nviReader_1 / nviKeyboard_1";
            this.rowCommReader1.Properties.RowEdit = this.riCheckEdit;
            // 
            // rowCommReader2
            // 
            this.rowCommReader2.Height = 20;
            this.rowCommReader2.Name = "rowCommReader2";
            this.rowCommReader2.Properties.Caption = "nviReader_2 / nviKeyboard_2";
            this.rowCommReader2.Properties.RowEdit = this.riCheckEdit;
            // 
            // rowCommSecLock
            // 
            this.rowCommSecLock.Height = 20;
            this.rowCommSecLock.Name = "rowCommSecLock";
            this.rowCommSecLock.Properties.Caption = "nviSecurityLock";
            this.rowCommSecLock.Properties.RowEdit = this.riCheckEdit;
            // 
            // rowCommTimeout
            // 
            this.rowCommTimeout.Height = 20;
            this.rowCommTimeout.Name = "rowCommTimeout";
            this.rowCommTimeout.Properties.Caption = "Timeout aggiornamento variabili";
            this.rowCommTimeout.Properties.RowEdit = this.riTimer;
            // 
            // catAlarm
            // 
            this.catAlarm.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowNoTransitTime,
            this.rowSilentTime,
            this.rowPreAlarmOn,
            this.rowPreAlarmOff});
            this.catAlarm.Height = 20;
            this.catAlarm.Name = "catAlarm";
            this.catAlarm.OptionsRow.AllowFocus = false;
            this.catAlarm.Properties.Caption = "Allarmi";
            // 
            // rowNoTransitTime
            // 
            this.rowNoTransitTime.Height = 20;
            this.rowNoTransitTime.Name = "rowNoTransitTime";
            this.rowNoTransitTime.Properties.Caption = "Durata allarme \"Transito non eseguito\"";
            this.rowNoTransitTime.Properties.RowEdit = this.riTimer;
            // 
            // rowSilentTime
            // 
            this.rowSilentTime.Height = 20;
            this.rowSilentTime.Name = "rowSilentTime";
            this.rowSilentTime.Properties.Caption = "Durata allarme \"Silenzioso\"";
            this.rowSilentTime.Properties.RowEdit = this.riTimer;
            // 
            // rowPreAlarmOn
            // 
            this.rowPreAlarmOn.Height = 20;
            this.rowPreAlarmOn.Name = "rowPreAlarmOn";
            this.rowPreAlarmOn.Properties.Caption = "Pre Allarme - Intervallo ON";
            this.rowPreAlarmOn.Properties.RowEdit = this.riTimer;
            // 
            // rowPreAlarmOff
            // 
            this.rowPreAlarmOff.Height = 20;
            this.rowPreAlarmOff.Name = "rowPreAlarmOff";
            this.rowPreAlarmOff.Properties.Caption = "Pre Allarme - Intervallo OFF";
            this.rowPreAlarmOff.Properties.RowEdit = this.riTimer;
            // 
            // catHeartbeat
            // 
            this.catHeartbeat.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowMaxSendT_nvoDisabled,
            this.rowMaxSendT_nvoFreeAccess,
            this.rowMaxSendT_nvoOpenCmd,
            this.rowMaxSendT_nvoGateBusy,
            this.rowMaxSendT_nvoGateLocked,
            this.rowMaxSendT_nvoLeftOpenAlm,
            this.rowMaxSendT_nvoIntrusionAlm,
            this.rowMaxSendT_nvoSabotageAlm,
            this.rowMaxSendT_nvoNoTransitAlm,
            this.rowMaxSendT_nvoSilentAlm,
            this.rowMaxSendT_nvoCommAlm});
            this.catHeartbeat.Height = 20;
            this.catHeartbeat.Name = "catHeartbeat";
            this.catHeartbeat.OptionsRow.AllowFocus = false;
            this.catHeartbeat.Properties.Caption = "Aggiornamenti periodici";
            // 
            // rowMaxSendT_nvoDisabled
            // 
            this.rowMaxSendT_nvoDisabled.Height = 20;
            this.rowMaxSendT_nvoDisabled.Name = "rowMaxSendT_nvoDisabled";
            this.rowMaxSendT_nvoDisabled.Properties.Caption = "nvoDisabled";
            this.rowMaxSendT_nvoDisabled.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoFreeAccess
            // 
            this.rowMaxSendT_nvoFreeAccess.Name = "rowMaxSendT_nvoFreeAccess";
            this.rowMaxSendT_nvoFreeAccess.Properties.Caption = "nvoFreeAccess";
            this.rowMaxSendT_nvoFreeAccess.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoOpenCmd
            // 
            this.rowMaxSendT_nvoOpenCmd.Height = 20;
            this.rowMaxSendT_nvoOpenCmd.Name = "rowMaxSendT_nvoOpenCmd";
            this.rowMaxSendT_nvoOpenCmd.Properties.Caption = "nvoOpenCmd";
            this.rowMaxSendT_nvoOpenCmd.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoGateBusy
            // 
            this.rowMaxSendT_nvoGateBusy.Height = 20;
            this.rowMaxSendT_nvoGateBusy.Name = "rowMaxSendT_nvoGateBusy";
            this.rowMaxSendT_nvoGateBusy.Properties.Caption = "nvoGateBusy";
            this.rowMaxSendT_nvoGateBusy.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoGateLocked
            // 
            this.rowMaxSendT_nvoGateLocked.Height = 20;
            this.rowMaxSendT_nvoGateLocked.Name = "rowMaxSendT_nvoGateLocked";
            this.rowMaxSendT_nvoGateLocked.Properties.Caption = "nvoGateLocked";
            this.rowMaxSendT_nvoGateLocked.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoLeftOpenAlm
            // 
            this.rowMaxSendT_nvoLeftOpenAlm.Height = 20;
            this.rowMaxSendT_nvoLeftOpenAlm.Name = "rowMaxSendT_nvoLeftOpenAlm";
            this.rowMaxSendT_nvoLeftOpenAlm.Properties.Caption = "nvoLeftOpenAlm";
            this.rowMaxSendT_nvoLeftOpenAlm.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoIntrusionAlm
            // 
            this.rowMaxSendT_nvoIntrusionAlm.Height = 20;
            this.rowMaxSendT_nvoIntrusionAlm.Name = "rowMaxSendT_nvoIntrusionAlm";
            this.rowMaxSendT_nvoIntrusionAlm.Properties.Caption = "nvoIntrusionAlm";
            this.rowMaxSendT_nvoIntrusionAlm.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoSabotageAlm
            // 
            this.rowMaxSendT_nvoSabotageAlm.Height = 20;
            this.rowMaxSendT_nvoSabotageAlm.Name = "rowMaxSendT_nvoSabotageAlm";
            this.rowMaxSendT_nvoSabotageAlm.Properties.Caption = "nvoSabotageAlm";
            this.rowMaxSendT_nvoSabotageAlm.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoNoTransitAlm
            // 
            this.rowMaxSendT_nvoNoTransitAlm.Height = 20;
            this.rowMaxSendT_nvoNoTransitAlm.Name = "rowMaxSendT_nvoNoTransitAlm";
            this.rowMaxSendT_nvoNoTransitAlm.Properties.Caption = "nvoNoTransitAlm";
            this.rowMaxSendT_nvoNoTransitAlm.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoSilentAlm
            // 
            this.rowMaxSendT_nvoSilentAlm.Height = 20;
            this.rowMaxSendT_nvoSilentAlm.Name = "rowMaxSendT_nvoSilentAlm";
            this.rowMaxSendT_nvoSilentAlm.Properties.Caption = "nvoSilentAlm";
            this.rowMaxSendT_nvoSilentAlm.Properties.RowEdit = this.riTimer;
            // 
            // rowMaxSendT_nvoCommAlm
            // 
            this.rowMaxSendT_nvoCommAlm.Height = 20;
            this.rowMaxSendT_nvoCommAlm.Name = "rowMaxSendT_nvoCommAlm";
            this.rowMaxSendT_nvoCommAlm.Properties.Caption = "nvoCommAlm";
            this.rowMaxSendT_nvoCommAlm.Properties.RowEdit = this.riTimer;
            // 
            // lbDescriptionAperio
            // 
            this.lbDescriptionAperio.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.lbDescriptionAperio.DataSource = this.usParamDesc;
            this.lbDescriptionAperio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDescriptionAperio.ItemHeight = 348;
            this.lbDescriptionAperio.Location = new System.Drawing.Point(0, 0);
            this.lbDescriptionAperio.Name = "lbDescriptionAperio";
            this.lbDescriptionAperio.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lbDescriptionAperio.ShowFocusRect = false;
            this.lbDescriptionAperio.Size = new System.Drawing.Size(992, 100);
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
            tableRowDefinition2.Length.Value = 302D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            this.lbDescriptionAperio.Templates.Add(itemTemplateBase1);
            // 
            // FGate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 566);
            this.Controls.Add(this.splitVertical);
            this.Name = "FGate";
            this.Text = "FDO";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).EndInit();
            this.splitVertical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riExtEvent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.SplitContainerControl splitVertical;
        private DevExpress.XtraVerticalGrid.VGridControl gridParam;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riTimer;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catGeneral;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUseFb;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catAlarm;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catHeartbeat;
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionAperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riExtEvent;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoDisabled;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowExtEvent;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catComm;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catReader;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowReaderFilter_1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowReaderFilter_2;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowBadgePinTimeout;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFormat_1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFormat_2;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catFC;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFC_1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFC_2;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFC_3;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riTextEdit;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowCommReader1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowCommReader2;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowCommSecLock;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowCommTimeout;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoFreeAccess;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowNoTransitTime;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowSilentTime;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPreAlarmOn;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPreAlarmOff;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoOpenCmd;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoGateBusy;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoGateLocked;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoLeftOpenAlm;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoIntrusionAlm;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoSabotageAlm;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoNoTransitAlm;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoSilentAlm;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMaxSendT_nvoCommAlm;
    }
}
