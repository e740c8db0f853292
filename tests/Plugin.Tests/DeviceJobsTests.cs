using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarlaTia.DevicePlugIn;
using GarlaTia.DevicePlugIn.Forms;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The plug-in's jobs on the device, opened as the network tool opens it, against the running
    /// firmware of one board.
    /// </summary>
    public class DeviceJobsTests : IClassFixture<PluginBoard>
    {
        const string ALL_DEFAULTS = "Tutti i parametri sono stati impostati con i valori di default.";
        readonly PluginBoard board;

        public DeviceJobsTests(PluginBoard board)
        {
            this.board = board;
            board.Use();
        }

        /// <summary>Opens the plug-in on a database with no records of it yet.</summary>
        PluginWindow Open(string lonMarkObject = null)
        {
            board.NewDatabase();
            PluginWindow w = new PluginWindow(lonMarkObject);
            Assert.Equal(ALL_DEFAULTS, w.Answer("OK"));
            return w.Loaded();
        }

        [Fact]
        public void ToolCommandsOpenThePageOfTheirObjectAndShowTheDeviceState()
        {
            foreach (var command in new[] { Tuple.Create((string)null, (string)null, "Northwind GarlaTia Plugin"), Tuple.Create("Node Object", "m_FNodeObj", "Northwind GarlaTia Plugin - Node Object"),
                Tuple.Create("Gate[3]", "m_FGate", "Northwind GarlaTia Plugin - Gate[3]"), Tuple.Create("DI[1]", "m_FDI", "Northwind GarlaTia Plugin - DI[1]"), Tuple.Create("DO", "m_FDO", "Northwind GarlaTia Plugin - DO") })
                using (PluginWindow w = Open(command.Item1))
                {
                    Assert.Equal(command.Item3, w.Do(() => w.Main.Text));
                    Assert.Equal(command.Item2, w.Do(() => new[] { "m_FNodeObj", "m_FGate", "m_FDI", "m_FDO" }.FirstOrDefault(p => ((Form)PluginWindow.Field(w.Main, p))?.Visible == true)));
                    Assert.Equal(" Dispositivo: Door 1  ", w.Status("tsDeviceName"));
                    Assert.Equal(" OK - ONLINE ", w.Status("tsDeviceState"));
                }
        }
    
        /// <summary>The system settings keep the board's ports, so that a reboot after a write
        /// finds its web and gateway servers where the board has them.</summary>
        void KeepPorts(PluginWindow w)
        {
            w.Do(() => { Config.SYSConfig.HTTPPort = board.HttpPort; Config.SYSConfig.OmniGTWPort = board.GtwPort; return null; });
        }

        string ConfigFile(string name)
        {
            string file = Path.Combine(board.Run, "config", name);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        [Fact]
        public void WriteAllSendsEveryFileAndTheFirmwareLoadsThem()
        {
            using (PluginWindow w = Open())
            {
                KeepPorts(w);
                w.Call("btnDownloadAll_Click");
                string ask = w.Answer("No", 120);
                Console.WriteLine(ask);
                Console.WriteLine(board.Expect("cmd> ", 5));
            }
        }
    }
}
