/*
 * Shows the settings of one gate, Config.LONConfig.gateObj[m_id], in a vertical grid and writes
 * edits straight back to that object. InitControls loads every row from the config while m_Init is
 * set, and gridParam_CellValueChanged copies every row back once m_Init is clear. Check box and
 * combo edits commit as soon as they change, and other editors commit when the grid loses focus.
 * Each change of focused row, and each Translate, resets the unbound description source so the
 * list box below the grid fetches text again through usParamDesc_ValueNeeded.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraVerticalGrid.Events;
using System;

namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class FGate : FTemplate
    {
        private MainForm m_main;

        public FGate(MainForm main_form)
        {
            InitializeComponent();

            m_main = main_form;
        }

        /// <summary>
        /// Translates the grid and the combo items first, then reloads the values, so the
        /// external-event value is looked up again in the now translated riExtEvent list.
        /// </summary>
        public override void Translate()
        {
            base.Translate();

            // Translate
            PluginCulture.TranslateVGridControl(this, gridParam);
            PluginCulture.TranslateRepositoryItemComboBox(this, riExtEvent);

            InitControls(m_id);
            // Reset e set per aggiornare la descrizione
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);

            Update();
        }

        /// <summary>
        /// Sets m_id before any row is filled, so later edits are written to this gate. m_Init
        /// stays true through all assignments because the change handler copies every row, not just
        /// the edited one. If it ran midway, rows not yet loaded would still hold the previous
        /// gate's values and would overwrite this gate's config.
        /// </summary>
        public override void InitControls(int id)
        {
            m_id = id;
            m_Init = true;

            // Assegna valori alle variabili
            rowUseFb.Properties.Value = Config.LONConfig.gateObj[m_id].UseFb;
            // The stored number is turned into an entry of riExtEvent here, and the change handler
            // maps the shown entry back to an index, so the combo's item order must match the
            // stored codes.
            rowExtEvent.Properties.Value = global::GarlaTia.DevicePlugIn.Utility.GetRepositoryItemComboBoxValue(riExtEvent, Config.LONConfig.gateObj[m_id].ExternalEventFunction);
            rowReaderFilter_1.Properties.Value = Config.LONConfig.gateObj[m_id].ReaderFilter_1;
            rowReaderFilter_2.Properties.Value = Config.LONConfig.gateObj[m_id].ReaderFilter_2;
            rowBadgePinTimeout.Properties.Value = Config.LONConfig.gateObj[m_id].BadgePinTime;
            rowFormat_1.Properties.Value = Config.LONConfig.gateObj[m_id].BadgeFormat_1;
            rowFormat_2.Properties.Value = Config.LONConfig.gateObj[m_id].BadgeFormat_2;
            rowFC_1.Properties.Value = Config.LONConfig.gateObj[m_id].FacilityCode_1;
            rowFC_2.Properties.Value = Config.LONConfig.gateObj[m_id].FacilityCode_2;
            rowFC_3.Properties.Value = Config.LONConfig.gateObj[m_id].FacilityCode_3;
            rowCommReader1.Properties.Value = Config.LONConfig.gateObj[m_id].CommCtrlReader_1;
            rowCommReader2.Properties.Value = Config.LONConfig.gateObj[m_id].CommCtrlReader_2;
            rowCommSecLock.Properties.Value = Config.LONConfig.gateObj[m_id].CommCtrlSecLock;
            rowCommTimeout.Properties.Value = Config.LONConfig.gateObj[m_id].CommCtrlTimeout;
            rowNoTransitTime.Properties.Value = Config.LONConfig.gateObj[m_id].NoTransitAlmDuration;
            rowSilentTime.Properties.Value = Config.LONConfig.gateObj[m_id].SilentAlmDuration;
            rowPreAlarmOn.Properties.Value = Config.LONConfig.gateObj[m_id].PreAlarmOn;
            rowPreAlarmOff.Properties.Value = Config.LONConfig.gateObj[m_id].PreAlarmOff;
            rowMaxSendT_nvoDisabled.Properties.Value = Config.LONConfig.gateObj[m_id].nvoDisabled_MaxSendT;
            rowMaxSendT_nvoFreeAccess.Properties.Value = Config.LONConfig.gateObj[m_id].nvoFreeAccess_MaxSendT;
            rowMaxSendT_nvoOpenCmd.Properties.Value = Config.LONConfig.gateObj[m_id].nvoOpenCmd_MaxSendT;
            rowMaxSendT_nvoGateBusy.Properties.Value = Config.LONConfig.gateObj[m_id].nvoGateBusy_MaxSendT;
            rowMaxSendT_nvoGateLocked.Properties.Value = Config.LONConfig.gateObj[m_id].nvoGateLocked_MaxSendT;
            rowMaxSendT_nvoLeftOpenAlm.Properties.Value = Config.LONConfig.gateObj[m_id].nvoLeftOpenAlm_MaxSendT;
            rowMaxSendT_nvoIntrusionAlm.Properties.Value = Config.LONConfig.gateObj[m_id].nvoIntrusionAlm_MaxSendT;
            rowMaxSendT_nvoSabotageAlm.Properties.Value = Config.LONConfig.gateObj[m_id].nvoSabotageAlm_MaxSendT;
            rowMaxSendT_nvoNoTransitAlm.Properties.Value = Config.LONConfig.gateObj[m_id].nvoNoTransitAlm_MaxSendT;
            rowMaxSendT_nvoSilentAlm.Properties.Value = Config.LONConfig.gateObj[m_id].nvoSilentAlm_MaxSendT;
            rowMaxSendT_nvoCommAlm.Properties.Value = Config.LONConfig.gateObj[m_id].nvoCommAlm_MaxSendT;

            // Cleared only after the last row is set, so user edits made from now on are saved.
            m_Init = false;
        }

        /// <summary>
        /// Any single cell change rewrites all 29 fields of the gate from the current row values.
        /// Convert.ToBoolean and Convert.ToDecimal turn a null row value into false and 0.
        /// </summary>
        private void gridParam_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (!m_Init)
            {
                Config.LONConfig.gateObj[m_id].UseFb = Convert.ToBoolean(rowUseFb.Properties.Value);
                // The index is cast to byte, so the stored code is the item's position in
                // riExtEvent.
                Config.LONConfig.gateObj[m_id].ExternalEventFunction = (byte)Utility.GetRepositoryItemComboBoxIndex(riExtEvent, rowExtEvent.Properties.Value, false);
                // Timer rows use riTimer, whose maximum is 6553.5 (decimal bits 65535 with scale
                // 1) with steps of 0.1, so these values carry one decimal place.
                Config.LONConfig.gateObj[m_id].ReaderFilter_1 = Convert.ToDecimal(rowReaderFilter_1.Properties.Value);
                Config.LONConfig.gateObj[m_id].ReaderFilter_2 = Convert.ToDecimal(rowReaderFilter_2.Properties.Value);
                Config.LONConfig.gateObj[m_id].BadgePinTime = Convert.ToDecimal(rowBadgePinTimeout.Properties.Value);
                // Text rows are stored as strings exactly as typed, with no format check here.
                Config.LONConfig.gateObj[m_id].BadgeFormat_1 = rowFormat_1.Properties.Value.ToString();
                Config.LONConfig.gateObj[m_id].BadgeFormat_2 = rowFormat_2.Properties.Value.ToString();
                Config.LONConfig.gateObj[m_id].FacilityCode_1 = rowFC_1.Properties.Value.ToString();
                Config.LONConfig.gateObj[m_id].FacilityCode_2 = rowFC_2.Properties.Value.ToString();
                Config.LONConfig.gateObj[m_id].FacilityCode_3 = rowFC_3.Properties.Value.ToString();
                Config.LONConfig.gateObj[m_id].CommCtrlReader_1 = Convert.ToBoolean(rowCommReader1.Properties.Value);
                Config.LONConfig.gateObj[m_id].CommCtrlReader_2 = Convert.ToBoolean(rowCommReader2.Properties.Value);
                Config.LONConfig.gateObj[m_id].CommCtrlSecLock = Convert.ToBoolean(rowCommSecLock.Properties.Value);
                Config.LONConfig.gateObj[m_id].CommCtrlTimeout = Convert.ToDecimal(rowCommTimeout.Properties.Value);
                Config.LONConfig.gateObj[m_id].NoTransitAlmDuration = Convert.ToDecimal(rowNoTransitTime.Properties.Value);
                Config.LONConfig.gateObj[m_id].SilentAlmDuration = Convert.ToDecimal(rowSilentTime.Properties.Value);
                Config.LONConfig.gateObj[m_id].PreAlarmOn = Convert.ToDecimal(rowPreAlarmOn.Properties.Value);
                Config.LONConfig.gateObj[m_id].PreAlarmOff = Convert.ToDecimal(rowPreAlarmOff.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoDisabled_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoDisabled.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoFreeAccess_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoFreeAccess.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoOpenCmd_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoOpenCmd.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoGateBusy_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoGateBusy.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoGateLocked_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoGateLocked.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoLeftOpenAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoLeftOpenAlm.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoIntrusionAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoIntrusionAlm.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoSabotageAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoSabotageAlm.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoNoTransitAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoNoTransitAlm.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoSilentAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoSilentAlm.Properties.Value);
                Config.LONConfig.gateObj[m_id].nvoCommAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoCommAlm.Properties.Value);
            }
        }

        /// <summary>
        /// Posts a value still being typed when focus leaves the grid, so CellValueChanged runs and
        /// the config is updated before another form or gate is shown.
        /// </summary>
        private void gridParam_Leave(object sender, EventArgs e)
        {
            gridParam.CloseEditor();
        }

        /// <summary>
        /// Dropping the row count to 0 and raising it back to 1 makes the list box ask
        /// usParamDesc_ValueNeeded again, now for the newly focused row.
        /// </summary>
        private void gridParam_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        /// <summary>
        /// Attached only to riExtEvent and riCheckEdit. Closing the editor posts the value at once,
        /// so a click or selection reaches the config immediately, not when the cell is left.
        /// </summary>
        void Repository_EditValueChanged(object sender, EventArgs e)
        {
            gridParam.CloseEditor();
        }

        /// <summary>
        /// Fills the Title and Description fields used by the list box template, based on the row
        /// focused in gridParam.
        /// </summary>
        protected override void usParamDesc_ValueNeeded(object sender, DevExpress.Data.UnboundSourceValueNeededEventArgs e)
        {
            UpdateParamDescription(gridParam, e);
        }
    }
}
