using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Echelon.LNS.Interop;
using Echelon.Plugins.LNS.Framework;
using GarlaTia.DevicePlugIn;
using GarlaTia.DevicePlugIn.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// A registry of the tests' own, where the LNS stand-in enters its LonWorks folder, and the
    /// windows' settings; made once, before the first test uses it.
    /// </summary>
    public static class TestRegistry
    {
        /// <summary>
        /// Runs once, before the first use of the class. Each test run gets a registry folder of
        /// its own, named by a new GUID.
        /// </summary>
        static TestRegistry()
        {
            string registry = Path.Combine(Path.GetTempPath(), "plugin-tests-registry-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            // The windows' settings (the language chosen in the options, for one) are the run's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(registry, "data"));
            // Mono's X input method is not safe while two threads run window loops (the launch job's and
            // the windows' own thread): the tests type no text through it.
            Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
        }

        /// <summary>
        /// Empty: calling it only makes sure the static constructor has run.
        /// </summary>
        public static void Use()
        {
        }
    }

    /// <summary>
    /// The plug-in's registration and launch jobs, run as the program runs them, against networks of
    /// the LNS stand-in in a folder of each test's own.
    /// </summary>
    public class PluginJobsTests : IDisposable
    {
        private const string PROGRAM_ID = "9FFFB13232840400";
        private const string SERVER = "GarlaTia.DevicePlugIn";

        /// <summary>
        /// xUnit makes a new instance for every test, so every test gets a folder of its own.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "lns-" + Guid.NewGuid().ToString("N"));

        public PluginJobsTests()
        {
            TestRegistry.Use();
            // No co-processor listens there: the device is off the network.
            Environment.SetEnvironmentVariable("LNS_NET_PORT", Firmware.Tests.Board.FreePort().ToString());
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("LNS_DATA", data);
        }

        public void Dispose()
        {
            Directory.Delete(data, true);
        }

        private void Network(string name, string content = "")
        {
            File.WriteAllText(Path.Combine(data, name + ".xml"), "<Network><System>" + content + "</System></Network>");
        }

        private static ILcaSystem OpenSystem(int network)
        {
            ILcaNetwork n = new LcaObjectServerClass().Networks[network];
            n.Open();
            return n.Systems[1];
        }

        private static int Apps(ILcaComponentApps apps, string name)
        {
            // An app counts only when both its name and its server are the plug-in's. Registering
            // twice would give 2.
            return Enumerable.Range(1, apps.Count).Count(i => apps[i].Name == name && apps[i].RegisteredServer == SERVER);
        }

        private static bool HasTemplate(ILcaSystem system)
        {
            try
            {
                // A missing template throws ArgumentException, which counts as absent.
                system.TemplateLibrary.DeviceTemplates.ItemByProgramId(PROGRAM_ID);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        [Fact]
        public void RegisterImportsTheTemplateAndAddsThePluginAndItsCommands()
        {
            Network("Site");

            PluginServer.Main(new[] { "/regplugin" });

            ILcaSystem system = OpenSystem(1);
            ILcaDeviceTemplate template = system.TemplateLibrary.DeviceTemplates.ItemByProgramId(PROGRAM_ID);
            ILcaLonMarkObjects objects = template.Interface.LonMarkObjects;
            Assert.Equal(1, Apps(system.ComponentApps, "Northwind GarlaTia"));
            Assert.Equal(1, Apps(template.ComponentApps, "Configure Device"));
            Assert.Equal(12, objects.Count);
            Assert.All(Enumerable.Range(1, objects.Count), i => Assert.Equal(1, Apps(objects[i].ComponentApps, "Configure Object")));
        }

        [Fact]
        public void UnregisterRemovesThePluginItsCommandsAndTheUnusedTemplate()
        {
            Network("Site");
            PluginServer.Main(new[] { "/regplugin" });

            PluginServer.Main(new[] { "/unregplugin" });

            ILcaSystem system = OpenSystem(1);
            Assert.Equal(0, system.ComponentApps.Count);
            Assert.False(HasTemplate(system));
        }

        [Fact]
        public void FullRemovalCleansEveryNetworkButKeepsATemplateInUse()
        {
            // A commissioned device in Plant uses the template, so removal must keep it there.
            // Site has no device, so its template goes.
            Network("Plant", "<AppDevice Name=\"Door 1\" ProgramId=\"" + PROGRAM_ID + "\" Commissioned=\"true\" />");
            Network("Site");
            PluginServer.Main(new[] { "/regplugin" });

            PluginObject.UnregisterComponentAppsFromAllNetworks();

            ILcaSystem plant = OpenSystem(1), site = OpenSystem(2);
            ILcaDeviceTemplate template = plant.TemplateLibrary.DeviceTemplates.ItemByProgramId(PROGRAM_ID);
            Assert.Equal(0, plant.ComponentApps.Count + site.ComponentApps.Count);
            Assert.Equal(0, template.ComponentApps.Count + template.Interface.LonMarkObjects[1].ComponentApps.Count);
            Assert.False(HasTemplate(site));
        }

        [Fact]
        public void LaunchOpensTheChosenDeviceAndShowsItsState()
        {
            Network("Site", "<AppDevice Name=\"Door 1\" ProgramId=\"" + PROGRAM_ID + "\" Commissioned=\"true\" />");
            PluginServer.Main(new[] { "/regplugin" });
            string title = null, state = null;
            int ticks = 0;
            // A Forms timer: it ticks on the loop that the plug-in's program runs below.
            Timer driver = new Timer { Interval = 250 };
            // Each step is posted, so that the window it opens runs its loop outside this tick.
            driver.Tick += (sender, e) =>
            {
                Form[] shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
                MainForm main = shown.OfType<MainForm>().FirstOrDefault();
                FDeviceSelection selection = shown.OfType<FDeviceSelection>().FirstOrDefault();
                FRegistration registration = shown.OfType<FRegistration>().FirstOrDefault();
                Form other = shown.FirstOrDefault(f => f != main && f != selection && f != registration);
                // 120 ticks of 250 ms give up after about 30 seconds by closing the top window.
                if (other != null || ++ticks > 120)
                    (other ?? shown.Last()).Close(); // the warning that the new device's settings are the defaults; or give up
                else if (main != null && !(bool)Field(main, "init"))
                {
                    title = ((DevExpress.XtraBars.BarItem)Field(main, "tsDeviceName")).Caption;
                    state = ((DevExpress.XtraBars.BarItem)Field(main, "tsDeviceState")).Caption;
                    main.Close();
                }
                else if (main == null && selection != null && selection.Tag == null)
                {
                    // The tag marks the dialog as handled, so a later tick does not choose twice.
                    selection.Tag = "chosen";
                    ((ListBox)selection.Controls["lbDevices"]).SelectedIndex = 0;
                    selection.BeginInvoke(new Action(((Button)selection.Controls["btnOpen"]).PerformClick));
                }
                else if (selection == null && registration != null && registration.Tag == null)
                {
                    registration.Tag = "launched";
                    MethodInfo launch = typeof(FRegistration).GetMethod("btnLaunchPlugIn_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                    registration.BeginInvoke(new Action(() => launch.Invoke(registration, new object[] { null, EventArgs.Empty })));
                }
            };
            driver.Start();

            // Returns once the plug-in's windows have closed. Until then only the timer acts.
            PluginServer.Main(new string[0]);

            driver.Stop();
            Assert.Contains("Door 1", title);
            // No co-processor listens on the port set in the constructor, so the device shows
            // offline.
            Assert.Equal(" OFFLINE ", state);
        }

        private static object Field(object o, string name)
        {
            // Only private instance fields are looked up.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }
    }
}
