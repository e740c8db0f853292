namespace GarlaTia.DevicePlugIn.Forms
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.riProgress = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.Status = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.tsDeviceName = new DevExpress.XtraBars.BarStaticItem();
            this.tsDeviceVersion = new DevExpress.XtraBars.BarStaticItem();
            this.tsDeviceState = new DevExpress.XtraBars.BarStaticItem();
            this.tsAction = new DevExpress.XtraBars.BarStaticItem();
            this.tsProgress = new DevExpress.XtraBars.BarEditItem();
            this.MainMenu = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.btnSave = new DevExpress.XtraBars.BarButtonItem();
            this.btnOption = new DevExpress.XtraBars.BarButtonItem();
            this.btnInfo = new DevExpress.XtraBars.BarButtonItem();
            this.btnDoc = new DevExpress.XtraBars.BarButtonItem();
            this.btnNodeObj = new DevExpress.XtraBars.BarButtonItem();
            this.btnRelayObj = new DevExpress.XtraBars.BarButtonItem();
            this.btnExport = new DevExpress.XtraBars.BarButtonItem();
            this.btnImport = new DevExpress.XtraBars.BarButtonItem();
            this.btnClose = new DevExpress.XtraBars.BarButtonItem();
            this.btnDIObj = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem5 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem6 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem7 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem8 = new DevExpress.XtraBars.BarButtonItem();
            this.btnGateObj = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem25 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem26 = new DevExpress.XtraBars.BarButtonItem();
            this.btnFwUpgrade = new DevExpress.XtraBars.BarButtonItem();
            this.btnSysConfig = new DevExpress.XtraBars.BarButtonItem();
            this.btnDriversObj = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem9 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem10 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem11 = new DevExpress.XtraBars.BarButtonItem();
            this.btnDownload = new DevExpress.XtraBars.BarButtonItem();
            this.pmDownload = new DevExpress.XtraBars.PopupMenu(this.components);
            this.btnDownloadAll = new DevExpress.XtraBars.BarButtonItem();
            this.btnDownloadModified = new DevExpress.XtraBars.BarButtonItem();
            this.btnUpload = new DevExpress.XtraBars.BarButtonItem();
            this.btnReboot = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgConfig = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgObjects = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgDevice = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgPlugin = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.pmDIObj = new DevExpress.XtraBars.PopupMenu(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.defaultLookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.pContainer = new System.Windows.Forms.Panel();
            this.pmGateObj = new DevExpress.XtraBars.PopupMenu(this.components);
            this.defaultToolTipController = new DevExpress.Utils.DefaultToolTipController(this.components);
            this.pmDrivers = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.riProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmDownload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmDIObj)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmGateObj)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmDrivers)).BeginInit();
            this.SuspendLayout();
            // 
            // riProgress
            // 
            this.riProgress.Name = "riProgress";
            this.riProgress.PercentView = false;
            this.riProgress.Step = 1;
            // 
            // Status
            // 
            this.Status.ItemLinks.Add(this.tsDeviceName);
            this.Status.ItemLinks.Add(this.tsDeviceVersion, true);
            this.Status.ItemLinks.Add(this.tsDeviceState, true);
            this.Status.ItemLinks.Add(this.tsAction, true);
            this.Status.ItemLinks.Add(this.tsProgress, true);
            this.Status.Location = new System.Drawing.Point(0, 684);
            this.Status.Name = "Status";
            this.Status.Ribbon = this.MainMenu;
            this.Status.Size = new System.Drawing.Size(1240, 28);
            // 
            // tsDeviceName
            // 
            this.tsDeviceName.Caption = "Device Name";
            this.tsDeviceName.Id = 1;
            this.tsDeviceName.Name = "tsDeviceName";
            // 
            // tsDeviceVersion
            // 
            this.tsDeviceVersion.Caption = "Version";
            this.tsDeviceVersion.Id = 2;
            this.tsDeviceVersion.Name = "tsDeviceVersion";
            // 
            // tsDeviceState
            // 
            this.tsDeviceState.Caption = "Device state";
            this.tsDeviceState.Id = 3;
            this.tsDeviceState.Name = "tsDeviceState";
            // 
            // tsAction
            // 
            this.tsAction.Caption = "Action";
            this.tsAction.Id = 4;
            this.tsAction.Name = "tsAction";
            // 
            // tsProgress
            // 
            this.tsProgress.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.tsProgress.Edit = this.riProgress;
            this.tsProgress.EditWidth = 150;
            this.tsProgress.Id = 5;
            this.tsProgress.Name = "tsProgress";
            // 
            // MainMenu
            // 
            this.MainMenu.AllowMinimizeRibbon = false;
            this.MainMenu.ApplicationButtonText = null;
            this.MainMenu.ExpandCollapseItem.AllowDrawArrow = false;
            this.MainMenu.ExpandCollapseItem.AllowDrawArrowInMenu = false;
            this.MainMenu.ExpandCollapseItem.AllowRightClickInMenu = false;
            this.MainMenu.ExpandCollapseItem.Id = 0;
            this.MainMenu.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.MainMenu.ExpandCollapseItem,
            this.tsDeviceName,
            this.tsDeviceVersion,
            this.tsDeviceState,
            this.tsAction,
            this.tsProgress,
            this.btnSave,
            this.btnOption,
            this.btnInfo,
            this.btnDoc,
            this.btnNodeObj,
            this.btnRelayObj,
            this.btnExport,
            this.btnImport,
            this.btnClose,
            this.btnDIObj,
            this.barButtonItem1,
            this.barButtonItem2,
            this.barButtonItem3,
            this.barButtonItem4,
            this.barButtonItem5,
            this.barButtonItem6,
            this.barButtonItem7,
            this.barButtonItem8,
            this.btnGateObj,
            this.barButtonItem25,
            this.barButtonItem26,
            this.btnFwUpgrade,
            this.btnSysConfig,
            this.btnDriversObj,
            this.barButtonItem9,
            this.barButtonItem10,
            this.barButtonItem11,
            this.btnDownload,
            this.btnUpload,
            this.btnDownloadAll,
            this.btnDownloadModified,
            this.btnReboot});
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.MaxItemId = 84;
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            this.MainMenu.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.MainMenu.ShowDisplayOptionsMenuButton = DevExpress.Utils.DefaultBoolean.False;
            this.MainMenu.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.False;
            this.MainMenu.ShowPageHeadersMode = DevExpress.XtraBars.Ribbon.ShowPageHeadersMode.Hide;
            this.MainMenu.ShowQatLocationSelector = false;
            this.MainMenu.ShowToolbarCustomizeItem = false;
            this.MainMenu.Size = new System.Drawing.Size(1240, 96);
            this.MainMenu.StatusBar = this.Status;
            this.MainMenu.Toolbar.ShowCustomizeItem = false;
            this.MainMenu.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            this.MainMenu.MouseEnter += new System.EventHandler(this.MainMenu_MouseEnter);
            // 
            // btnSave
            // 
            this.btnSave.Caption = "Salva";
            this.btnSave.Id = 6;
            this.btnSave.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageOptions.Image")));
            this.btnSave.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnSave.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnSave.LargeWidth = 65;
            this.btnSave.Name = "btnSave";
            this.btnSave.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnSave.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnSave_Click);
            // 
            // btnOption
            // 
            this.btnOption.Caption = "Opzioni";
            this.btnOption.Id = 9;
            this.btnOption.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnOption.ImageOptions.Image")));
            this.btnOption.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnOption.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnOption.LargeWidth = 65;
            this.btnOption.Name = "btnOption";
            this.btnOption.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnOption.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnOptions_Click);
            // 
            // btnInfo
            // 
            this.btnInfo.Caption = "Informazioni";
            this.btnInfo.Id = 10;
            this.btnInfo.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnInfo.ImageOptions.Image")));
            this.btnInfo.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnInfo.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnInfo.LargeWidth = 72;
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnInfo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnInfo_Click);
            // 
            // btnDoc
            // 
            this.btnDoc.Caption = "Manuale Utente";
            this.btnDoc.Id = 11;
            this.btnDoc.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDoc.ImageOptions.Image")));
            this.btnDoc.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnDoc.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnDoc.LargeWidth = 65;
            this.btnDoc.Name = "btnDoc";
            this.btnDoc.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnDoc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDoc_Click);
            // 
            // btnNodeObj
            // 
            this.btnNodeObj.AllowAllUp = true;
            this.btnNodeObj.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.btnNodeObj.Caption = "Node\r\nObject";
            this.btnNodeObj.GroupIndex = 1;
            this.btnNodeObj.Id = 12;
            this.btnNodeObj.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnNodeObj.ImageOptions.Image")));
            this.btnNodeObj.ItemAppearance.Disabled.Options.UseTextOptions = true;
            this.btnNodeObj.ItemAppearance.Disabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnNodeObj.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnNodeObj.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnNodeObj.LargeWidth = 65;
            this.btnNodeObj.Name = "btnNodeObj";
            this.btnNodeObj.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnNodeObj.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnNodeObj_ItemClick);
            // 
            // btnRelayObj
            // 
            this.btnRelayObj.AllowAllUp = true;
            this.btnRelayObj.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.btnRelayObj.Caption = "Uscita Digitale";
            this.btnRelayObj.GroupIndex = 1;
            this.btnRelayObj.Id = 13;
            this.btnRelayObj.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnRelayObj.ImageOptions.Image")));
            this.btnRelayObj.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnRelayObj.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnRelayObj.LargeWidth = 65;
            this.btnRelayObj.Name = "btnRelayObj";
            this.btnRelayObj.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnRelayObj.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnRelayObj_ItemClick);
            // 
            // btnExport
            // 
            this.btnExport.Caption = "Esporta";
            this.btnExport.Id = 17;
            this.btnExport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.ImageOptions.Image")));
            this.btnExport.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnExport.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnExport.LargeWidth = 65;
            this.btnExport.Name = "btnExport";
            this.btnExport.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnExport_Click);
            // 
            // btnImport
            // 
            this.btnImport.Caption = "Importa";
            this.btnImport.Id = 18;
            this.btnImport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnImport.ImageOptions.Image")));
            this.btnImport.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnImport.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnImport.LargeWidth = 65;
            this.btnImport.Name = "btnImport";
            this.btnImport.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnImport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnImport_Click);
            // 
            // btnClose
            // 
            this.btnClose.Caption = "Chiudi";
            this.btnClose.Id = 26;
            this.btnClose.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.ImageOptions.Image")));
            this.btnClose.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnClose.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnClose.LargeWidth = 65;
            this.btnClose.Name = "btnClose";
            this.btnClose.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnClose.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnClose_ItemClick);
            // 
            // btnDIObj
            // 
            this.btnDIObj.AllowAllUp = true;
            this.btnDIObj.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.btnDIObj.Caption = "Ingressi Digitali";
            this.btnDIObj.GroupIndex = 1;
            this.btnDIObj.Id = 32;
            this.btnDIObj.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDIObj.ImageOptions.Image")));
            this.btnDIObj.LargeWidth = 65;
            this.btnDIObj.Name = "btnDIObj";
            this.btnDIObj.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnDIObj.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDIObj_ItemClick);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "Gate [0]";
            this.barButtonItem1.Id = 33;
            this.barButtonItem1.Name = "barButtonItem1";
            this.barButtonItem1.Tag = "0";
            this.barButtonItem1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Gate [1]";
            this.barButtonItem2.Id = 34;
            this.barButtonItem2.Name = "barButtonItem2";
            this.barButtonItem2.Tag = "1";
            this.barButtonItem2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "Gate [2]";
            this.barButtonItem3.Id = 35;
            this.barButtonItem3.Name = "barButtonItem3";
            this.barButtonItem3.Tag = "2";
            this.barButtonItem3.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "Gate [3]";
            this.barButtonItem4.Id = 36;
            this.barButtonItem4.Name = "barButtonItem4";
            this.barButtonItem4.Tag = "3";
            this.barButtonItem4.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem5
            // 
            this.barButtonItem5.Caption = "Gate [4]";
            this.barButtonItem5.Id = 37;
            this.barButtonItem5.Name = "barButtonItem5";
            this.barButtonItem5.Tag = "4";
            this.barButtonItem5.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem6
            // 
            this.barButtonItem6.Caption = "Gate [5]";
            this.barButtonItem6.Id = 38;
            this.barButtonItem6.Name = "barButtonItem6";
            this.barButtonItem6.Tag = "5";
            this.barButtonItem6.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem7
            // 
            this.barButtonItem7.Caption = "Gate [6]";
            this.barButtonItem7.Id = 39;
            this.barButtonItem7.Name = "barButtonItem7";
            this.barButtonItem7.Tag = "6";
            this.barButtonItem7.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // barButtonItem8
            // 
            this.barButtonItem8.Caption = "Gate [7]";
            this.barButtonItem8.Id = 41;
            this.barButtonItem8.Name = "barButtonItem8";
            this.barButtonItem8.Tag = "7";
            this.barButtonItem8.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnGateObjSubItem_ItemClick);
            // 
            // btnGateObj
            // 
            this.btnGateObj.AllowAllUp = true;
            this.btnGateObj.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.btnGateObj.Caption = "Gate";
            this.btnGateObj.GroupIndex = 1;
            this.btnGateObj.Id = 59;
            this.btnGateObj.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnGateObj.ImageOptions.Image")));
            this.btnGateObj.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnGateObj.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnGateObj.LargeWidth = 65;
            this.btnGateObj.Name = "btnGateObj";
            this.btnGateObj.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnGateObj.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnGateObj_ItemClick);
            // 
            // barButtonItem25
            // 
            this.barButtonItem25.Caption = "DI [0]";
            this.barButtonItem25.Id = 62;
            this.barButtonItem25.Name = "barButtonItem25";
            this.barButtonItem25.Tag = "0";
            this.barButtonItem25.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDIObjSubItem_ItemClick);
            // 
            // barButtonItem26
            // 
            this.barButtonItem26.Caption = "DI [1]";
            this.barButtonItem26.Id = 63;
            this.barButtonItem26.Name = "barButtonItem26";
            this.barButtonItem26.Tag = "1";
            this.barButtonItem26.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDIObjSubItem_ItemClick);
            // 
            // btnFwUpgrade
            // 
            this.btnFwUpgrade.Caption = "Aggiornamento firmware";
            this.btnFwUpgrade.Id = 64;
            this.btnFwUpgrade.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnFwUpgrade.ImageOptions.Image")));
            this.btnFwUpgrade.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnFwUpgrade.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnFwUpgrade.LargeWidth = 85;
            this.btnFwUpgrade.Name = "btnFwUpgrade";
            this.btnFwUpgrade.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnFwUpgrade.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnFwUpgrade_ItemClick);
            // 
            // btnSysConfig
            // 
            this.btnSysConfig.Caption = "Sistema";
            this.btnSysConfig.Id = 65;
            this.btnSysConfig.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnSysConfig.ImageOptions.Image")));
            this.btnSysConfig.LargeWidth = 65;
            this.btnSysConfig.Name = "btnSysConfig";
            this.btnSysConfig.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnSysConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnSysConfig_ItemClick);
            // 
            // btnDriversObj
            // 
            this.btnDriversObj.AllowAllUp = true;
            this.btnDriversObj.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.btnDriversObj.Caption = "Drivers";
            this.btnDriversObj.GroupIndex = 1;
            this.btnDriversObj.Id = 66;
            this.btnDriversObj.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDriversObj.ImageOptions.Image")));
            this.btnDriversObj.LargeWidth = 65;
            this.btnDriversObj.Name = "btnDriversObj";
            this.btnDriversObj.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnDriversObj.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDrivers_ItemClick);
            // 
            // barButtonItem9
            // 
            this.barButtonItem9.Caption = "TBS Driver (Ethernet)";
            this.barButtonItem9.Id = 75;
            this.barButtonItem9.Name = "barButtonItem9";
            this.barButtonItem9.Tag = "2";
            this.barButtonItem9.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnDriversSubItem_ItemClick);
            // 
            // barButtonItem10
            // 
            this.barButtonItem10.Caption = "UART Driver (COM 1)";
            this.barButtonItem10.Id = 76;
            this.barButtonItem10.Name = "barButtonItem10";
            this.barButtonItem10.Tag = "0";
            this.barButtonItem10.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnDriversSubItem_ItemClick);
            // 
            // barButtonItem11
            // 
            this.barButtonItem11.Caption = "UART Driver (COM 2)";
            this.barButtonItem11.Id = 77;
            this.barButtonItem11.Name = "barButtonItem11";
            this.barButtonItem11.Tag = "1";
            this.barButtonItem11.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BtnDriversSubItem_ItemClick);
            // 
            // btnDownload
            // 
            this.btnDownload.ActAsDropDown = true;
            this.btnDownload.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.btnDownload.Caption = "Scrivi nel\r\ndispositivo";
            this.btnDownload.DropDownControl = this.pmDownload;
            this.btnDownload.Id = 78;
            this.btnDownload.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.ImageOptions.Image")));
            this.btnDownload.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnDownload.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnDownload.LargeWidth = 65;
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            // 
            // pmDownload
            // 
            this.pmDownload.ItemLinks.Add(this.btnDownloadAll);
            this.pmDownload.ItemLinks.Add(this.btnDownloadModified);
            this.pmDownload.Name = "pmDownload";
            this.pmDownload.Ribbon = this.MainMenu;
            // 
            // btnDownloadAll
            // 
            this.btnDownloadAll.Caption = "Scrivi tutti i parametri";
            this.btnDownloadAll.Id = 81;
            this.btnDownloadAll.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDownloadAll.ImageOptions.Image")));
            this.btnDownloadAll.Name = "btnDownloadAll";
            this.btnDownloadAll.Tag = true;
            this.btnDownloadAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDownloadAll_Click);
            // 
            // btnDownloadModified
            // 
            this.btnDownloadModified.Caption = "Scrivi solo i parametri modificati";
            this.btnDownloadModified.Id = 82;
            this.btnDownloadModified.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDownloadModified.ImageOptions.Image")));
            this.btnDownloadModified.Name = "btnDownloadModified";
            this.btnDownloadModified.Tag = false;
            this.btnDownloadModified.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDownloadModified_Click);
            // 
            // btnUpload
            // 
            this.btnUpload.Caption = "Leggi dal dispositivo";
            this.btnUpload.Id = 79;
            this.btnUpload.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnUpload.ImageOptions.Image")));
            this.btnUpload.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.btnUpload.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnUpload.LargeWidth = 65;
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnUpload.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnUpload_Click);
            // 
            // btnReboot
            // 
            this.btnReboot.Caption = "Riavvia";
            this.btnReboot.Id = 83;
            this.btnReboot.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnReboot.ImageOptions.Image")));
            this.btnReboot.LargeWidth = 80;
            this.btnReboot.Name = "btnReboot";
            this.btnReboot.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.btnReboot.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnReboot_ItemClick);
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgConfig,
            this.rpgObjects,
            this.rpgDevice,
            this.rpgPlugin});
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "ribbonPage1";
            // 
            // rpgConfig
            // 
            this.rpgConfig.ItemLinks.Add(this.btnSave);
            this.rpgConfig.ItemLinks.Add(this.btnDownload);
            this.rpgConfig.ItemLinks.Add(this.btnUpload);
            this.rpgConfig.ItemLinks.Add(this.btnExport, true);
            this.rpgConfig.ItemLinks.Add(this.btnImport);
            this.rpgConfig.Name = "rpgConfig";
            this.rpgConfig.ShowCaptionButton = false;
            this.rpgConfig.Text = "Configurazioni";
            // 
            // rpgObjects
            // 
            this.rpgObjects.ItemLinks.Add(this.btnSysConfig);
            this.rpgObjects.ItemLinks.Add(this.btnNodeObj, true);
            this.rpgObjects.ItemLinks.Add(this.btnGateObj);
            this.rpgObjects.ItemLinks.Add(this.btnDIObj);
            this.rpgObjects.ItemLinks.Add(this.btnRelayObj);
            this.rpgObjects.ItemLinks.Add(this.btnDriversObj);
            this.rpgObjects.Name = "rpgObjects";
            this.rpgObjects.ShowCaptionButton = false;
            this.rpgObjects.Text = "Navigazione";
            // 
            // rpgDevice
            // 
            this.rpgDevice.ItemLinks.Add(this.btnFwUpgrade);
            this.rpgDevice.ItemLinks.Add(this.btnReboot);
            this.rpgDevice.Name = "rpgDevice";
            this.rpgDevice.ShowCaptionButton = false;
            this.rpgDevice.Text = "Dispositivo";
            // 
            // rpgPlugin
            // 
            this.rpgPlugin.ItemLinks.Add(this.btnOption);
            this.rpgPlugin.ItemLinks.Add(this.btnInfo);
            this.rpgPlugin.ItemLinks.Add(this.btnDoc);
            this.rpgPlugin.ItemLinks.Add(this.btnClose, true);
            this.rpgPlugin.Name = "rpgPlugin";
            this.rpgPlugin.ShowCaptionButton = false;
            this.rpgPlugin.Text = "Plugin";
            // 
            // pmDIObj
            // 
            this.pmDIObj.ItemLinks.Add(this.barButtonItem25);
            this.pmDIObj.ItemLinks.Add(this.barButtonItem26);
            this.pmDIObj.Name = "pmDIObj";
            this.pmDIObj.Ribbon = this.MainMenu;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Config File  (*.dat)|*.dat|Tutti i files (*.*)|*.*";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Config File  (*.dat)|*.dat|Tutti i files (*.*)|*.*";
            // 
            // defaultLookAndFeel
            // 
            this.defaultLookAndFeel.LookAndFeel.SkinName = "McSkin";
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "Light Group";
            this.barSubItem1.Id = 20;
            this.barSubItem1.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barSubItem1.ImageOptions.Image")));
            this.barSubItem1.ItemAppearance.Normal.Options.UseTextOptions = true;
            this.barSubItem1.ItemAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.barSubItem1.LargeWidth = 80;
            this.barSubItem1.Name = "barSubItem1";
            this.barSubItem1.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            // 
            // pContainer
            // 
            this.defaultToolTipController.SetAllowHtmlText(this.pContainer, DevExpress.Utils.DefaultBoolean.Default);
            this.pContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pContainer.Location = new System.Drawing.Point(0, 96);
            this.pContainer.Name = "pContainer";
            this.pContainer.Size = new System.Drawing.Size(1240, 588);
            this.pContainer.TabIndex = 2;
            // 
            // pmGateObj
            // 
            this.pmGateObj.ItemLinks.Add(this.barButtonItem1);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem2);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem3);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem4);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem5);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem6);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem7);
            this.pmGateObj.ItemLinks.Add(this.barButtonItem8);
            this.pmGateObj.Name = "pmGateObj";
            this.pmGateObj.Ribbon = this.MainMenu;
            // 
            // defaultToolTipController
            // 
            this.defaultToolTipController.DefaultController.AutoPopDelay = 30000;
            this.defaultToolTipController.DefaultController.InitialDelay = 1000;
            this.defaultToolTipController.DefaultController.Rounded = true;
            this.defaultToolTipController.DefaultController.ShowBeak = true;
            this.defaultToolTipController.DefaultController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
            // 
            // pmDrivers
            // 
            this.pmDrivers.ItemLinks.Add(this.barButtonItem10);
            this.pmDrivers.ItemLinks.Add(this.barButtonItem11);
            this.pmDrivers.ItemLinks.Add(this.barButtonItem9);
            this.pmDrivers.Name = "pmDrivers";
            this.pmDrivers.Ribbon = this.MainMenu;
            // 
            // MainForm
            // 
            this.defaultToolTipController.SetAllowHtmlText(this, DevExpress.Utils.DefaultBoolean.Default);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1240, 712);
            this.Controls.Add(this.pContainer);
            this.Controls.Add(this.MainMenu);
            this.Controls.Add(this.Status);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FMain";
            this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.riProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmDownload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmDIObj)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmGateObj)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmDrivers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonStatusBar Status;
        private DevExpress.XtraBars.BarStaticItem tsDeviceName;
        private DevExpress.XtraBars.Ribbon.RibbonControl MainMenu;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgConfig;
        private DevExpress.XtraBars.BarStaticItem tsDeviceVersion;
        private DevExpress.XtraBars.BarStaticItem tsDeviceState;
        private DevExpress.XtraBars.BarStaticItem tsAction;
        private DevExpress.XtraBars.BarEditItem tsProgress;
        private DevExpress.XtraBars.BarButtonItem btnSave;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgObjects;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgPlugin;
        private DevExpress.XtraBars.BarButtonItem btnOption;
        private DevExpress.XtraBars.BarButtonItem btnInfo;
        private DevExpress.XtraBars.BarButtonItem btnDoc;
        private DevExpress.XtraBars.BarButtonItem btnNodeObj;
        private DevExpress.XtraBars.BarButtonItem btnRelayObj;
        private DevExpress.XtraBars.BarButtonItem btnExport;
        private DevExpress.XtraBars.BarButtonItem btnImport;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private DevExpress.XtraBars.BarButtonItem btnClose;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5;
        private DevExpress.XtraBars.BarButtonItem barButtonItem6;
        private DevExpress.XtraBars.BarButtonItem barButtonItem7;
        private DevExpress.XtraBars.BarButtonItem barButtonItem8;
        private DevExpress.XtraBars.BarButtonItem btnDIObj;
        private System.Windows.Forms.Panel pContainer;
        private DevExpress.XtraBars.PopupMenu pmDIObj;
        private DevExpress.XtraBars.BarButtonItem btnGateObj;
        private DevExpress.XtraBars.BarButtonItem barButtonItem25;
        private DevExpress.XtraBars.BarButtonItem barButtonItem26;
        private DevExpress.XtraBars.PopupMenu pmGateObj;
        private DevExpress.Utils.DefaultToolTipController defaultToolTipController;
        private DevExpress.XtraBars.BarButtonItem btnFwUpgrade;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgDevice;
        private DevExpress.XtraBars.BarButtonItem btnSysConfig;
        private DevExpress.XtraBars.BarButtonItem btnDriversObj;
        private DevExpress.XtraBars.BarButtonItem barButtonItem9;
        private DevExpress.XtraBars.BarButtonItem barButtonItem10;
        private DevExpress.XtraBars.BarButtonItem barButtonItem11;
        private DevExpress.XtraBars.PopupMenu pmDrivers;
        private DevExpress.XtraBars.BarButtonItem btnDownload;
        private DevExpress.XtraBars.BarButtonItem btnUpload;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar riProgress;
        private DevExpress.XtraBars.PopupMenu pmDownload;
        private DevExpress.XtraBars.BarButtonItem btnDownloadAll;
        private DevExpress.XtraBars.BarButtonItem btnDownloadModified;
        private DevExpress.XtraBars.BarButtonItem btnReboot;
    }
}
