/*
 * Shows the node object's installation data and heartbeat send times in a vertical grid, loading
 * them from Config.LONConfig.nodeObj and writing every edited row back. Translate relabels the
 * grid, reloads the values through InitControls and refreshes the description list. The m_Init
 * flag, set while values load, keeps CellValueChanged from writing back. Focus changes reset
 * usParamDesc so its ValueNeeded handler fetches the description for the new row.
 */
using System;

namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class FNodeObj : FTemplate
    {
        /// <summary>
        /// Costruttore della classe
        /// </summary>
        /// <param name="mf"></param>
        public FNodeObj(MainForm mf)
        {
            InitializeComponent();

            m_Parent = mf;

            Translate();
        }

        /// <summary>
        /// Effettua la traduzione delle stringhe nella form
        /// </summary>
        public override void Translate()
        {
            base.Translate();

            PluginCulture.TranslateVGridControl(this, gridParam);

            InitControls();

            // Dropping to zero rows and back to one makes the bound description list ask for its
            // value again.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
            Update();
        }

        public override void InitControls()
        {
            m_Init = true;

            // Installation paramaters
            rowLocation.Properties.Value = Config.LONConfig.nodeObj.Location;
            rowInstallDate.Properties.Value = Config.LONConfig.nodeObj.InstallDate;
            rowMaxSendT_nvoDateTime.Properties.Value = Config.LONConfig.nodeObj.nvoDateTime_MaxSendT;
            rowMaxSendT_nvoMasterAlm.Properties.Value = Config.LONConfig.nodeObj.nvoMasterAlm_MaxSendT;

            m_Init = false;
        }

        private void gridParam_CellValueChanged(object sender, DevExpress.XtraVerticalGrid.Events.CellValueChangedEventArgs e)
        {
            if (!m_Init)
            {
                Config.LONConfig.nodeObj.Location = rowLocation.Properties.Value.ToString();
                // All four rows are copied back on any single change, not only the edited one.
                Config.LONConfig.nodeObj.InstallDate = Convert.ToDateTime(rowInstallDate.Properties.Value);
                Config.LONConfig.nodeObj.nvoDateTime_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoDateTime.Properties.Value);
                Config.LONConfig.nodeObj.nvoMasterAlm_MaxSendT = Convert.ToDecimal(rowMaxSendT_nvoMasterAlm.Properties.Value);
            }

        }

        private void gridParam_Leave(object sender, EventArgs e)
        {
            // Commits a value still open in an editor when focus leaves the grid.
            gridParam.CloseEditor();
        }

        private void gridParam_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
        {
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        private void Repository_EditValueChanged(object sender, EventArgs e)
        {
            // Wired only to the date editor, so a picked date is committed at once and
            // CellValueChanged fires.
            gridParam.CloseEditor();
        }

        protected override void usParamDesc_ValueNeeded(object sender, DevExpress.Data.UnboundSourceValueNeededEventArgs e)
        {
            UpdateParamDescription(this.gridParam, e);
        }
    }
}
