// Stand-in for the plug-in framework's device selection window (Echelon.Plugins.LNS.Framework): it
// lists the devices of the object server stand-in's networks and opens the plug-in's main form on
// the one chosen, through that form's stand-alone constructor (caption, device, system, server).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Echelon.LNS.Interop;
using Echelon.LNS.Plugin;

namespace Echelon.Plugins.LNS.Framework
{
    public class FDeviceSelection : Form
    {
        private readonly ListBox lbDevices = new ListBox { Name = "lbDevices", Dock = DockStyle.Fill };
        private readonly Button btnOpen = new Button { Name = "btnOpen", Text = "OK", Dock = DockStyle.Bottom };
        private readonly LcaObjectServerClass server = new LcaObjectServerClass();
        private readonly List<LcaAppDevice> devices = new List<LcaAppDevice>();
        private readonly List<LcaSystem> systems = new List<LcaSystem>();

        public FDeviceSelection()
        {
            Text = "Device selection";
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(lbDevices);
            Controls.Add(btnOpen);
            btnOpen.Click += (sender, e) => OpenDevice();
            lbDevices.DoubleClick += (sender, e) => OpenDevice();

            server.Open();
            for (int i = 1; i <= server.Networks.Count; i++)
            {
                LcaNetwork network = (LcaNetwork)server.Networks[i];
                network.Open();
                LcaSystem system = (LcaSystem)network.Systems[1];
                system.Open();
                foreach (LcaAppDevice device in system.AppDevices)
                {
                    devices.Add(device);
                    systems.Add(system);
                    lbDevices.Items.Add(network.Name + " / " + device.Name);
                }
            }
        }

        private void OpenDevice()
        {
            int i = lbDevices.SelectedIndex;
            if (i < 0)
                return;

            Type plugin = PluginServerBase.Plugins[0];
            Type[] signature = { typeof(string), typeof(object), typeof(LcaSystem), typeof(LcaObjectServer) };
            Type main = plugin.Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(PluginFormBase)) && t.GetConstructor(signature) != null);
            using (Form form = (Form)Activator.CreateInstance(main, PluginObjectBase.InfoOf(plugin).Name, devices[i], systems[i], server))
                form.ShowDialog();
            DialogResult = DialogResult.OK;
        }
    }
}
