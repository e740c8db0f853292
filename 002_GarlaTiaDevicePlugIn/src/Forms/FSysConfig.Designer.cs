namespace GarlaTia.DevicePlugIn.Forms
{
    partial class FSysConfig
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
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
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement tileItemElement1 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement tileItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            this.panelTop = new DevExpress.XtraEditors.PanelControl();
            this.lShowPwd = new DevExpress.XtraEditors.LabelControl();
            this.btnDefault = new DevExpress.XtraEditors.SimpleButton();
            this.splitVertical = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridParam = new DevExpress.XtraVerticalGrid.VGridControl();
            this.riPassword = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.riText = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.riCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.riSpinEditPort = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riSpinEditDays = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.riIpAddress = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.catDateTime = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowDST = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catNetwork = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowDHCP = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowIPAddress = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowSubnetMask = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowDefGateway = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catHTTP = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowHTTPEnabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowHTTPPort = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowHTTPPwd = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catFTP = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowFTPPwd = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catAccess = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowGTWPort = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAuthKey = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowEventDays = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catSysLog = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowLogDays = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescriptionAperio = new DevExpress.XtraEditors.ListBoxControl();
            this.rowGTWTimeout = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.riSpinEditTimeout = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).BeginInit();
            this.splitVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riSpinEditPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riSpinEditDays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riIpAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riSpinEditTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelTop.Controls.Add(this.lShowPwd);
            this.panelTop.Controls.Add(this.btnDefault);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(992, 76);
            this.panelTop.TabIndex = 0;
            // 
            // lShowPwd
            // 
            this.lShowPwd.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline);
            this.lShowPwd.Appearance.Options.UseFont = true;
            this.lShowPwd.Location = new System.Drawing.Point(235, 31);
            this.lShowPwd.Name = "lShowPwd";
            this.lShowPwd.Size = new System.Drawing.Size(82, 13);
            this.lShowPwd.TabIndex = 1;
            this.lShowPwd.Text = "Mostra Password";
            this.lShowPwd.Click += new System.EventHandler(this.lShowPwd_Click);
            // 
            // btnDefault
            // 
            this.btnDefault.Location = new System.Drawing.Point(12, 22);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(147, 32);
            this.btnDefault.TabIndex = 0;
            this.btnDefault.Text = "Ripristina valori di default";
            this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
            // 
            // splitVertical
            // 
            this.splitVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitVertical.Horizontal = false;
            this.splitVertical.Location = new System.Drawing.Point(0, 76);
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
            this.splitVertical.Size = new System.Drawing.Size(992, 528);
            this.splitVertical.SplitterPosition = 407;
            this.splitVertical.TabIndex = 46;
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
            this.riPassword,
            this.riText,
            this.riCheckEdit,
            this.riSpinEditPort,
            this.riSpinEditDays,
            this.riIpAddress,
            this.riSpinEditTimeout});
            this.gridParam.RowHeaderWidth = 63;
            this.gridParam.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catDateTime,
            this.catNetwork,
            this.catHTTP,
            this.catFTP,
            this.catAccess,
            this.catSysLog});
            this.gridParam.Size = new System.Drawing.Size(992, 407);
            this.gridParam.TabIndex = 35;
            this.gridParam.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.gridParam_FocusedRowChanged);
            this.gridParam.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.gridParam_CellValueChanged);
            this.gridParam.Leave += new System.EventHandler(this.gridParam_Leave);
            // 
            // riPassword
            // 
            this.riPassword.AutoHeight = false;
            this.riPassword.Name = "riPassword";
            this.riPassword.PasswordChar = '*';
            // 
            // riText
            // 
            this.riText.AutoHeight = false;
            this.riText.Name = "riText";
            // 
            // riCheckEdit
            // 
            this.riCheckEdit.AutoHeight = false;
            this.riCheckEdit.Caption = "";
            this.riCheckEdit.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riCheckEdit.Name = "riCheckEdit";
            this.riCheckEdit.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riSpinEditPort
            // 
            this.riSpinEditPort.AutoHeight = false;
            this.riSpinEditPort.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riSpinEditPort.IsFloatValue = false;
            this.riSpinEditPort.Mask.EditMask = "N00";
            this.riSpinEditPort.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.riSpinEditPort.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.riSpinEditPort.Name = "riSpinEditPort";
            this.riSpinEditPort.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            // 
            // riSpinEditDays
            // 
            this.riSpinEditDays.AutoHeight = false;
            this.riSpinEditDays.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riSpinEditDays.IsFloatValue = false;
            this.riSpinEditDays.Mask.EditMask = "N00";
            this.riSpinEditDays.MaxValue = new decimal(new int[] {
            720,
            0,
            0,
            0});
            this.riSpinEditDays.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.riSpinEditDays.Name = "riSpinEditDays";
            this.riSpinEditDays.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            // 
            // riIpAddress
            // 
            this.riIpAddress.AutoHeight = false;
            this.riIpAddress.Mask.EditMask = "(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\." +
    "(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)";
            this.riIpAddress.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.riIpAddress.Name = "riIpAddress";
            // 
            // catDateTime
            // 
            this.catDateTime.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowDST});
            this.catDateTime.Height = 20;
            this.catDateTime.Name = "catDateTime";
            this.catDateTime.OptionsRow.AllowFocus = false;
            this.catDateTime.Properties.Caption = "Data e Ora";
            // 
            // rowDST
            // 
            this.rowDST.Height = 20;
            this.rowDST.Name = "rowDST";
            this.rowDST.Properties.Caption = "Abilita passaggio automatico all\'ora legele/solare";
            this.rowDST.Properties.RowEdit = this.riCheckEdit;
            // 
            // catNetwork
            // 
            this.catNetwork.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowDHCP,
            this.rowIPAddress,
            this.rowSubnetMask,
            this.rowDefGateway});
            this.catNetwork.Height = 20;
            this.catNetwork.Name = "catNetwork";
            this.catNetwork.OptionsRow.AllowFocus = false;
            this.catNetwork.Properties.Caption = "Indirizzo di rete";
            // 
            // rowDHCP
            // 
            this.rowDHCP.Height = 20;
            this.rowDHCP.Name = "rowDHCP";
            this.rowDHCP.Properties.Caption = "Assegna indirizzo tramite DHCP";
            this.rowDHCP.Properties.RowEdit = this.riCheckEdit;
            // 
            // rowIPAddress
            // 
            this.rowIPAddress.Height = 20;
            this.rowIPAddress.Name = "rowIPAddress";
            this.rowIPAddress.Properties.Caption = "Indirizzo IP";
            this.rowIPAddress.Properties.RowEdit = this.riIpAddress;
            // 
            // rowSubnetMask
            // 
            this.rowSubnetMask.Height = 20;
            this.rowSubnetMask.Name = "rowSubnetMask";
            this.rowSubnetMask.Properties.Caption = "Subnet Mask";
            this.rowSubnetMask.Properties.RowEdit = this.riIpAddress;
            // 
            // rowDefGateway
            // 
            this.rowDefGateway.Height = 20;
            this.rowDefGateway.Name = "rowDefGateway";
            this.rowDefGateway.Properties.Caption = "Default Gateway";
            this.rowDefGateway.Properties.RowEdit = this.riIpAddress;
            // 
            // catHTTP
            // 
            this.catHTTP.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowHTTPEnabled,
            this.rowHTTPPort,
            this.rowHTTPPwd});
            this.catHTTP.Height = 20;
            this.catHTTP.Name = "catHTTP";
            this.catHTTP.OptionsRow.AllowFocus = false;
            this.catHTTP.Properties.Caption = "WEB Server";
            // 
            // rowHTTPEnabled
            // 
            this.rowHTTPEnabled.Name = "rowHTTPEnabled";
            this.rowHTTPEnabled.Properties.Caption = "Abilita protocollo HTTP";
            this.rowHTTPEnabled.Properties.RowEdit = this.riCheckEdit;
            // 
            // rowHTTPPort
            // 
            this.rowHTTPPort.Height = 20;
            this.rowHTTPPort.Name = "rowHTTPPort";
            this.rowHTTPPort.Properties.Caption = "Porta TCP/IP";
            this.rowHTTPPort.Properties.RowEdit = this.riSpinEditPort;
            // 
            // rowHTTPPwd
            // 
            this.rowHTTPPwd.Height = 20;
            this.rowHTTPPwd.Name = "rowHTTPPwd";
            this.rowHTTPPwd.Properties.Caption = "Password";
            this.rowHTTPPwd.Properties.RowEdit = this.riPassword;
            // 
            // catFTP
            // 
            this.catFTP.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowFTPPwd});
            this.catFTP.Height = 20;
            this.catFTP.Name = "catFTP";
            this.catFTP.OptionsRow.AllowFocus = false;
            this.catFTP.Properties.Caption = "FTP Server";
            // 
            // rowFTPPwd
            // 
            this.rowFTPPwd.Height = 20;
            this.rowFTPPwd.Name = "rowFTPPwd";
            this.rowFTPPwd.Properties.Caption = "Password";
            this.rowFTPPwd.Properties.RowEdit = this.riPassword;
            // 
            // catAccess
            // 
            this.catAccess.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowGTWPort,
            this.rowGTWTimeout,
            this.rowAuthKey,
            this.rowEventDays});
            this.catAccess.Height = 20;
            this.catAccess.Name = "catAccess";
            this.catAccess.OptionsRow.AllowFocus = false;
            this.catAccess.Properties.Caption = "Controllo Accessi";
            // 
            // rowGTWPort
            // 
            this.rowGTWPort.Height = 20;
            this.rowGTWPort.Name = "rowGTWPort";
            this.rowGTWPort.Properties.Caption = "Omni Gateway - Porta TCP/IP";
            this.rowGTWPort.Properties.RowEdit = this.riSpinEditPort;
            // 
            // rowAuthKey
            // 
            this.rowAuthKey.Height = 20;
            this.rowAuthKey.Name = "rowAuthKey";
            this.rowAuthKey.Properties.Caption = "Chiave di autenticazione";
            this.rowAuthKey.Properties.RowEdit = this.riText;
            // 
            // rowEventDays
            // 
            this.rowEventDays.Height = 20;
            this.rowEventDays.Name = "rowEventDays";
            this.rowEventDays.Properties.Caption = "Numero di giorni di mantenimento degli  eventi";
            this.rowEventDays.Properties.RowEdit = this.riSpinEditDays;
            // 
            // catSysLog
            // 
            this.catSysLog.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowLogDays});
            this.catSysLog.Height = 20;
            this.catSysLog.Name = "catSysLog";
            this.catSysLog.OptionsRow.AllowFocus = false;
            this.catSysLog.Properties.Caption = "LOG di sistema";
            // 
            // rowLogDays
            // 
            this.rowLogDays.Height = 20;
            this.rowLogDays.Name = "rowLogDays";
            this.rowLogDays.Properties.Caption = "Numero di giorni di mantenimento degli  eventi";
            this.rowLogDays.Properties.RowEdit = this.riSpinEditDays;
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
            this.lbDescriptionAperio.Size = new System.Drawing.Size(992, 116);
            this.lbDescriptionAperio.TabIndex = 42;
            // 
            // DescTemplate
            // 
            itemTemplateBase1.Columns.Add(tableColumnDefinition1);
            tileItemElement1.Appearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            tileItemElement1.Appearance.Normal.Options.UseFont = true;
            tileItemElement1.FieldName = "Title";
            tileItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            tileItemElement1.Text = "Title";
            tileItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            tileItemElement2.FieldName = "Description";
            tileItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            tileItemElement2.RowIndex = 1;
            tileItemElement2.StretchHorizontal = true;
            tileItemElement2.Text = "Description";
            tileItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopLeft;
            itemTemplateBase1.Elements.Add(tileItemElement1);
            itemTemplateBase1.Elements.Add(tileItemElement2);
            itemTemplateBase1.Name = "DescTemplate";
            tableRowDefinition1.Length.Value = 40D;
            tableRowDefinition2.Length.Value = 161D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            this.lbDescriptionAperio.Templates.Add(itemTemplateBase1);
            // 
            // rowGTWTimeout
            // 
            this.rowGTWTimeout.Height = 20;
            this.rowGTWTimeout.Name = "rowGTWTimeout";
            this.rowGTWTimeout.Properties.Caption = "Omni Gateway - Timeout";
            this.rowGTWTimeout.Properties.RowEdit = this.riSpinEditTimeout;
            // 
            // riSpinEditTimeout
            // 
            this.riSpinEditTimeout.AutoHeight = false;
            this.riSpinEditTimeout.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riSpinEditTimeout.IsFloatValue = false;
            this.riSpinEditTimeout.Mask.EditMask = "N00";
            this.riSpinEditTimeout.MaxValue = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.riSpinEditTimeout.MinValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.riSpinEditTimeout.Name = "riSpinEditTimeout";
            // 
            // FSysConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 604);
            this.Controls.Add(this.splitVertical);
            this.Controls.Add(this.panelTop);
            this.Name = "FSysConfig";
            this.Text = "FSysConfig";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).EndInit();
            this.splitVertical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riSpinEditPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riSpinEditDays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riIpAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescriptionAperio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riSpinEditTimeout)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelTop;
        /// <summary>
        /// Shared by the HTTP and FTP password rows. PasswordChar is switched at run time by
        /// lShowPwd_Click.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riPassword;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catDateTime;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDST;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catNetwork;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDHCP;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowIPAddress;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowSubnetMask;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDefGateway;
        /// <summary>
        /// Bound to usParamDesc. It shows a title and description for the focused grid row.
        /// </summary>
        private DevExpress.XtraEditors.ListBoxControl lbDescriptionAperio;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catHTTP;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowHTTPPort;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowHTTPPwd;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catFTP;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowFTPPwd;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catAccess;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGTWPort;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAuthKey;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catSysLog;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowLogDays;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riText;
        /// <summary>
        /// Raises EditValueChanged so check box rows commit as soon as they are clicked.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEdit;
        /// <summary>
        /// Shared by the HTTP and gateway port rows. It limits input to 1..65535.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riSpinEditPort;
        /// <summary>
        /// Shared by the event and log retention rows. It limits input to 1..720 days.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riSpinEditDays;
        /// <summary>
        /// Regex mask allowing four dotted parts of 0..255 each, for example 192.168.1.10. Used by
        /// the IP, subnet mask and gateway rows.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riIpAddress;
        private DevExpress.XtraEditors.SimpleButton btnDefault;
        private DevExpress.XtraEditors.SplitContainerControl splitVertical;
        private DevExpress.XtraVerticalGrid.VGridControl gridParam;
        private DevExpress.XtraEditors.LabelControl lShowPwd;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowHTTPEnabled;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowEventDays;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGTWTimeout;
        /// <summary>
        /// Gateway timeout limited to 10..600.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit riSpinEditTimeout;
    }
}
