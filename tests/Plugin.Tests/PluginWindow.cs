using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Echelon.LNS.Interop;
using Echelon.LNS.Plugin;
using Firmware.Tests;
using GarlaTia.DevicePlugIn;
using GarlaTia.DevicePlugIn.Forms;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The board (firmware, LonWorks chip and FTP service stand-ins) and the LNS network "Site" whose
    /// device is that board, with the plug-in registered. The FTP service listens on a free port.
    /// </summary>
    public class PluginBoard : Board, IDisposable
    {
        public readonly int FtpPort = FreePort();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "lns-" + Guid.NewGuid().ToString("N"));
        readonly string registered;

        public PluginBoard() : base(false)
        {
            Environment.SetEnvironmentVariable("GARLATIA_FTP_PORT", FtpPort.ToString());
            Start();
            Expect("cmd> ", 120);
            Running();
            TestRegistry.Use();
            Directory.CreateDirectory(Data);
            File.WriteAllText(Network, "<Network><System><AppDevice Name=\"Door 1\" ProgramId=\"9FFFB13232840400\" Commissioned=\"true\" /></System></Network>");
            Use();
            PluginServer.Main(new[] { "/regplugin" });
            registered = File.ReadAllText(Network);
        }

        /// <summary>Waits until the device's state on the network (nvoAccessInfo, NV 140) is running OK.</summary>
        public void Running(int seconds = 60)
        {
            using (LonNode node = new LonNode(LonNetPort, 2, 1))
            {
                DateTime end = DateTime.Now.AddSeconds(seconds);
                while (node.QueryNV(140).FirstOrDefault() != 1)
                {
                    Assert.True(DateTime.Now < end, "The device does not run");
                    Thread.Sleep(200);
                }
            }
        }

        string Network { get { return Path.Combine(Data, "Site.xml"); } }

        /// <summary>Points the LNS stand-in at this board and its network.</summary>
        public void Use()
        {
            Environment.SetEnvironmentVariable("LNS_DATA", Data);
            Environment.SetEnvironmentVariable("LNS_NET_PORT", LonNetPort.ToString());
        }

        /// <summary>The network as it was right after the registration: no plug-in records yet.</summary>
        public void NewDatabase()
        {
            File.WriteAllText(Network, registered);
        }

        public new void Dispose()
        {
            base.Dispose();
            Directory.Delete(Data, true);
        }
    }

    /// <summary>
    /// The plug-in as the network tool opens it on the board's device: the plug-in object, the
    /// command for the device or one of its LonMark objects, and the window, shown on the one thread
    /// that runs the windows' loop for the whole test run, as the tool's window thread does. The test
    /// acts on the window with Do and Call and answers its dialogs.
    /// </summary>
    public class PluginWindow : IDisposable
    {
        public MainForm Main;
        static readonly Control invoker = WindowThread();

        static Control WindowThread()
        {
            Control invoker = null;
            using (ManualResetEvent made = new ManualResetEvent(false))
            {
                Thread ui = new Thread(() =>
                {
                    invoker = new Control();
                    invoker.CreateControl();
                    made.Set();
                    Application.Run();
                }) { IsBackground = true };
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                made.WaitOne();
            }
            return invoker;
        }

        public PluginWindow(string lonMarkObject = null)
        {
            using (ManualResetEvent made = new ManualResetEvent(false))
            {
                invoker.BeginInvoke(new Action(() =>
                {
                    PluginObject plugin = new PluginObject();
                    plugin.NetworkName = "Site";
                    plugin.NetworkInterfaceName = "LON1";
                    plugin.Lca.Network.Open();
                    plugin.Lca.System.Open();
                    LcaAppDevice device = plugin.Lca.System.AppDevices.First();
                    object target = lonMarkObject == null ? device : device.Interface.LonMarkObjects.ItemByProgrammaticName(lonMarkObject);
                    plugin.Actions.Add(new PluginAction(EnumCommandIds.ePluginCommand1, target));
                    plugin.ActivatePlugin();
                    Main = (MainForm)plugin.PluginForm;
                    made.Set();
                    Main.Show();
                }));
                made.WaitOne();
            }
        }

        /// <summary>Waits until the window has loaded the device.</summary>
        public PluginWindow Loaded()
        {
            Until(() => !(bool)Field(Main, "init"));
            return this;
        }

        public object Do(Func<object> action)
        {
            IAsyncResult done = invoker.BeginInvoke(action);
            Assert.True(done.AsyncWaitHandle.WaitOne(60000), "The window does not answer");
            return invoker.EndInvoke(done);
        }

        /// <summary>Runs a method of the window (a command's handler, for one) without waiting for it,
        /// as a click does: the dialogs it opens are answered by the test.</summary>
        public void Call(string method, params object[] args)
        {
            MethodInfo m = typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
            invoker.BeginInvoke(new Action(() => m.Invoke(Main, args.Length < m.GetParameters().Length ? new object[] { null, null } : args)));
        }

        /// <summary>The status bar's text of an item (tsDeviceState, tsAction, ...).</summary>
        public string Status(string item)
        {
            return (string)Do(() => ((DevExpress.XtraBars.BarItem)Field(Main, item)).Caption);
        }

        /// <summary>Waits for a dialog of this type, shown.</summary>
        public T Dialog<T>(int seconds = 30) where T : Form
        {
            T form = null;
            Until(() => (form = (T)Do(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !f.InvokeRequired))) != null, seconds);
            return form;
        }

        /// <summary>Waits for a message box, presses its button and returns its text.</summary>
        public string Answer(string button, int seconds = 30)
        {
            Form box = null;
            Until(() => (box = (Form)Do(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !f.InvokeRequired && f.GetType().Name == "MessageBoxForm"))) != null, seconds);
            return (string)Do(() =>
            {
                string text = (string)Field(box, "msgbox_text");
                Button press = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button);
                Assert.True(press != null, "No " + button + " in the message: " + text);
                press.PerformClick();
                return text;
            });
        }

        /// <summary>Picks a file in the open or save dialog of the window and confirms it (the test sets
        /// the dialog's folder first: the last one that it remembers may be gone).</summary>
        public void Pick(FileDialog dialog, string file)
        {
            Until(() => (bool)Do(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && !f.InvokeRequired && f.GetType().Name == "DialogForm")));
            Do(() =>
            {
                Form form = Application.OpenForms.Cast<Form>().First(f => f.Visible && !f.InvokeRequired && f.GetType().Name == "DialogForm");
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = file;
                form.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                return null;
            });
        }

        public void Until(Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "The plug-in did not get there in time");
                Thread.Sleep(100);
            }
        }

        /// <summary>Closes the window and its dialogs. It ends the process it runs in unless it runs
        /// stand-alone: as the test's process goes on, it is taken as stand-alone first.</summary>
        public void Dispose()
        {
            for (int i = 0; i < 30 && !(bool)Do(() => Main.IsDisposed); i++, Thread.Sleep(1000))
                invoker.BeginInvoke(new Action(() =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Main && f.Modal && !f.InvokeRequired).ToArray())
                        f.Close();
                    typeof(MainForm).GetField("m_StandAlone", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Main, true);
                    Main.Close();
                }));
        }

        public static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }
    }
}
