/*
 * Hosts a device configuration plugin: it resolves the device from the object the host passed in,
 * checks the firmware version against the plugin's, starts a status polling thread, and lets the
 * user switch between child editor forms shown inside one panel. Loading runs through BeginInvoke
 * on the UI thread; the init flag keeps the visibility handler from tearing the form down while
 * that load is still running. Toolbar handlers pass save, download, upload and reboot to the
 * static Config object, which only works after AsyncHandlerLoadPlugin has called
 * Config.Initialize. Export and import pack the Config.ConfigFiles XML files into a
 * password-protected zip whose comment carries a program id, a config version and a CRC sum.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;

using System.IO;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Ribbon.ViewInfo;

using Echelon.LNS.Interop;
using Echelon.LNS.Plugin;

namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class MainForm : PluginFormBase
    {
        private const string APP_NAME   = "GarlaTia";                                      //  stringa che identifica il prodotto
        private const string DOC_FILE   = "GarlaTia.pdf";                                  //  nome del file doc in italiano
		private const string DOC_FILE_EN = "GarlaTia_EN.pdf";								 //  nome del file doc in inglese
		private const string CONFIG_PWD = "<CONFIG_PASSWORD>";                  //  password per la criptazione dei file esportati
        private const string PLUGIN_NAME = "Northwind GarlaTia Plugin";   //  titolo del plugin
		/// <summary>
		/// Must not exceed the number of links in pmDIObj (two), because btnDIObj_ItemClick sets
		/// the caption of ItemLinks[i] for each i below this value.
		/// </summary>
		public const int NUM_DI         = 2;                                    //  numero di DI 
        /// <summary>
        /// Must not exceed the number of links in pmGateObj (eight), since btnGateObj_ItemClick
        /// indexes those links from 0 to this value minus one.
        /// </summary>
        public const int NUM_GATE_OBJ   = 8;                                    //  numero di gates

        private   ArrayList             cpList = new ArrayList();               //  elenco dei corrispondent point associati a questo 
                                                                                //  dispositivo.

        private   object                m_LcaObject;                            //  interfaccia all'oggetto selezionato nel networkmanagement
        public    LcaObjectServer       m_Server;                               //  interfaccia al server che ha lanciato il plugin
        public    LcaSystem             m_LcaSystem;                            //  interfaccia al sistema in cui e' presente lo gateway         
        public    LcaAppDevice          m_device;                               //  interfaccia al dispositivo

        private   FTemplate          m_ActiveForm;                        //  form attiva corrente
        private   FNodeObj           m_FNodeObj;                          //  form per la gestione di Node Object
        private   FDI                m_FDI;                               //  form per la gestione del DI
        private   FDO                m_FDO;                               //  form per la gestione del DO
        private   FGate              m_FGate;                             //  form per la gestione del gate
        private   FTbsDriver         m_FTbsDriver;                        //  form per la gestione del driver per TBS
        private   FUartDriver        m_FUartDriver;                       //  form per la gestione del driver per Uart
        private   FSysConfig         m_FSysConfig;                        //  form per la gestione delle configurazioni di sistema

        private   DevicePlugIn.Properties.Settings  m_setting;                  //  settaggi generali PlugIn

        private   bool                  m_StandAlone;                           //  test in corso con standalone
        /// <summary>
        /// Read once during loading and reused by btnOptions_Click to rebuild the version caption
        /// after a language change, without querying the device again.
        /// </summary>
        private HostHandler.HostVersion hostVersion;
        /// <summary>
        /// Stays null until loading succeeds, so MainForm_VisibleChanged checks it before aborting.
        /// </summary>
        private Thread pollThread = null;
        /// <summary>
        /// True while AsyncHandlerLoadPlugin runs, so hiding the form during loading does not abort
        /// the poll thread or kill the process; every exit path of the loader sets it back to
        /// false.
        /// </summary>
        private bool init = true;
        /// <summary>
        /// Read by the poll thread on each pass and written from the UI through EnableHostPoll,
        /// with no lock.
        /// </summary>
        private bool hostPollEnabled = true;

        /// <summary>
        /// Builds only the designer layout; m_setting stays null and no translation or plugin
        /// loading is done.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The plugin is not loaded here; a caller must call LoadPlugin later with the host
        /// objects.
        /// </summary>
        public MainForm(string caption)
        {
            m_StandAlone = false;
            InitClass(caption);
        }
        /// <summary>
        /// Builds the form and queues the load right away, with the mode flag set to true, which
        /// stops MainForm_VisibleChanged from killing the process on hide.
        /// </summary>
        public MainForm(string caption, object lca_object, LcaSystem lca_system, LcaObjectServer lca_server)
        {
            m_StandAlone = true;
            InitClass(caption);
            LoadPlugin(lca_object, lca_system, lca_server);
        }

        private void InitClass(string caption)
        {
            // Settings are read after InitializeComponent, so the skin set at 825 replaces the
            // designer's default skin.
            InitializeComponent();
            m_setting = new DevicePlugIn.Properties.Settings();
            defaultLookAndFeel.LookAndFeel.SkinName = m_setting.Skin;
            // The ribbon stays disabled until AsyncHandlerLoadPlugin finishes, so no toolbar
            // handler can reach Config before Config.Initialize has run.
            MainMenu.Enabled = false;
            PluginCulture.SetLanguage(m_setting.Language);
            PluginCulture.Translate(this);
            PluginCulture.TranslateMenu(this, MainMenu);
            Text = caption;
            Update();
        }

        ~MainForm()
        {

        }

        public void LoadPlugin(object lca_object, LcaSystem lca_system, LcaObjectServer lca_server)
        {
            // BeginInvoke posts the call to the form's message queue, so the load runs later on
            // the UI thread rather than inside the caller; the form needs a window handle for this
            // to work.
            AsyncDelegateLoadPlugin del = new AsyncDelegateLoadPlugin(AsyncHandlerLoadPlugin);
            object[] args = new object[] {lca_object, lca_system, lca_server};
            BeginInvoke(del, args);
        }

        private delegate void AsyncDelegateLoadPlugin(object lca_object, LcaSystem lca_system, LcaObjectServer lca_server);

        private void AsyncHandlerLoadPlugin(object lca_object, LcaSystem lca_system, LcaObjectServer lca_server)
        {
            try
            {
                // Setting init first keeps a hide during loading from reaching the teardown in
                // MainForm_VisibleChanged.
                init = true;
                PluginCulture.SetLanguage(m_setting.Language);
                PluginCulture.Translate(this);
                PluginCulture.TranslateMenu(this, MainMenu);
                m_LcaSystem = lca_system;
                m_LcaObject = lca_object;
                m_Server = lca_server;

                // The host can pass either the device itself or one of its LonMark objects; for
                // the latter the chain object, objects collection, interface and device is walked
                // up through Parent to reach the device.
                if (m_LcaObject is LcaAppDevice)
                    m_device = (LcaAppDevice)m_LcaObject;
                else if (m_LcaObject is LcaLonMarkObject)
                {
                    LcaLonMarkObjects objs = (LcaLonMarkObjects)((LcaLonMarkObject)m_LcaObject).Parent;
                    LcaInterface iface = (LcaInterface)objs.Parent;
                    m_device = (LcaAppDevice)iface.Parent;
                }

                // m_device is passed by reference, so HostHandler may replace it; the captions
                // below read m_device only after this call.
                HostHandler.Initialize(ref m_device);
                hostVersion = HostHandler.GetHostVersion();
                tsDeviceName.Caption = PluginCulture.GetString("MainForm.tsDeviceName", " Dispositivo: ") + m_device.Name + "  ";
                tsDeviceVersion.Caption = PluginCulture.GetString("MainForm.tsDeviceVersion", " Versione: ") + string.Format("{0}.{1}.{2}", hostVersion.Major, hostVersion.Minor, hostVersion.Revision) + "  ";

                // A version of 0.0.0 skips the compatibility check altogether.
                if (hostVersion.Major != 0 || hostVersion.Minor != 0 || hostVersion.Revision != 0)
                {
                    DialogResult res = DialogResult.Yes;
                    if (m_setting.CheckVersion)
                    {
                        // Versions are compared as Major*1000+Minor, so revision is ignored; for
                        // example device 2.5 gives 2005 and plugin 2.10 gives 2010, so the first
                        // warning (device older than plugin) is shown.
                        if (hostVersion.Major * 1000 + hostVersion.Minor < (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major * 1000 + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor))
                            res = XtraMessageBox.Show(PluginCulture.GetString("Msg.VersionWarning1", "La versione dell'applicazione presente nel dispositivo non implementa alcune funzionalità gestite da questa versione di PlugIn.\nSi desidera continuare ?"), PluginCulture.GetString("Msg.Warning", "Avverimento"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        else if (hostVersion.Major * 1000 + hostVersion.Minor > (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major * 1000 + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor))
                            res = XtraMessageBox.Show(PluginCulture.GetString("Msg.VersionWarning2", "La versione dell'applicazione presente nel dispositivo implementa delle funzionalità non gestite da questa versione di PlugIn.\nSi desidera continuare ?"), PluginCulture.GetString("Msg.Warning", "Avverimento"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        // res starts as Yes, so equal versions continue with no prompt; answering
                        // No clears init before hiding, which lets MainForm_VisibleChanged run its
                        // teardown.
                        if (res != DialogResult.Yes)
                        {
                            init = false;
                            Visible = false;
                            return;
                        }
                    }
                }
                // Called directly on the UI thread here, so the state flag shows before the poll
                // thread starts.
                UpdateDeviceState();
                // Config keeps references to the server, system, device and this form; the toolbar
                // handlers and the child forms depend on it from here on.
                Config.Initialize(ref m_Server, ref m_LcaSystem, ref m_device, this);

                // When the host opened a specific LonMark object, the matching editor opens at
                // once: Index 0 is the node object, 1 to 8 map to gate Index-1 (Index 3 opens gate
                // 2), 9 and 10 map to DI 0 and 1, and 11 opens the relay form.
                if (m_LcaObject is LcaLonMarkObject)
                {
                    LcaLonMarkObject lca_lm_obj = (LcaLonMarkObject)m_LcaObject;
                    if (lca_lm_obj.Index == 0)
                        ShowNodeObjectForm();
                    else if (lca_lm_obj.Index >= 1 && lca_lm_obj.Index <= 8)
                        ShowGateObjectForm(lca_lm_obj.Index - 1);
                    else if(lca_lm_obj.Index >= 9 && lca_lm_obj.Index <= 10)
                        ShowDIObjectForm(lca_lm_obj.Index - 9);
                    else if(lca_lm_obj.Index == 11)
                        ShowRelayObjectForm();
                }
                // The menu is enabled only after Config is ready; the status bar text and progress
                // bar are cleared for the idle state.
                MainMenu.Enabled = true;
                tsAction.Caption = "";
                tsProgress.Visibility = BarItemVisibility.Never;
                Update();

                // The thread is started last, so it can call UpdateDeviceState only once the load
                // has succeeded.
                pollThread = new Thread(new ThreadStart(HostPollThread));
                pollThread.Start();
                init = false;
            }
            catch(Exception ex)
            {
                init = false;
                XtraMessageBox.Show(PluginCulture.GetString("Msg.PluginInitError", "Si é verificato un errore durante l'inizializzazione del plugin.\n") + ex.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The poll thread is not stopped: with the flag false it only sleeps, checking again every
        /// second.
        /// </summary>
        public void EnableHostPoll(bool enable)
        {
            hostPollEnabled = enable;
        }

        /// <summary>
        /// Refreshes the state every five seconds while polling is enabled; any exception,
        /// including the one Thread.Abort raises, leaves the loop and ends the thread quietly.
        /// </summary>
        private void HostPollThread()
        {
            try
            {
                while (true)
                {
                    if (hostPollEnabled)
                    {
                        UpdateDeviceState();
                        Thread.Sleep(5000);
                    }
                    else
                        Thread.Sleep(1000);
                }
            }
            catch
            {
            }
        }

        public void UpdateDeviceState()
        {
            // The poll thread calls this off the UI thread, so the call is sent back through
            // Invoke, which blocks the poll thread until the UI thread has finished the update.
            if (!InvokeRequired)
            {
                HostHandler.HostStatus status = HostHandler.GetHostStatus();
                // Running_OK shows a green flag, Offline, Init_Error and Config_Error show a red
                // flag with their own text, and any other status shows a yellow flag.
                if (status == HostHandler.HostStatus.Running_OK)
                {
                    tsDeviceState.Glyph = Properties.Resources.flag_green;
                    tsDeviceState.Caption = " OK - ONLINE ";
                }
                else if (status == HostHandler.HostStatus.Offline)
                {
                    tsDeviceState.Glyph = Properties.Resources.flag_red;
                    tsDeviceState.Caption = " OFFLINE ";
                }
                else if (status == HostHandler.HostStatus.Init_Error)
                {
                    tsDeviceState.Glyph = Properties.Resources.flag_red;
                    tsDeviceState.Caption = " INIT ERROR ";
                }
               else if (status == HostHandler.HostStatus.Config_Error)
                {
                    tsDeviceState.Glyph = Properties.Resources.flag_red;
                    tsDeviceState.Caption = " CONFIG ERROR ";
                }
                else
                {
                    tsDeviceState.Glyph = Properties.Resources.flag_yellow;
                    tsDeviceState.Caption = " ??? ";
                }
            }
            else
            {
                UpdateDeviceStateHandler del = new UpdateDeviceStateHandler(UpdateDeviceState);
                Invoke(del);
            }
        }

        /// <summary>
        /// Touches ribbon items directly with no Invoke check, so callers must be on the UI thread;
        /// Update repaints at once so the text shows during blocking work.
        /// </summary>
        public void UpdateProgress(string caption, int progress, bool visibility)
        {
            tsAction.Caption = caption;
            if (visibility)
                tsProgress.Visibility = BarItemVisibility.Always;
            else
                tsProgress.Visibility = BarItemVisibility.Never;
            tsProgress.EditValue = progress;
            Update();
        }

        private delegate void UpdateDeviceStateHandler();

        private void MainForm_VisibleChanged(object sender, EventArgs e)
        {
            // Runs teardown only when the form is hidden outside loading: it aborts the poll
            // thread, and when the mode flag is false it also kills the host process.
            if (!Visible && !init)
            {
                if (pollThread != null)
                    pollThread.Abort();
                if (!m_StandAlone)
                    Process.GetCurrentProcess().Kill();
            }
        }

        public void EnableMainMenu(bool enable)
        {
            MainMenu.Enabled = enable;
        }

        private void MainMenu_MouseEnter(object sender, EventArgs e)
        {
            // Gives the ribbon focus as soon as the mouse enters it.
            MainMenu.Focus();
        }

        #region Eventi toolbar

        private void btnSave_Click(object sender, ItemClickEventArgs e)
        {
            Config.Save();
        }

        /// <summary>
        /// The popup items carry Tag true and false, but each has its own handler that passes the
        /// flag directly: true writes every parameter, false only the modified ones.
        /// </summary>
        private void btnDownloadAll_Click(object sender, ItemClickEventArgs e)
        {
            Config.Download(true);
        }

        private void btnDownloadModified_Click(object sender, ItemClickEventArgs e)
        {
            Config.Download(false);
        }

        private void btnUpload_Click(object sender, ItemClickEventArgs e)
        {
            // Every child form is hidden before reading from the device, so none stays on screen
            // showing values from before the read; the user reopens one from the menu.
            HideAllForms();
            Config.LoadFromDevice();
        }

        private void btnExport_Click(object sender, ItemClickEventArgs e)
        {
            ExportConfigToFile();
        }

        private void btnImport_Click(object sender, ItemClickEventArgs e)
        {
            HideAllForms();
            ImportConfigFromFile();
        }

        private void btnReboot_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The device is rebooted only after the user confirms.
            if (XtraMessageBox.Show(PluginCulture.GetString("Msg.AskReboot", "Riavviare il dispositivo ?"), PluginCulture.GetString("Msg.Confirm", "Conferma"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Config.RebootDevice();
        }

        private void btnInfo_Click(object sender, ItemClickEventArgs e)
        {
            FAbout frm = new FAbout();
            frm.ShowDialog();
        }

        private void btnClose_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Offers to save first and then to download; accepting the download starts it and
            // returns, so the form stays open and the user must press close again.
            if (Config.NeedToSave())
            {
                if (XtraMessageBox.Show(PluginCulture.GetString("Msg.AskSave", "Alcune modifiche non sono state salvate.\nSalvare le modifiche ?"), PluginCulture.GetString("Msg.Confirm", "Conferma"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    Config.Save();
            }
            if (Config.NeedToDownload())
            {
                if (XtraMessageBox.Show(PluginCulture.GetString("Msg.AskDownload", "È necessario aggiornare i parametri di configurazione nel dispositivo.\n Eseguire il download ?"), PluginCulture.GetString("Msg.Confirm", "Conferma"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Config.Download(false);
                    return;
                }
            }
            Close();
        }
        private void btnOptions_Click(object sender, ItemClickEventArgs e)
        {
            FOptions frm = new FOptions();
            // On OK the settings are reloaded from storage, then the skin, ribbon and status
            // captions are translated again; the title is rebuilt only for the system form, while
            // the other forms retranslate through Translate.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                m_setting.Reload();
                defaultLookAndFeel.LookAndFeel.SkinName = m_setting.Skin;
                PluginCulture.Translate(this);
                PluginCulture.TranslateMenu(this, MainMenu);
                tsDeviceVersion.Caption = PluginCulture.GetString("MainForm.tsDeviceVersion", " Versione: ") + string.Format("{0}.{1}.{2}", hostVersion.Major, hostVersion.Minor, hostVersion.Revision) + "  ";
                tsDeviceName.Caption = PluginCulture.GetString("MainForm.tsDeviceName", " Dispositivo: ") + m_device.Name + "  ";
                if (m_ActiveForm == m_FSysConfig)
                    Text = PLUGIN_NAME + " - " + PluginCulture.GetString("MainForm.SysConfigTitle", "Configurazioni di sistema");
                if (m_ActiveForm != null)
                    m_ActiveForm.Translate();
            }
        }

        private void btnDoc_Click(object sender, ItemClickEventArgs e)
        {
            Process proc = null;
            try
            {
                proc = new Process();
                // Italian is the default; English uses the English manual only if that file exists
                // next to the plugin, otherwise it falls back to the Italian one.
                switch(m_setting.Language)
                {
                    default:                                        // Italiano
                        proc.StartInfo.FileName = DOC_FILE;
                        break;
                    case PluginCulture.EN:                          // Inglese
                        if(File.Exists(Application.StartupPath + "\\" + DOC_FILE_EN))
                            proc.StartInfo.FileName = DOC_FILE_EN;  // Se esiste manuale in inglese viene eseguito il pdf in lingua inglese.
                        else
                            proc.StartInfo.FileName = DOC_FILE;     
						break;
                }                
                // The file name is relative, so the working directory must be the startup folder
                // for Process.Start to find the document and open it with its registered viewer.
                proc.StartInfo.WorkingDirectory = Application.StartupPath;
                proc.Start();
            }
            catch (System.Exception ex)
            {
                XtraMessageBox.Show(PluginCulture.GetString("Msg.OpenDocError", "Si é verificato un errore durate l'apertura del documento <") + proc.StartInfo.FileName + " >.\n" + ex.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnFwUpgrade_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The fixed product string is handed to the upgrade dialog, which runs modally.
            FFwUpgrade frm = new FFwUpgrade(APP_NAME);
            frm.ShowDialog();
        }

        /// <summary>
        /// The navigation buttons share GroupIndex 1, so setting one Down releases the others; a
        /// form that matches none of them, such as the system form, clears all five.
        /// </summary>
        private void HighlightMenuButton()
        {
            if (m_ActiveForm != null)
            {

                if (m_ActiveForm == m_FNodeObj)
                    btnNodeObj.Down = true;
                else if (m_ActiveForm == m_FDI)
                    btnDIObj.Down = true;
                else if (m_ActiveForm == m_FDO)
                    btnRelayObj.Down = true;
                else if (m_ActiveForm == m_FGate)
                    btnGateObj.Down = true;
                else if (m_ActiveForm == m_FTbsDriver || m_ActiveForm == m_FUartDriver)
                    btnDriversObj.Down = true;
                else
                {
                    btnNodeObj.Down = false;
                    btnDIObj.Down = false;
                    btnRelayObj.Down = false;
                    btnGateObj.Down = false;
                    btnDriversObj.Down = false;
                }
            }
        }

        private void btnSysConfig_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowSysConfigForm();
        }

        private void btnNodeObj_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowNodeObjectForm();
        }

        private void btnDIObj_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Clicking a check button toggles it, so the button of the form actually shown is
                // set again before the popup opens.
                HighlightMenuButton();
                LcaLonMarkObjects objs = (LcaLonMarkObjects)((LcaInterface)m_device.Interface).LonMarkObjects;
                for (int i = 0; i < NUM_DI; i++)
                {
                    // Popup captions are refreshed from the device's object names on every click,
                    // so names changed in the network tool appear; objs[i + 10] for DI i is one
                    // more than the Index offset of 9 used in AsyncHandlerLoadPlugin.
                    pmDIObj.ItemLinks[i].Caption = string.Format("{0} - {1}", i, ((LcaLonMarkObject)objs[i + 10]).Name);
                }
                // The popup opens at the bottom-left corner of the clicked button.
                Rectangle rect = e.Link.ScreenBounds;
                Point loc = new Point(rect.Location.X, rect.Location.Y + rect.Size.Height);
                pmDIObj.ShowPopup(loc);
            }
            catch
            {
            }
        }

        private void btnDIObjSubItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Tag holds the DI number as a string ("0" or "1"), which is converted and passed on
            // as the form id.
            ShowDIObjectForm(Convert.ToInt32(((BarButtonItem)e.Item).Tag));
        }

        private void btnRelayObj_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowRelayObjectForm();
        }

        private void btnGateObj_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                HighlightMenuButton();
                LcaLonMarkObjects objs = (LcaLonMarkObjects)((LcaInterface)m_device.Interface).LonMarkObjects;
                for (int i = 0; i < NUM_GATE_OBJ; i++)
                {
                    // objs[i + 2] for gate i is one more than the Index offset of 1 used in
                    // AsyncHandlerLoadPlugin; any failure here, such as a missing object, is
                    // swallowed and no popup appears.
                    pmGateObj.ItemLinks[i].Caption = string.Format("{0} - {1}", i, ((LcaLonMarkObject)objs[i + 2]).Name);
                }
                Rectangle rect = e.Link.ScreenBounds;
                Point loc = new Point(rect.Location.X, rect.Location.Y + rect.Size.Height);
                pmGateObj.ShowPopup(loc);
            }
            catch
            {
            }
        }

        private void BtnGateObjSubItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Tag holds "0" to "7", which becomes the gate id used by the form and by the
            // "Gate[id]" name lookup.
            ShowGateObjectForm(Convert.ToInt32(((BarButtonItem)e.Item).Tag));
        }

        private void btnDrivers_ItemClick(object sender, ItemClickEventArgs e)
        {
            HighlightMenuButton();
            Rectangle rect = e.Link.ScreenBounds;
            Point loc = new Point(rect.Location.X, rect.Location.Y + rect.Size.Height); 
            pmDrivers.ShowPopup(loc);
        }

        private void BtnDriversSubItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // In the designer, Tag 0 and 1 are the two UART items and 2 is the TBS item; any other
            // value does nothing.
            int driver = Convert.ToInt32(((BarButtonItem)e.Item).Tag);
            switch(driver)
            {
                case 0 :
                case 1:
                    ShowUartDriversForm(driver);
                    break;
                case 2:
                    ShowTbsDriversForm();
                    break;
            }
        }

        /// <summary>
        /// Each child form is created on demand, so the fields can still be null; the forms are
        /// hidden, not disposed, and keep their state for reuse.
        /// </summary>
        private void HideAllForms()
        {
            if(m_FSysConfig != null)
                m_FSysConfig.Hide();
            if(m_FNodeObj != null)
                m_FNodeObj.Hide();
            if(m_FDI != null)
                m_FDI.Hide();
            if(m_FDO != null)
                m_FDO.Hide();
            if(m_FGate != null)
                m_FGate.Hide();
            if(m_FTbsDriver != null)
                m_FTbsDriver.Hide();
            if (m_FUartDriver != null)
                m_FUartDriver.Hide();
        }

        private void ShowSysConfigForm()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                // The form is created once and embedded as a non-top-level child docked to fill
                // pContainer; later calls reuse it.
                if (m_FSysConfig == null)
                {
                    m_FSysConfig = new FSysConfig(this);
                    m_FSysConfig.TopLevel = false;
                    m_FSysConfig.Parent = pContainer;
                    m_FSysConfig.Dock = DockStyle.Fill;
                }
                HideAllForms();
                // InitControls runs on each show, so the controls are reloaded from the current
                // configuration every time the page is opened.
                m_FSysConfig.InitControls();
                m_FSysConfig.Show();
                Text = PLUGIN_NAME + " - " + PluginCulture.GetString("MainForm.SysConfigTitle", "Configurazioni di sistema");
                // m_ActiveForm is set before HighlightMenuButton, which compares against it to
                // pick the button.
                m_ActiveForm = m_FSysConfig;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ShowNodeObjectForm()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                if (m_FNodeObj == null)
                {
                    m_FNodeObj = new FNodeObj(this);
                    m_FNodeObj.TopLevel = false;
                    m_FNodeObj.Parent = pContainer;
                    m_FNodeObj.Dock = DockStyle.Fill;
                }
                HideAllForms();
                m_FNodeObj.InitControls();
                m_FNodeObj.Show();
                // The title uses the object name stored in the device, found through its
                // programmatic name.
                LcaLonMarkObject objNode = (LcaLonMarkObject)((LcaLonMarkObjects)((LcaInterface)m_device.Interface).LonMarkObjects).ItemByProgrammaticName("Node Object");
                Text = string.Format("{0} - {1}", PLUGIN_NAME, objNode.Name);
                m_ActiveForm = m_FNodeObj;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ShowDIObjectForm(int id)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                if (m_FDI == null)
                {
                    m_FDI = new FDI(this);
                    m_FDI.TopLevel = false;
                    m_FDI.Parent = pContainer;
                    m_FDI.Dock = DockStyle.Fill;
                }
                HideAllForms();
                // The same form instance serves both DIs; id picks the channel loaded into it and
                // the "DI[id]" object whose name goes in the title.
                m_FDI.InitControls(id);
                m_FDI.Show();
                LcaLonMarkObject objNode = (LcaLonMarkObject)((LcaLonMarkObjects)((LcaInterface)m_device.Interface).LonMarkObjects).ItemByProgrammaticName(string.Format("DI[{0}]", id));
                Text = string.Format("{0} - {1}", PLUGIN_NAME, objNode.Name);
                m_ActiveForm = m_FDI;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ShowRelayObjectForm()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                if (m_FDO == null)
                {
                    m_FDO = new FDO(this);
                    m_FDO.TopLevel = false;
                    m_FDO.Parent = pContainer;
                    m_FDO.Dock = DockStyle.Fill;
                }
                HideAllForms();
                m_FDO.InitControls();
                m_FDO.Show();
                // The relay page has a single object, found by the programmatic name "DO".
                LcaLonMarkObject objNode = (LcaLonMarkObject)((LcaLonMarkObjects)((LcaInterface)m_device.Interface).LonMarkObjects).ItemByProgrammaticName("DO");
                Text = string.Format("{0} - {1}", PLUGIN_NAME, objNode.Name);
                m_ActiveForm = m_FDO;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ShowGateObjectForm(int id)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                if (m_FGate == null)
                {
                    m_FGate = new FGate(this);
                    m_FGate.TopLevel = false;
                    m_FGate.Parent = pContainer;
                    m_FGate.Dock = DockStyle.Fill;
                }
                HideAllForms();
                // One gate form serves all eight gates; InitControls(id) reloads it for the chosen
                // gate.
                m_FGate.InitControls(id);
                m_FGate.Show();
                LcaLonMarkObject objNode = (LcaLonMarkObject)((LcaLonMarkObjects)((LcaInterface)m_device.Interface).LonMarkObjects).ItemByProgrammaticName(string.Format("Gate[{0}]", id));
                Text = string.Format("{0} - {1}", PLUGIN_NAME, objNode.Name);
                m_ActiveForm = m_FGate;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ShowTbsDriversForm()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                if (m_FTbsDriver == null)
                {
                    m_FTbsDriver = new FTbsDriver(this);
                    m_FTbsDriver.TopLevel = false;
                    m_FTbsDriver.Parent = pContainer;
                    m_FTbsDriver.Dock = DockStyle.Fill;
                }
                HideAllForms();
                m_FTbsDriver.InitControls();
                m_FTbsDriver.Show();
                // This page has no LonMark object, so the title is fixed.
                Text = string.Format("{0} - TBS Driver", PLUGIN_NAME);
                m_ActiveForm = m_FTbsDriver;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ShowUartDriversForm(int com)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Update();

                if (m_FUartDriver == null)
                {
                    // The com passed to the constructor is only the first one used; later calls
                    // retarget the same instance through InitControls(com).
                    m_FUartDriver = new FUartDriver(this, com);
                    m_FUartDriver.TopLevel = false;
                    m_FUartDriver.Parent = pContainer;
                    m_FUartDriver.Dock = DockStyle.Fill;
                }
                HideAllForms();
                m_FUartDriver.InitControls(com);
                m_FUartDriver.Show();
                // com 0 is titled COM2 and any other value COM3.
                Text = string.Format("{0} - UART Driver [{1}]", PLUGIN_NAME, com == 0 ?  "COM2" : "COM3");
                m_ActiveForm = m_FUartDriver;
                HighlightMenuButton();
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ExportConfigToFile()
        {
            // Export works from saved data, so unsaved changes must be saved first; declining
            // cancels the export.
            if(Config.NeedToSave())
            {
                if(XtraMessageBox.Show(PluginCulture.GetString("Msg.ExportConfirm", "Prima di esportare i dati é necessario salvare le modifiche.\nProcedere ?"), PluginCulture.GetString("Msg.Confirm", "Conferma"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                Config.Save();
            }
            if(saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile();
                    zip.Password = CONFIG_PWD;
                    string path = Application.StartupPath + "\\";
                    // Each config is written as a temporary file named by its FileIndex in the
                    // startup folder and added to the archive root.
                    foreach(XMLBaseConfig cnf in Config.ConfigFiles)
                    {
                        cnf.WriteXML(path + cnf.FileIndex.ToString());
                        zip.AddFile(path + cnf.FileIndex.ToString(), "");
                    }
                    // The archive is saved once so the entries' CRC values are ready, then saved
                    // again with the comment; the CRC sum may wrap around since int addition is
                    // unchecked.
                    zip.Save(saveFileDialog.FileName);
                    int crc = 0;
                    foreach(Ionic.Zip.ZipEntry file in zip)
                    {
                        crc += file.Crc;
                    }
                    // The comment has the form program id|config version|CRC sum, for example
                    // entries with CRC 10 and 20 give "id|version|30"; ImportConfigFromFile checks
                    // every part of it.
                    zip.Comment = string.Format("{0}|{1}|{2}", PluginObject.ProgramID, Config.CONFIG_VERSION, crc);
                    zip.Save(saveFileDialog.FileName);
                    // The temporary XML files are deleted only after a successful export; if an
                    // exception occurs earlier they stay in the startup folder.
                    foreach(XMLBaseConfig cnf in Config.ConfigFiles)
                    {
                        File.Delete(path + cnf.FileIndex.ToString());
                    }
                    XtraMessageBox.Show(PluginCulture.GetString("Msg.ExportOk", "Esportazione dei dati eseguita correttamente."), PluginCulture.GetString("Msg.Information", "Informazione"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (System.Exception ex)
                {
                    Cursor = Cursors.Default;
                    XtraMessageBox.Show(PluginCulture.GetString("Msg.ExportError", "Si é verificato un errore durante l'esportazione dei dati.\n") + ex.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        private void ImportConfigFromFile()
        {
            if(openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    HideAllForms();
                    string path = Application.StartupPath + "\\";
                    Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(openFileDialog.FileName);
                    int crc = 0; 
                    foreach(Ionic.Zip.ZipEntry file in zip)
                    {
                        crc += file.Crc;
                    }
                    // The file is rejected when the comment has fewer than three parts, a
                    // different program id, a CRC sum that differs from the recomputed one, or a
                    // different number of entries than Config.ConfigFiles.
                    string[] info = zip.Comment.Split('|');
                    if(info.Length < 3 || info[0] != PluginObject.ProgramID || Convert.ToInt32(info[2]) != crc || zip.Entries.Count != Config.ConfigFiles.Count)
                    {
                        XtraMessageBox.Show(PluginCulture.GetString("Msg.WrongFileFormat", "Il formato del file selezionato non é valido."), PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // Files from an older config version are accepted; only a version newer than
                    // this plugin's is refused.
                    if(Convert.ToInt32(info[1]) > Config.CONFIG_VERSION)
                    {
                        XtraMessageBox.Show(PluginCulture.GetString("Msg.WrongConfigVer", "Questa versione di plugin non é compatibile con le configurazioni contenute nel file selezionato.\nAggiornare il plugin con l'ultima versione disposnibile."), PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // Each entry is matched to a config by its FileIndex name, then extracted with
                    // the password, read into that config and deleted; entries with no match are
                    // skipped.
                    foreach(Ionic.Zip.ZipEntry file in zip)
                    {
                        foreach(XMLBaseConfig cnf in Config.ConfigFiles)
                        {
                            if(file.FileName == cnf.FileIndex.ToString())
                            {
                                file.ExtractWithPassword(path, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently, CONFIG_PWD);
                                cnf.ReadXML(path + file.FileName);
                                File.Delete(path + file.FileName);
                                break;
                            }
                        }
                    }
                    XtraMessageBox.Show(PluginCulture.GetString("Msg.ImportOk", "Importazione dei dati eseguita correttamente."), PluginCulture.GetString("Msg.Information", "Informazione"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (System.Exception ex)
                {
                    // A wrong password, a bad comment or an unreadable XML file ends up here;
                    // configs already read before the failure keep their imported values.
                    Cursor = Cursors.Default;
                    XtraMessageBox.Show(PluginCulture.GetString("Msg.ImportError", "Si é verificato un errore durante l'importazione dei dati.\n") + ex.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        #endregion
    }
}
