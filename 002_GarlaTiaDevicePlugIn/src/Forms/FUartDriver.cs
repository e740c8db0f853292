/*
 * Edits the serial-port driver settings held in Config for one of two ports, letting the user pick
 * Aperio, OSDP or no driver and keep each driver's device list. The driver combo's index picks the
 * shown tab and calls InitAPERIO or InitOSDP, which fill the toggle, general rows and device list
 * from the shared comDriver object; choosing a list entry loads that device into the vertical
 * grid. Grid edits flow back into comDriver through the CellValueChanged handlers, guarded by
 * m_Init so that filling controls from code never writes back. List entries and the config
 * collections share indices, and each add or remove touches both.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;

namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class FUartDriver : FTemplate
    {
        #region Variables
        /// <summary>
        /// Port selector passed to InitControls: 0 picks the COM1 configuration, and any other
        /// value picks COM2.
        /// </summary>
        private int m_driver;
        /// <summary>
        /// Configuration object being edited in place; every handler reads and writes through it,
        /// so changes land in Config directly.
        /// </summary>
        private COMDriver comDriver;
        /// <summary>
        /// Device held by the OSDP Copy menu item for later Paste; it stays null until the first
        /// copy, which keeps Paste disabled.
        /// </summary>
        private COMDriver.OSDPConfig.OsdpDevice osdpDevice;
        #endregion

        #region Constructor
        public FUartDriver(MainForm mf, int driver)
        {
            InitializeComponent();

            // With the tab headers hidden, the driver combo is the only way the visible page
            // changes.
            tabControl.ShowTabHeader = DevExpress.Utils.DefaultBoolean.False;

            m_Parent = mf;

            m_driver = driver;

            Translate();
        }

        public override void Translate()
        {
            base.Translate();

            // Translate runs from the constructor and can run again later, so it ends by reloading
            // every control from Config through InitControls.
            PluginCulture.TranslateVGridControl(this, gridParamAperio);
            PluginCulture.TranslateVGridControl(this, gridParamOsdp);
            PluginCulture.TranslateRepositoryItemComboBox(this, riGate_Aperio);
            PluginCulture.TranslateRepositoryItemComboBox(this, riReader_Aperio);
            PluginCulture.TranslateRepositoryItemComboBox(this, riFormat_Aperio);
            PluginCulture.TranslateRepositoryItemComboBox(this, riGate_Osdp);
            PluginCulture.TranslateRepositoryItemComboBox(this, riReader_Osdp);
            PluginCulture.TranslateRepositoryItemComboBox(this, riFormat_Osdp);
            PluginCulture.TranslateRepositoryItemComboBox(this, riColor_Osdp);
            PluginCulture.TranslateRepositoryItemComboBox(this, riAction_Osdp);
            PluginCulture.TranslateRepositoryItemComboBox(this, riEvent_Osdp);
            PluginCulture.TranslateMenu(this, cmOsdp);

            InitControls(m_driver);

            // Dropping the description source to zero rows and back to one makes it ask for its
            // value again, so the description panel is refilled for the current grid.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);

            this.Update();
        }

        public override void InitControls(int driver)
        {
            // Raised so that the combo change below only selects the tab and loads the page,
            // without writing the type back into comDriver.
            m_Init = true;

            m_driver = driver;

            if (driver == 0)
                comDriver = Config.COM1DriverConfig;
            else
                comDriver = Config.COM2DriverConfig;

            // Clearing the selection first means a later selection of the same index still counts
            // as a change, so the tab and page load again, for example after retranslation or a
            // port switch.
            cbDriverType.SelectedIndex = -1;

            Utility.InitComboBox((byte)comDriver.Type, ref cbDriverType);

            m_Init = false;
        }

        private void cbDriverType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The configured type and the tab are both the raw SelectedIndex, so the combo items
            // must stay in DriverType order.
            if (!m_Init)
                comDriver.Type = (COMDriver.DriverType)Utility.GetComboBox(cbDriverType);

            // SelectedIndex -1, set by InitControls while resetting, falls to default and leaves
            // the page alone.
            switch ((COMDriver.DriverType)cbDriverType.SelectedIndex)
            {
                default: return;

                case COMDriver.DriverType.None:
                    tabControl.SelectedTabPage = tpNone;
                    break;

                case COMDriver.DriverType.Aperio:
                    tabControl.SelectedTabPage = tpAperio;
                    InitAPERIO();
                    break;

                case COMDriver.DriverType.OSDP:
                    tabControl.SelectedTabPage = tpOsdp;
                    InitOSDP();
                    break;
            }
        }
        #endregion

        #region APERIO
        public void InitAPERIO()
        {
            // Blocks the toggle, list and grid handlers from writing back while the controls are
            // filled from comDriver.Aperio.
            m_Init = true;

            tglAperioDriver.IsOn = comDriver.Aperio.Enabled;
            rowAperioFormat.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riFormat_Aperio, (int)comDriver.Aperio.Format);

            lbAperioDevices.Items.Clear();

            foreach (COMDriver.AperioConfig.Lock l in comDriver.Aperio.Locks)
                lbAperioDevices.Items.Add(string.Format("{0} - [{1}]", l.Name, l.Address.ToString()));

            // Selecting the first lock raises lbAperioDevices_SelectedIndexChanged, which loads
            // that lock into the grid; with no locks the grid keeps its previous values but
            // catAperio is hidden by UpdateAperioCount.
            if (lbAperioDevices.Items.Count > 0)
                lbAperioDevices.SelectedIndex = 0;

            UpdateAperioCount();

            m_Init = false;
        }

        private void tglAperioDriver_EditValueChanged(object sender, System.EventArgs e)
        {
            if (!m_Init)
                comDriver.Aperio.Enabled = tglAperioDriver.IsOn;

            // The panel follows the toggle even while initializing, so a disabled driver shows its
            // devices greyed out but keeps them.
            panelAperio.Enabled = tglAperioDriver.IsOn;
        }

        private void lbAperioDevices_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int selectedDevice = lbAperioDevices.SelectedIndex;

            // Set so that loading the lock's values into the rows does not come back through
            // gridParamAperio_CellValueChanged; it is cleared at the end even when this runs
            // nested inside InitAPERIO.
            m_Init = true;

            if (selectedDevice >= 0)
            {
                COMDriver.AperioConfig.Lock l = comDriver.Aperio.Locks[selectedDevice];

                rowAperioName.Properties.Value = l.Name;
                rowAperioAddress.Properties.Value = l.Address;
                rowAperioGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate_Aperio, l.Gate);
                rowAperioReader.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riReader_Aperio, l.Reader);
                rowAperioTamper.Properties.Value = l.TamperEnabled;
            }

            m_Init = false;
        }

        private void gridParamAperio_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            if (!m_Init)
            {
                // The format row belongs to the whole driver, not to a lock, so it is stored
                // without needing a selected device.
                if (e.Row == rowAperioFormat)
                    comDriver.Aperio.Format = (uint)Utility.GetRepositoryItemComboBoxIndex(riFormat_Aperio, rowAperioFormat.Properties.Value, false);
                else
                {
                    // Any other row rewrites all five fields of the selected lock from the grid,
                    // not just the edited one, so each row must hold a valid value. The address
                    // editor limits input to whole numbers up to 63.
                    int selectedDevice = lbAperioDevices.SelectedIndex;

                    if (selectedDevice < 0)
                        return;

                    comDriver.Aperio.Locks[selectedDevice].Name = rowAperioName.Properties.Value.ToString();
                    comDriver.Aperio.Locks[selectedDevice].Address = Convert.ToUInt32(rowAperioAddress.Properties.Value);
                    comDriver.Aperio.Locks[selectedDevice].Gate = Utility.GetRepositoryItemComboBoxIndex(riGate_Aperio, rowAperioGate.Properties.Value, true);
                    comDriver.Aperio.Locks[selectedDevice].Reader = Utility.GetRepositoryItemComboBoxIndex(riReader_Aperio, rowAperioReader.Properties.Value, true);
                    comDriver.Aperio.Locks[selectedDevice].TamperEnabled = Convert.ToBoolean(rowAperioTamper.Properties.Value);

                    // The list caption is rebuilt from the stored values, so renaming lock "Porta"
                    // at address 5 shows "Porta - [5]".
                    lbAperioDevices.Items[selectedDevice] = string.Format("{0} - [{1}]", comDriver.Aperio.Locks[selectedDevice].Name, comDriver.Aperio.Locks[selectedDevice].Address.ToString());
                }
            }
        }

        private void gridParamAperio_Leave(object sender, EventArgs e)
        {
            // Closing the editor when focus leaves the grid commits a pending edit before another
            // control, such as the device list, changes the selection.
            gridParamAperio.CloseEditor();
        }

        private void gridParamAperio_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
        {
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        private void btnAperioAdd_Click(object sender, EventArgs e)
        {
            // The limit comes from MAX_APERIO_DEVICES; UpdateAperioCount also disables the button
            // at that count, and this check keeps a direct call within it.
            if (comDriver.Aperio.Locks.Count < COMDriver.AperioConfig.MAX_APERIO_DEVICES)
            {
                COMDriver.AperioConfig.Lock l = new COMDriver.AperioConfig.Lock();

                comDriver.Aperio.Locks.Add(l);

                // The new lock is added to Locks and to the list at the same position, so list
                // index and Locks index keep naming the same lock.
                lbAperioDevices.Items.Add(string.Format("{0} - [{1}]", l.Name, l.Address.ToString()));
                // Selecting the new entry loads its default values into the grid through the
                // selection handler.
                lbAperioDevices.SelectedIndex = lbAperioDevices.Items.Count - 1;

                UpdateAperioCount();
            }
        }

        private void btnAperioDelete_Click(object sender, EventArgs e)
        {
            if (lbAperioDevices.SelectedIndex >= 0)
            {
                // The config entry is removed first, using the same index, so Locks and the list
                // stay aligned.
                comDriver.Aperio.Locks.RemoveAt(lbAperioDevices.SelectedIndex);
                lbAperioDevices.Items.RemoveAt(lbAperioDevices.SelectedIndex);

                if (lbAperioDevices.SelectedIndex >= 0)
                    lbAperioDevices.SelectedIndex = lbAperioDevices.Items.Count - 1;
            }

            UpdateAperioCount();
        }

        private void UpdateAperioCount()
        {
            // Shows used and maximum slots, such as "3 / 16" when three locks exist and the
            // maximum is 16.
            lAperioCnt.Text = string.Format("{0} / {1}", comDriver.Aperio.Locks.Count, COMDriver.AperioConfig.MAX_APERIO_DEVICES);

            // Only the branch that matches changes a button: at the maximum only Add is turned
            // off, with no locks only Remove is turned off, and only counts in between turn both
            // on.
            if (comDriver.Aperio.Locks.Count >= COMDriver.AperioConfig.MAX_APERIO_DEVICES)
                btnAperioAdd.Enabled = false;
            else if (comDriver.Aperio.Locks.Count == 0)
                btnAperioRemove.Enabled = false;
            else
            {
                btnAperioAdd.Enabled = true;
                btnAperioRemove.Enabled = true;
            }

            // The per-lock rows are hidden when there is nothing to edit, while the general format
            // row stays visible.
            catAperio.Visible = comDriver.Aperio.Locks.Count > 0;
        }
        #endregion

        #region OSDP
        public void InitOSDP()
        {
            // Suppresses write-back while the OSDP toggle, format, baud rate and device list are
            // filled from comDriver.Osdp.
            m_Init = true;

            tglOsdpDriver.IsOn = comDriver.Osdp.Enabled;
            rowOsdpFormat.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riFormat_Osdp, (int)comDriver.Osdp.Format);
            // The baud rate is shown as its text form so it matches one of the fixed items of
            // riBaudRate_Osdp, such as "9600"; the edit handler turns it back with
            // Convert.ToUInt32.
            rowOsdpBaudRate.Properties.Value = comDriver.Osdp.BaudRate.ToString();

            lbOsdpDevices.Items.Clear();

            foreach (COMDriver.OSDPConfig.OsdpDevice d in comDriver.Osdp.Devices)
                lbOsdpDevices.Items.Add(string.Format("{0} - [{1}]", d.Name, d.Address.ToString()));

            // Selecting the first device runs lbOsdpDevices_SelectedIndexChanged, which clears
            // m_Init when it finishes, so any step placed after this line runs with write-back
            // enabled.
            if (lbOsdpDevices.Items.Count > 0)
                lbOsdpDevices.SelectedIndex = 0;

            UpdateOsdpCount();

            m_Init = false;
        }

        private void tglOsdpDriver_EditValueChanged(object sender, EventArgs e)
        {
            if (!m_Init)
                comDriver.Osdp.Enabled = tglOsdpDriver.IsOn;

            panelOsdp.Enabled = tglOsdpDriver.IsOn;
        }

        private void lbOsdpDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedOsdp = lbOsdpDevices.SelectedIndex;
            
            // Keeps the grid filling below from being treated as user edits by
            // gridParamOsdp_CellValueChanged.
            m_Init = true;

            if (selectedOsdp >= 0)
            {
                COMDriver.OSDPConfig.OsdpDevice d = comDriver.Osdp.Devices[selectedOsdp];

                rowOsdpName.Properties.Value = d.Name;
                rowOsdpAddress.Properties.Value = d.Address;
                rowOsdpGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate_Osdp, d.Gate);
                rowOsdpReader.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riReader_Osdp, d.Reader);
                rowOsdpAltGate.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riGate_Osdp, d.AltGate);
                rowOsdpAltReader.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riReader_Osdp, d.AltReader);
                rowOsdpDefColor.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riColor_Osdp, (int)d.DefColor);
                rowOsdpKbTimeout.Properties.Value = d.KeybTimeout;
                rowOsdpTamper.Properties.Value = d.TamperEnabled;

                // Each device change starts on the first event, and the LED and buzzer rows below
                // show that event's settings.
                rowOsdpEvent.Properties.Value = riEvent_Osdp.Items[0].ToString();

                UpdateOsdpEvents(selectedOsdp);
            }

            m_Init = false;
        }

        private void gridParamOsdp_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            if (!m_Init)
            {
                // Format and baud rate are driver-wide and saved without a selected device; all
                // remaining rows need one.
                if (e.Row == rowOsdpFormat)
                    comDriver.Osdp.Format = (uint)Utility.GetRepositoryItemComboBoxIndex(riFormat_Osdp, rowOsdpFormat.Properties.Value, false);
                else if (e.Row == rowOsdpBaudRate)
                    comDriver.Osdp.BaudRate = Convert.ToUInt32(rowOsdpBaudRate.Properties.Value);
                else
                {
                    int index = lbOsdpDevices.SelectedIndex;

                    if (index < 0)
                        return;

                    // Changing the event only reloads the LED and buzzer rows for the newly chosen
                    // event. Nothing is saved here, because every earlier LED or buzzer edit was
                    // already stored under the event shown at that time.
                    if (e.Row == rowOsdpEvent)
                    {
                        UpdateOsdpEvents(index);

                        return;
                    }

                    // All device fields are rewritten from the grid on every edit, so an edit to
                    // any single row also stores the current values of all the other rows.
                    comDriver.Osdp.Devices[index].Name = rowOsdpName.Properties.Value.ToString();
                    comDriver.Osdp.Devices[index].Address = Convert.ToUInt32(rowOsdpAddress.Properties.Value);
                    comDriver.Osdp.Devices[index].Gate = Utility.GetRepositoryItemComboBoxIndex(riGate_Osdp, rowOsdpGate.Properties.Value, true);
                    comDriver.Osdp.Devices[index].Reader = Utility.GetRepositoryItemComboBoxIndex(riReader_Osdp, rowOsdpReader.Properties.Value, true);
                    comDriver.Osdp.Devices[index].AltGate = Utility.GetRepositoryItemComboBoxIndex(riGate_Osdp, rowOsdpAltGate.Properties.Value, true);
                    comDriver.Osdp.Devices[index].AltReader = Utility.GetRepositoryItemComboBoxIndex(riReader_Osdp, rowOsdpAltReader.Properties.Value, true);
                    comDriver.Osdp.Devices[index].DefColor = (COMDriver.OSDPConfig.OsdpColor)Utility.GetRepositoryItemComboBoxIndex(riColor_Osdp, rowOsdpDefColor.Properties.Value, false);
                    // Timer editors allow one decimal place: the decimal with scale word 65536 is
                    // 0.1, so the keyboard timeout tops out at 6553.5 seconds, and buzzer times at
                    // 25.5.
                    comDriver.Osdp.Devices[index].KeybTimeout = Convert.ToDecimal(rowOsdpKbTimeout.Properties.Value);
                    comDriver.Osdp.Devices[index].TamperEnabled = Convert.ToBoolean(rowOsdpTamper.Properties.Value);

                    // A new LED and buzzer setting is built from the visible rows and replaces the
                    // stored one for the chosen event, so disabled rows still contribute their
                    // displayed values.
                    COMDriver.OSDPConfig.OsdpDevice.Led l = new COMDriver.OSDPConfig.OsdpDevice.Led();

                    l.Action = (COMDriver.OSDPConfig.OsdpAction)Utility.GetRepositoryItemComboBoxIndex(riAction_Osdp, rowOsdpLedAction.Properties.Value, false);
                    l.Color = (COMDriver.OSDPConfig.OsdpColor)Utility.GetRepositoryItemComboBoxIndex(riColor_Osdp, rowOsdpLedColor.Properties.Value, false);
                    l.Duration = Convert.ToDecimal(rowOsdpLedTime.Properties.Value);
                    l.BlinkTime = Convert.ToDecimal(rowOsdpLedBlinkTime.Properties.Value);

                    COMDriver.OSDPConfig.OsdpDevice.Buzzer b = new COMDriver.OSDPConfig.OsdpDevice.Buzzer();

                    b.Action = (COMDriver.OSDPConfig.OsdpAction)Utility.GetRepositoryItemComboBoxIndex(riAction_Osdp, rowOsdpBuzAction.Properties.Value, false);
                    b.Duration = Convert.ToDecimal(rowOsdpBuzTime.Properties.Value);
                    b.BlinkTime = Convert.ToDecimal(rowOsdpBuzBlinkTime.Properties.Value);
                    b.BlinkNum = Convert.ToUInt32(rowOsdpBuzNumBlink.Properties.Value);

                    // Applied before saving so that the enabled rows match the new LED and buzzer
                    // actions right away.
                    EnableOsdpControls(l.Action, b.Action);

                    // The event index must follow the order of the riEvent_Osdp items: 0 allowed,
                    // 1 denied, 2 locked, 3 free access, 4 pre-alarm, 5 alarm, 6 alarm reset. An
                    // index outside 0 to 6 saves the device fields but no LED or buzzer setting.
                    int eIndex = Utility.GetRepositoryItemComboBoxIndex(riEvent_Osdp, rowOsdpEvent.Properties.Value, false);

                    if (eIndex == 0)
                    {
                        comDriver.Osdp.Devices[index].OnAllowedLed = l;
                        comDriver.Osdp.Devices[index].OnAllowedBuz = b;
                    }
                    else if (eIndex == 1)
                    {
                        comDriver.Osdp.Devices[index].OnDeniedLed = l;
                        comDriver.Osdp.Devices[index].OnDeniedBuz = b;
                    }
                    else if (eIndex == 2)
                    {
                        comDriver.Osdp.Devices[index].OnLockedLed = l;
                        comDriver.Osdp.Devices[index].OnLockedBuz = b;
                    }
                    else if (eIndex == 3)
                    {
                        comDriver.Osdp.Devices[index].OnFreeAccessLed = l;
                        comDriver.Osdp.Devices[index].OnFreeAccessBuz = b;
                    }
                    else if (eIndex == 4)
                    {
                        comDriver.Osdp.Devices[index].OnPreAlarmLed = l;
                        comDriver.Osdp.Devices[index].OnPreAlarmBuz = b;
                    }
                    else if (eIndex == 5)
                    {
                        comDriver.Osdp.Devices[index].OnAlarmLed = l;
                        comDriver.Osdp.Devices[index].OnAlarmBuz = b;
                    }
                    else if (eIndex == 6)
                    {
                        comDriver.Osdp.Devices[index].OnResetAlarmLed = l;
                        comDriver.Osdp.Devices[index].OnResetAlarmBuz = b;
                    }

                    // Refreshes the caption in case the name or address changed, e.g. "Ingresso -
                    // [12]".
                    lbOsdpDevices.Items[index] = string.Format("{0} - [{1}]", comDriver.Osdp.Devices[index].Name, comDriver.Osdp.Devices[index].Address.ToString());
                }
            }
        }

        private void gridParamOsdp_Leave(object sender, EventArgs e)
        {
            gridParamOsdp.CloseEditor();
        }

        private void gridParamOsdp_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
        {
            // Forces the description source to request its single value again, so
            // usParamDesc_ValueNeeded describes the newly focused row.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        private void UpdateOsdpCount()
        {
            lOsdpCnt.Text = string.Format("{0} / {1}", comDriver.Osdp.Devices.Count, COMDriver.OSDPConfig.MAX_OSDP_DEVICES);

            // As with Aperio, only the branch that applies changes button states: Add turns off at
            // the maximum, Remove turns off at zero, and only counts in between turn both on.
            if (comDriver.Osdp.Devices.Count >= COMDriver.OSDPConfig.MAX_OSDP_DEVICES)
                btnOsdpAdd.Enabled = false;
            else if (comDriver.Osdp.Devices.Count == 0)
                btnOsdpRemove.Enabled = false;
            else
            {
                btnOsdpAdd.Enabled = true;
                btnOsdpRemove.Enabled = true;
            }

            // With no devices the per-device rows are hidden and the copy, paste and default menu
            // cannot open usefully.
            if (comDriver.Osdp.Devices.Count > 0)
            {
                catOsdp.Visible = true;
                cmOsdp.Enabled = true;
            }
            else
            {
                catOsdp.Visible = false;
                cmOsdp.Enabled = false;
            }
        }

        private void UpdateOsdpEvents(int id)
        {
            // Starts from fresh settings so that an event index outside 0 to 6 shows defaults
            // instead of a previous device's values.
            COMDriver.OSDPConfig.OsdpDevice.Led l = new COMDriver.OSDPConfig.OsdpDevice.Led();
            COMDriver.OSDPConfig.OsdpDevice.Buzzer b = new COMDriver.OSDPConfig.OsdpDevice.Buzzer();
            // Reads the event row, so callers set rowOsdpEvent before calling;
            // lbOsdpDevices_SelectedIndexChanged sets it to the first event first.
            int eIndex = Utility.GetRepositoryItemComboBoxIndex(riEvent_Osdp, rowOsdpEvent.Properties.Value, false);

            switch (eIndex)
            {
                case 0:
                    l = comDriver.Osdp.Devices[id].OnAllowedLed;
                    b = comDriver.Osdp.Devices[id].OnAllowedBuz;
                    break;

                case 1:
                    l = comDriver.Osdp.Devices[id].OnDeniedLed;
                    b = comDriver.Osdp.Devices[id].OnDeniedBuz;
                    break;

                case 2:
                    l = comDriver.Osdp.Devices[id].OnLockedLed;
                    b = comDriver.Osdp.Devices[id].OnLockedBuz;
                    break;

                case 3:
                    l = comDriver.Osdp.Devices[id].OnFreeAccessLed;
                    b = comDriver.Osdp.Devices[id].OnFreeAccessBuz;
                    break;

                case 4:
                    l = comDriver.Osdp.Devices[id].OnPreAlarmLed;
                    b = comDriver.Osdp.Devices[id].OnPreAlarmBuz;
                    break;

                case 5:
                    l = comDriver.Osdp.Devices[id].OnAlarmLed;
                    b = comDriver.Osdp.Devices[id].OnAlarmBuz;
                    break;

                case 6:
                    l = comDriver.Osdp.Devices[id].OnResetAlarmLed;
                    b = comDriver.Osdp.Devices[id].OnResetAlarmBuz;
                    break;
            }

            rowOsdpLedAction.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riAction_Osdp, (int)l.Action);
            rowOsdpLedTime.Properties.Value = l.Duration;
            rowOsdpLedColor.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riColor_Osdp, (int)l.Color);
            rowOsdpLedBlinkTime.Properties.Value = l.BlinkTime;
            rowOsdpBuzAction.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riAction_Osdp, (int)b.Action);
            rowOsdpBuzTime.Properties.Value = b.Duration;
            rowOsdpBuzNumBlink.Properties.Value = b.BlinkNum;
            rowOsdpBuzBlinkTime.Properties.Value = b.BlinkTime;

            // Matches which LED and buzzer rows are editable to the loaded actions, as the edit
            // handler does after each change.
            EnableOsdpControls(l.Action, b.Action);
        }

        public void EnableOsdpControls(COMDriver.OSDPConfig.OsdpAction led, COMDriver.OSDPConfig.OsdpAction buz)
        {
            // LED rows: None and Off disable color, duration and interval; On enables only color;
            // Impuls adds duration; Blink enables all three. Other values leave the rows
            // unchanged.
            switch (led)
            {
                case COMDriver.OSDPConfig.OsdpAction.None:
                case COMDriver.OSDPConfig.OsdpAction.Off:
                    rowOsdpLedTime.Enabled = rowOsdpLedBlinkTime.Enabled = rowOsdpLedColor.Enabled = false;
                    break;

                case COMDriver.OSDPConfig.OsdpAction.On:
                    rowOsdpLedColor.Enabled = true;
                    rowOsdpLedTime.Enabled = rowOsdpLedBlinkTime.Enabled = false;
                    break;

                case COMDriver.OSDPConfig.OsdpAction.Impuls:
                    rowOsdpLedColor.Enabled = rowOsdpLedTime.Enabled = true;
                    rowOsdpLedBlinkTime.Enabled = false;
                    break;

                case COMDriver.OSDPConfig.OsdpAction.Blink:
                    rowOsdpLedColor.Enabled = rowOsdpLedTime.Enabled = rowOsdpLedBlinkTime.Enabled = true;
                    break;
            }

            // Buzzer rows: None, Off and On disable all timing rows; Impuls enables only duration;
            // Blink enables count and interval but not duration.
            switch (buz)
            {
                default:
                    break;

                case COMDriver.OSDPConfig.OsdpAction.None:
                case COMDriver.OSDPConfig.OsdpAction.Off:
                case COMDriver.OSDPConfig.OsdpAction.On:
                    rowOsdpBuzTime.Enabled = rowOsdpBuzBlinkTime.Enabled = rowOsdpBuzNumBlink.Enabled = false;
                    break;

                case COMDriver.OSDPConfig.OsdpAction.Impuls:
                    rowOsdpBuzTime.Enabled = true;
                    rowOsdpBuzNumBlink.Enabled = rowOsdpBuzBlinkTime.Enabled = false;
                    break;

                case COMDriver.OSDPConfig.OsdpAction.Blink:
                    rowOsdpBuzTime.Enabled = false;
                    rowOsdpBuzNumBlink.Enabled = rowOsdpBuzBlinkTime.Enabled = true;
                    break;
            }
        }

        private void btnOsdpAdd_Click(object sender, EventArgs e)
        {
            // The same limit check as the Aperio add, here against MAX_OSDP_DEVICES.
            if (comDriver.Osdp.Devices.Count < COMDriver.OSDPConfig.MAX_OSDP_DEVICES)
            {
                COMDriver.OSDPConfig.OsdpDevice d = new COMDriver.OSDPConfig.OsdpDevice();

                // Config list and UI list grow together, and selecting the last entry loads the
                // new device into the grid.
                comDriver.Osdp.Devices.Add(d);
                lbOsdpDevices.Items.Add(string.Format("{0} - [{1}]", d.Name, d.Address.ToString()));
                lbOsdpDevices.SelectedIndex = lbOsdpDevices.Items.Count - 1;

                UpdateOsdpCount();
            }
        }

        private void btnOsdpRemove_Click(object sender, EventArgs e)
        {
            if (lbOsdpDevices.SelectedIndex >= 0)
            {
                // Removed from the configuration first, at the same index as in the list, so the
                // two stay aligned.
                comDriver.Osdp.Devices.RemoveAt(lbOsdpDevices.SelectedIndex);
                lbOsdpDevices.Items.RemoveAt(lbOsdpDevices.SelectedIndex);

                if (lbOsdpDevices.SelectedIndex >= 0)
                    lbOsdpDevices.SelectedIndex = lbOsdpDevices.Items.Count - 1;
            }

            UpdateOsdpCount();
        }

        private void cmOsdp_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Copy and default need a selected device; Paste also needs something held from an
            // earlier Copy, which is what keeps miOsdpPaste_Click from using a null osdpDevice.
            if (lbOsdpDevices.SelectedIndex >= 0)
            {
                miOsdpCopy.Enabled = true;
                miOsdpDefault.Enabled = true;
                miOsdpPaste.Enabled = osdpDevice != null;
            }
            else
            {
                miOsdpCopy.Enabled = false;
                miOsdpDefault.Enabled = false;
                miOsdpPaste.Enabled = false;
            }
        }

        private void miOsdpCopy_Click(object sender, EventArgs e)
        {
            int index = lbOsdpDevices.SelectedIndex;

            // Both bounds are checked because the list selection and the device collection can
            // only be trusted to match while they are kept aligned.
            if (index < 0 || index >= comDriver.Osdp.Devices.Count)
                return;

            osdpDevice = comDriver.Osdp.Devices[index].Copy();
        }

        private void miOsdpPaste_Click(object sender, EventArgs e)
        {
            int index = lbOsdpDevices.SelectedIndex;

            if (index < 0 || index >= comDriver.Osdp.Devices.Count)
                return;

            // Name and address belong to the target device and survive the paste; every other
            // setting, including all event LED and buzzer values, comes from the held device.
            string name = comDriver.Osdp.Devices[index].Name;
            uint address = comDriver.Osdp.Devices[index].Address;

            // What goes into the list is the object returned by Copy(), not the held osdpDevice
            // itself, so the same held device can be pasted onto several targets.
            comDriver.Osdp.Devices[index] = osdpDevice.Copy();

            comDriver.Osdp.Devices[index].Name = name;
            comDriver.Osdp.Devices[index].Address = address;

            // Calling the selection handler directly reloads the grid from the replaced device,
            // since the list selection itself has not changed.
            lbOsdpDevices_SelectedIndexChanged(null, null);
        }

        private void miOsdpDefault_Click(object sender, EventArgs e)
        {
            int index = lbOsdpDevices.SelectedIndex;

            if (index < 0 || index >= comDriver.Osdp.Devices.Count)
                return;

            // Only the name and address are kept; all other settings go back to those of a newly
            // constructed device.
            string name = comDriver.Osdp.Devices[index].Name;
            uint address = comDriver.Osdp.Devices[index].Address;

            comDriver.Osdp.Devices[index] = new COMDriver.OSDPConfig.OsdpDevice();

            comDriver.Osdp.Devices[index].Name = name;
            comDriver.Osdp.Devices[index].Address = address;

            // Reloads the grid from the reset device, as in miOsdpPaste_Click.
            lbOsdpDevices_SelectedIndexChanged(null, null);
        }
        #endregion

        private void Repository_EditValueChanged(object sender, EventArgs e)
        {
            // Every repository editor of both grids shares this handler. Closing the active editor
            // posts its value at once, so CellValueChanged runs on each pick instead of when the
            // cell is left. The grid is chosen from the stored driver type.
            if (comDriver.Type == COMDriver.DriverType.OSDP)
                gridParamOsdp.CloseEditor();
            else if (comDriver.Type == COMDriver.DriverType.Aperio)
                gridParamAperio.CloseEditor();
        }

        protected override void usParamDesc_ValueNeeded(object sender, DevExpress.Data.UnboundSourceValueNeededEventArgs e)
        {
            // The description for the focused parameter comes from whichever grid matches the
            // configured driver type; with no driver type nothing is supplied.
            if (comDriver.Type == COMDriver.DriverType.OSDP)
                UpdateParamDescription(gridParamOsdp, e);
            else if (comDriver.Type == COMDriver.DriverType.Aperio)
                UpdateParamDescription(gridParamAperio, e);
        }
    }
}
