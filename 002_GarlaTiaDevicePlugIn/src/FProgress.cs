/*
 * Borderless, top-most, centred window showing the plugin name and version from
 * PluginObject.PluginInfo, a progress bar and a status line. UpdateProgress and UpdateAction both
 * call Update, so each change is painted at once rather than on a later pass of the message loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarlaTia.DevicePlugIn
{
	public class FProgress : DevExpress.XtraEditors.XtraForm
	{
		private IContainer components;

		private Panel panel1;

		private PictureBox pictureBox2;

		private Panel panel2;

		private Panel pLogo;

		private DevExpress.XtraEditors.ProgressBarControl pbProgress;

		private DevExpress.XtraEditors.LabelControl lAction;

		private DevExpress.XtraEditors.LabelControl lVersion;

		private DevExpress.XtraEditors.LabelControl lName;

		public FProgress()
		{
			this.InitializeComponent();
			this.lName.Text = PluginObject.PluginInfo.Name;
			this.lVersion.Text = PluginObject.PluginInfo.Version;
		}

		public void UpdateProgress(int progress)
		{
			// Values of 100 or more show as full (150 gives 100); lower values, negatives
			// included, pass through unchanged.
			if (progress < 100)
			{
				this.pbProgress.Position = progress;
			}
			else
			{
				this.pbProgress.Position = 100;
			}
			base.Update();
		}

		public void UpdateAction(string text)
		{
			this.lAction.Text = text;
			base.Update();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GarlaTia.DevicePlugIn.FProgress));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lAction = new DevExpress.XtraEditors.LabelControl();
            this.lVersion = new DevExpress.XtraEditors.LabelControl();
            this.lName = new DevExpress.XtraEditors.LabelControl();
            this.pbProgress = new DevExpress.XtraEditors.ProgressBarControl();
            this.pLogo = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbProgress.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(205)))));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.lAction);
            this.panel1.Controls.Add(this.lVersion);
            this.panel1.Controls.Add(this.lName);
            this.panel1.Controls.Add(this.pbProgress);
            this.panel1.Controls.Add(this.pLogo);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(462, 213);
            this.panel1.TabIndex = 2;
            // 
            // lAction
            // 
            this.lAction.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lAction.Location = new System.Drawing.Point(247, 86);
            this.lAction.Name = "lAction";
            this.lAction.Size = new System.Drawing.Size(33, 14);
            this.lAction.TabIndex = 25;
            this.lAction.Text = "action";
            // 
            // lVersion
            // 
            this.lVersion.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lVersion.Location = new System.Drawing.Point(247, 44);
            this.lVersion.Name = "lVersion";
            this.lVersion.Size = new System.Drawing.Size(87, 14);
            this.lVersion.TabIndex = 24;
            this.lVersion.Text = "Plugin Version";
            // 
            // lName
            // 
            this.lName.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lName.Location = new System.Drawing.Point(247, 17);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(75, 14);
            this.lName.TabIndex = 23;
            this.lName.Text = "Plugin Name";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(247, 106);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(196, 18);
            this.pbProgress.TabIndex = 13;
            // 
            // pLogo
            // 
            this.pLogo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(205)))));
            this.pLogo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pLogo.BackgroundImage")));
            this.pLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pLogo.Location = new System.Drawing.Point(10, 8);
            this.pLogo.Name = "pLogo";
            this.pLogo.Size = new System.Drawing.Size(216, 118);
            this.pLogo.TabIndex = 12;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.LightGray;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(10, 143);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(433, 58);
            this.pictureBox2.TabIndex = 3;
            this.pictureBox2.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(205)))));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(472, 223);
            this.panel2.TabIndex = 3;
            // 
            // FProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 223);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "fProgress";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbProgress.Properties)).EndInit();
            this.ResumeLayout(false);

		}

	}
}
