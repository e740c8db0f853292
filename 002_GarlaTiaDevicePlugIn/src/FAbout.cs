using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarlaTia.DevicePlugIn
{
	/// <summary>
	/// Informazioni sul plugin: nome, versione e descrizione.
	/// </summary>
	public class FAbout : DevExpress.XtraEditors.XtraForm
	{
		private DevExpress.XtraEditors.LabelControl lName;

		private DevExpress.XtraEditors.LabelControl lVersion;

		private DevExpress.XtraEditors.LabelControl lDescription;

		private DevExpress.XtraEditors.SimpleButton btnOk;

		public FAbout()
		{
			this.InitializeComponent();
			// Name, version and description are set after Translate, so these values are the ones
			// shown.
			PluginCulture.Translate(this);
			this.lName.Text = PluginObject.PluginInfo.Name;
			this.lVersion.Text = PluginObject.PluginInfo.Version;
			this.lDescription.Text = PluginObject.PLUGIN_DESC;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void InitializeComponent()
		{
            this.lName = new DevExpress.XtraEditors.LabelControl();
            this.lVersion = new DevExpress.XtraEditors.LabelControl();
            this.lDescription = new DevExpress.XtraEditors.LabelControl();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lName
            // 
            this.lName.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lName.Location = new System.Drawing.Point(16, 16);
            this.lName.Name = "lName";
            this.lName.Text = "Plugin Name";
            // 
            // lVersion
            // 
            this.lVersion.Location = new System.Drawing.Point(16, 40);
            this.lVersion.Name = "lVersion";
            this.lVersion.Text = "Plugin Version";
            // 
            // lDescription
            // 
            this.lDescription.Location = new System.Drawing.Point(16, 64);
            this.lDescription.Name = "lDescription";
            this.lDescription.Text = "Plugin Description";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(256, 96);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // FAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 131);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lDescription);
            this.Controls.Add(this.lVersion);
            this.Controls.Add(this.lName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FAbout";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Informazioni";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
