/*
 * Offers the plugin's actions (register, unregister, unregister from all networks, run
 * stand-alone) on one form. The constructor builds the controls, replaces the designer's skin with
 * the one stored in the settings, then translates the texts through PluginCulture. Btn_MouseEnter
 * and Btn_MouseLeave are shared by the four action buttons; each button's Tag, set to "0" to "3"
 * in the designer, picks which button and description label turn blue on hover and black on leave.
 */
using System;
using Echelon.Plugins.LNS.Framework;
using Norm = Echelon.LNS.Interop;

namespace GarlaTia.DevicePlugIn
{
    public partial class FRegistration : DevExpress.XtraEditors.XtraForm
    {

        #region Construction / Destruction
        public FRegistration()
        {
            InitializeComponent();

            GarlaTia.DevicePlugIn.Properties.Settings properties = new GarlaTia.DevicePlugIn.Properties.Settings();

            this.Text = "Omnibus GarlaTia Plugin";
            defaultLookAndFeel.LookAndFeel.SkinName = properties.Skin;

            // Translation runs last because each current text is used as the fallback, so the
            // title set above stays unless a resource entry exists under
            // "FRegistration.FRegistration" or "Shared.FRegistration".
            PluginCulture.Translate(this);
        }
        #endregion

        #region Private functions
        private void Btn_MouseEnter(object sender, System.EventArgs e)
        {
            if (sender is DevExpress.XtraEditors.SimpleButton)
            {
                // The Tag string is parsed to pick the pair; a Tag that is not numeric text throws
                // here.
                switch (Convert.ToInt32((sender as DevExpress.XtraEditors.SimpleButton).Tag))
                {
                    case 0:
                        lRegister.ForeColor = System.Drawing.Color.Blue;
                        btnRegister.ForeColor = System.Drawing.Color.Blue;
                        break;
                    case 1:
                        lUnregister.ForeColor = System.Drawing.Color.Blue;
                        btnUnregister.ForeColor = System.Drawing.Color.Blue;
                        break;
                    case 2:
                        lUnregisterComplete.ForeColor = System.Drawing.Color.Blue;
                        btnUnregisterComplete.ForeColor = System.Drawing.Color.Blue;
                        break;
                    case 3:
                        lLaunchPlugin.ForeColor = System.Drawing.Color.Blue;
                        btnLaunchPlugin.ForeColor = System.Drawing.Color.Blue;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors Btn_MouseEnter, so each case must name the same label and button pair as its
        /// counterpart there.
        /// </summary>
        private void Btn_MouseLeave(object sender, System.EventArgs e)
        {
            if (sender is DevExpress.XtraEditors.SimpleButton)
            {
                switch (Convert.ToInt32((sender as DevExpress.XtraEditors.SimpleButton).Tag))
                {
                    case 0:
                        lRegister.ForeColor = System.Drawing.Color.Black;
                        btnRegister.ForeColor = System.Drawing.Color.Black;
                        break;
                    case 1:
                        lUnregister.ForeColor = System.Drawing.Color.Black;
                        btnUnregister.ForeColor = System.Drawing.Color.Black;
                        break;
                    case 2:
                        lUnregisterComplete.ForeColor = System.Drawing.Color.Black;
                        btnUnregisterComplete.ForeColor = System.Drawing.Color.Black;
                        break;
                    case 3:
                        lLaunchPlugin.ForeColor = System.Drawing.Color.Black;
                        btnLaunchPlugin.ForeColor = System.Drawing.Color.Black;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
