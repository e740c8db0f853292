using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace GarlaTia.DevicePlugIn.Forms
{
    partial class FFwUpgrade
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FFwUpgrade));
            this.beFile = new DevExpress.XtraEditors.ButtonEdit();
            this.lFile = new DevExpress.XtraEditors.LabelControl();
            this.tePwd = new DevExpress.XtraEditors.TextEdit();
            this.lPassword = new DevExpress.XtraEditors.LabelControl();
            this.teUserName = new DevExpress.XtraEditors.TextEdit();
            this.lUserName = new DevExpress.XtraEditors.LabelControl();
            this.teIpAddress = new DevExpress.XtraEditors.TextEdit();
            this.lIpAddress = new DevExpress.XtraEditors.LabelControl();
            this.btnAction = new DevExpress.XtraEditors.SimpleButton();
            this.imageCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.pbDownload = new DevExpress.XtraEditors.ProgressBarControl();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            this.openDialog = new System.Windows.Forms.OpenFileDialog();
            this.tmTimeout = new System.Windows.Forms.Timer(this.components);
            this.lAction = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.beFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePwd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teIpAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbDownload.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // beFile
            // 
            this.beFile.Location = new System.Drawing.Point(19, 170);
            this.beFile.Name = "beFile";
            this.beFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.beFile.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.beFile.Size = new System.Drawing.Size(381, 20);
            this.beFile.TabIndex = 0;
            this.beFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.beFile_ButtonClick);
            // 
            // lFile
            // 
            this.lFile.Location = new System.Drawing.Point(19, 151);
            this.lFile.Name = "lFile";
            this.lFile.Size = new System.Drawing.Size(63, 13);
            this.lFile.TabIndex = 1;
            this.lFile.Text = "Firmware File";
            // 
            // tePwd
            // 
            this.tePwd.EditValue = "<FTP_PASSWORD>";
            this.tePwd.Location = new System.Drawing.Point(93, 90);
            this.tePwd.Name = "tePwd";
            this.tePwd.Properties.PasswordChar = '*';
            this.tePwd.Size = new System.Drawing.Size(209, 20);
            this.tePwd.TabIndex = 7;
            // 
            // lPassword
            // 
            this.lPassword.Location = new System.Drawing.Point(19, 93);
            this.lPassword.Name = "lPassword";
            this.lPassword.Size = new System.Drawing.Size(46, 13);
            this.lPassword.TabIndex = 6;
            this.lPassword.Text = "Password";
            // 
            // teUserName
            // 
            this.teUserName.EditValue = "admin";
            this.teUserName.Location = new System.Drawing.Point(93, 65);
            this.teUserName.Name = "teUserName";
            this.teUserName.Size = new System.Drawing.Size(209, 20);
            this.teUserName.TabIndex = 5;
            // 
            // lUserName
            // 
            this.lUserName.Location = new System.Drawing.Point(19, 68);
            this.lUserName.Name = "lUserName";
            this.lUserName.Size = new System.Drawing.Size(62, 13);
            this.lUserName.TabIndex = 4;
            this.lUserName.Text = "Nome utente";
            // 
            // teIpAddress
            // 
            this.teIpAddress.EditValue = "192.168.1.200";
            this.teIpAddress.Location = new System.Drawing.Point(93, 26);
            this.teIpAddress.Name = "teIpAddress";
            this.teIpAddress.Properties.Mask.EditMask = "(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(2" +
    "5[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)";
            this.teIpAddress.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.teIpAddress.Size = new System.Drawing.Size(209, 20);
            this.teIpAddress.TabIndex = 3;
            // 
            // lIpAddress
            // 
            this.lIpAddress.Location = new System.Drawing.Point(19, 29);
            this.lIpAddress.Name = "lIpAddress";
            this.lIpAddress.Size = new System.Drawing.Size(53, 13);
            this.lIpAddress.TabIndex = 2;
            this.lIpAddress.Text = "Indirizzo IP";
            // 
            // btnAction
            // 
            this.btnAction.Enabled = false;
            this.btnAction.ImageIndex = 0;
            this.btnAction.ImageList = this.imageCollection;
            this.btnAction.Location = new System.Drawing.Point(19, 225);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(100, 32);
            this.btnAction.TabIndex = 3;
            this.btnAction.Text = "Avvia";
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // imageCollection
            // 
            this.imageCollection.ImageSize = new System.Drawing.Size(24, 24);
            this.imageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection.ImageStream")));
            this.imageCollection.Images.SetKeyName(0, "media_play_green.png");
            this.imageCollection.Images.SetKeyName(1, "delete2.png");
            // 
            // pbDownload
            // 
            this.pbDownload.Location = new System.Drawing.Point(141, 225);
            this.pbDownload.Name = "pbDownload";
            this.pbDownload.Properties.ShowTitle = true;
            this.pbDownload.Size = new System.Drawing.Size(259, 32);
            this.pbDownload.TabIndex = 4;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(153, 288);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(123, 32);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Chiudi";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // openDialog
            // 
            this.openDialog.Filter = "Firmware File|*.fmw";
            // 
            // tmTimeout
            // 
            this.tmTimeout.Interval = 1000;
            this.tmTimeout.Tick += new System.EventHandler(this.tmTimeout_Tick);
            // 
            // lAction
            // 
            this.lAction.Location = new System.Drawing.Point(145, 208);
            this.lAction.Name = "lAction";
            this.lAction.Size = new System.Drawing.Size(30, 13);
            this.lAction.TabIndex = 6;
            this.lAction.Text = "Action";
            this.lAction.Visible = false;
            // 
            // FFwUpgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 332);
            this.Controls.Add(this.tePwd);
            this.Controls.Add(this.lAction);
            this.Controls.Add(this.lPassword);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.teUserName);
            this.Controls.Add(this.lUserName);
            this.Controls.Add(this.pbDownload);
            this.Controls.Add(this.teIpAddress);
            this.Controls.Add(this.btnAction);
            this.Controls.Add(this.lIpAddress);
            this.Controls.Add(this.lFile);
            this.Controls.Add(this.beFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FFwUpgrade";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Aggiornamento Firmware";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FFwUpgrade_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.beFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePwd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teIpAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbDownload.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ButtonEdit beFile;
        private LabelControl lFile;
        private TextEdit tePwd;
        private LabelControl lPassword;
        private TextEdit teUserName;
        private LabelControl lUserName;
        private TextEdit teIpAddress;
        private LabelControl lIpAddress;
        private SimpleButton btnAction;
        private ProgressBarControl pbDownload;
        private SimpleButton btnClose;
        private OpenFileDialog openDialog;
        private Timer tmTimeout;
        private LabelControl lAction;
        private DevExpress.Utils.ImageCollection imageCollection;
    }
}
