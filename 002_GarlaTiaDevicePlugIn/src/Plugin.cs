using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;
using DevExpress.XtraEditors;
using Echelon.LNS.Interop;
using Echelon.LNS.Plugin;
using LCADRF32Lib;
using GarlaTia.DevicePlugIn.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

/// <summary>
/// Declaration of namespaces for DevicePlugIn Project.
/// </summary>
namespace GarlaTia.DevicePlugIn
{
	/// <summary>
	/// GUID and PROGRAM ID definition for COM Registration purposes.
	/// </summary>
	[ComVisible(true), 
	Guid("DD725015-374B-424F-B08D-0D9F1EFE093D"),
	ProgId(PluginObject.PLUGIN_PROGID),
	ClassInterface(ClassInterfaceType.None)]

  /// <summary>
  /// The Plugin Object (COM object).
  /// </summary>
	public class PluginObject : PluginObjectBase
	{
		#region Public members

		/// <summary>
		/// Plugin program ID constant.
		/// </summary>
		private const string PLUGIN_PROGID = "GarlaTia.DevicePlugIn";

    /// <summary>
    /// Plugin registry name constant (displayed in Add/Remove Programs panel -> Installation List).
    /// </summary>
    private const string PLUGIN_REGISTRY_NAME = "Northwind GarlaTia";

    /// <summary>
    /// Description of the Plugin.
    /// </summary>
		public const string PLUGIN_DESC = "Configuration PlugIn for GarlaTia Application";

    /// <summary>
    /// Plugin name constant.
    /// </summary>
    public const string PLUGIN_NAME = "Northwind GarlaTia Plugin";

    /// <summary>
		/// Name of the LON Device Template.
		/// </summary>
		public const string TEMPLATE_NAME = "GarlaTia";

    /// <summary>
    /// Program ID of the LON Device Template.
    /// </summary>
    public const string TEMPLATE_PROGID = "9FFFB13232840400";

		/// <summary>
		/// Information of the Plugin (name, version, etc...).
		/// </summary>
		public static PluginInfo PluginInfo 
		{
 			get {return _PluginInfo;}
		}

		/// <summary>
		/// Program ID of the Plugin.
		/// </summary>
		public static string ProgramID 
		{
			get {return TEMPLATE_PROGID;}
		}

		/// <summary>
		/// Plugin command returned to the framework and vars below define what settings we want to execute.
		/// </summary>
		public override PluginCommand[] PluginCommands 
		{
 			get {return _PluginCommands;}
		}

		/// <summary>
		/// Reference on the main plugin form
		/// </summary>
		public static PluginFormBase MainForm
		{
			get {return m_MainForm;}
		}
		#endregion

		#region Private members

		/// <summary>
		/// Registry constant.
		/// </summary>
		private const string LONWORKS_REG_KEY = @"HKEY_LOCAL_MACHINE\Software\LonWorks";

		/// <summary>
		/// Registry constant.
		/// </summary>
		private const string LONWORKS_REG_NAME = "LonWorks Path";

		/// <summary>
		/// Path on the hard drive to find the device external file (.xif).
		/// </summary>
		private const string DEVICE_FILES_PATH = @"\Import\Northwind\GarlaTia";

		/// <summary>
		/// Path on the hard drive to find the resource files catalog (.drf).
		/// </summary>
		private const string RES_CATALOG_PATH = @"\types";

		/// <summary>
		/// Path on the hard drive to find the resource files (.drf).
		/// </summary>
		private const string RES_FILES_PATH = @"\types\user\Northwind\GarlaTia";

		/// <summary>
		/// LCA minimal version required for the plugin.
		/// </summary>
		private const string LCA_MIN_VER = "3.23";

    /// <summary>
    /// Main form reference variable.
    /// </summary>
    private static PluginFormBase m_MainForm;

    /// <summary>
    /// Plugin information variable.
    /// </summary>
		private static readonly PluginInfo _PluginInfo = new
			PluginInfo(PLUGIN_REGISTRY_NAME, PLUGIN_DESC, LCA_MIN_VER,
			"Northwind Controls Ltd", PLUGIN_NAME, ComponentAppScope.eCasNet,
			Assembly.GetExecutingAssembly().GetName().Version.ToString(3),
			Feature.ePlcMode, Feature.eRemoteMode,
			Feature.ePlcMode);

    /// <summary>
    /// Plugin commands executed from MAC.
    /// </summary>
		private static readonly PluginCommand[] _PluginCommands = new PluginCommand[]
			{
				new PluginCommand("Configure Device", "Configure the selected device", EnumCommandIds.ePluginCommand1, EnumClassIds.eProductivTemplate, false, ComponentAppScope.eDeviceType, TEMPLATE_PROGID, TEMPLATE_NAME),
				new PluginCommand("Configure Object", "Configure the selected Object", EnumCommandIds.ePluginCommand1, EnumClassIds.ePluginObject, false, ComponentAppScope.eDeviceType, TEMPLATE_PROGID, TEMPLATE_NAME)
			};

    /// <summary>
    /// Plugin registration/unregistration abortion variable.
    /// </summary>
		private bool reg_aborted;

		#endregion

		#region Object Constructor/Destructor

    /// <summary>
    /// Object constructor.
    /// </summary>
		public PluginObject()
		{
			Properties.Settings settings = new Properties.Settings();

			PluginCulture.Initialize();
			PluginCulture.SetLanguage(settings.Language);

			// The window is built hidden and centred on the working area; ActivatePlugin later
			// loads it through m_MainForm, so both fields must point at this same instance.
			this.PluginForm = new MainForm(PluginInfo.Name);
			this.PluginForm.Visible = false;
			this.PluginForm.Location = new System.Drawing.Point(SystemInformation.WorkingArea.Width / 2 - this.PluginForm.Size.Width / 2, SystemInformation.WorkingArea.Height / 2 - this.PluginForm.Size.Height / 2);
			m_MainForm = this.PluginForm;

			// Cleared per instance; RegisterComponentApps does nothing further once this is set,
			// so an abort in one call skips the rest for this object.
			this.reg_aborted = false;
		}

    /// <summary>
    /// Object destructor.
    /// </summary>
		~PluginObject()
		{
			this.PluginForm = null;
		}

		/// <summary>
		/// Activate the plugin.
		/// </summary>
		public override void ActivatePlugin()
		{
			if (this.PluginForm != null)
			{
				// Only actions carrying ePluginCommand1 open the form; both registered commands
				// use that id, so device and object selections take the same path.
				foreach (PluginAction action in this.PluginForm.Plugin.Actions)
				{
					if (action.CommandId == EnumCommandIds.ePluginCommand1)
					{
						((MainForm) m_MainForm).LoadPlugin(action.LcaObject, this.Lca.System, this.Lca);
					}
				}
			}
		}
    #endregion

    #region Overrided methods for the Plugin

    /// <summary>
    /// NetworkInterfaceName property setter.
    /// </summary>
    public override string NetworkInterfaceName
    {
      get
      {
        return base.NetworkInterfaceName;
      }
      set
      {
        // The interface name is only changed while neither the system nor the network is open;
        // otherwise the value is dropped and a message is shown.
        if (!Lca.System.IsOpen && !Lca.Network.IsOpen)
        {
          base.NetworkInterfaceName = value;
        }
        else
        {
          DevExpress.XtraEditors.XtraMessageBox.Show("Set ptoperty NetworkInterfaceName error : System is open !");
        } 
      }
    }
    #endregion
		#region Register and UnRegister functions

		/// <summary>
		/// Registration function.
		/// </summary>
		/// <param name="tClass">Object type.</param>
		[ComRegisterFunction]
		public static new void RegisterClass(Type tClass)
		{
			// Base COM registration runs first; the culture is then set up so that any error
			// messages from the resource file step appear in the configured language.
			PluginObjectBase.RegisterClass(tClass);

			Properties.Settings settings = new Properties.Settings();

			PluginCulture.Initialize();
			PluginCulture.SetLanguage(settings.Language);

			RegisterResourceFiles();
		}
    #endregion
		#region Register and UnRegister functions

		/// <summary>
		/// Unregistration function.
		/// </summary>
		/// <param name="tClass">Object type.</param>
		[ComUnregisterFunction]
		public static new void UnregisterClass(Type tClass)
		{
			PluginObjectBase.UnregisterClass(tClass);
		}

		/// <summary>
		/// Function invoked before unregistration.
		/// </summary>
		/// <param name="command">The command to unregister.</param>
		/// <returns></returns>
		protected override LcaComponentApps PreUnregisterPluginCommand(PluginCommand command)
		{
			try
			{
				// Only the template command triggers the cleanup, so the object command is removed
				// along with it instead of being handled on its own.
				if (command.ComponentClassId == EnumClassIds.eProductivTemplate)
				{
					// When the Productiv template is unregistered, unregister all other commands also.
					UnregisterComponentApps(this.Lca.System.TemplateLibrary.DeviceTemplates);
				}
			}
			catch (PluginException e)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.PluginUninstallError", "Errore durante la disinstallazione del PlugIn.\n") + e.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// The form reference is cleared even when the cleanup above failed, and the return
			// value is null in every case.
			this.PluginForm = null;

			return null;
		}

		#endregion
		#region PreRegister function

		/// <summary>
		/// Function invoked before registration.
		/// </summary>
		/// <param name="command">The command to register.</param>
		/// <returns></returns>
		protected override LcaComponentApps PreRegisterPluginCommand(PluginCommand command)
		{
			// Registration of the object command is done inside RegisterComponentApps, so it runs
			// only when the template command is registered.
			if (command.ComponentClassId == EnumClassIds.eProductivTemplate)
			{
				// When the Productiv template is registered, register all other commands also.
				RegisterComponentApps();
			}

			return null;
		}

		/// <summary>
		/// Method to register the resource files.
		/// </summary>
		public static void RegisterResourceFiles()
		{
			try
			{
				int catref;
				// An empty string is used when the LonWorks key is missing, which makes the
				// Directory.Exists check below fail and show the not-found message.
				string LonWorksPath = (string)Registry.GetValue(LONWORKS_REG_KEY, LONWORKS_REG_NAME, "");
				LdrfCatalogClass catalog = new LdrfCatalogClass();

				if (Directory.Exists(LonWorksPath + RES_FILES_PATH))
				{
					int res = catalog.OpenCatalog(LonWorksPath + RES_CATALOG_PATH, 0, out catref);
					if (res == 0)
					{
						res = catalog.CatalogAddDir(catref, LonWorksPath + RES_FILES_PATH);
						// Code 15 from CatalogAddDir means the directory is already in the
						// catalog, so a reinstall counts as success; any other non-zero code
						// reports a catalog error.
						if (res == 15) // Resource file already registered.
							res = 0;
						// Refresh and close run whenever the catalog was opened, including after a
						// failed add, so the catalog handle is released on every path.
						catalog.CatalogRefresh(catref);
						catalog.CloseCatalog(catref);
					}
					if (res != 0)
						DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.DRFInstallCatalogError", "Non é stato possibile installare i Resource Files.\nSi é verificato un errore durante l'accesso al catalogo."), PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
					DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.DRFInstallDirNotFound1", "Non é stato possibile installare i Resource Files.\nLa cartella <") + LonWorksPath + RES_FILES_PATH + PluginCulture.GetString("Msg.DRFInstallDirNotFound2", "> non é stata trovata."), PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception e)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.DRFInstallError", "Non é stato possibile installare i Resource Files.\n") + e.Message + PluginCulture.GetString("Msg.DRFContinue", "\nContinuare con l'installazione del plugin ?"), PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
    #endregion
		#region Register and UnRegister functions

		/// <summary>
		/// Method to register the LonMark objects of the productiv template.
		/// </summary>
		private void RegisterComponentApps()
		{
			ILcaDeviceTemplates templates;
			ILcaDeviceTemplate template = null;
			ILcaComponentApps apps;
			ILcaLonMarkObjects lmos;
			bool found = false;
			string LonWorksPath;
			FProgress fp = new FProgress();

			// Template changes are refused in remote mode; setting reg_aborted also stops any
			// later call on this object.
			if (((LcaObjectServerClass)Lca).RemoteFlag == true)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.RemoteModeNotAllowed", "Operazione non supportata in Remote Mode !"), PluginCulture.GetString("Msg.Information", "Informazione"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				this.reg_aborted = true;
				return;
			}

			if (reg_aborted == false)
			{
				fp.Show();
				fp.BringToFront();
				fp.UpdateProgress(0);
				fp.UpdateAction(PluginCulture.GetString("Msg.PluginInstall", "Installazione Plugin ..."));
				Cursor.Current = Cursors.WaitCursor;

				templates = Lca.System.TemplateLibrary.DeviceTemplates;
				fp.UpdateProgress(10);
				try
				{
					// ItemByProgramId throws when the template is absent, so the exception is
					// treated as "not found" and leads to import.
					template = templates.ItemByProgramId(TEMPLATE_PROGID);
				}
				catch
				{
					// Template not found
					template = null;
				}
				try
				{
					fp.UpdateProgress(20);
					if (template == null)
					{
						LonWorksPath = (string)Microsoft.Win32.Registry.GetValue(LONWORKS_REG_KEY, LONWORKS_REG_NAME, "") + DEVICE_FILES_PATH;
						// The interface file at the fixed path under LonWorks is imported without
						// prompting; only when it is missing is the user asked to pick one.
						if (File.Exists(LonWorksPath + @"\ZallaNexZENVETOR.xif"))
						{
							template = templates.Add(TEMPLATE_NAME, (short)1);
							template.Import(LonWorksPath + @"\ZallaNexZENVETOR.xif");
							fp.UpdateProgress(40);
						}
						else
						{
							OpenFileDialog fd = new OpenFileDialog();
							fd.Title = PluginCulture.GetString("Msg.SelectXIF", "Selezione External Interface File");
							fd.Filter = "External Interface Files (*.xif; *.xfb)|*.xif;*.xfb";
							fd.ShowHelp = true;
							fd.ShowDialog();
							// A cancelled dialog leaves FileName empty; this aborts registration
							// and releases the progress window before returning.
							if (fd.FileName != "")
							{
								template = templates.Add(TEMPLATE_NAME, (short)1);
								template.Import(fd.FileName);
								fp.UpdateProgress(40);
							}
							else
							{
								this.reg_aborted = true;
								Cursor.Current = Cursors.Default;
								fp.Dispose();
								return;
							}
						}
					}

					apps = template.ComponentApps;
					// LNS collections are 1-based, so indices run from 1 to Count inclusive.
					for (int i = 1; i <= apps.Count; i++)
					{
						// A match needs the command id, class id and this ProgID together, so
						// repeated installs do not add duplicate entries.
						if (apps[i].CommandId == (int)_PluginCommands[0].CommandId && apps[i].ComponentClassId == (int)_PluginCommands[0].ComponentClassId && apps[i].RegisteredServer == PLUGIN_PROGID)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						ILcaComponentApp app = apps.Add(_PluginCommands[0].Name, PLUGIN_PROGID, (short)_PluginCommands[0].ComponentClassId);
						app.CommandId = (int)_PluginCommands[0].CommandId;
						app.Description = _PluginCommands[0].Description;

						app.VersionNumber = PluginInfo.Version;
						// The component app takes the manufacturer id of the template it is
						// attached to.
						app.ManufacturerId = template.ManufacturerId;
					}

					fp.UpdateProgress(60);
					lmos = template.Interface.LonMarkObjects;
					for (int lmo_i = 1; lmo_i <= lmos.Count; lmo_i++)
					{
						// found is reset for each object, so every object without an entry gets one.
						found = false;
						apps = lmos[lmo_i].ComponentApps;
						for (int i = 1; i <= apps.Count; i++)
						{
							if (apps[i].CommandId == (int)_PluginCommands[1].CommandId && apps[i].ComponentClassId == (int)_PluginCommands[1].ComponentClassId && apps[i].RegisteredServer == PLUGIN_PROGID)
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							ILcaComponentApp app = apps.Add(_PluginCommands[1].Name, PLUGIN_PROGID, (short)_PluginCommands[1].ComponentClassId);
							app.CommandId = (int)_PluginCommands[1].CommandId;
							app.Description = _PluginCommands[1].Description;

							app.VersionNumber = PluginInfo.Version;
							app.ManufacturerId = template.ManufacturerId;
						}
					}

					fp.UpdateProgress(80);
				}
				catch (Exception e)
				{
					// On any failure the template is removed so a half-built template does not
					// remain; errors from that removal are ignored so the original message is
					// still shown.
					try
					{
						if (template != null)
							templates.Remove(TEMPLATE_NAME);
					}
					catch { };

					DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.PluginInstallError", "Errore durante l'installazione del PlugIn.\n") + e.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				
				fp.UpdateProgress(100);
				Cursor.Current = Cursors.Default;
				// The pause keeps the full progress bar visible briefly before the window closes.
				Thread.Sleep(500);
				fp.Dispose();
			}
		}

		/// <summary>
		/// Method to unregister the LonMark objects of the productiv template.
		/// </summary>
		/// <param name="templates">Device templates collection.</param>
		private void UnregisterComponentApps(ILcaDeviceTemplates templates)
		{
			ILcaDeviceTemplate template = null;

			try
			{
				template = templates.ItemByProgramId(TEMPLATE_PROGID);
			}
			catch
			{
				// Template not found
				template = null;
			}

			try
			{
				if (template != null)
				{
					ILcaComponentApps apps = template.ComponentApps;
					for (int i = 1; i <= apps.Count; i++)
					{
						if (apps[i].CommandId == (int)_PluginCommands[0].CommandId && apps[i].ComponentClassId == (int)_PluginCommands[0].ComponentClassId && apps[i].RegisteredServer == PLUGIN_PROGID)
						{
							apps.Remove(i);
							break;
						}
					}

					ILcaLonMarkObjects lmos = template.Interface.LonMarkObjects;
					for (int lmo_i = 1; lmo_i <= lmos.Count; lmo_i++)
					{
						apps = lmos[lmo_i].ComponentApps;
						for (int i = 1; i <= apps.Count; i++)
						{
							if (apps[i].CommandId == (int)_PluginCommands[1].CommandId && apps[i].ComponentClassId == (int)_PluginCommands[1].ComponentClassId && apps[i].RegisteredServer == PLUGIN_PROGID)
							{
								apps.Remove(i);
								break;
							}
						}
					}

					// apps here is the collection of the last LonMark object visited, not the
					// device-level one; the template is removed only when that is empty and no
					// device uses it.
					if ((apps.Count == 0) && (template.AppDevices.Count == 0))
					{
						templates.Remove(template.Name);
					}
				}
			}
			catch (System.Exception e)
			{
				// Errors are wrapped in PluginException, which PreUnregisterPluginCommand catches
				// and reports.
				throw new PluginException(e.Message);
			}
		}

		/// <summary>
		/// Method to unregister the LonMark objects of the productiv template from all networks.
		/// </summary>
		public static void UnregisterComponentAppsFromAllNetworks()
		{
			LcaObjectServer server = null;
			PluginObject plugin = null;
			ILcaNetworks networks;
			ILcaNetwork network;
			ILcaSystem system;
			ILcaComponentApps apps;
			FProgress fp = null;

			try
			{
				server = new LcaObjectServerClass();
				try
				{
					// A PluginObject is created only to reach the instance method
					// UnregisterComponentApps; this also builds the hidden main form.
					plugin = new PluginObject();
					fp = new FProgress();
					fp.Show();
					fp.BringToFront();
					fp.UpdateAction(PluginCulture.GetString("Msg.PluginUninstall", "Rimozione Plugin ..."));
					fp.UpdateProgress(0);

					// Local mode is forced so that every network on this machine can be opened.
					server.RemoteFlag = false;
					server.Open();
					networks = server.Networks;
					for (int i = 1; i <= networks.Count; i++)
					{
						try
						{
							network = networks[i];
							string network_name = network.Name;
							network.Open();
							// Only the first system of each network is cleaned.
							system = network.Systems[1];
							system.Open();

							plugin.UnregisterComponentApps(system.TemplateLibrary.DeviceTemplates);

							apps = system.ComponentApps;
							for (int a_i = 1; a_i <= apps.Count; a_i++)
							{
								if ((apps[a_i].Name == PluginObject.PluginInfo.PluginName) && (apps[a_i].RegisteredServer == PluginObject.PLUGIN_PROGID))
								{
									system.ComponentApps.Remove(a_i);
									break;
								}
							}

							system.Close();
							network.Close();

							// Progress is spread over the networks; for example the 2nd of 4
							// networks gives 2 * 100 / 4 = 50.
							fp.UpdateProgress(i * 100 / networks.Count);
						}
						catch
						{
						}
					}
				}
				catch (System.Exception e)
				{
					DevExpress.XtraEditors.XtraMessageBox.Show(PluginCulture.GetString("Msg.PluginUninstallError", "Errore durante la disinstallazione del PlugIn.\n") + e.Message, PluginCulture.GetString("Msg.PluginError", "Errore PlugIn"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					try
					{
						// Closing the server can throw when Open failed, so that error is ignored
						// and the progress window is still completed.
						server.Close();
					}
					catch { };
					fp.UpdateProgress(100);
					System.Threading.Thread.Sleep(1000);
					fp.Dispose();
				}
			}
			catch
			{
			}
		}
    #endregion
	}

	/// <summary>
	/// Server component for PlugIn, used to create an executable program which run
	/// the PlugIn without MAC operating.
	/// </summary>
	[ComVisible(false)]
	internal class PluginServer : PluginServerBase
	{
		#region Private members

	#endregion
		#region Object Constructor/Destructor

		/// <summary>
		/// Object constructor.
		/// </summary>
		public PluginServer()
		{
		}

		#endregion
		#region Methods

		/// <summary>
		/// Application main entry point.
		/// </summary>
		/// <param name="args">Application command lines parameters.</param>
		[STAThread]
		public static void Main(string[] args)
		{
      DevExpress.UserSkins.BonusSkins.Register();

      DevExpress.Skins.SkinManager.EnableFormSkins();
      DevExpress.LookAndFeel.LookAndFeelHelper.ForceDefaultLookAndFeelChanged();

      System.Windows.Forms.Application.EnableVisualStyles();
      System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
      
			Type[] plugins = 
				{
					typeof(PluginObject)
				};

			PluginServer server = new PluginServer();

			// The framework decides from args whether to register, unregister or call
			// RunStandalone.
			server.StartPluginServer(args, plugins);
		}

		/// <summary>
		/// Overridable function defined in PluginServerBase Class, that allows to run the program without MAC operation
		/// (used for standalone executable).
		/// </summary>
		protected override void RunStandalone()
		{
			Properties.Settings settings = new Properties.Settings();

			PluginCulture.Initialize();
			PluginCulture.SetLanguage(settings.Language);

			FRegistration fr = new FRegistration();
			fr.ShowDialog();
    }
		#endregion
	}
}
