namespace GarlaTia.DevicePlugIn.Forms
{
    partial class FUartDriver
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FUartDriver));
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase1 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition2 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement3 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition3 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition4 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase2 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition3 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement4 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement5 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            this.panelAperio = new DevExpress.XtraEditors.PanelControl();
            this.splitHorizontal = new DevExpress.XtraEditors.SplitContainerControl();
            this.lAperioCnt = new DevExpress.XtraEditors.LabelControl();
            this.btnAperioRemove = new DevExpress.XtraEditors.SimpleButton();
            this.btnAperioAdd = new DevExpress.XtraEditors.SimpleButton();
            this.lAperioDevices = new DevExpress.XtraEditors.LabelControl();
            this.lbAperioDevices = new DevExpress.XtraEditors.ListBoxControl();
            this.splitVerticalAperio = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridParamAperio = new DevExpress.XtraVerticalGrid.VGridControl();
            this.riText_Aperio = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.riGate_Aperio = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riReader_Aperio = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riAddress_Aperio = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riFormat_Aperio = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riBoolean_Aperio = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.catAperioGeneral = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowAperioFormat = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catAperio = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowAperioName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAperioAddress = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAperioGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAperioReader = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAperioTamper = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionAperio = new DevExpress.XtraEditors.ListBoxControl();
            this.lEnableAperioDriver = new DevExpress.XtraEditors.LabelControl();
            this.tglAperioDriver = new DevExpress.XtraEditors.ToggleSwitch();
            this.tabControl = new DevExpress.XtraTab.XtraTabControl();
            this.tpAperio = new DevExpress.XtraTab.XtraTabPage();
            this.tpOsdp = new DevExpress.XtraTab.XtraTabPage();
            this.panelOsdp = new DevExpress.XtraEditors.PanelControl();
            this.splitHorizontalOsdp = new DevExpress.XtraEditors.SplitContainerControl();
            this.lOsdpCnt = new DevExpress.XtraEditors.LabelControl();
            this.btnOsdpRemove = new DevExpress.XtraEditors.SimpleButton();
            this.btnOsdpAdd = new DevExpress.XtraEditors.SimpleButton();
            this.lOsdpDevices = new DevExpress.XtraEditors.LabelControl();
            this.lbOsdpDevices = new DevExpress.XtraEditors.ListBoxControl();
            this.cmOsdp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miOsdpDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.miOsdpCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.miOsdpPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.splitVerticalOsdp = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridParamOsdp = new DevExpress.XtraVerticalGrid.VGridControl();
            this.riText_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.riGate_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riReader_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riAddress_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riFormat_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riBaudRate_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riColor_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riTimer_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riAction_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riNumBlink_osdp = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riEvent_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riTimerBuz_Osdp = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riBoolean = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.catOsdpGeneral = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOsdpFormat = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpBaudRate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catOsdp = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOsdpName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpAddress = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpReader = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpAltGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpAltReader = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpDefColor = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpKbTimeout = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpTamper = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catOsdpEvent = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOsdpEvent = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catOsdpLed = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOsdpLedAction = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpLedTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpLedColor = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpLedBlinkTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catOsdpBuzzer = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOsdpBuzAction = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpBuzTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpBuzNumBlink = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowOsdpBuzBlinkTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionOsdp = new DevExpress.XtraEditors.ListBoxControl();
            this.lEnableOsdpDriver = new DevExpress.XtraEditors.LabelControl();
            this.tglOsdpDriver = new DevExpress.XtraEditors.ToggleSwitch();
            this.tpNone = new DevExpress.XtraTab.XtraTabPage();
            this.cbDriverType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lDriverType = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAperio)).BeginInit();
            this.panelAperio.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitHorizontal)).BeginInit();
            this.splitHorizontal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbAperioDevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVerticalAperio)).BeginInit();
            this.splitVerticalAperio.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParamAperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText_Aperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riGate_Aperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riReader_Aperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riAddress_Aperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riFormat_Aperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riBoolean_Aperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tglAperioDriver.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tpAperio.SuspendLayout();
            this.tpOsdp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelOsdp)).BeginInit();
            this.panelOsdp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitHorizontalOsdp)).BeginInit();
            this.splitHorizontalOsdp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbOsdpDevices)).BeginInit();
            this.cmOsdp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitVerticalOsdp)).BeginInit();
            this.splitVerticalOsdp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParamOsdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riGate_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riReader_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riAddress_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riFormat_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riBaudRate_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riColor_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riAction_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riNumBlink_osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riEvent_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimerBuz_Osdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riBoolean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionOsdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tglOsdpDriver.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDriverType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panelAperio
            // 
            this.panelAperio.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelAperio.Controls.Add(this.splitHorizontal);
            this.panelAperio.Location = new System.Drawing.Point(0, 46);
            this.panelAperio.Name = "panelAperio";
            this.panelAperio.Size = new System.Drawing.Size(1146, 500);
            this.panelAperio.TabIndex = 40;
            // 
            // splitHorizontal
            // 
            this.splitHorizontal.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.splitHorizontal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitHorizontal.Location = new System.Drawing.Point(2, 2);
            this.splitHorizontal.Name = "splitHorizontal";
            // 
            // splitHorizontal.Panel1
            // 
            this.splitHorizontal.Panel1.Controls.Add(this.lAperioCnt);
            this.splitHorizontal.Panel1.Controls.Add(this.btnAperioRemove);
            this.splitHorizontal.Panel1.Controls.Add(this.btnAperioAdd);
            this.splitHorizontal.Panel1.Controls.Add(this.lAperioDevices);
            this.splitHorizontal.Panel1.Controls.Add(this.lbAperioDevices);
            this.splitHorizontal.Panel1.Text = "Panel1";
            // 
            // splitHorizontal.Panel2
            // 
            this.splitHorizontal.Panel2.Controls.Add(this.splitVerticalAperio);
            this.splitHorizontal.Panel2.Text = "Panel2";
            this.splitHorizontal.Size = new System.Drawing.Size(1142, 496);
            this.splitHorizontal.SplitterPosition = 331;
            this.splitHorizontal.TabIndex = 41;
            this.splitHorizontal.Text = "splitContainerControl1";
            // 
            // lAperioCnt
            // 
            this.lAperioCnt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lAperioCnt.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lAperioCnt.Appearance.Options.UseFont = true;
            this.lAperioCnt.Appearance.Options.UseTextOptions = true;
            this.lAperioCnt.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.lAperioCnt.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lAperioCnt.Location = new System.Drawing.Point(211, 442);
            this.lAperioCnt.Name = "lAperioCnt";
            this.lAperioCnt.Size = new System.Drawing.Size(107, 19);
            this.lAperioCnt.TabIndex = 39;
            this.lAperioCnt.Text = "? / 16";
            // 
            // btnAperioRemove
            // 
            this.btnAperioRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAperioRemove.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnAperioRemove.ImageOptions.Image")));
            this.btnAperioRemove.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnAperioRemove.Location = new System.Drawing.Point(100, 446);
            this.btnAperioRemove.Name = "btnAperioRemove";
            this.btnAperioRemove.Size = new System.Drawing.Size(88, 39);
            this.btnAperioRemove.TabIndex = 37;
            this.btnAperioRemove.Click += new System.EventHandler(this.btnAperioDelete_Click);
            // 
            // btnAperioAdd
            // 
            this.btnAperioAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAperioAdd.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnAperioAdd.ImageOptions.Image")));
            this.btnAperioAdd.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnAperioAdd.Location = new System.Drawing.Point(6, 446);
            this.btnAperioAdd.Name = "btnAperioAdd";
            this.btnAperioAdd.Size = new System.Drawing.Size(88, 37);
            this.btnAperioAdd.TabIndex = 36;
            this.btnAperioAdd.Click += new System.EventHandler(this.btnAperioAdd_Click);
            // 
            // lAperioDevices
            // 
            this.lAperioDevices.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lAperioDevices.Location = new System.Drawing.Point(8, 5);
            this.lAperioDevices.Name = "lAperioDevices";
            this.lAperioDevices.Size = new System.Drawing.Size(153, 21);
            this.lAperioDevices.TabIndex = 34;
            this.lAperioDevices.Text = "Dispositivi Aperio";
            // 
            // lbAperioDevices
            // 
            this.lbAperioDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbAperioDevices.Cursor = System.Windows.Forms.Cursors.Default;
            this.lbAperioDevices.ItemHeight = 22;
            this.lbAperioDevices.Location = new System.Drawing.Point(6, 27);
            this.lbAperioDevices.Name = "lbAperioDevices";
            this.lbAperioDevices.Size = new System.Drawing.Size(318, 413);
            this.lbAperioDevices.TabIndex = 35;
            this.lbAperioDevices.SelectedIndexChanged += new System.EventHandler(this.lbAperioDevices_SelectedIndexChanged);
            // 
            // splitVerticalAperio
            // 
            this.splitVerticalAperio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitVerticalAperio.Horizontal = false;
            this.splitVerticalAperio.Location = new System.Drawing.Point(0, 0);
            this.splitVerticalAperio.Name = "splitVerticalAperio";
            // 
            // splitVerticalAperio.Panel1
            // 
            this.splitVerticalAperio.Panel1.Controls.Add(this.gridParamAperio);
            this.splitVerticalAperio.Panel1.Text = "Panel1";
            // 
            // splitVerticalAperio.Panel2
            // 
            this.splitVerticalAperio.Panel2.Controls.Add(this.lbDescriptionAperio);
            this.splitVerticalAperio.Panel2.Text = "Panel2";
            this.splitVerticalAperio.Size = new System.Drawing.Size(801, 492);
            this.splitVerticalAperio.SplitterPosition = 369;
            this.splitVerticalAperio.TabIndex = 45;
            this.splitVerticalAperio.Text = "splitContainerControl1";
            // 
            // gridParamAperio
            // 
            this.gridParamAperio.Appearance.RecordValue.Options.UseTextOptions = true;
            this.gridParamAperio.Appearance.RecordValue.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridParamAperio.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridParamAperio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParamAperio.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.gridParamAperio.Location = new System.Drawing.Point(0, 0);
            this.gridParamAperio.Name = "gridParamAperio";
            this.gridParamAperio.OptionsBehavior.ResizeRowHeaders = false;
            this.gridParamAperio.OptionsBehavior.ResizeRowValues = false;
            this.gridParamAperio.RecordWidth = 137;
            this.gridParamAperio.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riText_Aperio,
            this.riGate_Aperio,
            this.riReader_Aperio,
            this.riAddress_Aperio,
            this.riFormat_Aperio,
            this.riBoolean_Aperio});
            this.gridParamAperio.RowHeaderWidth = 63;
            this.gridParamAperio.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catAperioGeneral,
            this.catAperio});
            this.gridParamAperio.Size = new System.Drawing.Size(801, 369);
            this.gridParamAperio.TabIndex = 35;
            this.gridParamAperio.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.gridParamOsdp_FocusedRowChanged);
            this.gridParamAperio.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.gridParamAperio_CellValueChanged);
            this.gridParamAperio.Leave += new System.EventHandler(this.gridParamAperio_Leave);
            // 
            // riText_Aperio
            // 
            this.riText_Aperio.AutoHeight = false;
            this.riText_Aperio.Name = "riText_Aperio";
            // 
            // riGate_Aperio
            // 
            this.riGate_Aperio.AutoHeight = false;
            this.riGate_Aperio.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riGate_Aperio.DropDownRows = 10;
            this.riGate_Aperio.Items.AddRange(new object[] {
            "Varco 1",
            "Varco 2",
            "Varco 3",
            "Varco 4",
            "Varco 5",
            "Varco 6",
            "Varco 7",
            "Varco 8",
            "Non assegnato"});
            this.riGate_Aperio.Name = "riGate_Aperio";
            this.riGate_Aperio.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riGate_Aperio.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riReader_Aperio
            // 
            this.riReader_Aperio.AutoHeight = false;
            this.riReader_Aperio.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riReader_Aperio.Items.AddRange(new object[] {
            "Lettore 1",
            "Lettore 2",
            "Non assegnato"});
            this.riReader_Aperio.Name = "riReader_Aperio";
            this.riReader_Aperio.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riReader_Aperio.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riAddress_Aperio
            // 
            this.riAddress_Aperio.Appearance.Options.UseTextOptions = true;
            this.riAddress_Aperio.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Aperio.AppearanceDisabled.Options.UseTextOptions = true;
            this.riAddress_Aperio.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Aperio.AppearanceFocused.Options.UseTextOptions = true;
            this.riAddress_Aperio.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Aperio.AppearanceReadOnly.Options.UseTextOptions = true;
            this.riAddress_Aperio.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Aperio.AutoHeight = false;
            this.riAddress_Aperio.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riAddress_Aperio.IsFloatValue = false;
            this.riAddress_Aperio.Mask.EditMask = "N00";
            this.riAddress_Aperio.MaxValue = new decimal(new int[] {
            63,
            0,
            0,
            0});
            this.riAddress_Aperio.Name = "riAddress_Aperio";
            this.riAddress_Aperio.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.riAddress_Aperio.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riFormat_Aperio
            // 
            this.riFormat_Aperio.AutoHeight = false;
            this.riFormat_Aperio.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riFormat_Aperio.Items.AddRange(new object[] {
            "Tutti i formati supportati",
            "HID iCLASS - 26 Bits",
            "Mifare CSN - 32 Bits"});
            this.riFormat_Aperio.Name = "riFormat_Aperio";
            this.riFormat_Aperio.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riFormat_Aperio.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riBoolean_Aperio
            // 
            this.riBoolean_Aperio.AutoHeight = false;
            this.riBoolean_Aperio.Caption = "";
            this.riBoolean_Aperio.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.riBoolean_Aperio.Name = "riBoolean_Aperio";
            this.riBoolean_Aperio.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // catAperioGeneral
            // 
            this.catAperioGeneral.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowAperioFormat});
            this.catAperioGeneral.Height = 20;
            this.catAperioGeneral.Name = "catAperioGeneral";
            this.catAperioGeneral.OptionsRow.AllowFocus = false;
            this.catAperioGeneral.Properties.Caption = "Parametri generali";
            // 
            // rowAperioFormat
            // 
            this.rowAperioFormat.Height = 20;
            this.rowAperioFormat.Name = "rowAperioFormat";
            this.rowAperioFormat.Properties.Caption = "Formato dei dati";
            this.rowAperioFormat.Properties.RowEdit = this.riFormat_Aperio;
            // 
            // catAperio
            // 
            this.catAperio.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowAperioName,
            this.rowAperioAddress,
            this.rowAperioGate,
            this.rowAperioReader,
            this.rowAperioTamper});
            this.catAperio.Height = 20;
            this.catAperio.Name = "catAperio";
            this.catAperio.OptionsRow.AllowFocus = false;
            this.catAperio.Properties.Caption = "Parametri dispositivo Aperio";
            // 
            // rowAperioName
            // 
            this.rowAperioName.Height = 20;
            this.rowAperioName.Name = "rowAperioName";
            this.rowAperioName.Properties.Caption = "Nome dispositivo";
            this.rowAperioName.Properties.RowEdit = this.riText_Aperio;
            this.rowAperioName.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // rowAperioAddress
            // 
            this.rowAperioAddress.Height = 20;
            this.rowAperioAddress.Name = "rowAperioAddress";
            this.rowAperioAddress.Properties.Caption = "Indirizzo fisico";
            this.rowAperioAddress.Properties.RowEdit = this.riAddress_Aperio;
            // 
            // rowAperioGate
            // 
            this.rowAperioGate.Height = 20;
            this.rowAperioGate.Name = "rowAperioGate";
            this.rowAperioGate.Properties.Caption = "Varco";
            this.rowAperioGate.Properties.RowEdit = this.riGate_Aperio;
            // 
            // rowAperioReader
            // 
            this.rowAperioReader.Height = 20;
            this.rowAperioReader.Name = "rowAperioReader";
            this.rowAperioReader.Properties.Caption = "Lettore";
            this.rowAperioReader.Properties.RowEdit = this.riReader_Aperio;
            // 
            // rowAperioTamper
            // 
            this.rowAperioTamper.Height = 20;
            this.rowAperioTamper.Name = "rowAperioTamper";
            this.rowAperioTamper.Properties.Caption = "Abilita gestione \"Tamper\"";
            this.rowAperioTamper.Properties.RowEdit = this.riBoolean_Aperio;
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
            this.lbDescriptionAperio.Size = new System.Drawing.Size(801, 117);
            this.lbDescriptionAperio.TabIndex = 42;
            itemTemplateBase1.Columns.Add(tableColumnDefinition2);
            templatedItemElement2.Appearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
            templatedItemElement2.Appearance.Normal.Options.UseFont = true;
            templatedItemElement2.FieldName = "Title";
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement2.Text = "Title";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement3.FieldName = "Description";
            templatedItemElement3.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement3.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement3.RowIndex = 1;
            templatedItemElement3.StretchHorizontal = true;
            templatedItemElement3.Text = "Description";
            templatedItemElement3.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopLeft;
            itemTemplateBase1.Elements.Add(templatedItemElement2);
            itemTemplateBase1.Elements.Add(templatedItemElement3);
            itemTemplateBase1.Name = "DescTemplate";
            tableRowDefinition1.Length.Value = 40D;
            tableRowDefinition2.Length.Value = 161D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            this.lbDescriptionAperio.Templates.Add(itemTemplateBase1);
            // 
            // lEnableAperioDriver
            // 
            this.lEnableAperioDriver.Location = new System.Drawing.Point(14, 20);
            this.lEnableAperioDriver.Name = "lEnableAperioDriver";
            this.lEnableAperioDriver.Size = new System.Drawing.Size(101, 13);
            this.lEnableAperioDriver.TabIndex = 33;
            this.lEnableAperioDriver.Text = "Abilita il driver Aperio";
            // 
            // tglAperioDriver
            // 
            this.tglAperioDriver.EditValue = true;
            this.tglAperioDriver.Location = new System.Drawing.Point(134, 15);
            this.tglAperioDriver.Name = "tglAperioDriver";
            this.tglAperioDriver.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tglAperioDriver.Properties.Appearance.Options.UseFont = true;
            this.tglAperioDriver.Properties.OffText = "Off";
            this.tglAperioDriver.Properties.OnText = "On";
            this.tglAperioDriver.Size = new System.Drawing.Size(95, 24);
            this.tglAperioDriver.TabIndex = 32;
            this.tglAperioDriver.EditValueChanged += new System.EventHandler(this.tglAperioDriver_EditValueChanged);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Location = new System.Drawing.Point(0, 49);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPage = this.tpAperio;
            this.tabControl.Size = new System.Drawing.Size(1151, 578);
            this.tabControl.TabIndex = 41;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tpAperio,
            this.tpOsdp,
            this.tpNone});
            // 
            // tpAperio
            // 
            this.tpAperio.Controls.Add(this.panelAperio);
            this.tpAperio.Controls.Add(this.lEnableAperioDriver);
            this.tpAperio.Controls.Add(this.tglAperioDriver);
            this.tpAperio.Name = "tpAperio";
            this.tpAperio.Size = new System.Drawing.Size(1143, 548);
            this.tpAperio.Text = "Aperio";
            // 
            // tpOsdp
            // 
            this.tpOsdp.Controls.Add(this.panelOsdp);
            this.tpOsdp.Controls.Add(this.lEnableOsdpDriver);
            this.tpOsdp.Controls.Add(this.tglOsdpDriver);
            this.tpOsdp.Name = "tpOsdp";
            this.tpOsdp.Size = new System.Drawing.Size(1143, 548);
            this.tpOsdp.Text = "Osdp";
            // 
            // panelOsdp
            // 
            this.panelOsdp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelOsdp.Controls.Add(this.splitHorizontalOsdp);
            this.panelOsdp.Location = new System.Drawing.Point(0, 46);
            this.panelOsdp.Name = "panelOsdp";
            this.panelOsdp.Size = new System.Drawing.Size(1146, 500);
            this.panelOsdp.TabIndex = 43;
            // 
            // splitHorizontalOsdp
            // 
            this.splitHorizontalOsdp.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.splitHorizontalOsdp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitHorizontalOsdp.Location = new System.Drawing.Point(2, 2);
            this.splitHorizontalOsdp.Name = "splitHorizontalOsdp";
            // 
            // splitHorizontalOsdp.Panel1
            // 
            this.splitHorizontalOsdp.Panel1.Controls.Add(this.lOsdpCnt);
            this.splitHorizontalOsdp.Panel1.Controls.Add(this.btnOsdpRemove);
            this.splitHorizontalOsdp.Panel1.Controls.Add(this.btnOsdpAdd);
            this.splitHorizontalOsdp.Panel1.Controls.Add(this.lOsdpDevices);
            this.splitHorizontalOsdp.Panel1.Controls.Add(this.lbOsdpDevices);
            this.splitHorizontalOsdp.Panel1.Text = "Panel1";
            // 
            // splitHorizontalOsdp.Panel2
            // 
            this.splitHorizontalOsdp.Panel2.Controls.Add(this.splitVerticalOsdp);
            this.splitHorizontalOsdp.Panel2.Text = "Panel2";
            this.splitHorizontalOsdp.Size = new System.Drawing.Size(1142, 496);
            this.splitHorizontalOsdp.SplitterPosition = 331;
            this.splitHorizontalOsdp.TabIndex = 41;
            this.splitHorizontalOsdp.Text = "splitContainerControl1";
            // 
            // lOsdpCnt
            // 
            this.lOsdpCnt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lOsdpCnt.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lOsdpCnt.Appearance.Options.UseFont = true;
            this.lOsdpCnt.Appearance.Options.UseTextOptions = true;
            this.lOsdpCnt.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.lOsdpCnt.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lOsdpCnt.Location = new System.Drawing.Point(211, 442);
            this.lOsdpCnt.Name = "lOsdpCnt";
            this.lOsdpCnt.Size = new System.Drawing.Size(107, 19);
            this.lOsdpCnt.TabIndex = 39;
            this.lOsdpCnt.Text = "? / 16";
            // 
            // btnOsdpRemove
            // 
            this.btnOsdpRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOsdpRemove.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnOsdpRemove.ImageOptions.Image")));
            this.btnOsdpRemove.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnOsdpRemove.Location = new System.Drawing.Point(100, 446);
            this.btnOsdpRemove.Name = "btnOsdpRemove";
            this.btnOsdpRemove.Size = new System.Drawing.Size(88, 39);
            this.btnOsdpRemove.TabIndex = 37;
            this.btnOsdpRemove.Click += new System.EventHandler(this.btnOsdpRemove_Click);
            // 
            // btnOsdpAdd
            // 
            this.btnOsdpAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOsdpAdd.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnOsdpAdd.ImageOptions.Image")));
            this.btnOsdpAdd.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnOsdpAdd.Location = new System.Drawing.Point(6, 446);
            this.btnOsdpAdd.Name = "btnOsdpAdd";
            this.btnOsdpAdd.Size = new System.Drawing.Size(88, 37);
            this.btnOsdpAdd.TabIndex = 36;
            this.btnOsdpAdd.Click += new System.EventHandler(this.btnOsdpAdd_Click);
            // 
            // lOsdpDevices
            // 
            this.lOsdpDevices.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lOsdpDevices.Location = new System.Drawing.Point(8, 5);
            this.lOsdpDevices.Name = "lOsdpDevices";
            this.lOsdpDevices.Size = new System.Drawing.Size(153, 21);
            this.lOsdpDevices.TabIndex = 34;
            this.lOsdpDevices.Text = "Dispositivi Aperio";
            // 
            // lbOsdpDevices
            // 
            this.lbOsdpDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbOsdpDevices.ContextMenuStrip = this.cmOsdp;
            this.lbOsdpDevices.Cursor = System.Windows.Forms.Cursors.Default;
            this.lbOsdpDevices.ItemHeight = 22;
            this.lbOsdpDevices.Location = new System.Drawing.Point(6, 27);
            this.lbOsdpDevices.Name = "lbOsdpDevices";
            this.lbOsdpDevices.Size = new System.Drawing.Size(318, 413);
            this.lbOsdpDevices.TabIndex = 35;
            this.lbOsdpDevices.SelectedIndexChanged += new System.EventHandler(this.lbOsdpDevices_SelectedIndexChanged);
            // 
            // cmOsdp
            // 
            this.cmOsdp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOsdpDefault,
            this.miOsdpCopy,
            this.miOsdpPaste});
            this.cmOsdp.Name = "cmOsdp";
            this.cmOsdp.Size = new System.Drawing.Size(203, 70);
            this.cmOsdp.Opening += new System.ComponentModel.CancelEventHandler(this.cmOsdp_Opening);
            // 
            // miOsdpDefault
            // 
            this.miOsdpDefault.Image = ((System.Drawing.Image)(resources.GetObject("miOsdpDefault.Image")));
            this.miOsdpDefault.Name = "miOsdpDefault";
            this.miOsdpDefault.Size = new System.Drawing.Size(202, 22);
            this.miOsdpDefault.Text = "Imposta valori di default";
            this.miOsdpDefault.Click += new System.EventHandler(this.miOsdpDefault_Click);
            // 
            // miOsdpCopy
            // 
            this.miOsdpCopy.Image = ((System.Drawing.Image)(resources.GetObject("miOsdpCopy.Image")));
            this.miOsdpCopy.Name = "miOsdpCopy";
            this.miOsdpCopy.Size = new System.Drawing.Size(202, 22);
            this.miOsdpCopy.Text = "Copia configurazioni";
            this.miOsdpCopy.Click += new System.EventHandler(this.miOsdpCopy_Click);
            // 
            // miOsdpPaste
            // 
            this.miOsdpPaste.Image = ((System.Drawing.Image)(resources.GetObject("miOsdpPaste.Image")));
            this.miOsdpPaste.Name = "miOsdpPaste";
            this.miOsdpPaste.Size = new System.Drawing.Size(202, 22);
            this.miOsdpPaste.Text = "Incolla configurazioni";
            this.miOsdpPaste.Click += new System.EventHandler(this.miOsdpPaste_Click);
            // 
            // splitVerticalOsdp
            // 
            this.splitVerticalOsdp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitVerticalOsdp.Horizontal = false;
            this.splitVerticalOsdp.Location = new System.Drawing.Point(0, 0);
            this.splitVerticalOsdp.Name = "splitVerticalOsdp";
            // 
            // splitVerticalOsdp.Panel1
            // 
            this.splitVerticalOsdp.Panel1.Controls.Add(this.gridParamOsdp);
            this.splitVerticalOsdp.Panel1.Text = "Panel1";
            // 
            // splitVerticalOsdp.Panel2
            // 
            this.splitVerticalOsdp.Panel2.Controls.Add(this.lbDescriptionOsdp);
            this.splitVerticalOsdp.Panel2.Text = "Panel2";
            this.splitVerticalOsdp.Size = new System.Drawing.Size(801, 492);
            this.splitVerticalOsdp.SplitterPosition = 426;
            this.splitVerticalOsdp.TabIndex = 45;
            this.splitVerticalOsdp.Text = "splitContainerControl1";
            // 
            // gridParamOsdp
            // 
            this.gridParamOsdp.Appearance.RecordValue.Options.UseTextOptions = true;
            this.gridParamOsdp.Appearance.RecordValue.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridParamOsdp.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridParamOsdp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParamOsdp.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.gridParamOsdp.Location = new System.Drawing.Point(0, 0);
            this.gridParamOsdp.Name = "gridParamOsdp";
            this.gridParamOsdp.OptionsBehavior.ResizeRowHeaders = false;
            this.gridParamOsdp.OptionsBehavior.ResizeRowValues = false;
            this.gridParamOsdp.RecordWidth = 137;
            this.gridParamOsdp.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riText_Osdp,
            this.riGate_Osdp,
            this.riReader_Osdp,
            this.riAddress_Osdp,
            this.riFormat_Osdp,
            this.riBaudRate_Osdp,
            this.riColor_Osdp,
            this.riTimer_Osdp,
            this.riAction_Osdp,
            this.riNumBlink_osdp,
            this.riEvent_Osdp,
            this.riTimerBuz_Osdp,
            this.riBoolean});
            this.gridParamOsdp.RowHeaderWidth = 63;
            this.gridParamOsdp.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catOsdpGeneral,
            this.catOsdp});
            this.gridParamOsdp.Size = new System.Drawing.Size(801, 426);
            this.gridParamOsdp.TabIndex = 35;
            this.gridParamOsdp.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.gridParamOsdp_FocusedRowChanged);
            this.gridParamOsdp.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.gridParamOsdp_CellValueChanged);
            this.gridParamOsdp.Leave += new System.EventHandler(this.gridParamOsdp_Leave);
            // 
            // riText_Osdp
            // 
            this.riText_Osdp.AutoHeight = false;
            this.riText_Osdp.Name = "riText_Osdp";
            // 
            // riGate_Osdp
            // 
            this.riGate_Osdp.AutoHeight = false;
            this.riGate_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riGate_Osdp.DropDownRows = 10;
            this.riGate_Osdp.Items.AddRange(new object[] {
            "Varco 1",
            "Varco 2",
            "Varco 3",
            "Varco 4",
            "Varco 5",
            "Varco 6",
            "Varco 7",
            "Varco 8",
            "Non assegnato"});
            this.riGate_Osdp.Name = "riGate_Osdp";
            this.riGate_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riGate_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riReader_Osdp
            // 
            this.riReader_Osdp.AutoHeight = false;
            this.riReader_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riReader_Osdp.Items.AddRange(new object[] {
            "Lettore 1",
            "Lettore 2",
            "Non assegnato"});
            this.riReader_Osdp.Name = "riReader_Osdp";
            this.riReader_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riReader_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riAddress_Osdp
            // 
            this.riAddress_Osdp.Appearance.Options.UseTextOptions = true;
            this.riAddress_Osdp.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Osdp.AppearanceDisabled.Options.UseTextOptions = true;
            this.riAddress_Osdp.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Osdp.AppearanceFocused.Options.UseTextOptions = true;
            this.riAddress_Osdp.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Osdp.AppearanceReadOnly.Options.UseTextOptions = true;
            this.riAddress_Osdp.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riAddress_Osdp.AutoHeight = false;
            this.riAddress_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riAddress_Osdp.IsFloatValue = false;
            this.riAddress_Osdp.Mask.EditMask = "N00";
            this.riAddress_Osdp.MaxValue = new decimal(new int[] {
            63,
            0,
            0,
            0});
            this.riAddress_Osdp.Name = "riAddress_Osdp";
            this.riAddress_Osdp.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.riAddress_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riFormat_Osdp
            // 
            this.riFormat_Osdp.AutoHeight = false;
            this.riFormat_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riFormat_Osdp.Items.AddRange(new object[] {
            "Tutti i formati supportati",
            "HID iCLASS - 26 Bits",
            "Mifare CSN - 32 Bits"});
            this.riFormat_Osdp.Name = "riFormat_Osdp";
            this.riFormat_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riFormat_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riBaudRate_Osdp
            // 
            this.riBaudRate_Osdp.AutoHeight = false;
            this.riBaudRate_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riBaudRate_Osdp.Items.AddRange(new object[] {
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600"});
            this.riBaudRate_Osdp.Name = "riBaudRate_Osdp";
            this.riBaudRate_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riBaudRate_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riColor_Osdp
            // 
            this.riColor_Osdp.AutoHeight = false;
            this.riColor_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riColor_Osdp.Items.AddRange(new object[] {
            "Nero",
            "Rosso",
            "Verde",
            "Arancione",
            "Blu",
            "Magenta",
            "Ciano",
            "Bianco"});
            this.riColor_Osdp.Name = "riColor_Osdp";
            this.riColor_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riColor_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riTimer_Osdp
            // 
            this.riTimer_Osdp.AutoHeight = false;
            this.riTimer_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riTimer_Osdp.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.riTimer_Osdp.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            65536});
            this.riTimer_Osdp.Name = "riTimer_Osdp";
            this.riTimer_Osdp.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.riTimer_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riAction_Osdp
            // 
            this.riAction_Osdp.AutoHeight = false;
            this.riAction_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riAction_Osdp.Items.AddRange(new object[] {
            "Nessuna azione",
            "Spento",
            "Acceso",
            "Impulso",
            "Intermittente"});
            this.riAction_Osdp.Name = "riAction_Osdp";
            this.riAction_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riAction_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riNumBlink_osdp
            // 
            this.riNumBlink_osdp.AutoHeight = false;
            this.riNumBlink_osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riNumBlink_osdp.IsFloatValue = false;
            this.riNumBlink_osdp.Mask.EditMask = "N00";
            this.riNumBlink_osdp.MaxValue = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.riNumBlink_osdp.Name = "riNumBlink_osdp";
            this.riNumBlink_osdp.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.riNumBlink_osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riEvent_Osdp
            // 
            this.riEvent_Osdp.AutoHeight = false;
            this.riEvent_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riEvent_Osdp.Items.AddRange(new object[] {
            "Transito consentito",
            "Transito negato",
            "Varco \"Bloccato\"",
            "Varco \"Libero Accesso\"",
            "Pre-Allarme",
            "Attivazione Allarme",
            "Disattivazione Allarme"});
            this.riEvent_Osdp.Name = "riEvent_Osdp";
            this.riEvent_Osdp.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riEvent_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riTimerBuz_Osdp
            // 
            this.riTimerBuz_Osdp.AutoHeight = false;
            this.riTimerBuz_Osdp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riTimerBuz_Osdp.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.riTimerBuz_Osdp.MaxValue = new decimal(new int[] {
            255,
            0,
            0,
            65536});
            this.riTimerBuz_Osdp.Name = "riTimerBuz_Osdp";
            this.riTimerBuz_Osdp.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.riTimerBuz_Osdp.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riBoolean
            // 
            this.riBoolean.AutoHeight = false;
            this.riBoolean.Caption = "";
            this.riBoolean.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.riBoolean.Name = "riBoolean";
            this.riBoolean.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // catOsdpGeneral
            // 
            this.catOsdpGeneral.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOsdpFormat,
            this.rowOsdpBaudRate});
            this.catOsdpGeneral.Height = 20;
            this.catOsdpGeneral.Name = "catOsdpGeneral";
            this.catOsdpGeneral.OptionsRow.AllowFocus = false;
            this.catOsdpGeneral.Properties.Caption = "Parametri generali";
            // 
            // rowOsdpFormat
            // 
            this.rowOsdpFormat.Height = 20;
            this.rowOsdpFormat.Name = "rowOsdpFormat";
            this.rowOsdpFormat.Properties.Caption = "Formato dei dati";
            this.rowOsdpFormat.Properties.RowEdit = this.riFormat_Osdp;
            // 
            // rowOsdpBaudRate
            // 
            this.rowOsdpBaudRate.Name = "rowOsdpBaudRate";
            this.rowOsdpBaudRate.Properties.Caption = "Baud Rate";
            this.rowOsdpBaudRate.Properties.RowEdit = this.riBaudRate_Osdp;
            // 
            // catOsdp
            // 
            this.catOsdp.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOsdpName,
            this.rowOsdpAddress,
            this.rowOsdpGate,
            this.rowOsdpReader,
            this.rowOsdpAltGate,
            this.rowOsdpAltReader,
            this.rowOsdpDefColor,
            this.rowOsdpKbTimeout,
            this.rowOsdpTamper,
            this.catOsdpEvent});
            this.catOsdp.Height = 20;
            this.catOsdp.Name = "catOsdp";
            this.catOsdp.OptionsRow.AllowFocus = false;
            this.catOsdp.Properties.Caption = "Parametri dispositivo OSDP";
            // 
            // rowOsdpName
            // 
            this.rowOsdpName.Height = 20;
            this.rowOsdpName.Name = "rowOsdpName";
            this.rowOsdpName.Properties.Caption = "Nome dispositivo";
            this.rowOsdpName.Properties.RowEdit = this.riText_Osdp;
            this.rowOsdpName.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // rowOsdpAddress
            // 
            this.rowOsdpAddress.Height = 20;
            this.rowOsdpAddress.Name = "rowOsdpAddress";
            this.rowOsdpAddress.Properties.Caption = "Indirizzo fisico";
            this.rowOsdpAddress.Properties.RowEdit = this.riAddress_Osdp;
            // 
            // rowOsdpGate
            // 
            this.rowOsdpGate.Height = 20;
            this.rowOsdpGate.Name = "rowOsdpGate";
            this.rowOsdpGate.Properties.Caption = "Varco";
            this.rowOsdpGate.Properties.RowEdit = this.riGate_Osdp;
            // 
            // rowOsdpReader
            // 
            this.rowOsdpReader.Height = 20;
            this.rowOsdpReader.Name = "rowOsdpReader";
            this.rowOsdpReader.Properties.Caption = "Lettore";
            this.rowOsdpReader.Properties.RowEdit = this.riReader_Osdp;
            // 
            // rowOsdpAltGate
            // 
            this.rowOsdpAltGate.Height = 20;
            this.rowOsdpAltGate.Name = "rowOsdpAltGate";
            this.rowOsdpAltGate.Properties.Caption = "Varco alternativo";
            this.rowOsdpAltGate.Properties.RowEdit = this.riGate_Osdp;
            // 
            // rowOsdpAltReader
            // 
            this.rowOsdpAltReader.Height = 20;
            this.rowOsdpAltReader.Name = "rowOsdpAltReader";
            this.rowOsdpAltReader.Properties.Caption = "Lettore alternativo";
            this.rowOsdpAltReader.Properties.RowEdit = this.riReader_Osdp;
            // 
            // rowOsdpDefColor
            // 
            this.rowOsdpDefColor.Height = 20;
            this.rowOsdpDefColor.Name = "rowOsdpDefColor";
            this.rowOsdpDefColor.Properties.Caption = "Colore di default";
            this.rowOsdpDefColor.Properties.RowEdit = this.riColor_Osdp;
            // 
            // rowOsdpKbTimeout
            // 
            this.rowOsdpKbTimeout.Height = 20;
            this.rowOsdpKbTimeout.Name = "rowOsdpKbTimeout";
            this.rowOsdpKbTimeout.Properties.Caption = "Timeout tastiera [sec]";
            this.rowOsdpKbTimeout.Properties.RowEdit = this.riTimer_Osdp;
            // 
            // rowOsdpTamper
            // 
            this.rowOsdpTamper.Height = 20;
            this.rowOsdpTamper.Name = "rowOsdpTamper";
            this.rowOsdpTamper.Properties.Caption = "Abilita gestione Tamper";
            this.rowOsdpTamper.Properties.RowEdit = this.riBoolean;
            // 
            // catOsdpEvent
            // 
            this.catOsdpEvent.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOsdpEvent,
            this.catOsdpLed,
            this.catOsdpBuzzer});
            this.catOsdpEvent.Height = 20;
            this.catOsdpEvent.Name = "catOsdpEvent";
            this.catOsdpEvent.OptionsRow.AllowFocus = false;
            this.catOsdpEvent.Properties.Caption = "Parametri Eventi";
            // 
            // rowOsdpEvent
            // 
            this.rowOsdpEvent.Appearance.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.rowOsdpEvent.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
            this.rowOsdpEvent.Appearance.Options.UseBackColor = true;
            this.rowOsdpEvent.Appearance.Options.UseFont = true;
            this.rowOsdpEvent.Height = 30;
            this.rowOsdpEvent.Name = "rowOsdpEvent";
            this.rowOsdpEvent.Properties.Caption = "Evento da configurare";
            this.rowOsdpEvent.Properties.RowEdit = this.riEvent_Osdp;
            // 
            // catOsdpLed
            // 
            this.catOsdpLed.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOsdpLedAction,
            this.rowOsdpLedTime,
            this.rowOsdpLedColor,
            this.rowOsdpLedBlinkTime});
            this.catOsdpLed.Height = 20;
            this.catOsdpLed.Name = "catOsdpLed";
            this.catOsdpLed.OptionsRow.AllowFocus = false;
            this.catOsdpLed.Properties.Caption = "Funzionamento LED";
            // 
            // rowOsdpLedAction
            // 
            this.rowOsdpLedAction.Height = 20;
            this.rowOsdpLedAction.Name = "rowOsdpLedAction";
            this.rowOsdpLedAction.Properties.Caption = "Azione";
            this.rowOsdpLedAction.Properties.RowEdit = this.riAction_Osdp;
            // 
            // rowOsdpLedTime
            // 
            this.rowOsdpLedTime.Height = 20;
            this.rowOsdpLedTime.Name = "rowOsdpLedTime";
            this.rowOsdpLedTime.Properties.Caption = "Durata [sec]";
            this.rowOsdpLedTime.Properties.RowEdit = this.riTimer_Osdp;
            // 
            // rowOsdpLedColor
            // 
            this.rowOsdpLedColor.Height = 20;
            this.rowOsdpLedColor.Name = "rowOsdpLedColor";
            this.rowOsdpLedColor.Properties.Caption = "Colore";
            this.rowOsdpLedColor.Properties.RowEdit = this.riColor_Osdp;
            // 
            // rowOsdpLedBlinkTime
            // 
            this.rowOsdpLedBlinkTime.Height = 20;
            this.rowOsdpLedBlinkTime.Name = "rowOsdpLedBlinkTime";
            this.rowOsdpLedBlinkTime.Properties.Caption = "Intermittenza [sec]";
            this.rowOsdpLedBlinkTime.Properties.RowEdit = this.riTimer_Osdp;
            // 
            // catOsdpBuzzer
            // 
            this.catOsdpBuzzer.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOsdpBuzAction,
            this.rowOsdpBuzTime,
            this.rowOsdpBuzNumBlink,
            this.rowOsdpBuzBlinkTime});
            this.catOsdpBuzzer.Height = 20;
            this.catOsdpBuzzer.Name = "catOsdpBuzzer";
            this.catOsdpBuzzer.OptionsRow.AllowFocus = false;
            this.catOsdpBuzzer.Properties.Caption = "Funzionamento Buzzer";
            // 
            // rowOsdpBuzAction
            // 
            this.rowOsdpBuzAction.Height = 20;
            this.rowOsdpBuzAction.Name = "rowOsdpBuzAction";
            this.rowOsdpBuzAction.Properties.Caption = "Azione";
            this.rowOsdpBuzAction.Properties.RowEdit = this.riAction_Osdp;
            // 
            // rowOsdpBuzTime
            // 
            this.rowOsdpBuzTime.Height = 20;
            this.rowOsdpBuzTime.Name = "rowOsdpBuzTime";
            this.rowOsdpBuzTime.Properties.Caption = "Durata [sec]";
            this.rowOsdpBuzTime.Properties.RowEdit = this.riTimerBuz_Osdp;
            // 
            // rowOsdpBuzNumBlink
            // 
            this.rowOsdpBuzNumBlink.Height = 20;
            this.rowOsdpBuzNumBlink.Name = "rowOsdpBuzNumBlink";
            this.rowOsdpBuzNumBlink.Properties.Caption = "Numero intermittenze";
            this.rowOsdpBuzNumBlink.Properties.RowEdit = this.riNumBlink_osdp;
            // 
            // rowOsdpBuzBlinkTime
            // 
            this.rowOsdpBuzBlinkTime.Height = 20;
            this.rowOsdpBuzBlinkTime.Name = "rowOsdpBuzBlinkTime";
            this.rowOsdpBuzBlinkTime.Properties.Caption = "Intermittenza [sec]";
            this.rowOsdpBuzBlinkTime.Properties.RowEdit = this.riTimerBuz_Osdp;
            // 
            // lbDescriptionOsdp
            // 
            this.lbDescriptionOsdp.DataSource = this.usParamDesc;
            this.lbDescriptionOsdp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDescriptionOsdp.ItemHeight = 205;
            this.lbDescriptionOsdp.Location = new System.Drawing.Point(0, 0);
            this.lbDescriptionOsdp.Name = "lbDescriptionOsdp";
            this.lbDescriptionOsdp.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lbDescriptionOsdp.Size = new System.Drawing.Size(801, 60);
            this.lbDescriptionOsdp.TabIndex = 42;
            itemTemplateBase2.Columns.Add(tableColumnDefinition3);
            templatedItemElement4.Appearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
            templatedItemElement4.Appearance.Normal.Options.UseFont = true;
            templatedItemElement4.FieldName = "Title";
            templatedItemElement4.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement4.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement4.Text = "Title";
            templatedItemElement4.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement5.FieldName = "Description";
            templatedItemElement5.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement5.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement5.RowIndex = 1;
            templatedItemElement5.StretchHorizontal = true;
            templatedItemElement5.Text = "Description";
            templatedItemElement5.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopLeft;
            itemTemplateBase2.Elements.Add(templatedItemElement4);
            itemTemplateBase2.Elements.Add(templatedItemElement5);
            itemTemplateBase2.Name = "DescTemplate";
            tableRowDefinition3.Length.Value = 40D;
            tableRowDefinition4.Length.Value = 161D;
            itemTemplateBase2.Rows.Add(tableRowDefinition3);
            itemTemplateBase2.Rows.Add(tableRowDefinition4);
            this.lbDescriptionOsdp.Templates.Add(itemTemplateBase2);
            // 
            // lEnableOsdpDriver
            // 
            this.lEnableOsdpDriver.Location = new System.Drawing.Point(14, 20);
            this.lEnableOsdpDriver.Name = "lEnableOsdpDriver";
            this.lEnableOsdpDriver.Size = new System.Drawing.Size(97, 13);
            this.lEnableOsdpDriver.TabIndex = 42;
            this.lEnableOsdpDriver.Text = "Abilita il driver OSDP";
            // 
            // tglOsdpDriver
            // 
            this.tglOsdpDriver.EditValue = true;
            this.tglOsdpDriver.Location = new System.Drawing.Point(134, 15);
            this.tglOsdpDriver.Name = "tglOsdpDriver";
            this.tglOsdpDriver.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tglOsdpDriver.Properties.Appearance.Options.UseFont = true;
            this.tglOsdpDriver.Properties.OffText = "Off";
            this.tglOsdpDriver.Properties.OnText = "On";
            this.tglOsdpDriver.Size = new System.Drawing.Size(95, 24);
            this.tglOsdpDriver.TabIndex = 41;
            this.tglOsdpDriver.EditValueChanged += new System.EventHandler(this.tglOsdpDriver_EditValueChanged);
            // 
            // tpNone
            // 
            this.tpNone.Name = "tpNone";
            this.tpNone.Size = new System.Drawing.Size(1143, 548);
            this.tpNone.Text = "None";
            // 
            // cbDriverType
            // 
            this.cbDriverType.AllowHtmlTextInToolTip = DevExpress.Utils.DefaultBoolean.True;
            this.cbDriverType.Location = new System.Drawing.Point(148, 14);
            this.cbDriverType.Name = "cbDriverType";
            this.cbDriverType.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.cbDriverType.Properties.Appearance.Options.UseFont = true;
            this.cbDriverType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDriverType.Properties.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Skinned;
            this.cbDriverType.Properties.Items.AddRange(new object[] {
            "Aperio",
            "OSDP",
            "Driver non utilizzato"});
            this.cbDriverType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDriverType.Size = new System.Drawing.Size(143, 20);
            this.cbDriverType.TabIndex = 43;
            this.cbDriverType.SelectedIndexChanged += new System.EventHandler(this.cbDriverType_SelectedIndexChanged);
            // 
            // lDriverType
            // 
            this.lDriverType.Location = new System.Drawing.Point(13, 17);
            this.lDriverType.Name = "lDriverType";
            this.lDriverType.Size = new System.Drawing.Size(108, 13);
            this.lDriverType.TabIndex = 42;
            this.lDriverType.Text = "Driver seriale utilizzato";
            // 
            // FUartDriver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1151, 623);
            this.Controls.Add(this.cbDriverType);
            this.Controls.Add(this.lDriverType);
            this.Controls.Add(this.tabControl);
            this.Name = "FUartDriver";
            this.Text = "FTbsDriver";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAperio)).EndInit();
            this.panelAperio.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitHorizontal)).EndInit();
            this.splitHorizontal.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbAperioDevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVerticalAperio)).EndInit();
            this.splitVerticalAperio.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParamAperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText_Aperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riGate_Aperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riReader_Aperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riAddress_Aperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riFormat_Aperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riBoolean_Aperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tglAperioDriver.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tpAperio.ResumeLayout(false);
            this.tpAperio.PerformLayout();
            this.tpOsdp.ResumeLayout(false);
            this.tpOsdp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelOsdp)).EndInit();
            this.panelOsdp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitHorizontalOsdp)).EndInit();
            this.splitHorizontalOsdp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbOsdpDevices)).EndInit();
            this.cmOsdp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitVerticalOsdp)).EndInit();
            this.splitVerticalOsdp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParamOsdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riGate_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riReader_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riAddress_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riFormat_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riBaudRate_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riColor_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimer_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riAction_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riNumBlink_osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riEvent_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riTimerBuz_Osdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riBoolean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionOsdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tglOsdpDriver.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbDriverType.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lEnableAperioDriver;
        private DevExpress.XtraEditors.ToggleSwitch tglAperioDriver;
        private DevExpress.XtraEditors.ListBoxControl lbAperioDevices;
        private DevExpress.XtraEditors.SimpleButton btnAperioAdd;
        private DevExpress.XtraEditors.SimpleButton btnAperioRemove;
        private DevExpress.XtraEditors.PanelControl panelAperio;
        private DevExpress.XtraEditors.SplitContainerControl splitHorizontal;
        private DevExpress.XtraVerticalGrid.VGridControl gridParamAperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riText_Aperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riGate_Aperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riReader_Aperio;
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionAperio;
        private DevExpress.XtraEditors.LabelControl lAperioDevices;
        private DevExpress.XtraEditors.SplitContainerControl splitVerticalAperio;
        private DevExpress.XtraEditors.LabelControl lAperioCnt;
        private DevExpress.XtraTab.XtraTabControl tabControl;
        private DevExpress.XtraTab.XtraTabPage tpAperio;
        private DevExpress.XtraTab.XtraTabPage tpOsdp;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catAperioGeneral;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAperioFormat;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catAperio;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAperioName;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAperioAddress;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAperioGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAperioReader;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riAddress_Aperio;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riFormat_Aperio;
        private DevExpress.XtraEditors.ComboBoxEdit cbDriverType;
        private DevExpress.XtraEditors.LabelControl lDriverType;
        private DevExpress.XtraTab.XtraTabPage tpNone;
        private DevExpress.XtraEditors.PanelControl panelOsdp;
        private DevExpress.XtraEditors.SplitContainerControl splitHorizontalOsdp;
        private DevExpress.XtraEditors.LabelControl lOsdpCnt;
        private DevExpress.XtraEditors.SimpleButton btnOsdpRemove;
        private DevExpress.XtraEditors.SimpleButton btnOsdpAdd;
        private DevExpress.XtraEditors.LabelControl lOsdpDevices;
        private DevExpress.XtraEditors.ListBoxControl lbOsdpDevices;
        private DevExpress.XtraEditors.SplitContainerControl splitVerticalOsdp;
        private DevExpress.XtraVerticalGrid.VGridControl gridParamOsdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riText_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riGate_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riReader_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riAddress_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riFormat_Osdp;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catOsdpGeneral;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpFormat;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catOsdp;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpName;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpAddress;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpReader;
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionOsdp;
        private DevExpress.XtraEditors.LabelControl lEnableOsdpDriver;
        private DevExpress.XtraEditors.ToggleSwitch tglOsdpDriver;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpBaudRate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpAltGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpAltReader;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riBaudRate_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riColor_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riTimer_Osdp;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpDefColor;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpKbTimeout;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catOsdpLed;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpLedAction;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpLedTime;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpLedColor;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpLedBlinkTime;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riAction_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riNumBlink_osdp;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catOsdpEvent;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catOsdpBuzzer;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpBuzAction;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpBuzTime;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpBuzNumBlink;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpBuzBlinkTime;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpEvent;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riEvent_Osdp;
        private System.Windows.Forms.ContextMenuStrip cmOsdp;
        private System.Windows.Forms.ToolStripMenuItem miOsdpDefault;
        private System.Windows.Forms.ToolStripMenuItem miOsdpCopy;
        private System.Windows.Forms.ToolStripMenuItem miOsdpPaste;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riTimerBuz_Osdp;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riBoolean;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowOsdpTamper;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riBoolean_Aperio;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAperioTamper;
    }
}
