/*
 * Edits the settings of one digital input, LONConfig.diObj[m_id], through the vertical grid built
 * in the designer part of FDI. InitControls copies the stored object into the rows with m_Init
 * set, and gridParam_CellValueChanged copies the rows back and enables or disables rows by contact
 * type and function. riButtonEdit_Click edits the four On/Off values in an FDPEditor dialog and
 * writes them straight into the stored object. The description list below the grid is refilled
 * through usParamDesc when the focused row changes. InitControls must run before any edit, since
 * it sets m_id and user_nv, which the handlers read.
 */
using System;
using System.Windows.Forms;

using Echelon.LNS.Interop;

using static GarlaTia.DevicePlugIn.Config;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.SpinEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.Skins;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class FDI : GarlaTia.DevicePlugIn.Forms.FTemplate
    {
        /// <summary>
        /// The nvoDIUserValue network variable of the current input; its SnvtId and Length decide
        /// how the User On/Off values are formatted and edited.
        /// </summary>
        private LcaNetworkVariable user_nv;

        public FDI(MainForm main_form)
            : base()
        {
            InitializeComponent();
            // InitControls reads the device's network variables through m_Parent.
            m_Parent = main_form;
        }

        public override void Translate()
        {
            base.Translate();
            PluginCulture.TranslateVGridControl(this, gridParam);
            PluginCulture.TranslateRepositoryItemComboBox(this, riDIType);
            PluginCulture.TranslateRepositoryItemComboBox(this, riDIFunction);

            // Reloads the rows after the combo items are translated, since the stored type and
            // function indexes are turned into combo text through riDIType and riDIFunction.
            InitControls(m_id);

            // Dropping the single row and adding it back makes usParamDesc ask for its values
            // again, so the description list is rebuilt for the focused row.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
            Update();
        }

        /// <summary>
        /// Loads input id into the grid. The User values take the type and length of the device's
        /// nvoDIUserValue NV of the same input, which the device can change.
        /// </summary>
        public override void InitControls(int id)
        {
            m_id = id;
            // While m_Init is set, gridParam_CellValueChanged only updates enabled states and
            // writes nothing back to LONConfig.
            m_Init = true;

            user_nv = m_Parent.m_device.Interface.NetworkVariables.ItemByProgrammaticName(string.Format("nvoDIUserValue[{0}]", m_id));

            rowDIType.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riDIType, LONConfig.diObj[m_id].Type);
            rowOnTimer.Properties.Value = LONConfig.diObj[m_id].OnDelay;
            rowOffTimer.Properties.Value = LONConfig.diObj[m_id].OffDelay;
            rowFunctionSwitch.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riDIFunction, LONConfig.diObj[m_id].SwitchFunction);
            // The Switch values use the fixed type 95 with length 2, unlike the User values below.
            rowOnSwitch.Properties.Value = FDPEditor.FormatSNVT(95, 2, LONConfig.diObj[m_id].SwitchOn);
            rowOffSwitch.Properties.Value = FDPEditor.FormatSNVT(95, 2, LONConfig.diObj[m_id].SwitchOff);
            rowFunctionUser.Properties.Value = Utility.GetRepositoryItemComboBoxValue(riDIFunction, LONConfig.diObj[m_id].UserFunction);
            rowOnUser.Properties.Value = FDPEditor.FormatSNVT(user_nv.SnvtId, user_nv.Length, LONConfig.diObj[m_id].UserOn);
            rowOffUser.Properties.Value = FDPEditor.FormatSNVT(user_nv.SnvtId, user_nv.Length, LONConfig.diObj[m_id].UserOff);
            rowMaxSendT_Switch.Properties.Value = LONConfig.diObj[m_id].nvoDIValue_MaxSendT;
            rowMaxSendT_User.Properties.Value = LONConfig.diObj[m_id].nvoDIUserValue_MaxSendT;

            // Called with m_Init still set, so it only refreshes which rows are enabled.
            gridParam_CellValueChanged(null, null);

            m_Init = false;
        }

        private void gridParam_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (!m_Init)
            {
                // Every stored field except the four On/Off values is rewritten on each change;
                // those four are changed only by riButtonEdit_Click. The combo position becomes
                // the stored byte, so the third riDIType item gives Type 2.
                LONConfig.diObj[m_id].Type = (Byte)(Utility.GetRepositoryItemComboBoxIndex(riDIType, rowDIType.Properties.Value, false));

                // riTimer allows steps of 0.1 up to 6553.5 (decimal scale 1), so a value such as
                // 2.5 arrives here as a decimal.
                LONConfig.diObj[m_id].OnDelay = Convert.ToDecimal(rowOnTimer.Properties.Value);
                LONConfig.diObj[m_id].OffDelay = Convert.ToDecimal(rowOffTimer.Properties.Value);
                
                LONConfig.diObj[m_id].SwitchFunction = (Byte)(Utility.GetRepositoryItemComboBoxIndex(riDIFunction, rowFunctionSwitch.Properties.Value, false));
                LONConfig.diObj[m_id].UserFunction = (Byte)(Utility.GetRepositoryItemComboBoxIndex(riDIFunction, rowFunctionUser.Properties.Value, false));

                LONConfig.diObj[m_id].nvoDIValue_MaxSendT = Convert.ToDecimal(rowMaxSendT_Switch.Properties.Value);
                LONConfig.diObj[m_id].nvoDIUserValue_MaxSendT = Convert.ToDecimal(rowMaxSendT_User.Properties.Value);
            }
            // Type 2 disables every row under the timer, switch, user and heartbeat categories;
            // the contact type row stays editable, so the input can be enabled again.
            Boolean enabled = LONConfig.diObj[m_id].Type != 2;
            foreach (BaseRow r in catTimers.ChildRows)
                ((EditorRow)r).Enabled = enabled;
            foreach (BaseRow r in catSwitch.ChildRows)
                ((EditorRow)r).Enabled = enabled;
            foreach (BaseRow r in catUser.ChildRows)
                ((EditorRow)r).Enabled = enabled;
            foreach (BaseRow r in catHeartbeat.ChildRows)
                ((EditorRow)r).Enabled = enabled;
            // With the input enabled, function 3 (the fourth riDIFunction item) disables only that
            // output's On/Off rows; for example, SwitchFunction 3 with UserFunction 0 leaves the
            // User values editable.
            if (enabled)
            {
                rowOnSwitch.Enabled = (LONConfig.diObj[m_id].SwitchFunction != 3);
                rowOffSwitch.Enabled = (LONConfig.diObj[m_id].SwitchFunction != 3);
                rowOnUser.Enabled = (LONConfig.diObj[m_id].UserFunction != 3);
                rowOffUser.Enabled = (LONConfig.diObj[m_id].UserFunction != 3);
            }

         }

        private void gridParam_Leave(object sender, EventArgs e)
        {
            // Commits a pending cell edit when focus leaves the grid, so the value reaches
            // LONConfig.
            gridParam.CloseEditor();
        }

        private void gridParam_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
        {
            // Same reset as in Translate, so lbDescriptionAperio shows the newly focused row.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        private void riButtonEdit_Click(object sender, EventArgs e)
        {
            // All four value rows share riButtonEdit, so the focused row decides which stored
            // value is edited.
            if (gridParam.FocusedRow == rowOnSwitch)
            {
                FDPEditor editor = new FDPEditor(95, 2, LONConfig.diObj[m_id].SwitchOn);
                // Cancelling leaves both the stored value and the row text unchanged.
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    // The ref argument receives the new value in the stored field, and the row
                    // text is then reformatted from it.
                    editor.GetNewDPValue(ref LONConfig.diObj[m_id].SwitchOn);
                    rowOnSwitch.Properties.Value = FDPEditor.FormatSNVT(95, 2, LONConfig.diObj[m_id].SwitchOn);
                }
            }
            else if (gridParam.FocusedRow == rowOffSwitch)
            {
                FDPEditor editor = new FDPEditor(95, 2, LONConfig.diObj[m_id].SwitchOff);
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    editor.GetNewDPValue(ref LONConfig.diObj[m_id].SwitchOff);
                    rowOffSwitch.Properties.Value = FDPEditor.FormatSNVT(95, 2, LONConfig.diObj[m_id].SwitchOff);
                }
            }
            else if (gridParam.FocusedRow == rowOnUser)
            {
                // User values take their type and length from user_nv, as in InitControls.
                FDPEditor editor = new FDPEditor(user_nv.SnvtId, user_nv.Length, LONConfig.diObj[m_id].UserOn);
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    editor.GetNewDPValue(ref LONConfig.diObj[m_id].UserOn);
                    rowOnUser.Properties.Value = FDPEditor.FormatSNVT(user_nv.SnvtId, user_nv.Length, LONConfig.diObj[m_id].UserOn);
                }
            }
            else if (gridParam.FocusedRow == rowOffUser)
            {
                FDPEditor editor = new FDPEditor(user_nv.SnvtId, user_nv.Length, LONConfig.diObj[m_id].UserOff);
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    editor.GetNewDPValue(ref LONConfig.diObj[m_id].UserOff);
                    rowOffUser.Properties.Value = FDPEditor.FormatSNVT(user_nv.SnvtId, user_nv.Length, LONConfig.diObj[m_id].UserOff);
                }
            }
        }

        private void Repository_EditValueChanged(object sender, EventArgs e)
        {
            // Closing the editor as soon as a combo value is picked posts it to the row, so
            // gridParam_CellValueChanged updates the enabled rows at once.
            gridParam.CloseEditor();
        }

        protected override void usParamDesc_ValueNeeded(object sender, UnboundSourceValueNeededEventArgs e)
        {
            // Fills the requested description values for the focused row of gridParam.
            UpdateParamDescription(gridParam, e);
        }

    }
}
