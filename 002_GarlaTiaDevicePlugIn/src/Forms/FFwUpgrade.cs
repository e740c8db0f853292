/*
 * Lets the user pick a zipped firmware package, checks that it is meant for this application,
 * uploads it to the device over FTP and then polls until the device reports the new firmware
 * running. beFile_ButtonClick reads FirmwareInfo.xml from the package and stores its name, version
 * and install path. btnAction_Click starts DownloadFTP, which removes the old Firmware.xml status
 * file, streams the package to fw_update and then starts tmTimeout. Each tick pings the device and
 * reads Firmware.xml until name, version and status match or the tick count runs out. The
 * downloading flag is the shared state: it turns btnAction into an abort button and blocks closing
 * the form.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zip;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using Echelon.LNS.Interop;
using Echelon.LNS.Plugin;
using Echelon.LNS.DatabaseLibrary;

namespace GarlaTia.DevicePlugIn.Forms
{
    /// <summary>
    /// Form per l'upgrade del firmware dei GarlaTia
    /// </summary>
    public partial class FFwUpgrade : XtraForm
    {
        /// <summary>
        /// Used only when the FirmwareInfo.xml entry in the package is encrypted; unencrypted
        /// entries are extracted without it.
        /// </summary>
        const String FW_UPDATE_PWD = "<FW_UPDATE_PASSWORD>";
        /// <summary>
        /// Set false only by a successful check in tmTimeout_Tick or by Abort; while true,
        /// btnAction aborts and FormClosing cancels the close.
        /// </summary>
        Boolean downloading = false;
        /// <summary>
        /// Expected firmware name; a package whose FirmwareInfo Name differs is rejected.
        /// </summary>
        String appName;
        /// <summary>
        /// Directory on the device's FTP server, from the package's InstallPath; used in both the
        /// upload URL and the Firmware.xml status URL.
        /// </summary>
        String installPath;
        /// <summary>
        /// Version from the package; the reboot check compares it with the Version reported in the
        /// device's Firmware.xml.
        /// </summary>
        String newFwVersion;
        String newFwName;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="app_name">nome dell'applicazione</param>
        public FFwUpgrade(String app_name)
        {
            InitializeComponent();
            // The designer title is passed as the fallback text.
            Text = PluginCulture.GetString("FFwUpgrade.FFwUpgrade", Text);
            appName = app_name;
            PluginCulture.Translate(this);
            // Set after Translate so that this Start text is the one shown on the button.
            btnAction.Text = PluginCulture.GetString("Msg.Start", "Avvia");
        }

        #region EVENT HANDLERS
        /// <summary>
        /// Sfoglia per la selezione del file del firmware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void beFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            string currDir = AppDomain.CurrentDomain.BaseDirectory;

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // Path and Start are set before the package is parsed; on failure the catch
                    // clears the path, and btnAction_Click then does nothing because it requires
                    // non-empty text.
                    beFile.Text = openDialog.FileName;
                    btnAction.Enabled = true;
                    // Scans the zip entries for FirmwareInfo.xml and stops at the first match.
                    foreach (ZipEntry zip_entry in ZipFile.Read(beFile.Text))
                    {
                        if (!zip_entry.IsDirectory)
                        {
                            if (zip_entry.FileName == "FirmwareInfo.xml")
                            {
                                // Extracted into memory and decoded as ASCII, then parsed as XML.
                                MemoryStream output = new MemoryStream();
                                if (zip_entry.UsesEncryption)
                                    zip_entry.ExtractWithPassword(output, FW_UPDATE_PWD);
                                else
                                    zip_entry.Extract(output);

                                byte[] bytes = output.ToArray();
                                doc.LoadXml(Encoding.ASCII.GetString(bytes, 0, bytes.Length));
                                break;
                            }
                        }
                    }
                    // If no FirmwareInfo.xml was found, doc is empty, SelectSingleNode returns
                    // null and this line throws, so the catch reports invalid firmware. The
                    // expected layout is a FirmwareInfo root with Name, Version and InstallPath
                    // children.
                    newFwName = doc.SelectSingleNode("FirmwareInfo").SelectSingleNode("Name").InnerText;
                    newFwVersion = doc.SelectSingleNode("FirmwareInfo").SelectSingleNode("Version").InnerText;
                    installPath = doc.SelectSingleNode("FirmwareInfo").SelectSingleNode("InstallPath").InnerText;

                    // On a name mismatch only the path is cleared; the stored name, version and
                    // path are overwritten by the next valid selection.
                    if (newFwName != appName)
                    {
                        XtraMessageBox.Show(PluginCulture.GetString("Msg.WrongFirwmare", "Il file selezionato contiene l'immagine di un'altra applicazione."),
                                            PluginCulture.GetString("Msg.Warning", "Avvertimento"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        beFile.Text = "";
                    }
                }
                catch (Exception)
                {
                    XtraMessageBox.Show(PluginCulture.GetString("Msg.InvalidFirwmare", "Firmware non valido"),
                                        PluginCulture.GetString("Msg.Error", "Errore"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    beFile.Text = "";
                }
            }
        }

        /// <summary>
        /// Avvio/Annullamento dell'operazione di download del firmware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAction_Click(object sender, EventArgs e)
        {
            // The same button starts the upload or, while one is running, aborts it.
            if (downloading)
            {
                Abort();
                XtraMessageBox.Show(PluginCulture.GetString("Msg.DownloadAborted", "Aggiornamento interrotto dall'utente."),
                                    PluginCulture.GetString("Msg.Warning", "Avvertimento"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (beFile.Text != "")
            {
                // Flag first, so FormClosing refuses to close the form from here on.
                downloading = true;
                btnClose.Enabled = false;
                pbDownload.Position = 0;
                lAction.Text = PluginCulture.GetString("Msg.DownloadingFirmware", "Download del firmware in corso ...");
                lAction.Visible = true;
                btnAction.Text = PluginCulture.GetString("Msg.Abort", "Annulla");
                btnAction.ImageIndex = 1;
                // Repaints now because the upload runs synchronously on the UI thread and the form
                // would not redraw otherwise.
                Update();
                DownloadFTP();
            }
        }

        /// <summary>
        /// Chiusura della form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Chiusura della form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FFwUpgrade_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (downloading)
                e.Cancel = true;
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Download del firmware via FTP
        /// </summary>
        public void DownloadFTP()
        {
            try
            {
                // Deleting the old status file first keeps the later polling from reading a status
                // written before the upgrade; any failure, such as the file not existing, is
                // ignored.
                try
                {
                    String url = String.Format("ftp://{0}/{1}/Firmware.xml", teIpAddress.Text, installPath);
                    FtpWebRequest request_del = (FtpWebRequest)WebRequest.Create(url);
                    request_del.Method = WebRequestMethods.Ftp.DeleteFile;
                    request_del.Credentials = new NetworkCredential(teUserName.Text, tePwd.Text);
                    request_del.Timeout = 2000;
                    using (FtpWebResponse response_del = (FtpWebResponse)request_del.GetResponse()) { }
                }
                catch { }

                // upload del firmware
                String url1 = String.Format("ftp://{0}/{1}/fw_update", teIpAddress.Text, installPath);
                // The whole package file, not its extracted contents, is uploaded in binary mode
                // as fw_update.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url1);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(teUserName.Text, tePwd.Text);
                request.UseBinary = true;
                request.Timeout = 2000;

                using (Stream requestStream = request.GetRequestStream())
                {
                    byte[] buffer = new byte[1024];
                    int total_readed = 0;
                    int readed = 0;
                    FileStream inputStream = File.OpenRead(beFile.Text);
                    // Maximum is the file length in bytes, so incrementing by bytes read fills the
                    // bar exactly; the int cast holds only for files below 2 GB.
                    pbDownload.Properties.Maximum = (int)inputStream.Length;
                    // Ends when Read returns 0, and the final Write of 0 bytes writes nothing. A
                    // 2500-byte file reads 1024, 1024, 452, then 0.
                    do
                    {
                        readed = inputStream.Read(buffer, 0, 1024);
                        requestStream.Write(buffer, 0, readed);
                        total_readed += readed;
                        pbDownload.Increment(readed);
                        Update();
                    } while (readed != 0);

                    inputStream.Close();
                }

                // The bar is reused as the reboot countdown: maximum 100, one step per tick, so
                // with the 1000 ms interval the device has roughly 100 seconds to come back.
                pbDownload.Properties.Maximum = 100;
                pbDownload.Position = 0;
                lAction.Text = PluginCulture.GetString("Msg.RebootingDevice", "Reboot del dispositivo in corso ...");
                Update();
                // Polling begins. The return skips the catch, but the finally block still runs.
                tmTimeout.Start();
                return;
            }
            catch (Exception ex)
            {
                // After an upload error, downloading stays true and btnAction still shows Abort,
                // so clicking it runs Abort to reset the form.
                XtraMessageBox.Show(PluginCulture.GetString("Msg.FirmwareDownloadError", "Si é verificato un errore durante l'aggiornamento del firmware.\n") + ex.Message,
                                    PluginCulture.GetString("Msg.Error", "Errore"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Also runs after a successful upload, so Close is enabled during polling, but
                // FormClosing still cancels while downloading is true.
                btnClose.Enabled = true;
            }
        }
        /// <summary>
        /// Verifico se il FW da un segnale di up&amp;run
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmTimeout_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopped at the start of each tick so a slow ping or FTP call cannot overlap the
                // next tick; every path that keeps polling restarts it.
                tmTimeout.Stop();
                pbDownload.Increment(1);
                Update();
                // Gives up after 100 ticks, because each tick adds 1 toward the maximum of 100.
                if (pbDownload.Position >= 100)
                {
                    XtraMessageBox.Show(PluginCulture.GetString("Msg.FirmwareDownloadError", "Si é verificato un errore durante l'aggiornamento del firmware (Timeout).\n"),
                                        PluginCulture.GetString("Msg.Error", "Errore"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Abort();
                    return;
                }

                Ping myPing = new Ping();
                // A 200 ms ping; no reply means the device is still rebooting, so the timer
                // restarts and the check repeats.
                PingReply reply = myPing.Send(IPAddress.Parse(teIpAddress.Text), 200);
                if (reply.Status != IPStatus.Success)
                {
                    tmTimeout.Start();
                    return;
                }

                String url = String.Format("ftp://{0}/{1}/Firmware.xml", teIpAddress.Text, installPath);
                FtpWebRequest request_del = (FtpWebRequest)WebRequest.Create(url);
                request_del.Method = WebRequestMethods.Ftp.DownloadFile;
                request_del.Credentials = new NetworkCredential(teUserName.Text, tePwd.Text);
                // The status file must answer within 500 ms; a timeout throws and the catch
                // retries on the next tick.
                request_del.Timeout = 500;
                using (FtpWebResponse response = (FtpWebResponse)request_del.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(reader);
                            XmlNode name = doc.SelectSingleNode("Firmware").SelectSingleNode("Name");
                            XmlNode version = doc.SelectSingleNode("Firmware").SelectSingleNode("Version");
                            XmlNode status = doc.SelectSingleNode("Firmware").SelectSingleNode("Status");

                            // All three fields must match. A readable status file with any
                            // mismatch ends the upgrade with an error instead of retrying.
                            if ((name.InnerText == newFwName) && (version.InnerText == newFwVersion) && (status.InnerText == "OK"))
                            {
                                downloading = false;
                                tmTimeout.Stop();
                                pbDownload.Position = pbDownload.Properties.Maximum;
                                lAction.Visible = false;
                                btnAction.Text = PluginCulture.GetString("Msg.Start", "Avvia");
                                btnAction.ImageIndex = 0;
                                btnClose.Enabled = true;
                                XtraMessageBox.Show(PluginCulture.GetString("Msg.DownloadOk", "Aggiornamento del firmware eseguito correttamente.\n") + "\nFirmware : " + newFwName + "\nVersione : " + newFwVersion,
                                                    PluginCulture.GetString("Msg.Information", "Informazione"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                XtraMessageBox.Show(PluginCulture.GetString("Msg.FirmwareDownloadError", "Si é verificato un errore durante l'aggiornamento del firmware (Timeout).\n"),
                                                    PluginCulture.GetString("Msg.Error", "Errore"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Abort();
                            }

                        }
                    }
                }
            }
            catch
            {
                // Any exception is treated as the device not being ready yet, whether the FTP
                // server is unavailable or a status node is missing (null). Retries remain bounded
                // by the 100-tick limit.
                tmTimeout.Start();
            }
        }

        /// <summary>
        /// Abort del processo di download
        /// </summary>
        private void Abort()
        {
            // Resets the flag, timer and buttons but keeps the chosen file in beFile, so the same
            // package can be tried again.
            downloading = false;
            tmTimeout.Stop();
            pbDownload.Position = 0;
            btnAction.Text = PluginCulture.GetString("Msg.Start", "Avvia");
            btnAction.ImageIndex = 0;
            lAction.Visible = false;
            btnClose.Enabled = true;
        }
        #endregion
    }
}
