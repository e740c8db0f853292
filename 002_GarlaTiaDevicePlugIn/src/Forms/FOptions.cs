using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace GarlaTia.DevicePlugIn.Forms
{
    /// <summary>
    /// Opzioni del plugin: lingua, skin e controllo della versione del dispositivo. Con OK sono
    /// salvate nei settaggi e la lingua scelta vale subito per l'interfaccia.
    /// </summary>
    public class FOptions : XtraForm
    {
        private LabelControl lLanguage;
        private ComboBoxEdit cbLanguage;
        private LabelControl lSkin;
        private ComboBoxEdit cbSkin;
        private CheckBox chkCheckVersion;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;

        /// <summary>
        /// A new Settings instance holds the stored values until Save writes them back.
        /// </summary>
        private DevicePlugIn.Properties.Settings m_setting = new DevicePlugIn.Properties.Settings();

        public FOptions()
        {
            InitializeComponent();
            PluginCulture.Translate(this);

            // The items follow the language codes: 0 IT, 1 EN, 2 DE.
            cbLanguage.SelectedIndex = m_setting.Language;
            // The skin box allows typing, so any name can be shown and saved, not just the listed
            // ones.
            cbSkin.Text = m_setting.Skin;
            chkCheckVersion.Checked = m_setting.CheckVersion;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no item is selected, and that value is saved as is.
            m_setting.Language = cbLanguage.SelectedIndex;
            m_setting.Skin = cbSkin.Text;
            m_setting.CheckVersion = chkCheckVersion.Checked;
            m_setting.Save();

            // The language is applied only on OK; Cancel saves nothing and changes nothing.
            PluginCulture.SetLanguage(m_setting.Language);
            // Setting DialogResult closes the form when it is shown modally.
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.lLanguage = new DevExpress.XtraEditors.LabelControl();
            this.cbLanguage = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lSkin = new DevExpress.XtraEditors.LabelControl();
            this.cbSkin = new DevExpress.XtraEditors.ComboBoxEdit();
            this.chkCheckVersion = new System.Windows.Forms.CheckBox();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lLanguage
            // 
            this.lLanguage.Location = new System.Drawing.Point(16, 19);
            this.lLanguage.Name = "lLanguage";
            this.lLanguage.Text = "Lingua";
            // 
            // cbLanguage
            // 
            this.cbLanguage.Location = new System.Drawing.Point(120, 16);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Properties.Items.AddRange(new object[] {
            "Italiano",
            "English",
            "Deutsch"});
            this.cbLanguage.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbLanguage.Size = new System.Drawing.Size(180, 20);
            this.cbLanguage.TabIndex = 0;
            // 
            // lSkin
            // 
            this.lSkin.Location = new System.Drawing.Point(16, 51);
            this.lSkin.Name = "lSkin";
            this.lSkin.Text = "Skin";
            // 
            // cbSkin
            // 
            this.cbSkin.Location = new System.Drawing.Point(120, 48);
            this.cbSkin.Name = "cbSkin";
            this.cbSkin.Properties.Items.AddRange(new object[] {
            "Black",
            "Blue",
            "Caramel",
            "Money Twins",
            "Office 2007 Blue"});
            this.cbSkin.Size = new System.Drawing.Size(180, 20);
            this.cbSkin.TabIndex = 1;
            // 
            // chkCheckVersion
            // 
            this.chkCheckVersion.Location = new System.Drawing.Point(16, 80);
            this.chkCheckVersion.Name = "chkCheckVersion";
            this.chkCheckVersion.Size = new System.Drawing.Size(284, 24);
            this.chkCheckVersion.TabIndex = 2;
            this.chkCheckVersion.Text = "Controlla la versione del dispositivo";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(144, 120);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(225, 120);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Annulla";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 155);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.chkCheckVersion);
            this.Controls.Add(this.cbSkin);
            this.Controls.Add(this.lSkin);
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.lLanguage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Opzioni";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
