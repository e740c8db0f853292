/*
 * Keeps one shared list of five XML configuration objects, built in a fixed order by Initialize,
 * and moves their data between the LNS database, the main form and the device. Transfers to and
 * from the device run as chains. LoadFromDevice or Download starts one FTP transfer, and each
 * completion event, handled by OnFtpFileRead or OnFtpFileWrite, starts the next file until the
 * list is done. The handler then restores the main form. After a write chain that leaves a reboot
 * flag set, the user may reboot the device, and a one-second timer then polls the host status.
 * Initialize must run before any other member, since every other member uses the static fields it
 * sets.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Echelon.LNS.Interop;
using DevExpress.XtraEditors;

namespace GarlaTia.DevicePlugIn
{
    public static class Config
    {
        //============================================================================
        // CONFIG_VERSION
        //
        // Indica la versione dell'insieme dei files di configurazione (xml) aggiornati
        // per l'utilizzo con i GarlaTia.
        //============================================================================
        public const int CONFIG_VERSION = 1;

        /// <summary>
        /// These indexes identify each file to the FTP layer and to GetFileName. Transfer order
        /// comes from the position in xmlConfigFiles set by Initialize, not from these values, so
        /// SYS (index 1) is transferred last.
        /// </summary>
        private const int LON_CONFIG_INDEX  = 2;
        private const int COM1_DRIVER_INDEX = 3;
        private const int COM2_DRIVER_INDEX = 4;
        private const int TBS_DRIVER_INDEX  = 5;
        private const int SYS_CONFIG_INDEX  = 1;

        /// <summary>
        /// The single FTP channel used by every transfer; its OnFileRead and OnFileWrite events
        /// drive the read and write chains.
        /// </summary>
        private static LonWorksFTP m_FTP;
        private static LcaAppDevice m_Device;
        private static SysConfig sysConfig;
        private static LonConfig lonConfig;
        private static COMDriver com1Driver;
        private static COMDriver com2Driver;
        private static TBSDriver tbsDriver;
        /// <summary>
        /// Position in this list is the transfer order: index 0 starts every chain, and the
        /// handlers continue with the next position.
        /// </summary>
        private static List<XMLBaseConfig> xmlConfigFiles = new List<XMLBaseConfig>();
        private static Forms.MainForm m_Main;
        /// <summary>
        /// Collects one error line per file during a read chain and is cleared when a chain starts;
        /// on a Timeout, Busy or other unexpected result it is replaced by a single word.
        /// </summary>
        private static string ftpLog;
        private static System.Windows.Forms.Timer rebootTimer;
        /// <summary>
        /// Counts reboot timer ticks since RebootDevice; 40 ticks of 1000 ms give roughly 40
        /// seconds before a timeout is reported.
        /// </summary>
        private static int reboot_cnt = 0;
        /// <summary>
        /// Holds the Download argument, because the write chain continues later inside
        /// OnFtpFileWrite, which needs to know whether to write every file or only the flagged
        /// ones.
        /// </summary>
        private static bool m_DownloadAll = false;

        //============================================================================
        // SYSConfig
        //
        // Restituisce o imposta la struttura di configurazione per i dati relativi
        // al GarlaTia (FTP e GTW)
        //============================================================================
        public static SysConfig SYSConfig
        {
            get
            {
                return sysConfig;
            }
            set
            {
                sysConfig = value;
            }
        }

        //============================================================================
        // LonConfig
        //
        // Restituisce o imposta la struttura di configurazione per i dati relativi
        // alla rete LON (LON.XML)
        //============================================================================
        public static LonConfig LONConfig
        {
            get
            {
                return lonConfig;
            }
            set
            {
                lonConfig = value;
            }
        }

        //============================================================================
        // COM1DriverConfig
        //
        // Restituisce o imposta la struttura di configurazione per i dati relativi
        // alla COM1
        //============================================================================
        public static COMDriver COM1DriverConfig
        {
            get
            {
                return com1Driver;
            }
            set
            {
                com1Driver = value;
            }
        }

        //============================================================================
        // COM2DriverConfig
        //
        // Restituisce o imposta la struttura di configurazione per i dati relativi
        // alla COM2
        //============================================================================
        public static COMDriver COM2DriverConfig
        {
            get
            {
                return com2Driver;
            }
            set
            {
                com2Driver = value;
            }
        }

        //============================================================================
        // TBSDriverConfig
        //
        // Restituisce o imposta la struttura di configurazione per i dati relativi
        // al protocollo TBS
        //============================================================================
        public static TBSDriver TBSDriverConfig
        {
            get
            {
                return tbsDriver;
            }
            set
            {
                tbsDriver = value;
            }
        }

        //============================================================================
        // ConfigFiles
        //
        // Restituisce la lista Dei files di configurazione disponibili
        //============================================================================
        public static List<XMLBaseConfig> ConfigFiles
        {
            get
            {
                // Returns the live list itself, so a caller that adds, removes or reorders entries
                // changes what the chains transfer and in which order.
                return xmlConfigFiles;
            }
        }

        //============================================================================
        // Initialize
        //
        //............................................................................
        // Inizializzazione dei dati di configurazione LON (LON.XML)
        //============================================================================
        public static void Initialize(ref LcaObjectServer server, ref LcaSystem system, ref LcaAppDevice device, Forms.MainForm mf)
        {
            m_Device = device;
            m_Main   = mf;

            // Event handlers are attached once here, before any transfer can start, so every
            // completion reaches OnFtpFileRead or OnFtpFileWrite.
            m_FTP = new LonWorksFTP(ref server, ref system, ref device);
            m_FTP.OnFileRead += OnFtpFileRead;
            m_FTP.OnFileWrite += OnFtpFileWrite;

            // The timer is only created here; RebootDevice starts it.
            rebootTimer = new System.Windows.Forms.Timer();
            rebootTimer.Interval = 1000;
            rebootTimer.Tick += new EventHandler(rebootTimer_Tick);
            
            lonConfig = new LonConfig(LON_CONFIG_INDEX);
            // Clearing first means that a second call to Initialize replaces the five entries
            // instead of appending five more.
            xmlConfigFiles.Clear();
            xmlConfigFiles.Add(lonConfig);

            com1Driver = new COMDriver(COM1_DRIVER_INDEX, COMDriver.ComPort.COM1);
            xmlConfigFiles.Add(com1Driver);

            com2Driver = new COMDriver(COM2_DRIVER_INDEX, COMDriver.ComPort.COM2);
            xmlConfigFiles.Add(com2Driver);

            tbsDriver = new TBSDriver(TBS_DRIVER_INDEX);
            xmlConfigFiles.Add(tbsDriver);

            sysConfig = new SysConfig(SYS_CONFIG_INDEX);
            xmlConfigFiles.Add(sysConfig);

            // The freshly built objects are filled from the LNS database at once, so the
            // properties hold database values when Initialize returns.
            LoadFromLNS();
        }
        
        //============================================================================
        // GetFileName
        //
        //............................................................................
        // Restituisce il nome del file in funzione del suo indice
        //============================================================================
        private static string GetFileName(int file_index)
        {
            switch (file_index)
            {
                case SYS_CONFIG_INDEX:  return "sys_config.xml";
                case LON_CONFIG_INDEX:  return "lon_config.xml";
                case COM1_DRIVER_INDEX: return "com1_driver.xml";
                case COM2_DRIVER_INDEX: return "com2_driver.xml";
                case TBS_DRIVER_INDEX:  return "tbs_driver.xml";

                // Unknown indexes give an empty name, so messages show "[  ]" for them.
                default : return "";
            }
        }

        //============================================================================
        // LoadFromLNS
        //
        //............................................................................
        // Lettura dati di configurazione dal DB LNS
        //============================================================================
        public static void LoadFromLNS()
        {
            string str = "";
            int cnt = 0;

            // Each file reports a positive result when it fell back to defaults; those file names
            // are collected. For example, if two of the five return a positive result, both names
            // are listed; if none do, no message is shown.
            foreach (XMLBaseConfig xml in xmlConfigFiles)
            {
                if (xml.LoadFromLNS(ref m_Device) > 0)
                {
                    str += "\n [ "+GetFileName(xml.FileIndex)+" ]";
                    cnt++;
                }
            }

            // If all files fell back to defaults, one general warning replaces the list. An empty
            // list also takes this branch, since 0 equals 0.
            if (cnt == xmlConfigFiles.Count)
            {
                XtraMessageBox.Show(
                    PluginCulture.GetString("Msg.DefaultConfigWarningAll", "Tutti i parametri sono stati impostati con i valori di default."),
                    PluginCulture.GetString("Msg.Warning", "Avvertimento"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else if (str != "")
            {
                XtraMessageBox.Show(
                    PluginCulture.GetString("Msg.DefaultConfigWarning", "I seguenti parametri sono stati impostati con i valori di default.\n")+str,
                    PluginCulture.GetString("Msg.Warning", "Avvertimento"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        //============================================================================
        // LoadFromDevice
        //
        //............................................................................
        // Lettura dati di configurazione dal device
        //============================================================================
        public static void LoadFromDevice()
        {
            // Nothing happens for a device that has not been commissioned. Otherwise the menu and
            // host polling stay disabled until OnFtpFileRead reaches the end of the chain or an
            // error.
            if (m_Device.HasBeenCommissioned)
            {
                m_Main.Cursor = Cursors.WaitCursor;
                m_Main.EnableMainMenu(false);
                m_Main.EnableHostPoll(false);

                ftpLog = "";
                // Only the first file is requested here; each successful or file-not-found
                // completion in OnFtpFileRead requests the next one.
                xmlConfigFiles[0].LoadFromDevice(ref m_FTP);
            }
        }

        //============================================================================
        // Save
        //
        //............................................................................
        // Salva le modifiche nel database LNS
        //............................................................................
        public static void Save()
        {
            bool blnError = false;

            // Every file is attempted even after a failure, and the error message is shown only
            // once for the whole batch.
            foreach (XMLBaseConfig xml in xmlConfigFiles)
            {
                if (xml.SaveToLNS(ref m_Device) < 0)
                    blnError = true;
            }

            if (blnError)
            {
                XtraMessageBox.Show(
                        PluginCulture.GetString("Msg.SaveConfigLNSError", "Si é verificato un errore durante la scrittura dei parametri di configurazione nel DB LNS."),
                        PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                return;
            }
        }

        //============================================================================
        // Download
        //
        //............................................................................
        // Trasferisce sul device i parametri di configurazione
        //............................................................................
        public static void Download(bool download_all)
        {
            bool need_to_download = false;

            if (m_Device.HasBeenCommissioned)
            {
                // Salva le modifiche nel DB LNS
                Save();
                m_DownloadAll = download_all;

                // Scrive dati nel device
                if (m_DownloadAll)
                {
                    // Writing everything starts at position 0; OnFtpFileWrite then writes each
                    // following position in turn.
                    xmlConfigFiles[0].SaveToDevice(ref m_FTP);
                    need_to_download = true;
                }
                else
                {
                    // Only the first flagged file is started. After each write, OnFtpFileWrite
                    // searches again from position 0, so a file is passed over next time only if
                    // its DownloadRequired has become false.
                    for (int i = 0; i < xmlConfigFiles.Count; i++)
                    {
                        if (xmlConfigFiles[i].DownloadRequired)
                        {
                            xmlConfigFiles[i].SaveToDevice(ref m_FTP);
                            need_to_download = true;
                            break;
                        }
                    }
                }

                // If no file needed writing, the form is left as it is and no chain runs.
                if (need_to_download)
                {
                    m_Main.Cursor = Cursors.WaitCursor;
                    m_Main.EnableHostPoll(false);
                    m_Main.EnableMainMenu(false);

                    ftpLog = "";
                }
            }
        }

        //============================================================================
        // NeedToSave
        //............................................................................
        // Indica se è' necessario salvare i parametri modificati
        public static bool NeedToSave()
        {
            // Each file's NeedToSave first rebuilds its data stream from its current fields, so
            // this call also refreshes every file's serialized data up to the first difference
            // found.
            foreach (XMLBaseConfig xml in xmlConfigFiles)
            {
                if (xml.NeedToSave())
                {
                    return true;
                }
            }
            return false;
        }

        //============================================================================
        // NeedToDownload
        //............................................................................
        // Indica se uno o più files deve essere scaricato sul device
        //............................................................................
        public static bool NeedToDownload()
        {
            // An uncommissioned device always reports false, whatever the per-file flags say.
            if (m_Device.HasBeenCommissioned)
            {
                foreach (XMLBaseConfig xml in xmlConfigFiles)
                {
                    if (xml.DownloadRequired)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //============================================================================
        // NeedToReboot
        //............................................................................
        // Indica se è' necessario riavviare il device
        public static bool NeedToReboot()
        {
            // As with NeedToDownload, the flags are checked only for a commissioned device.
            if (m_Device.HasBeenCommissioned)
            {
                foreach (XMLBaseConfig xml in xmlConfigFiles)
                {
                    if (xml.RebootRequired)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called for progress updates as well as for completion. The progress bar is updated on
        /// every call, but the chain moves on only when done is true.
        /// </summary>
        private static void OnFtpFileRead(int file_index, bool done, int progress, LonWorksFTP.FtpResult res)
        {
            try
            {
                // The saved language is set before any lookup, because this runs from the FTP event
                // and not from the form.
                PluginCulture.SetLanguage(new Properties.Settings().Language);
                m_Main.UpdateProgress(
                    PluginCulture.GetString("Msg.ReadConfig", "Lettura parametri di configurazione")+string.Format(" [ {0} ] ...", GetFileName(file_index)),
                    progress, true);

                if (done)
                {
                    // The finished file is matched by its FTP index rather than by its list
                    // position, and the next file is the one at the following position.
                    if (res == LonWorksFTP.FtpResult.Ok)
                    {
                        for (int i = 0; i < xmlConfigFiles.Count; i++)
                        {
                            if (xmlConfigFiles[i].FileIndex == file_index)
                            {
                                // Imposta la configurazione dalla struttura dati FTP
                                if(!xmlConfigFiles[i].ReadXML(null))
                                {
                                    xmlConfigFiles[i].DefaultConfig();
                                    ftpLog += string.Format("\n [ {0} ] : {1}",
                                                            GetFileName(file_index),
                                                            PluginCulture.GetString("Msg.FileInvalidFormat", "Formato non valido -> impostato valori di default."));
                                }
                                
                                // Passa al prossimo file
                                if(i < (xmlConfigFiles.Count-1))
                                {
                                    xmlConfigFiles[i+1].LoadFromDevice(ref m_FTP);
                                    break;
                                }

                                // Non ci sono più files da leggere
                                m_Main.Cursor = Cursors.Default;
                                // The error box appears only if some file logged a problem; a
                                // clean read ends silently.
                                if (ftpLog != "")
                                {
                                    XtraMessageBox.Show(
                                        PluginCulture.GetString("Msg.ReadConfigError", "Si é verificato un errore durante la lettura dei parametri di configurazione.")+"\n"+ftpLog,
                                        PluginCulture.GetString("Msg.Error", "Errore"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                                }

                                // Al termine della funzione dovrebbero essere
                                // aggiornati tutti i parametri dell'MdI
                                m_Main.UpdateProgress("", 0, false);
                                m_Main.EnableHostPoll(true);
                                m_Main.EnableMainMenu(true);
                                break;
                            }
                        }
                    }
                    else if (res == LonWorksFTP.FtpResult.FileOpenError || res == LonWorksFTP.FtpResult.BadFileMode)
                    {
                        // File non trovato
                        ftpLog += string.Format("\n [ {0} ] : {1}",
                                                GetFileName(file_index),
                                                PluginCulture.GetString("Msg.FileNotFound", "File non trovato o non valido."));
                        
                        // Carica l'eventuale prossimo file di configurazione
                        for (int i=0; i<xmlConfigFiles.Count; i++)
                        {
                            if (xmlConfigFiles[i].FileIndex == file_index)
                            {
                                // Passa al prossimo file
                                if(i < (xmlConfigFiles.Count-1))
                                {
                                    xmlConfigFiles[i+1].LoadFromDevice(ref m_FTP);
                                    break;
                                }

                                // Non ci sono più files da leggere
                                m_Main.Cursor = Cursors.Default;
                                // No empty-log check is needed here, because this branch has just
                                // added a line to ftpLog.
                                XtraMessageBox.Show(
                                    PluginCulture.GetString("Msg.ReadConfigError", "Si é verificato un errore durante la lettura dei parametri di configurazione.")+"\n"+ftpLog,
                                    PluginCulture.GetString("Msg.Error", "Errore"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);

                                // Al termine della funzione dovrebbero essere
                                // aggiornati tutti i parametri dell'MdI
                                m_Main.UpdateProgress("", 0, false);
                                // As on the other end-of-chain paths, host polling is turned
                                // back on here.
                                m_Main.EnableHostPoll(true);
                                m_Main.EnableMainMenu(true);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Any other result stops the chain: no further file is requested, and the
                        // word assigned replaces the lines collected for earlier files.
                        if (res == LonWorksFTP.FtpResult.Timeout)
                            ftpLog = "Timeout";
                        else if (res == LonWorksFTP.FtpResult.Busy)
                            ftpLog = "Server busy";
                        else
                            ftpLog = "Unexpected";

                        m_Main.Cursor = Cursors.Default;
                        XtraMessageBox.Show(
                                PluginCulture.GetString("Msg.ReadConfigError", "Si é verificato un errore durante la lettura dei parametri di configurazione.")+ftpLog,
                                PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        
                        // Al termine della funzione dovrebbero essere
                        // aggiornati tutti i parametri dell'MdI
                        m_Main.UpdateProgress("", 0, false);
                        m_Main.EnableHostPoll(true);
                        m_Main.EnableMainMenu(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the handler ends the chain and unlocks the form, just
                // as a failed result does.
                m_Main.Cursor = Cursors.Default;
                XtraMessageBox.Show(
                        PluginCulture.GetString("Msg.ReadConfigError", "Si é verificato un errore durante la lettura dei parametri di configurazione.")+"\n"+ex.Message,
                        PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                // Al termine della funzione dovrebbero essere
                // aggiornati tutti i parametri dell'MdI
                m_Main.UpdateProgress("", 0, false);
                m_Main.EnableHostPoll(true);
                m_Main.EnableMainMenu(true);
            }
        }

        /// <summary>
        /// Drives the write chain. Each completed write clears that file's update flag and starts
        /// the next write. The local flag b marks that nothing is left to write, which triggers the
        /// reboot question and the form restore.
        /// </summary>
        private static void OnFtpFileWrite(int file_index, bool done, int progress, LonWorksFTP.FtpResult res)
        {
            try
            {
                PluginCulture.SetLanguage(new Properties.Settings().Language);
                m_Main.UpdateProgress(
                    PluginCulture.GetString("Msg.WriteConfig", "Scrittura parametri di configurazione")+string.Format(" [ {0} ] ...", GetFileName(file_index)),
                    progress, true);

                if (done)
                {
                    if (res == LonWorksFTP.FtpResult.Ok)
                    {
                        bool b;
                        for (int i=0; i<xmlConfigFiles.Count; i++)
                        {
                            if (xmlConfigFiles[i].FileIndex == file_index)
                            {
                                // Scrittura completata
                                xmlConfigFiles[i].ResetDeviceUpdateFlag(ref m_Device);

                                // Passa al prossimo file
                                b = false;
                                // With download-all, the next list position is written regardless
                                // of its flag.
                                if(i < (xmlConfigFiles.Count-1))
                                {
                                    if (m_DownloadAll)
                                    {
                                        xmlConfigFiles[i+1].SaveToDevice(ref m_FTP);                                    
                                    }
                                    else
                                    {
                                        // Otherwise the list is searched again from the start for
                                        // any file still flagged. If none is found, b is true
                                        // after the loop and the chain ends. For example, with
                                        // COM1 and SYS flagged, COM1 is written first and then
                                        // SYS.
                                        for(int j=0; j<xmlConfigFiles.Count; j++)
                                        {
                                            b = true;
                                            // Scrive dati nel device
                                            if (xmlConfigFiles[j].DownloadRequired)
                                            {
                                                b = false;
                                                xmlConfigFiles[j].SaveToDevice(ref m_FTP);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The last list position always ends the chain, even if an
                                    // earlier file is still flagged.
                                    b = true;
                                }

                                if (b)
                                {
                                    // A reboot is offered only when some file has RebootRequired
                                    // set. Answering Yes hands the cursor and progress bar to
                                    // RebootDevice and its timer.
                                    if(NeedToReboot())
                                    {
                                        // Al termine del download è' necessario un reboot
                                        DialogResult r = XtraMessageBox.Show(
                                            PluginCulture.GetString("Msg.AskRebootConfig", "Per attivare i nuovi parametri é necessario riavviare il dispositivo.\nProcedere ?"),
                                            PluginCulture.GetString("Msg.Confirm", "Conferma"),
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Question);
                                        if(r == DialogResult.Yes)
                                        {
                                            RebootDevice();
                                        }
                                    }
                                    else
                                    {
                                        // Non ci sono più files da scrivere
                                        m_Main.Cursor = Cursors.Default;

                                        // Al termine della funzione dovrebbero essere
                                        // aggiornati tutti i parametri dell'MdI
                                        m_Main.UpdateProgress("", 0, false);
                                    }

                                    // The menu and host polling are re-enabled here even while the
                                    // reboot timer is still running.
                                    m_Main.EnableHostPoll(true);
                                    m_Main.EnableMainMenu(true);
                                    break;
                                }
                            }
                        } // for (int i=0; i<xmlConfigFiles.Count; i++)

                    } // if (res == LonWorksFTP.FtpResult.Ok)
                    else
                    {
                        // A failed write ends the chain. Files not yet reached keep their flags,
                        // so NeedToDownload still reports them afterwards.
                        if (res == LonWorksFTP.FtpResult.Timeout)
                            ftpLog = "Timeout";
                        else if (res == LonWorksFTP.FtpResult.Busy)
                            ftpLog = "Server busy";
                        else
                            ftpLog = "Unexpected";

                        m_Main.Cursor = Cursors.Default;
                        XtraMessageBox.Show(
                            PluginCulture.GetString("Msg.SaveConfigError", "Si é verificato un errore durante la scrittura dei parametri di configurazione.")+"\n"+ftpLog, 
                            PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);

                        // Al termine della funzione dovrebbero essere
                        // aggiornati tutti i parametri dell'MdI
                        m_Main.UpdateProgress("", 0, false);
                        // Host polling is turned back on in this error path too.
                        m_Main.EnableHostPoll(true);
                        m_Main.EnableMainMenu(true);
                    }

                } //if (done)
            } //try
            catch (Exception ex)
            {
                m_Main.Cursor = Cursors.Default;
                XtraMessageBox.Show(
                    PluginCulture.GetString("Msg.SaveConfigError", "Si é verificato un errore durante la scrittura dei parametri di configurazione.")+"\n"+ex.Message, 
                    PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                // Al termine della funzione dovrebbero essere
                // aggiornati tutti i parametri dell'MdI
                m_Main.UpdateProgress("", 0, false);
                m_Main.EnableHostPoll(true);
                m_Main.EnableMainMenu(true);
            }
        }

        //============================================================================
        // RebootDevice
        //
        //............................................................................
        // Reset del kernel
        //
        //============================================================================
        public static void RebootDevice()
        {
            // The counter is reset before the timer starts, so every reboot gets the full 40
            // ticks.
            m_Main.Cursor = Cursors.WaitCursor;
            m_Main.UpdateProgress(PluginCulture.GetString("Msg.RebootingDevice", "Riavvio del dispositivo in corso ..."), 0, true);
            HostHandler.HostReset();

            reboot_cnt = 0;
            rebootTimer.Start();
        }

        //============================================================================
        // rebootTimer_Tick
        //
        //............................................................................
        // Timer che gestisce il riavvio del device
        //
        //============================================================================
        private static void rebootTimer_Tick(object sender, EventArgs e)
        {
            // Stopping at the start of each tick, and restarting only when still waiting, keeps a
            // new tick from firing while a message box is open and the interval is running.
            rebootTimer.Stop();
            //----------------------------------------------------------
            if (reboot_cnt++ < 40)
            {
                m_Main.UpdateProgress(PluginCulture.GetString("Msg.RebootingDevice", "Riavvio del dispositivo in corso ..."), (reboot_cnt*100)/40, true);
                //
                // dopo 2 secondi posso controllare se l'MdI funziona
                //
                if (reboot_cnt > 2 && HostHandler.GetHostStatus() == HostHandler.HostStatus.Running_OK)
                {
                    // Clearing every file's flag makes NeedToReboot return false until some file
                    // sets a flag again.
                    for(int i=0; i<xmlConfigFiles.Count; i++)
                    {
                        xmlConfigFiles[i].RebootRequired = false;
                    }

                    XtraMessageBox.Show(
                        PluginCulture.GetString("Msg.RebootOk", "Il dispositivo é stato riavviato."), 
                        PluginCulture.GetString("Msg.Information", "Informazione"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

                    // Ripristina interfaccia principale
                    m_Main.Cursor = Cursors.Default;
                    m_Main.UpdateProgress("", 0, false);
                }
                else
                {
                    // Riprova in attesa che l'MdI sia operativo
                    rebootTimer.Start();
                }
            }
            //----------------------------------------------------------
            // TIMEOUT !
            else
            {
                // Ripristina interfaccia principale
                m_Main.Cursor = Cursors.Default;
                m_Main.UpdateProgress("", 0, false);

                XtraMessageBox.Show(
                    PluginCulture.GetString("Msg.RebootTimeout", "Riavvio del dispositivo fallito (Timeout)."), 
                    PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

    }
}
