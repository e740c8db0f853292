/*
 * Edits the bytes of one datapoint value in a modal dialog, decoding them into editors picked by
 * the SNVT type code. The constructor copies the caller's bytes. The Load handler shows only the
 * matching tab page and fills its editors. The confirm handler encodes the editors back into the
 * same copy and sets DialogResult to OK, and the caller then reads the result with GetNewDPValue.
 * Type codes outside SNVTType are edited as a hexadecimal string. The static FormatSNVT turns the
 * same byte layouts into one line of text, using the private enums to name enumerated bytes.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GarlaTia.DevicePlugIn.Forms
{
    public partial class FDPEditor : XtraForm
    {
        #region INNER TYPES

        /// <summary>
        /// Numeric type codes accepted by the constructor. FormatSNVT tests the same numbers as
        /// literals, so a code changed here must be changed there too.
        /// </summary>
        public enum SNVTType
        {
            SNVT_count = 8,
            SNVT_lux = 79,
            SNVT_switch = 95,
            SNVT_temp_p = 105,
            SNVT_hvac_mode = 108,
            SNVT_occupancy = 109,
            SNVT_scene = 115,
            SNVT_setting = 117
        }

        #endregion

        #region FIELDS

        /// <summary>
        /// Chooses the tab page in the Load handler and the encoding in the confirm handler; a code
        /// not listed in SNVTType takes the default raw branch in both.
        /// </summary>
        private SNVTType m_SNVTType;
        /// <summary>
        /// Datapoint size in bytes, used only by the raw branch, where the hex text must be exactly
        /// twice this many characters.
        /// </summary>
        private int m_DPSize;
        /// <summary>
        /// Private working copy of the value. Both handlers read and write it, and the raw branch
        /// replaces it with a new array.
        /// </summary>
        private byte[] m_DPValue;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The array is copied so that editing never touches the caller's bytes before
        /// confirmation; a null value throws here.
        /// </summary>
        public FDPEditor(int snvtType, int size, byte[] value)
        {
            InitializeComponent();

            PluginCulture.Translate(this);
            PluginCulture.TranslateMenu(this, barManager);

            m_SNVTType = (SNVTType)snvtType;
            m_DPSize = size;
            m_DPValue = new byte[value.Length];
            value.CopyTo(m_DPValue, 0);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Copies the edited bytes into the caller's buffer, whose length decides how many are
        /// written. Missing bytes are zero-filled and surplus bytes are dropped: a 2-byte edit
        /// copied into a 4-byte buffer ends with two zeros.
        /// </summary>
        public void GetNewDPValue(ref byte[] ba)
        {
            for (int i = 0; i < ba.Length; i++)
            {
                if (i < m_DPValue.Length)
                    ba[i] = m_DPValue[i];
                else
                    ba[i] = 0;
            }
        }

        #endregion

        #region METHODS

        private void FDPEditor_Load(object sender, EventArgs e)
        {
            try
            {
                // Every page is hidden first so that the switch below leaves exactly one page
                // visible.
                foreach (XtraTabPage v in tabControl.TabPages)
                    v.PageVisible = false;

                switch (m_SNVTType)
                {
                    case SNVTType.SNVT_switch:
                        tpSwitch.PageVisible = true;
                        Utility.InitComboBoxFunction(m_DPValue[1], ref cbSwitchState);
                        // The byte holds twice the shown value, in 0.5 steps: byte 37 shows 18.5.
                        seSwitchValue.Value = (decimal)m_DPValue[0] / 2;
                        break;
                    case SNVTType.SNVT_setting:
                        tpSetting.PageVisible = true;
                        Utility.InitComboBoxFunction(m_DPValue[0], ref cbSettingFunction);
                        seSettingSetting.Value = (decimal)m_DPValue[1] / 2;
                        // Rotation spans the two bytes 2 and 3; a value shorter than 4 bytes
                        // throws here and ends in the error message below.
                        seSettingRotation.Value = Utility.ConvertToRotation(m_DPValue[2], m_DPValue[3]);
                        break;
                    case SNVTType.SNVT_scene:
                        tpScene.PageVisible = true;
                        Utility.InitComboBoxFunction(m_DPValue[0], ref cbSceneFunction);
                        seSceneNr.Value = (decimal)m_DPValue[1];
                        break;
                    case SNVTType.SNVT_temp_p:
                        tpTemp.PageVisible = true;
                        seTemp.Value = Utility.ConvertToTemp(m_DPValue[0], m_DPValue[1]);
                        break;
                    case SNVTType.SNVT_lux:
                        tpLux.PageVisible = true;
                        // Big-endian 16-bit value: bytes 0x01, 0x2C give 1*256 + 44 = 300. The
                        // count branch uses the same layout.
                        seLux.Value = m_DPValue[0] * 256 + m_DPValue[1];
                        break;
                    case SNVTType.SNVT_count:
                        tpCount.PageVisible = true;
                        seCount.Value = m_DPValue[0] * 256 + m_DPValue[1];
                        break;
                    case SNVTType.SNVT_occupancy:
                        tpOccupancy.PageVisible = true;
                        // Byte 255 selects the last list item; any other byte is used directly as
                        // the list index.
                        if (m_DPValue[0] == 255)
                            lbOccupancy.SelectedIndex = lbOccupancy.Items.Count - 1;
                        else
                            lbOccupancy.SelectedIndex = m_DPValue[0];
                        break;
                    case SNVTType.SNVT_hvac_mode:
                        tpHvacMode.PageVisible = true;
                        if (m_DPValue[0] == 255)
                            lbHvacMode.SelectedIndex = lbHvacMode.Items.Count - 1;
                        else
                            lbHvacMode.SelectedIndex = m_DPValue[0];
                        break;
                    default:
                        tpRaw.PageVisible = true;
                        // Each byte is two hex characters, so a 3-byte datapoint allows 6
                        // characters, and the text is cut to that length.
                        teRawByte.Properties.MaxLength = m_DPSize * 2;
                        teRawByte.Text = Utility.RawByteToString(m_DPValue);
                        teRawByte.Text = teRawByte.Text.Remove(m_DPSize * 2);
                        break;
                }

                // Pages tagged "1" (raw, lux, temp and count) hold a single field, so the form is
                // made shorter for them.
                if (Convert.ToInt32(tabControl.SelectedTabPage.Tag) == 1)
                    this.Height = 175;
            }
            catch (Exception x)
            {
                // Any decoding failure, such as too few bytes, is only reported; the dialog stays
                // open with whatever was filled before the exception.
                XtraMessageBox.Show("Si é verificato un errore inatteso.\n" + x.Message,
                    "Errore PlugIn", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void biConfirm_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            switch (m_SNVTType)
            {
                case SNVTType.SNVT_switch:
                    // A null EditValue, set by the Invalid button, is stored as 255, the byte that
                    // FormatSNVT prints as 127.5. Otherwise 18.5 is stored as 37.
                    if (seSwitchValue.EditValue != null)
                        m_DPValue[0] = (byte)(seSwitchValue.Value * 2);
                    else
                        m_DPValue[0] = 255;
                    m_DPValue[1] = Utility.GetComboBoxFunction(cbSwitchState);
                    break;
                case SNVTType.SNVT_setting:
                    m_DPValue[0] = Utility.GetComboBoxFunction(cbSettingFunction);
                    if (seSettingSetting.EditValue != null)
                        m_DPValue[1] = (byte)(seSettingSetting.Value * 2);
                    else
                        m_DPValue[1] = 255;
                    if (seSettingRotation.EditValue != null)
                        Utility.ConvertFromRotation(seSettingRotation.Value, ref m_DPValue, 2);
                    else
                    {
                        // With no rotation entered, 0x7F 0xFF is stored, the 32767 that FormatSNVT
                        // checks for when it prints 655.34.
                        m_DPValue[2] = 0x7F;
                        m_DPValue[3] = 0xFF;
                    }
                    break;
                case SNVTType.SNVT_scene:
                    m_DPValue[0] = Utility.GetComboBoxFunction(cbSceneFunction);
                    m_DPValue[1] = (byte)seSceneNr.Value;
                    break;
                case SNVTType.SNVT_occupancy:
                    // Mirrors the Load mapping: the last list item goes back to 255 and every
                    // other index is stored as it stands.
                    if (lbOccupancy.SelectedIndex == lbOccupancy.Items.Count - 1)
                        m_DPValue[0] = 255;
                    else
                        m_DPValue[0] = (byte)lbOccupancy.SelectedIndex;
                    break;
                case SNVTType.SNVT_hvac_mode:
                    if (lbHvacMode.SelectedIndex == lbHvacMode.Items.Count - 1)
                        m_DPValue[0] = 255;
                    else
                        m_DPValue[0] = (byte)lbHvacMode.SelectedIndex;
                    break;
                case SNVTType.SNVT_lux:
                    // Splits the value back into two bytes. The decimal-to-byte cast truncates, so
                    // 300/256 = 1.17 gives 1, and 300 % 256 gives 44.
                    m_DPValue[0] = (byte)(seLux.Value / 256);
                    m_DPValue[1] = (byte)(seLux.Value % 256);
                    break;
                case SNVTType.SNVT_count:
                    m_DPValue[0] = (byte)(seCount.Value / 256);
                    m_DPValue[1] = (byte)(seCount.Value % 256);
                    break;
                case SNVTType.SNVT_temp_p:
                    Utility.ConvertFromTemp(seTemp.Value, ref m_DPValue, 0);
                    break;
                default:
                    // The text must have exactly size*2 characters and contain only hex digits.
                    if (teRawByte.Text.Length == m_DPSize * 2 &&
                        Regex.IsMatch(teRawByte.Text, @"\A\b[0-9a-fA-F]+\b\Z"))
                    {
                        m_DPValue = Utility.StringToRawByte(teRawByte.Text);
                    }
                    else
                    {
                        XtraMessageBox.Show("Valore del Datapoint non valido.", "Errore",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Returning without setting DialogResult keeps the dialog open so the user
                        // can correct the text.
                        return;
                    }
                    break;
            }

            // Setting DialogResult closes the modal dialog; the caller should read GetNewDPValue
            // only after this OK result.
            this.DialogResult = DialogResult.OK;
        }

        private void biCancel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Each Invalid button clears its spin edit to null, and the confirm handler turns that
        /// null into its type's out-of-range byte pattern.
        /// </summary>
        private void btnSwitchValueInvalid_Click(object sender, EventArgs e)
        {
            seSwitchValue.EditValue = null;
        }

        private void btnSettingSettingInvalid_Click(object sender, EventArgs e)
        {
            seSettingSetting.EditValue = null;
        }

        private void btnSettingRotationInvalid_Click(object sender, EventArgs e)
        {
            seSettingRotation.EditValue = null;
        }

        /// <summary>
        /// Formats a datapoint as one line of text using the same byte layouts as the editors. Any
        /// exception, for example from too few bytes in dp, leaves the result as "INVALID".
        /// </summary>
        public static string FormatSNVT(int snvtType, int size, byte[] dp)
        {
            string strResult = "INVALID";
            try
            {
                if (snvtType == 95) // SNVT_switch
                {
                    decimal v = (decimal)dp[0] / 2;
                    // Casting a byte to the enum and calling ToString gives the member name, or
                    // the plain number when no member has that value.
                    strResult = String.Format(" {0}   {1}",
                                 ((state_t)dp[1]).ToString(), dp[0] == 255 ? "127.5" : v.ToString("0.0"));
                }
                else if (snvtType == 117) // SNVT_setting
                {
                    decimal v = (decimal)dp[1] / 2;
                    decimal r = Utility.ConvertToRotation(dp[2], dp[3]);
                    strResult = String.Format(" {0}   {1}   {2}",
                                 ((setting_t)dp[0]).ToString(), dp[1] == 255 ? "127.5" : v.ToString("0.0"),
                                 r == 32767 ? "655.34" : r.ToString("0.00"));
                }
                else if (snvtType == 115) // SNVT_scene
                {
                    strResult = String.Format(" {0}   {1}",
                                 ((scene_t)dp[0]).ToString(), dp[1].ToString());
                }
                else if (snvtType == 109) // SNVT_occupancy
                {
                    strResult = String.Format(" {0}", ((occup_t)dp[0]).ToString());
                }
                else if (snvtType == 108) // SNVT_hvac_mode
                {
                    strResult = String.Format(" {0}", ((hvac_t)dp[0]).ToString());
                }
                else if (snvtType == 79) // SNVT_lux
                {
                    int lux = dp[0] * 256 + dp[1];
                    strResult = String.Format(" {0}", lux.ToString());
                }
                else if (snvtType == 8) // SNVT_count
                {
                    int count = dp[0] * 256 + dp[1];
                    strResult = String.Format(" {0}", count.ToString());
                }
                else if (snvtType == 105) // SNVT_temp_p
                {
                    decimal t = Utility.ConvertToTemp(dp[0], dp[1]);
                    strResult = String.Format(" {0}", t.ToString("0.00"));
                }
                else
                {
                    // Unknown type codes are shown as hex, cut to size*2 characters just as in the
                    // raw editor page.
                    strResult = Utility.RawByteToString(dp);
                    strResult = strResult.Remove(size * 2);
                }
            }
            catch
            {
            }

            return strResult;
        }

        /// <summary>
        /// The private enums name the enumerated bytes for FormatSNVT; each uses 255 for its NUL
        /// member.
        /// </summary>
        private enum state_t
        {
            SW_OFF = 0,
            SW_ON = 1,
            SW_NUL = 255
        }

        private enum setting_t
        {
            SET_OFF = 0,
            SET_ON = 1,
            SET_DOWN = 2,
            SET_UP = 3,
            SET_STOP = 4,
            SET_STATE = 5,
            SET_NUL = 255
        }

        private enum scene_t
        {
            SC_RECALL = 0,
            SC_LEARN = 1,
            SC_DISAPLY = 2,
            SC_GROUP_OFF = 3,
            SC_GROUP_ON = 4,
            SC_STATUS_OFF = 5,
            SC_STATUS_ON = 6,
            SC_STATUS_MIXED = 7,
            SC_FLICK = 8,
            SC_TIMEOUT = 9,
            SC_TIMEOUT_FLICK = 10,
            SC_DELAYOFF = 11,
            SC_DELAYOFF_FLICK = 12,
            SC_DELAYON = 13,
            SC_ENABLE_GROUP = 14,
            SC_DISABLE_GROUP = 15,
            SC_CLEANON = 16,
            SC_CLEANOFF = 17,
            SC_WINK = 18,
            SC_RESET = 19,
            SC_MODE1 = 20,
            SC_MODE2 = 21,
            SC_MODE3 = 22,
            SC_NUL = 255
        }

        private enum occup_t
        {
            OC_OCCUPIED = 0,
            OC_UNOCCUPIED = 1,
            OC_BYPASS = 2,
            OC_STANDBY = 3,
            OC_NUL = 255
        }

        private enum hvac_t
        {
            HVAC_AUTO = 0,
            HVAC_HEAT = 1,
            HVAC_MNRG_WRMUP = 2,
            HVAC_COOL = 3,
            HVAC_NIGHT_PURGE = 4,
            HVAC_PRE_COOL = 5,
            HVAC_OFF = 6,
            HVAC_TEST = 7,
            HVAC_EMERG_HEAT = 8,
            HVAC_FAN_ONLY = 9,
            HVAC_FREE_COOL = 10,
            HVAC_ICE = 11,
            HVAC_MAX_HEAT = 12,
            HVAC_ECONOMY = 13,
            HVAC_DEHUMID = 14,
            HVAC_CALIBRATE = 15,
            HVAC_EMERG_COOL = 16,
            HVAC_EMERG_STEAM = 17,
            HVAC_MAX_COOL = 18,
            HVAC_HVC_LOAD = 19,
            HVAC_NO_LOAD = 20,
            HVAC_NUL = 255
        }

        /// <summary>
        /// Turns each two characters into one byte: "0A1F" gives 0x0A, 0x1F. An odd length returns
        /// null, and Convert.ToByte throws on a character that is not a hex digit.
        /// </summary>
        static private byte[] HexStringToByteArray(String str)
        {
            if (str.Length % 2 != 0)
                return null;
            byte[] bytes = new byte[str.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(str.Substring(2 * i, 2), 16);
            }
            return bytes;
        }

        #endregion
    }
}
