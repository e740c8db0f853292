/*
 * Shows the system settings held in SYSConfig in a vertical property grid, writes each edit back
 * to them, and enables or disables dependent rows. InitControls loads the rows while m_Init is
 * set, so the shared CellValueChanged handler skips the write-back and only refreshes which rows
 * are enabled. Edits made after loading copy every row into SYSConfig at once. Check-box toggles
 * and leaving the grid close the active editor so the value is committed. Focus changes reset
 * usParamDesc to re-request the description shown below the grid, and the link label toggles
 * masking of both password rows, which share one editor.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.TableLayout;
using static GarlaTia.DevicePlugIn.Config;
using DevExpress.XtraVerticalGrid.Events;


namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class FSysConfig : Forms.FTemplate
    {
        private Forms.MainForm m_main;

        public FSysConfig(MainForm main_form)
        {
            InitializeComponent();
            m_main = main_form;
        }

        //-----------------------------------------------------------------
        public override void Translate()
        {
            base.Translate();

            PluginCulture.TranslateVGridControl(this, gridParam);


            // The label text follows the current mask state, so re-translating does not reset it
            // to "Show" while the passwords are visible.
            if (riPassword.PasswordChar == '*')
                lShowPwd.Text = PluginCulture.GetString("Text.Show", "Mostra Password");
            else
                lShowPwd.Text = PluginCulture.GetString("Text.Hide", "Nascondi Password");

            // Dropping the row count to zero and back to one makes the unbound source raise
            // ValueNeeded again, so usParamDesc_ValueNeeded refills the description in the new
            // language.
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
            this.Update();
        }

        //-----------------------------------------------------------------
        public override void InitControls()
        {
            // While m_Init is true, the value assignments below and the explicit handler call do
            // not copy half-loaded rows back into SYSConfig.
            m_Init = true;

            rowDST.Properties.Value = SYSConfig.DstEnabled;

            rowDHCP.Properties.Value = SYSConfig.DhcpEnabled;
            rowIPAddress.Properties.Value = SYSConfig.IPAddress;
            rowSubnetMask.Properties.Value = SYSConfig.SubnetMask;
            rowDefGateway.Properties.Value = SYSConfig.DefGateway;

            rowHTTPEnabled.Properties.Value = SYSConfig.HTTPEnabled;
            rowHTTPPort.Properties.Value = SYSConfig.HTTPPort;
            rowHTTPPwd.Properties.Value = SYSConfig.HTTPPwd;

            rowFTPPwd.Properties.Value = SYSConfig.FTPPwd;

            rowGTWPort.Properties.Value = SYSConfig.OmniGTWPort;
            rowGTWTimeout.Properties.Value = SYSConfig.OmniGTWTimeout;
            rowEventDays.Properties.Value = SYSConfig.AccessEventsDays;

            rowLogDays.Properties.Value = SYSConfig.SysLogDays;

            rowAuthKey.Properties.Value = SYSConfig.AuthKey;

            // Called with null arguments, which the handler never reads, to apply the DHCP and
            // HTTP enable rules to the freshly loaded values.
            gridParam_CellValueChanged(null, null);

            m_Init = false;
        }


        //-----------------------------------------------------------------
        private void gridParam_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Every row is copied on each change, not just the edited one.
            if (!m_Init)
            {
                SYSConfig.DstEnabled = Convert.ToBoolean(rowDST.Properties.Value);

                SYSConfig.DhcpEnabled = Convert.ToBoolean(rowDHCP.Properties.Value);
                SYSConfig.IPAddress = rowIPAddress.Properties.Value.ToString();
                SYSConfig.SubnetMask = rowSubnetMask.Properties.Value.ToString();
                SYSConfig.DefGateway = rowDefGateway.Properties.Value.ToString();

                SYSConfig.HTTPEnabled = Convert.ToBoolean(rowHTTPEnabled.Properties.Value);
                SYSConfig.HTTPPort = Convert.ToInt32(rowHTTPPort.Properties.Value);
                SYSConfig.HTTPPwd = rowHTTPPwd.Properties.Value.ToString();

                SYSConfig.FTPPwd = rowFTPPwd.Properties.Value.ToString();

                SYSConfig.OmniGTWPort = Convert.ToInt32(rowGTWPort.Properties.Value);
                SYSConfig.OmniGTWTimeout = Convert.ToInt32(rowGTWTimeout.Properties.Value);
                SYSConfig.AuthKey = rowAuthKey.Properties.Value.ToString();
                SYSConfig.AccessEventsDays = Convert.ToInt32(rowEventDays.Properties.Value);

                SYSConfig.SysLogDays = Convert.ToInt32(rowLogDays.Properties.Value);
            }

            // For example, with DHCP checked the IP, subnet and gateway rows are disabled. With
            // HTTP unchecked, the port and password rows are disabled.
            rowIPAddress.Enabled = !SYSConfig.DhcpEnabled;
            rowSubnetMask.Enabled = !SYSConfig.DhcpEnabled;
            rowDefGateway.Enabled = !SYSConfig.DhcpEnabled;

            rowHTTPPort.Enabled = SYSConfig.HTTPEnabled;
            rowHTTPPwd.Enabled = SYSConfig.HTTPEnabled;
        }

        //-----------------------------------------------------------------
        private void gridParam_Leave(object sender, EventArgs e)
        {
            // Commits any value still in the open editor so a pending edit is not lost when focus
            // leaves the grid.
            gridParam.CloseEditor();
        }

        //-----------------------------------------------------------------
        private void gridParam_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            usParamDesc.SetRowCount(0);
            usParamDesc.SetRowCount(1);
        }

        //-----------------------------------------------------------------
        private void Repository_EditValueChanged(object sender, EventArgs e)
        {
            // The DST, DHCP and HTTP rows share riCheckEdit. Closing the editor on each toggle
            // posts the value at once, so CellValueChanged fires and row enabling updates without
            // leaving the cell.
            gridParam.CloseEditor();
        }

        //-----------------------------------------------------------------
        protected override void usParamDesc_ValueNeeded(object sender, UnboundSourceValueNeededEventArgs e)
        {
            this.UpdateParamDescription(gridParam, e);
        }

        //-----------------------------------------------------
        private void lShowPwd_Click(object sender, EventArgs e)
        {
            if (riPassword.PasswordChar == '*')
            {
                // '\0' turns masking off. riPassword serves both the HTTP and FTP rows, so both
                // are shown or hidden together.
                riPassword.PasswordChar = '\0';
                lShowPwd.Text = PluginCulture.GetString("Text.Hide", "Nascondi Password");
            }
            else
            {
                riPassword.PasswordChar = '*';
                lShowPwd.Text = PluginCulture.GetString("Text.Show", "Mostra Password");
            }
        }

        //-----------------------------------------------------
        private void btnDefault_Click(object sender, EventArgs e)
        {
            // Resets SYSConfig first, then reloads every row from it.
            SYSConfig.DefaultConfig();
            InitControls();
        }

    }
}
