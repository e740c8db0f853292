/*
 * Edits the TBS client list in Config.TBSDriverConfig through a device list box, a single-record
 * vertical grid for the selected client, and a toggle that enables the driver. The list box
 * matches Clients entry for entry, with each entry shown as "Name - [Address]", so the selected
 * index reads from and writes to Clients directly. Selecting a device copies its fields into the
 * grid rows, and a committed grid edit copies every row back into that client. The m_Init flag is
 * raised while the code fills controls itself, so the change handlers do not write those values
 * back into the configuration. Gate and reader fields are stored as combo indexes and converted to
 * and from display values through Utility.
 */
using System ;
using System.Drawing ;
using System.Windows.Forms ;

using DevExpress.Data ;
using DevExpress.Utils ;
using DevExpress.XtraEditors ;
using DevExpress.XtraGrid ;
using DevExpress.XtraVerticalGrid ;
using DevExpress.XtraVerticalGrid.Rows ;
using DevExpress.XtraVerticalGrid.Events ;

namespace GarlaTia.DevicePlugIn.Forms
{
    /// <summary>
    /// Driver TBS
    /// </summary>
    public class FTbsDriver : FTemplate
    {
        #region Controls

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lEnableDriver;
        private DevExpress.XtraEditors.ToggleSwitch tglTbsDriver;
        /// <summary>
        /// Holds one entry per client in the same order as Config.TBSDriverConfig.Clients, so a
        /// list index is also a Clients index.
        /// </summary>
        private DevExpress.XtraEditors.ListBoxControl lbTbsDevices;
        private DevExpress.XtraEditors.SimpleButton btnTbsAdd;
        private DevExpress.XtraEditors.SimpleButton btnTbsRemove;
        private DevExpress.XtraEditors.PanelControl panelTbs;
        private DevExpress.XtraEditors.SplitContainerControl splitHorizontal;
        /// <summary>
        /// Single-record grid whose unbound editor rows only ever hold the values of the currently
        /// selected client.
        /// </summary>
        private DevExpress.XtraVerticalGrid.VGridControl gridParam;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riText;
        /// <summary>
        /// Shared by every gate row, with eight gates plus an unassigned entry; its
        /// EditValueChanged commits the choice at once.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riGate;
        /// <summary>
        /// Shared by every reader row, with two readers plus an unassigned entry.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riReader;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit riIpAddress;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowName;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowIPAddress;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catRemote;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowParentGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowRemoteBlock;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUserName;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUserPwd;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catContextComing;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catContextLeaving;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catContextUnknow;
        private DevExpress.XtraEditors.ListBoxControl lbDescription;
        private DevExpress.XtraEditors.LabelControl lTbsDevices;
        /// <summary>
        /// Hidden together with the description list whenever there are no clients.
        /// </summary>
        private DevExpress.XtraEditors.SplitContainerControl splitVertical;
        private DevExpress.XtraEditors.LabelControl lDeviceCnt;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowComingGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowComingReader;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowLeavingGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowLeavingReader;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUnknowGate;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUnknowReader;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow catGeneral;
        #endregion

        #region Constractor

        /// <summary>
        /// Costruttore gestione Driver TBS
        /// </summary>
        /// <param name="mf">Form pricipale del plugIn</param>
        public FTbsDriver(MainForm mf)
        {
            InitializeComponent();
            // m_Parent is set after the controls exist and before Translate, which also fills the
            // controls from the configuration.
            m_Parent = mf;
            Translate();
        }
        #endregion

        #region Translate

        /// <summary>
        /// Traduce le chioggi della form
        /// </summary>
        public override void Translate()
        {
            base.Translate();
            PluginCulture.TranslateVGridControl(this, gridParam);
            PluginCulture.TranslateRepositoryItemComboBox(this, riGate);
            PluginCulture.TranslateRepositoryItemComboBox(this, riReader);
            // Runs after the grid and combo items are translated, so the device list and grid fill
            // in their final language.
            InitControls();
            // Dropping the row count to zero and back to one makes usParamDesc ask again for its
            // single row, which rebuilds the description shown in lbDescription.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
            base.Update();
        }
        #endregion

        #region InitControls

        /// <summary>
        /// Inizializzo i controlli
        /// </summary>
        public override void InitControls()
        {
            // Raised so that setting the toggle below does not write DriverEnabled back through
            // tglTbsDriver_EditValueChanged.
            m_Init = true;
            tglTbsDriver.IsOn = Config.TBSDriverConfig.DriverEnabled;
            // Aggiorno lista dei client
            lbTbsDevices.Items.Clear();
            // The list is rebuilt in Clients order to keep list indexes and Clients indexes equal.
            foreach (TBSDriver.TBSClient tbs in Config.TBSDriverConfig.Clients)
            {
                lbTbsDevices.Items.Add(string.Format("{0} - [{1}]", tbs.Name, tbs.Address.ToString()));
            }
            // Selecting the first entry fires the selection handler, which loads that client into
            // the grid; an empty list leaves no selection.
            if (lbTbsDevices.Items.Count > 0) lbTbsDevices.SelectedIndex = 0;
            // Aggiorno count
            UpdateTbsCount();
            m_Init = false;
        }
        #endregion

        #region lbTbsDevices_SelectedIndexChanged

        /// <summary>
        /// Selezione dispositivo
        /// </summary>
        private void lbTbsDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            TBSDriver.TBSClient tbs;
            // The index is -1 when nothing is selected, and the grid then keeps whatever values it
            // last showed.
            int index = lbTbsDevices.SelectedIndex;
            m_Init = true;
            // Carico info dispositivo
            if (index >= 0)
            {
                // Relies on the list box and Clients being aligned index for index.
                tbs = Config.TBSDriverConfig.Clients[index];
                rowName.Properties.Value = tbs.Name;
                rowIPAddress.Properties.Value = tbs.Address;
                // The stored gate index is turned into the combo display value before it goes into
                // the row.
                rowParentGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate, tbs.ParentGate);
                rowRemoteBlock.Properties.Value = tbs.RemoteBlock;
                rowUserName.Properties.Value = tbs.RemoteUserName;
                rowUserPwd.Properties.Value = tbs.RemotePassword;
                rowComingGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate, tbs.ContextComingGate);
                rowComingReader.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riReader, tbs.ContextComingReader);
                rowLeavingGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate, tbs.ContextLeavingGate);
                rowLeavingReader.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riReader, tbs.ContextLeavingReader);
                rowUnknowGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate, tbs.ContextUnknowGate);
                rowUnknowReader.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riReader, tbs.ContextUnknowReader);
            }
            m_Init = false;
        }
        #endregion

        #region btnTbsAdd_Click

        /// <summary>
        /// Aggiungi dispositivo
        /// </summary>
        private void btnTbsAdd_Click(object sender, EventArgs e)
        {
            // A new client takes the default name and address of TBSClient and is appended to
            // Clients and to the list, keeping the two aligned.
            TBSDriver.TBSClient tbs = new TBSDriver.TBSClient();
            Config.TBSDriverConfig.Clients.Add(tbs);
            lbTbsDevices.Items.Add(string.Format("{0} - [{1}]", tbs.Name, tbs.Address.ToString()));
            // Selecting the new last entry fires the selection handler, so the grid shows the new
            // client at once.
            lbTbsDevices.SelectedIndex = lbTbsDevices.Items.Count - 1;
            UpdateTbsCount();
        }
        #endregion

        #region btnTbsDelete_Click

        /// <summary>
        /// Rimuovi dispositivo
        /// </summary>
        private void btnTbsDelete_Click(object sender, EventArgs e)
        {
            if (lbTbsDevices.SelectedIndex >= 0)
            {
                // Clients is trimmed before the list box so that both removals use the same
                // selected index.
                Config.TBSDriverConfig.Clients.RemoveAt(lbTbsDevices.SelectedIndex);
                lbTbsDevices.Items.RemoveAt(lbTbsDevices.SelectedIndex);
                // If a selection survives the removal, it moves to the last remaining entry, which
                // reloads the grid through the selection handler.
                if (lbTbsDevices.SelectedIndex >= 0) lbTbsDevices.SelectedIndex = lbTbsDevices.Items.Count - 1;
            }
            UpdateTbsCount();
        }
        #endregion

        #region UpdateTbsCount

        /// <summary>
        /// Aggiorna le info stato
        /// </summary>
        private void UpdateTbsCount()
        {
            // With no clients, Remove is disabled and the grid and description are hidden, because
            // there is nothing to edit.
            if (Config.TBSDriverConfig.Clients.Count > 0)
            {
                btnTbsRemove.Enabled = true;
                splitVertical.Visible = true;
            }
            else
            {
                btnTbsRemove.Enabled = false;
                splitVertical.Visible = false;
            }
            // With the default string and three clients, the label reads "Dispositivi : 3".
            lDeviceCnt.Text = string.Format("{0} : {1}",
                                                PluginCulture.GetString("FTbsDriver.lDeviceCnt", "Dispositivi"),
                                                Config.TBSDriverConfig.Clients.Count);

        }
        #endregion

        #region tglTbsDriver_EditValueChanged

        /// <summary>
        /// Abilitazione del driver
        /// </summary>
        private void tglTbsDriver_EditValueChanged(object sender, EventArgs e)
        {
            // The configuration is changed only by user input, but the panel always follows the
            // toggle, including while InitControls sets it.
            if (!m_Init) Config.TBSDriverConfig.DriverEnabled = tglTbsDriver.IsOn;
            panelTbs.Enabled = tglTbsDriver.IsOn;
        }
        #endregion

        #region gridParam_CellValueChanged

        /// <summary>
        /// Possibile modifica di un canale
        /// </summary>
        private void gridParam_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Values written by the selection handler or InitControls must not be copied back into
            // the configuration.
            if (m_Init) return;
            int index = lbTbsDevices.SelectedIndex;
            // Without a selection there is no client to update.
            if ((index = lbTbsDevices.SelectedIndex) < 0) return;
            TBSDriver.TBSClient tbs = Config.TBSDriverConfig.Clients[index];
            // Every row is copied back, not only the one that changed, so the client always
            // matches the whole grid.
            tbs.Name = rowName.Properties.Value.ToString();
            tbs.Address = rowIPAddress.Properties.Value.ToString();
            // Combo display values are converted back into indexes, which is the reverse of the
            // mapping in the selection handler.
            tbs.ParentGate = Utility.GetRepositoryItemComboBoxIndex(riGate, rowParentGate.Properties.Value, true);
            tbs.RemoteBlock = Convert.ToBoolean(rowRemoteBlock.Properties.Value);
            tbs.RemoteUserName = rowUserName.Properties.Value.ToString();
            tbs.RemotePassword = rowUserPwd.Properties.Value.ToString();
            tbs.ContextComingGate = Utility.GetRepositoryItemComboBoxIndex(riGate, rowComingGate.Properties.Value, true);
            tbs.ContextComingReader = Utility.GetRepositoryItemComboBoxIndex(riReader, rowComingReader.Properties.Value, true);
            tbs.ContextLeavingGate = Utility.GetRepositoryItemComboBoxIndex(riGate, rowLeavingGate.Properties.Value, true);
            tbs.ContextLeavingReader = Utility.GetRepositoryItemComboBoxIndex(riReader, rowLeavingReader.Properties.Value, true);
            tbs.ContextUnknowGate = Utility.GetRepositoryItemComboBoxIndex(riGate, rowUnknowGate.Properties.Value, true);
            tbs.ContextUnknowReader = Utility.GetRepositoryItemComboBoxIndex(riReader, rowUnknowReader.Properties.Value, true);
            Config.TBSDriverConfig.Clients[index] = tbs;
            // The list text is refreshed so that a new name or address shows at once in the "Name
            // - [Address]" format.
            lbTbsDevices.Items[index] = string.Format("{0} - [{1}]", tbs.Name, tbs.Address.ToString());
        }
        #endregion

        #region gridParam_Leave

        /// <summary>
        /// Uscita dalla grid
        /// </summary>
        private void gridParam_Leave(object sender, EventArgs e)
        {
            // Closing the editor commits a value still being typed, which raises CellValueChanged
            // so the edit reaches the configuration before focus leaves.
            gridParam.CloseEditor();
        }
        #endregion

        #region Repository_EditValueChanged

        /// <summary>
        /// E' stato cambiato un valore di un Repository
        /// </summary>
        private void Repository_EditValueChanged(object sender, EventArgs e)
        {
            // Combo and check editors commit as soon as a value is picked, instead of waiting
            // until the cell loses focus.
            gridParam.CloseEditor();
        }
        #endregion

        #region gridParam_FocusedRowChanged

        /// <summary>
        /// E' cambiata la riga selezionata
        /// </summary>
        private void gridParam_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Resetting the row count makes usParamDesc request its row again, so the description
            // follows the newly focused grid row.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }
        #endregion

        #region usParamDesc_ValueNeeded

        /// <summary>
        /// Gestione esterna delle risorse
        /// </summary>
        protected override void usParamDesc_ValueNeeded(object sender, UnboundSourceValueNeededEventArgs e)
        {
            // Passes gridParam to UpdateParamDescription to supply the Title and Description
            // fields that the lbDescription template binds to.
            UpdateParamDescription(gridParam, e);
        }
        #endregion

        #region Form Dispose
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, and base.Dispose
            // runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTbsDriver));
            DevExpress.XtraEditors.TableLayout.ItemTemplateBase itemTemplateBase1 = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            DevExpress.XtraEditors.TableLayout.TableColumnDefinition tableColumnDefinition1 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition1 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TableRowDefinition tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement1 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            DevExpress.XtraEditors.TableLayout.TemplatedItemElement templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            this.panelTbs = new DevExpress.XtraEditors.PanelControl();
            this.splitHorizontal = new DevExpress.XtraEditors.SplitContainerControl();
            this.lDeviceCnt = new DevExpress.XtraEditors.LabelControl();
            this.btnTbsRemove = new DevExpress.XtraEditors.SimpleButton();
            this.btnTbsAdd = new DevExpress.XtraEditors.SimpleButton();
            this.lTbsDevices = new DevExpress.XtraEditors.LabelControl();
            this.lbTbsDevices = new DevExpress.XtraEditors.ListBoxControl();
            this.splitVertical = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridParam = new DevExpress.XtraVerticalGrid.VGridControl();
            this.riText = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.riGate = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riReader = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.riIpAddress = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.rowName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowIPAddress = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catRemote = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowParentGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowRemoteBlock = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowUserName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowUserPwd = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catContextComing = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowComingGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowComingReader = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catContextLeaving = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowLeavingGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowLeavingReader = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catContextUnknow = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowUnknowGate = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowUnknowReader = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.lbDescription = new DevExpress.XtraEditors.ListBoxControl();
            this.lEnableDriver = new DevExpress.XtraEditors.LabelControl();
            this.tglTbsDriver = new DevExpress.XtraEditors.ToggleSwitch();
            this.catGeneral = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTbs)).BeginInit();
            this.panelTbs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitHorizontal)).BeginInit();
            this.splitHorizontal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lbTbsDevices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).BeginInit();
            this.splitVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riGate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riReader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riIpAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tglTbsDriver.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTbs
            // 
            this.panelTbs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panelTbs.Controls.Add(this.splitHorizontal);
            this.panelTbs.Location = new System.Drawing.Point(0, 56);
            this.panelTbs.Name = "panelTbs";
            this.panelTbs.Size = new System.Drawing.Size(1152, 579);
            this.panelTbs.TabIndex = 40;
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
            this.splitHorizontal.Panel1.Controls.Add(this.lDeviceCnt);
            this.splitHorizontal.Panel1.Controls.Add(this.btnTbsRemove);
            this.splitHorizontal.Panel1.Controls.Add(this.btnTbsAdd);
            this.splitHorizontal.Panel1.Controls.Add(this.lTbsDevices);
            this.splitHorizontal.Panel1.Controls.Add(this.lbTbsDevices);
            this.splitHorizontal.Panel1.Text = "Panel1";
            // 
            // splitHorizontal.Panel2
            // 
            this.splitHorizontal.Panel2.Controls.Add(this.splitVertical);
            this.splitHorizontal.Panel2.Text = "Panel2";
            this.splitHorizontal.Size = new System.Drawing.Size(1148, 575);
            this.splitHorizontal.SplitterPosition = 331;
            this.splitHorizontal.TabIndex = 41;
            this.splitHorizontal.Text = "splitContainerControl1";
            // 
            // lDeviceCnt
            // 
            this.lDeviceCnt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lDeviceCnt.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lDeviceCnt.Appearance.Options.UseFont = true;
            this.lDeviceCnt.Appearance.Options.UseTextOptions = true;
            this.lDeviceCnt.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.lDeviceCnt.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lDeviceCnt.Location = new System.Drawing.Point(211, 520);
            this.lDeviceCnt.Name = "lDeviceCnt";
            this.lDeviceCnt.Size = new System.Drawing.Size(107, 19);
            this.lDeviceCnt.TabIndex = 39;
            this.lDeviceCnt.Text = "Dispositivi :";
            // 
            // btnTbsRemove
            // 
            this.btnTbsRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnTbsRemove.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnTbsRemove.ImageOptions.Image")));
            this.btnTbsRemove.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnTbsRemove.Location = new System.Drawing.Point(100, 524);
            this.btnTbsRemove.Name = "btnTbsRemove";
            this.btnTbsRemove.Size = new System.Drawing.Size(88, 39);
            this.btnTbsRemove.TabIndex = 37;
            this.btnTbsRemove.Click += new System.EventHandler(this.btnTbsDelete_Click);
            // 
            // btnTbsAdd
            // 
            this.btnTbsAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnTbsAdd.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnTbsAdd.ImageOptions.Image")));
            this.btnTbsAdd.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btnTbsAdd.Location = new System.Drawing.Point(6, 524);
            this.btnTbsAdd.Name = "btnTbsAdd";
            this.btnTbsAdd.Size = new System.Drawing.Size(88, 37);
            this.btnTbsAdd.TabIndex = 36;
            this.btnTbsAdd.Click += new System.EventHandler(this.btnTbsAdd_Click);
            // 
            // lTbsDevices
            // 
            this.lTbsDevices.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lTbsDevices.Location = new System.Drawing.Point(8, 5);
            this.lTbsDevices.Name = "lTbsDevices";
            this.lTbsDevices.Size = new System.Drawing.Size(153, 21);
            this.lTbsDevices.TabIndex = 34;
            this.lTbsDevices.Text = "Dispositivi TBS";
            // 
            // lbTbsDevices
            // 
            this.lbTbsDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTbsDevices.Cursor = System.Windows.Forms.Cursors.Default;
            this.lbTbsDevices.ItemHeight = 20;
            this.lbTbsDevices.Location = new System.Drawing.Point(6, 32);
            this.lbTbsDevices.Name = "lbTbsDevices";
            this.lbTbsDevices.Size = new System.Drawing.Size(318, 486);
            this.lbTbsDevices.TabIndex = 35;
            this.lbTbsDevices.SelectedIndexChanged += new System.EventHandler(this.lbTbsDevices_SelectedIndexChanged);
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
            this.splitVertical.Panel2.Controls.Add(this.lbDescription);
            this.splitVertical.Panel2.Text = "Panel2";
            this.splitVertical.Size = new System.Drawing.Size(807, 571);
            this.splitVertical.SplitterPosition = 369;
            this.splitVertical.TabIndex = 45;
            this.splitVertical.Text = "splitContainerControl1";
            // 
            // gridParam
            // 
            this.gridParam.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridParam.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.gridParam.Location = new System.Drawing.Point(0, 0);
            this.gridParam.Name = "gridParam";
            this.gridParam.OptionsBehavior.ResizeRowHeaders = false;
            this.gridParam.OptionsBehavior.ResizeRowValues = false;
            this.gridParam.RecordWidth = 135;
            this.gridParam.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riText,
            this.riGate,
            this.riReader,
            this.riCheckEdit,
            this.riIpAddress});
            this.gridParam.RowHeaderWidth = 65;
            this.gridParam.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.catGeneral,
            this.catRemote,
            this.catContextComing,
            this.catContextLeaving,
            this.catContextUnknow});
            this.gridParam.Size = new System.Drawing.Size(807, 369);
            this.gridParam.TabIndex = 35;
            this.gridParam.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.gridParam_FocusedRowChanged);
            this.gridParam.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.gridParam_CellValueChanged);
            this.gridParam.Leave += new System.EventHandler(this.gridParam_Leave);
            // 
            // riText
            // 
            this.riText.AutoHeight = false;
            this.riText.Name = "riText";
            // 
            // riGate
            // 
            this.riGate.AutoHeight = false;
            this.riGate.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riGate.DropDownRows = 10;
            this.riGate.Items.AddRange(new object[] {
            "Varco 1",
            "Varco 2",
            "Varco 3",
            "Varco 4",
            "Varco 5",
            "Varco 6",
            "Varco 7",
            "Varco 8",
            "Non assegnato"});
            this.riGate.Name = "riGate";
            this.riGate.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riGate.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riReader
            // 
            this.riReader.AutoHeight = false;
            this.riReader.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riReader.Items.AddRange(new object[] {
            "Lettore 1",
            "Lettore 2",
            "Non assegnato"});
            this.riReader.Name = "riReader";
            this.riReader.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.riReader.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riCheckEdit
            // 
            this.riCheckEdit.AutoHeight = false;
            this.riCheckEdit.Caption = "";
            this.riCheckEdit.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.riCheckEdit.Name = "riCheckEdit";
            this.riCheckEdit.EditValueChanged += new System.EventHandler(this.Repository_EditValueChanged);
            // 
            // riIpAddress
            // 
            this.riIpAddress.AutoHeight = false;
            this.riIpAddress.Mask.EditMask = "(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(" +
                "25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)";
            this.riIpAddress.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.riIpAddress.Name = "riIpAddress";
            // 
            // rowName
            // 
            this.rowName.Height = 20;
            this.rowName.Name = "rowName";
            this.rowName.Properties.Caption = "Nome dispositivo";
            this.rowName.Properties.RowEdit = this.riText;
            this.rowName.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // rowIPAddress
            // 
            this.rowIPAddress.Height = 20;
            this.rowIPAddress.Name = "rowIPAddress";
            this.rowIPAddress.Properties.Caption = "Indirizzo IP";
            this.rowIPAddress.Properties.RowEdit = this.riIpAddress;
            this.rowIPAddress.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // catRemote
            // 
            this.catRemote.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowParentGate,
            this.rowRemoteBlock,
            this.rowUserName,
            this.rowUserPwd});
            this.catRemote.Height = 20;
            this.catRemote.Name = "catRemote";
            this.catRemote.OptionsRow.AllowFocus = false;
            this.catRemote.OptionsRow.AllowMove = false;
            this.catRemote.OptionsRow.AllowMoveToCustomizationForm = false;
            this.catRemote.OptionsRow.AllowSize = false;
            this.catRemote.Properties.AllowEdit = false;
            this.catRemote.Properties.Caption = "Gestione remota";
            // 
            // rowParentGate
            // 
            this.rowParentGate.Height = 20;
            this.rowParentGate.Name = "rowParentGate";
            this.rowParentGate.Properties.Caption = "Varco di gestione";
            this.rowParentGate.Properties.RowEdit = this.riGate;
            this.rowParentGate.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // rowRemoteBlock
            // 
            this.rowRemoteBlock.Height = 20;
            this.rowRemoteBlock.Name = "rowRemoteBlock";
            this.rowRemoteBlock.Properties.Caption = "Blocco Remoto";
            this.rowRemoteBlock.Properties.RowEdit = this.riCheckEdit;
            this.rowRemoteBlock.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
            // 
            // rowUserName
            // 
            this.rowUserName.Height = 20;
            this.rowUserName.Name = "rowUserName";
            this.rowUserName.Properties.Caption = "Nome utente";
            this.rowUserName.Properties.RowEdit = this.riText;
            this.rowUserName.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // rowUserPwd
            // 
            this.rowUserPwd.Height = 20;
            this.rowUserPwd.Name = "rowUserPwd";
            this.rowUserPwd.Properties.Caption = "Password";
            this.rowUserPwd.Properties.RowEdit = this.riText;
            this.rowUserPwd.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // catContextComing
            // 
            this.catContextComing.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowComingGate,
            this.rowComingReader});
            this.catContextComing.Height = 20;
            this.catContextComing.Name = "catContextComing";
            this.catContextComing.OptionsRow.AllowFocus = false;
            this.catContextComing.Properties.AllowEdit = false;
            this.catContextComing.Properties.Caption = "Contesto \"COMING\"";
            // 
            // rowComingGate
            // 
            this.rowComingGate.Height = 20;
            this.rowComingGate.Name = "rowComingGate";
            this.rowComingGate.Properties.Caption = "Varco";
            this.rowComingGate.Properties.RowEdit = this.riGate;
            this.rowComingGate.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // rowComingReader
            // 
            this.rowComingReader.Height = 20;
            this.rowComingReader.Name = "rowComingReader";
            this.rowComingReader.Properties.Caption = "Lettore";
            this.rowComingReader.Properties.RowEdit = this.riReader;
            this.rowComingReader.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // catContextLeaving
            // 
            this.catContextLeaving.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowLeavingGate,
            this.rowLeavingReader});
            this.catContextLeaving.Height = 20;
            this.catContextLeaving.Name = "catContextLeaving";
            this.catContextLeaving.OptionsRow.AllowFocus = false;
            this.catContextLeaving.Properties.AllowEdit = false;
            this.catContextLeaving.Properties.Caption = "Contesto \"LEAVING\"";
            // 
            // rowLeavingGate
            // 
            this.rowLeavingGate.Height = 20;
            this.rowLeavingGate.Name = "rowLeavingGate";
            this.rowLeavingGate.Properties.Caption = "Varco";
            this.rowLeavingGate.Properties.RowEdit = this.riGate;
            this.rowLeavingGate.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // rowLeavingReader
            // 
            this.rowLeavingReader.Height = 20;
            this.rowLeavingReader.Name = "rowLeavingReader";
            this.rowLeavingReader.Properties.Caption = "Lettore";
            this.rowLeavingReader.Properties.RowEdit = this.riReader;
            this.rowLeavingReader.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // catContextUnknow
            // 
            this.catContextUnknow.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowUnknowGate,
            this.rowUnknowReader});
            this.catContextUnknow.Height = 20;
            this.catContextUnknow.Name = "catContextUnknow";
            this.catContextUnknow.OptionsRow.AllowFocus = false;
            this.catContextUnknow.Properties.AllowEdit = false;
            this.catContextUnknow.Properties.Caption = "Contesto \"UNKNOW\"";
            // 
            // rowUnknowGate
            // 
            this.rowUnknowGate.Height = 20;
            this.rowUnknowGate.Name = "rowUnknowGate";
            this.rowUnknowGate.Properties.Caption = "Varco";
            this.rowUnknowGate.Properties.RowEdit = this.riGate;
            this.rowUnknowGate.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // rowUnknowReader
            // 
            this.rowUnknowReader.Height = 20;
            this.rowUnknowReader.Name = "rowUnknowReader";
            this.rowUnknowReader.Properties.Caption = "Lettore";
            this.rowUnknowReader.Properties.RowEdit = this.riReader;
            this.rowUnknowReader.Properties.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            // 
            // lbDescription
            // 
            this.lbDescription.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.lbDescription.DataSource = this.usParamDesc;
            this.lbDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDescription.ItemHeight = 205;
            this.lbDescription.Location = new System.Drawing.Point(0, 0);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lbDescription.ShowFocusRect = false;
            this.lbDescription.Size = new System.Drawing.Size(807, 196);
            this.lbDescription.TabIndex = 42;
            itemTemplateBase1.Columns.Add(tableColumnDefinition1);
            tableRowDefinition1.Length.Value = 40D;
            tableRowDefinition2.Length.Value = 161D;
            itemTemplateBase1.Rows.Add(tableRowDefinition1);
            itemTemplateBase1.Rows.Add(tableRowDefinition2);
            templatedItemElement1.Appearance.Normal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            templatedItemElement1.Appearance.Normal.Options.UseFont = true;
            templatedItemElement1.FieldName = "Title";
            templatedItemElement1.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement1.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.Squeeze;
            templatedItemElement1.Text = "Title";
            templatedItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            itemTemplateBase1.Elements.Add(templatedItemElement1);
            templatedItemElement2.FieldName = "Description";
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.Squeeze;
            templatedItemElement2.RowIndex = 1;
            templatedItemElement2.StretchHorizontal = true;
            templatedItemElement2.Text = "Description";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.TopLeft;
            itemTemplateBase1.Elements.Add(templatedItemElement2);
            itemTemplateBase1.Name = "DescTemplate";
            this.lbDescription.Templates.Add(itemTemplateBase1);
            // 
            // lEnableDriver
            // 
            this.lEnableDriver.Location = new System.Drawing.Point(12, 22);
            this.lEnableDriver.Name = "lEnableDriver";
            this.lEnableDriver.Size = new System.Drawing.Size(88, 13);
            this.lEnableDriver.TabIndex = 33;
            this.lEnableDriver.Text = "Abilita il driver TBS";
            // 
            // tglTbsDriver
            // 
            this.tglTbsDriver.EditValue = true;
            this.tglTbsDriver.Location = new System.Drawing.Point(132, 17);
            this.tglTbsDriver.Name = "tglTbsDriver";
            this.tglTbsDriver.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tglTbsDriver.Properties.Appearance.Options.UseFont = true;
            this.tglTbsDriver.Properties.OffText = "Off";
            this.tglTbsDriver.Properties.OnText = "On";
            this.tglTbsDriver.Size = new System.Drawing.Size(95, 24);
            this.tglTbsDriver.TabIndex = 32;
            this.tglTbsDriver.EditValueChanged += new System.EventHandler(this.tglTbsDriver_EditValueChanged);
            // 
            // catGeneral
            // 
            this.catGeneral.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowName,
            this.rowIPAddress});
            this.catGeneral.Height = 20;
            this.catGeneral.Name = "catGeneral";
            this.catGeneral.OptionsRow.AllowFocus = false;
            this.catGeneral.Properties.Caption = "Parametri genrali";
            // 
            // FTbsDriver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1151, 633);
            this.Controls.Add(this.panelTbs);
            this.Controls.Add(this.lEnableDriver);
            this.Controls.Add(this.tglTbsDriver);
            this.Name = "FTbsDriver";
            this.Text = "FTbsDriver";
            ((System.ComponentModel.ISupportInitialize)(this.usParamDesc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTbs)).EndInit();
            this.panelTbs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitHorizontal)).EndInit();
            this.splitHorizontal.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lbTbsDevices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitVertical)).EndInit();
            this.splitVertical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riGate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riReader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riIpAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tglTbsDriver.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
