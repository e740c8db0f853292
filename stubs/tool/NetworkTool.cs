// Stand-in for the LonWorks network tool, in its part of opening a device plug-in and no more: it
// registers the plug-in installed beside it (/regplugin), creates the plug-in object by the server
// that the command is registered with, names the network and its interface, opens them, queues the
// command for the device or one of its LonMark objects and shows the plug-in's window.
//   NetworkTool.exe [object] [network] [device]
// object: a LonMark object's programmatic name ("Node Object", "Gate[0]", "DI[1]", "DO") for
// "Configure Object", or none for "Configure Device" on the device; network and device default to
// the first network of the LNS stand-in and its first device.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Echelon.LNS.Interop;
using Echelon.LNS.Plugin;

static class NetworkTool
{
    [STAThread]
    static void Main(string[] args)
    {
        Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarlaTia.DevicePlugIn.exe"));
        plugin.EntryPoint.Invoke(null, new object[] { new[] { "/regplugin" } });

        LcaObjectServerClass server = new LcaObjectServerClass();
        ILcaNetwork network = args.Length > 1 ? Enumerable.Range(1, server.Networks.Count).Select(i => server.Networks[i]).First(n => n.Name == args[1]) : server.Networks[1];
        network.Open();
        LcaSystem system = (LcaSystem)network.Systems[1];
        LcaAppDevice device = system.AppDevices.First(d => args.Length < 3 || d.Name == args[2]);
        LcaLonMarkObject lmo = args.Length > 0 && args[0] != "" ? (LcaLonMarkObject)device.Interface.LonMarkObjects.ItemByProgrammaticName(args[0]) : null;
        ILcaComponentApps apps = lmo != null ? lmo.ComponentApps : system.TemplateLibrary.DeviceTemplates.ItemByProgramId(device.ProgramId).ComponentApps;
        ILcaComponentApp app = apps[1];
        network.Close();

        Type type = plugin.GetTypes().First(t => ((ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute)))?.Value == app.RegisteredServer);
        PluginObjectBase obj = (PluginObjectBase)Activator.CreateInstance(type);
        obj.NetworkName = network.Name;
        obj.NetworkInterfaceName = "LON1";
        obj.Lca.Network.Open();
        obj.Lca.System.Open();
        device = obj.Lca.System.AppDevices.First(d => d.Name == device.Name);
        object target = lmo != null ? device.Interface.LonMarkObjects.ItemByProgrammaticName(lmo.Name) : device;
        obj.Actions.Add(new PluginAction((EnumCommandIds)app.CommandId, target));
        obj.ActivatePlugin();
        Application.Run(obj.PluginForm);
    }
}
