using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Rows;
using GarlaTia.DevicePlugIn;
using GarlaTia.DevicePlugIn.Forms;
using Ionic.Zip;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The plug-in's jobs on the device, opened as the network tool opens it, against the running
    /// firmware of one board. Each test starts from a database with no records of the plug-in.
    /// </summary>
    public class DeviceJobsTests : IClassFixture<PluginBoard>
    {
        /// <summary>
        /// The message a new database brings up when the plug-in opens: it has no records, so every
        /// setting starts from its default.
        /// </summary>
        const string ALL_DEFAULTS = "Tutti i parametri sono stati impostati con i valori di default.";
        /// <summary>
        /// The question that ends every write. The tests answer No, so the board is not rebooted.
        /// </summary>
        const string ASK_REBOOT = "Per attivare i nuovi parametri é necessario riavviare il dispositivo.\nProcedere ?";
        readonly PluginBoard board;

        public DeviceJobsTests(PluginBoard board)
        {
            this.board = board;
            board.Use();
        }

        /// <summary>Opens the plug-in on a new database; the system settings keep the board's ports,
        /// so that a reboot after a write finds its web and gateway servers where they were.</summary>
        PluginWindow Open(string lonMarkObject = null)
        {
            // A new database for every window, so no test sees settings left by another.
            board.NewDatabase();
            PluginWindow w = new PluginWindow(lonMarkObject);
            // This message is expected on every open, since the database was just made.
            Assert.Equal(ALL_DEFAULTS, w.Answer("OK"));
            // The ports are set only after loading, because loading sets every value to its
            // default, ports included.
            w.Loaded().Do(() =>
            {
                Config.SYSConfig.HTTPPort = board.HttpPort;
                Config.SYSConfig.OmniGTWPort = board.GtwPort;
                return null;
            });
            return w;
        }

        static object Page(PluginWindow w, string page)
        {
            return PluginWindow.Field(w.Main, page);
        }

        /// <summary>Edits a row of a page's grid, as an edit posted by the user.</summary>
        static void Edit(PluginWindow w, string page, string row, object value)
        {
            // The value goes straight into the row, with no text typed into its editor. Type below
            // goes through the editor.
            w.Do(() => ((EditorRow)PluginWindow.Field(Page(w, page), row)).Properties.Value = value);
        }

        /// <summary>Saves, writes all or only what changed (here all five files, none of them written
        /// yet), and declines the reboot that follows; returns the firmware's loads of the files.</summary>
        string Write(PluginWindow w, bool all)
        {
            // Drops what the console printed before, so the loads read below are this write's own.
            board.Skip();
            w.Call("btnSave_Click");
            w.Call(all ? "btnDownloadAll_Click" : "btnDownloadModified_Click");
            // The longer wait covers the upload of every file, since the question comes only after
            // the upload.
            Assert.Equal(ASK_REBOOT, w.Answer("No", 120));
            string uploaded = "";
            // One load line per file, read in the order the firmware prints them.
            for (int i = 0; i < 5; i++)
                uploaded += board.Expect("uploaded.", 10);
            return uploaded;
        }

        /// <summary>The firmware's configuration properties of a LonMark object, from its console.</summary>
        string Cps(string lonMarkObject, string last)
        {
            board.Skip();
            // The object's keys carry their own returns (for example "2\r3\r"). The returns after
            // them go on through the listing until the property named by last appears, and q
            // leaves the menu.
            board.Type("4\r4\r" + lonMarkObject + new string('\r', 30) + "q\r");
            return board.Expect(last);
        }

        string Info()
        {
            board.Skip();
            board.Type("1\r");
            // Reads the status page up to its last line. The return that follows leaves the page,
            // so the next command starts from the menu.
            string info = board.Expect("Periodic Task");
            board.Type("\r");
            return info;
        }

        [Fact]
        public void ToolCommandsOpenThePageOfTheirObjectAndShowTheDeviceState()
        {
            // Each entry holds the object named on the command line, the page that must show, and
            // the title's suffix. Without an object, no page shows and the title has no suffix.
            foreach (var command in new[] { Tuple.Create((string)null, (string)null, ""), Tuple.Create("Node Object", "m_FNodeObj", " - Node Object"),
                Tuple.Create("Gate[3]", "m_FGate", " - Gate[3]"), Tuple.Create("DI[1]", "m_FDI", " - DI[1]"), Tuple.Create("DO", "m_FDO", " - DO") })
                using (PluginWindow w = Open(command.Item1))
                {
                    Assert.Equal("Northwind GarlaTia Plugin" + command.Item3, w.Do(() => w.Main.Text));
                    // Pages that were never made are null, so ?. counts them as not shown. With no
                    // page shown, FirstOrDefault gives null, which matches the first entry.
                    Assert.Equal(command.Item2, w.Do(() => new[] { "m_FNodeObj", "m_FGate", "m_FDI", "m_FDO" }.FirstOrDefault(p => ((Form)Page(w, p))?.Visible == true)));
                    Assert.Equal(" Dispositivo: Door 1  ", w.Status("tsDeviceName"));
                    Assert.Equal(" Versione: 1.0.0  ", w.Status("tsDeviceVersion"));
                    Assert.Equal(" OK - ONLINE ", w.Status("tsDeviceState"));
                }
        }

        [Fact]
        public void LanguageChosenInTheOptionsTranslatesTheWindowAndItsMessages()
        {
            // The window's thread runs the steps as it runs clicks, without the culture of this thread.
            using (PluginWindow w = Open())
            using (ExecutionContext.SuppressFlow())
            {
                Func<int, string> choose = language =>
                {
                    w.Call("btnOptions_Click");
                    FOptions options = w.Dialog<FOptions>();
                    w.Do(() =>
                    {
                        ((ComboBoxEdit)PluginWindow.Field(options, "cbLanguage")).SelectedIndex = language;
                        ((Button)PluginWindow.Field(options, "btnOk")).PerformClick();
                        return null;
                    });
                    // The caption is read only once the dialog has closed.
                    w.Until(() => !(bool)w.Do(() => options.Visible));
                    return w.Status("btnSave");
                };
                Assert.Equal("Save", choose(PluginCulture.EN));
                // The reboot question shows that messages follow the language too. No keeps the
                // board running.
                w.Call("btnReboot_ItemClick");
                Assert.Equal("Reboot the device?", w.Answer("No"));
                // Back to Italian. The choice is kept in the settings (see OptionsAreKept), and
                // the other tests expect the Italian texts.
                Assert.Equal("Salva", choose(PluginCulture.IT));
            }
        }

        [Fact]
        public void DeviceStateIsRefreshedEveryFiveSeconds()
        {
            string tbs = Path.Combine(board.Run, "config", "tbs_driver.xml");
            // A new run may not have the config folder yet.
            Directory.CreateDirectory(Path.GetDirectoryName(tbs));
            using (PluginWindow w = Open())
            {
                // Enabled with a client that has an empty address gives the error state. The test
                // does nothing else, so only the periodic refresh can show it.
                File.WriteAllText(tbs, "<TBSDriver><Enable>1</Enable><Clients><Client Addr=\"\" /></Clients></TBSDriver>");
                w.Until(() => w.Status("tsDeviceState") == " CONFIG ERROR ", 10);
                // Disabled with no clients brings the state back to OK.
                File.WriteAllText(tbs, "<TBSDriver><Enable>0</Enable><Clients /></TBSDriver>");
                w.Until(() => w.Status("tsDeviceState") == " OK - ONLINE ", 10);
            }
        }

        [Fact]
        public void SystemSettingsReachTheFirmware()
        {
            // A port nobody uses, so the firmware can open it after it loads the settings.
            int port = Firmware.Tests.Board.FreePort();
            using (PluginWindow w = Open())
            {
                w.Call("ShowSysConfigForm");
                // The page is made when it is first shown. Until then its field is null.
                w.Until(() => (bool)w.Do(() => ((Form)Page(w, "m_FSysConfig"))?.Visible == true));
                Edit(w, "m_FSysConfig", "rowHTTPPort", port);
                Edit(w, "m_FSysConfig", "rowFTPPwd", "ftp-77");
                Edit(w, "m_FSysConfig", "rowLogDays", 77);
                Assert.Contains("sys_config.xml] uploaded.", Write(w, false));
                // The firmware loads the file once it has written it
                w.Until(() => board.Registry("software/omnibus").Contains(">" + port + "<"), 10);
            }
            // The FTP password ends up as a user:password line, here "admin:ftp-77".
            Assert.Equal("admin:ftp-77\n", File.ReadAllText(Path.Combine(board.Run, "ftp.user")));
            Assert.Matches("name=\"HTTPPort\"\\s+type=\"int\">" + port + "<", board.Registry("software/omnibus"));
            // Menu 2 lists the system settings; the log days are printed before item [6].
            board.Type("2\r");
            Assert.Contains("[77 day(s)]", board.Expect("[6]"));
            board.Type("q\r");
        }

        [Fact]
        public void NodeObjectReachesTheFirmware()
        {
            using (PluginWindow w = Open("Node Object"))
            {
                Edit(w, "m_FNodeObj", "rowLocation", "Hall C");
                // The firmware keeps this value times ten: 2.5 is read back as 25.
                Edit(w, "m_FNodeObj", "rowMaxSendT_nvoMasterAlm", 2.5m);
                Write(w, false);
            }
            // Cps stops at the property's name. The rest of its line holds the value.
            string cps = Cps("1\r", "cpMasterAlm_MaxSendTime") + board.Expect("\n");
            Assert.Contains("cpLocation = Hall C", cps);
            Assert.Contains("cpMasterAlm_MaxSendTime = 25", cps);
        }

        [Fact]
        public void GateReachesTheFirmware()
        {
            using (PluginWindow w = Open("Gate[3]"))
            {
                Edit(w, "m_FGate", "rowBadgePinTimeout", 7.5m);
                Write(w, false);
            }
            // 7.5 in the grid, 75 on the firmware.
            Assert.Contains("BadgePinWaitTime : 75", Cps("2\r3\r", "PreAlarmOff"));
        }

        [Fact]
        public void DigitalInputReachesTheFirmware()
        {
            using (PluginWindow w = Open("DI[1]"))
            {
                Edit(w, "m_FDI", "rowOnTimer", 1.5m);
                Write(w, false);
            }
            // 1.5 in the grid, 15 on the firmware.
            Assert.Contains("OnDelay        : 15", Cps("3\r1\r", "UserOffValue"));
        }

        [Fact]
        public void DigitalOutputReachesTheFirmware()
        {
            using (PluginWindow w = Open("DO"))
            {
                Edit(w, "m_FDO", "rowOnTimer", 3.5m);
                Write(w, false);
            }
            // 3.5 in the grid, 35 on the firmware.
            Assert.Contains("OnDelay         : 35", Cps("4\r", "ReturnOffDelay"));
        }

        [Fact]
        public void UartDriversReachTheFirmware()
        {
            using (PluginWindow w = Open())
            {
                // Page 1 is COM2, as the status shows at the end. Page 0 is COM1.
                w.Call("ShowUartDriversForm", 1);
                w.Until(() => (bool)w.Do(() => ((Form)Page(w, "m_FUartDriver"))?.Visible == true));
                // Passing through 0 makes the choice of 2 a change, whatever was selected before.
                w.Do(() => DriverType(w).SelectedIndex = 0);
                w.Do(() => DriverType(w).SelectedIndex = 2);
                w.Call("ShowUartDriversForm", 0);
                w.Do(() =>
                {
                    object page = Page(w, "m_FUartDriver");
                    ((ComboBoxEdit)PluginWindow.Field(page, "cbDriverType")).SelectedIndex = 0;
                    ((ToggleSwitch)PluginWindow.Field(page, "tglAperioDriver")).IsOn = true;
                    ((Button)PluginWindow.Field(page, "btnAperioAdd")).PerformClick();
                    return null;
                });
                Edit(w, "m_FUartDriver", "rowAperioAddress", 5);
                Edit(w, "m_FUartDriver", "rowAperioGate", "Varco 1");
                Edit(w, "m_FUartDriver", "rowAperioReader", "Lettore 1");
                Assert.Contains("com1_driver.xml] uploaded.", Write(w, false));
                w.Call("ShowUartDriversForm", 1);
                // Coming back to COM2 after the write, the page still shows no driver.
                Assert.Equal("Driver non utilizzato", w.Do(() => DriverType(w).Text));
            }
            string info = Info();
            // COM1 runs the driver configured above. COM2 has none and is stopped.
            Assert.Contains("COM1 driver  : RUNNING", info);
            Assert.Contains("COM2 driver  : STOPPED", info);
        }

        static ComboBoxEdit DriverType(PluginWindow w)
        {
            return (ComboBoxEdit)PluginWindow.Field(Page(w, "m_FUartDriver"), "cbDriverType");
        }

        [Fact]
        public void TbsDriverReachesTheFirmware()
        {
            using (PluginWindow w = Open())
            {
                w.Call("ShowTbsDriversForm");
                w.Until(() => (bool)w.Do(() => ((Form)Page(w, "m_FTbsDriver"))?.Visible == true));
                w.Do(() =>
                {
                    object page = Page(w, "m_FTbsDriver");
                    ((ToggleSwitch)PluginWindow.Field(page, "tglTbsDriver")).IsOn = true;
                    ((Button)PluginWindow.Field(page, "btnTbsAdd")).PerformClick();
                    return null;
                });
                Edit(w, "m_FTbsDriver", "rowIPAddress", "127.0.0.9");
                Write(w, false);
            }
            Assert.Contains("TBS - 1 client(s) configured", Info());
        }

        /// <summary>Types into a row's editor as a user does: focuses it, enters the text and leaves it
        /// with Tab; returns what the editor shows then.</summary>
        static string Type(PluginWindow w, string page, string row, string text)
        {
            // The editor belongs to the window's thread, so every step reaches it through Do.
            Control editor = (Control)w.Do(() => PluginWindow.Field(PluginWindow.Field(Page(w, page), row), "Editor"));
            w.Do(() => editor.Focus());
            w.Do(() => editor.Text = text);
            // Leaving the editor, as Tab does, is what makes it validate and post the text.
            w.Do(() => editor.Parent.SelectNextControl(editor, true, true, true, true));
            // A rejected text is replaced by the last accepted value, and that is what comes back
            // here.
            return (string)w.Do(() => editor.Text);
        }

        [Fact]
        public void TypedNumberIsWritten()
        {
            using (PluginWindow w = Open("DO"))
            {
                Type(w, "m_FDO", "rowOnTimer", "4");
                Write(w, false);
            }
            // The typed "4" is stored as 40, times ten like the grid's values.
            Assert.Contains("<OnDelay>40</OnDelay>", File.ReadAllText(Path.Combine(board.Run, "config", "lon_config.xml")));
        }

        [Fact]
        public void TypedAddressIsTakenOnlyWhenWellFormed()
        {
            using (PluginWindow w = Open())
            {
                w.Call("ShowSysConfigForm");
                w.Until(() => (bool)w.Do(() => ((Form)Page(w, "m_FSysConfig"))?.Visible == true));
                Assert.Equal("10.0.0.254", Type(w, "m_FSysConfig", "rowDefGateway", "10.0.0.254"));
                // 300 is not a valid byte, so the editor goes back to the address taken before.
                Assert.Equal("10.0.0.254", Type(w, "m_FSysConfig", "rowDefGateway", "192.168.300.1"));
                Assert.Equal("10.0.0.254", w.Do(() => Config.SYSConfig.DefGateway));
            }
        }

        [Fact]
        public void SavedSettingsAreReadBackAtTheNextOpen()
        {
            using (PluginWindow w = Open())
            {
                // Set in the settings directly, with no page involved. That alone must mark them
                // as unsaved.
                w.Do(() => Config.SYSConfig.SysLogDays = 55);
                Assert.True((bool)w.Do(() => Config.NeedToSave()));
                w.Call("btnSave_Click");
                // Saving finishes on the window's thread, after the click returns.
                w.Until(() => !(bool)w.Do(() => Config.NeedToSave()));
            }
            // No new database here: the window reads the one just saved, so no defaults message
            // comes up.
            using (PluginWindow w = new PluginWindow().Loaded())
            {
                Assert.Equal(55, w.Do(() => Config.SYSConfig.SysLogDays));
                Assert.False((bool)w.Do(() => Config.NeedToSave()));
                // Saved but never written, the settings still have to go to the device.
                Assert.True((bool)w.Do(() => Config.NeedToDownload()));
            }
        }

        [Fact]
        public void WriteAllSendsEveryFileThenOnlyWhatChanged()
        {
            using (PluginWindow w = Open())
            {
                string all = Write(w, true);
                foreach (string file in new[] { "lon_config.xml", "com1_driver.xml", "com2_driver.xml", "sys_config.xml" })
                    Assert.Contains(file + "] uploaded.", all);
                Assert.False((bool)w.Do(() => Config.NeedToDownload()));
                // The file the firmware holds is the same as the bytes the plug-in kept for it.
                Assert.Equal(File.ReadAllText(Path.Combine(board.Run, "config", "com2_driver.xml")), Encoding.UTF8.GetString(((MemoryStream)PluginWindow.Field(Config.COM2DriverConfig, "dataStream")).ToArray()));

                // Flipping one flag changes only the TBS file.
                w.Do(() => Config.TBSDriverConfig.DriverEnabled = !Config.TBSDriverConfig.DriverEnabled);
                board.Skip();
                w.Call("btnSave_Click");
                w.Call("btnDownloadModified_Click");
                Assert.Equal(ASK_REBOOT, w.Answer("No", 60));
                string written = board.Expect("uploaded.");
                Assert.EndsWith("tbs_driver.xml] uploaded.", written);
                // The same index from both ends means "uploaded." appears once, so only one file
                // went.
                Assert.Equal(written.IndexOf("uploaded."), written.LastIndexOf("uploaded."));
            }
        }

        [Fact]
        public void ReadFromTheDeviceTakesItsFilesAndSetsAnInvalidOneToDefaults()
        {
            string config = Path.Combine(board.Run, "config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "tbs_driver.xml"), "<TBSDriver><Enable>1</Enable><Clients><Client Addr=\"127.0.0.8\"><Name>Turnstile</Name></Client></Clients></TBSDriver>");
            // An empty file does not parse, and the plug-in replaces it with defaults and says so.
            File.WriteAllText(Path.Combine(config, "com2_driver.xml"), "");
            using (PluginWindow w = Open())
            {
                w.Call("btnUpload_Click");
                Assert.Contains("[ com2_driver.xml ] : Formato non valido -> impostato valori di default.", w.Answer("OK", 60));
                Assert.Equal("Turnstile", w.Do(() => Config.TBSDriverConfig.Clients[0].Name));
                // Reading from the device keeps the board's gateway port, so the state below can
                // still be OK.
                Assert.Equal(board.GtwPort, w.Do(() => Config.SYSConfig.OmniGTWPort));
                Assert.Equal(" OK - ONLINE ", w.Status("tsDeviceState"));
            }
        }

        [Fact]
        public void ExportedFileIsImportedAndAWrongFileIsRefused()
        {
            // Both files go in the board's data folder, which the dialogs below start from.
            string file = Path.Combine(board.Data, "site.dat"), wrong = Path.Combine(board.Data, "wrong.dat");
            using (ZipFile zip = new ZipFile())
            {
                // A zip the plug-in did not write. Importing it must be refused and leave the
                // settings as they are.
                zip.AddEntry("1", "<SysConfig />");
                zip.Comment = "0000000000000000|1|0";
                zip.Save(wrong);
            }
            using (PluginWindow w = Open())
            {
                w.Do(() => Config.SYSConfig.SysLogDays = 33);
                // The two dialogs open in the data folder, so Pick finds the files there.
                w.Do(() => ((FileDialog)PluginWindow.Field(w.Main, "saveFileDialog")).InitialDirectory = ((FileDialog)PluginWindow.Field(w.Main, "openFileDialog")).InitialDirectory = board.Data);
                w.Call("btnExport_Click");
                // Exporting unsaved changes first needs them saved; Yes saves the 33.
                Assert.StartsWith("Prima di esportare i dati é necessario salvare le modifiche.", w.Answer("Yes"));
                w.Pick((FileDialog)PluginWindow.Field(w.Main, "saveFileDialog"), file);
                Assert.Equal("Esportazione dei dati eseguita correttamente.", w.Answer("OK"));

                // Changed after the export, so the import has something to undo.
                w.Do(() => Config.SYSConfig.SysLogDays = 44);
                w.Call("btnImport_Click");
                w.Pick((FileDialog)PluginWindow.Field(w.Main, "openFileDialog"), file);
                Assert.Equal("Importazione dei dati eseguita correttamente.", w.Answer("OK"));
                Assert.Equal(33, w.Do(() => Config.SYSConfig.SysLogDays));

                w.Call("btnImport_Click");
                w.Pick((FileDialog)PluginWindow.Field(w.Main, "openFileDialog"), wrong);
                Assert.Equal("Il formato del file selezionato non é valido.", w.Answer("OK"));
                // The refused import left the settings alone.
                Assert.Equal(33, w.Do(() => Config.SYSConfig.SysLogDays));
            }
        }

        [Fact]
        public void RebootRestartsTheFirmwareAndTheStateReturnsToOk()
        {
            using (PluginWindow w = Open())
            {
                board.Skip();
                w.Call("btnReboot_ItemClick");
                Assert.Equal("Riavviare il dispositivo ?", w.Answer("Yes"));
                // The firmware starts again; this line shows its restart has begun.
                board.Expect("Initializing Periodic Task", 60);
                Assert.Equal("Il dispositivo é stato riavviato.", w.Answer("OK", 60));
                // The firmware must be up again before the state can come back to OK.
                board.Running();
                w.Until(() => w.Status("tsDeviceState") == " OK - ONLINE ", 10);
            }
        }

        /// <summary>
        /// The board answers FTP on port 21 of the address the user types; its stand-in listens on
        /// a free port, where this sends the requests for 127.0.0.1.
        /// </summary>
        class FtpRoute : IWebRequestCreate
        {
            public int Port;

            public WebRequest Create(Uri uri)
            {
                // Only the port changes; the scheme, host and path of the request stay as they
                // were.
                return WebRequest.Create(new UriBuilder(uri) { Port = Port }.Uri);
            }
        }

        [Fact]
        public void FirmwareUpgradeInstallsThePackageAndTheDeviceReportsIt()
        {
            string build = Path.Combine(Firmware.Tests.Board.Top, "001_ZallaNex", "bin", "Debug", "net48");
            // Three parts of the build's version, for example "1.0.0", the form the device
            // reports.
            string version = AssemblyName.GetAssemblyName(Path.Combine(build, "GarlaTia.exe")).Version.ToString(3);
            string package = Path.Combine(board.Data, "GarlaTia.fmw");
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("FirmwareInfo.xml", Encoding.ASCII.GetBytes("<FirmwareInfo><Name>GarlaTia</Name><Version>" + version + "</Version><InstallPath>.</InstallPath></FirmwareInfo>"));
                // The program goes at the zip's root, matching the install path ".".
                zip.AddFile(Path.Combine(build, "GarlaTia.exe"), "");
                zip.Save(package);
            }
            // The prefix is registered for the whole process, and it stays after this test.
            WebRequest.RegisterPrefix("ftp://127.0.0.1/", new FtpRoute { Port = board.FtpPort });
            // The file holds "user:password" and a newline; "admin:ftp-77\n" gives "ftp-77".
            string password = File.ReadAllText(Path.Combine(board.Run, "ftp.user")).Trim().Split(':')[1];
            // Removed so that the status read at the end can only come from this install.
            File.Delete(Path.Combine(board.Run, "firmware.xml"));
            using (PluginWindow w = Open())
            {
                w.Call("btnFwUpgrade_ItemClick");
                FFwUpgrade upgrade = w.Dialog<FFwUpgrade>();
                w.Do(() =>
                {
                    ((TextEdit)PluginWindow.Field(upgrade, "teIpAddress")).EditValue = "127.0.0.1";
                    ((TextEdit)PluginWindow.Field(upgrade, "tePwd")).EditValue = password;
                    return null;
                });
                MethodInfo browse = typeof(FFwUpgrade).GetMethod("beFile_ButtonClick", BindingFlags.Instance | BindingFlags.NonPublic);
                w.Do(() => ((FileDialog)PluginWindow.Field(upgrade, "openDialog")).InitialDirectory = board.Data);
                // Posted to the window's thread, because the browse dialog blocks until the test
                // picks the file.
                upgrade.BeginInvoke(new Action(() => browse.Invoke(upgrade, new object[] { null, null })));
                w.Pick((FileDialog)PluginWindow.Field(upgrade, "openDialog"), package);
                // The action button enables only once the package has been read.
                w.Until(() => (bool)w.Do(() => ((Control)PluginWindow.Field(upgrade, "btnAction")).Enabled));
                // Posted as well, since the click runs the upgrade and its messages on the
                // window's thread.
                upgrade.BeginInvoke(new Action(((Button)PluginWindow.Field(upgrade, "btnAction")).PerformClick));
                board.Expect("New firmware successfully installed. Rebooting device ...", 60);
                Assert.Contains("Aggiornamento del firmware eseguito correttamente.", w.Answer("OK", 100));
            }
            Assert.Contains("<Status>OK</Status>", File.ReadAllText(Path.Combine(board.Run, "firmware.xml")));
            // The firmware reboots after installing and must be up again for the next test.
            board.Running();
        }

        [Fact]
        public void OptionsAreKept()
        {
            // The options are kept beyond the window, so they are restored even when an assertion
            // fails.
            try
            {
                using (PluginWindow w = Open())
                {
                    w.Call("btnOptions_Click");
                    FOptions options = w.Dialog<FOptions>();
                    w.Do(() =>
                    {
                        ((ComboBoxEdit)PluginWindow.Field(options, "cbLanguage")).SelectedIndex = 1;
                        ((CheckBox)PluginWindow.Field(options, "chkCheckVersion")).Checked = false;
                        ((Button)PluginWindow.Field(options, "btnOk")).PerformClick();
                        return null;
                    });
                    w.Until(() => !(bool)w.Do(() => options.Visible));
                }
                // A new settings object reads what was stored, not what the dialog holds.
                GarlaTia.DevicePlugIn.Properties.Settings kept = new GarlaTia.DevicePlugIn.Properties.Settings();
                Assert.Equal(1, kept.Language);
                Assert.False(kept.CheckVersion);
            }
            finally
            {
                // Mono's settings provider resets only the values that were read.
                GarlaTia.DevicePlugIn.Properties.Settings saved = new GarlaTia.DevicePlugIn.Properties.Settings();
                // Reset only when the stored values differ from the defaults checked here.
                if (saved.Language != 0 || !saved.CheckVersion)
                    saved.Reset();
            }
        }

        /// <summary>
        /// The manual is the document in the plug-in's folder, handed to the system to open; this
        /// machine has no program for it, so the plug-in names it in its error.
        /// </summary>
        [Fact]
        public void AboutShowsThePluginAndManualNamesItsDocument()
        {
            using (PluginWindow w = Open())
            {
                w.Call("btnInfo_Click");
                FAbout about = w.Dialog<FAbout>();
                Assert.Equal("Northwind GarlaTia Plugin", w.Do(() => ((Control)PluginWindow.Field(about, "lName")).Text));
                Assert.Equal(PluginObject.PluginInfo.Version, w.Do(() => ((Control)PluginWindow.Field(about, "lVersion")).Text));
                // The dialog is closed before the next click, which shows a message of its own.
                w.Do(() => { about.Close(); return null; });

                w.Call("btnDoc_Click");
                Assert.StartsWith("Si é verificato un errore durate l'apertura del documento <GarlaTia.pdf >.", w.Answer("OK"));
                // The document exists, so the error comes from opening it, not from a missing
                // file.
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarlaTia.pdf")));
            }
        }

        [Fact]
        public void ClosingAsksToSaveAndToWrite()
        {
            using (PluginWindow w = Open())
            {
                w.Call("btnClose_ItemClick");
                // Closing with unsaved changes asks to save first, then to write them to the
                // device.
                Assert.Equal("Alcune modifiche non sono state salvate.\nSalvare le modifiche ?", w.Answer("Yes"));
                Assert.Equal("È necessario aggiornare i parametri di configurazione nel dispositivo.\n Eseguire il download ?", w.Answer("Yes"));
                Assert.Equal(ASK_REBOOT, w.Answer("No", 120));
                Assert.True((bool)w.Do(() => w.Main.Visible));
                // After saving and writing, nothing is left to save or write.
                Assert.False((bool)w.Do(() => Config.NeedToSave() || Config.NeedToDownload()));
            }
        }
    }
}
