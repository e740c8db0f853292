// Stand-in for the LNS object server (Echelon.LNS.Interop), with only the members the plug-in calls:
// networks, systems, device templates, component apps, app devices with their interface, LonMark
// objects, network variables and extension records, data points, monitor sets and message monitor
// points. Each network is one XML file in the stand-in's data folder (Store); the devices are reached
// through the network side of the co-processor stand-in (LonNet.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Echelon.LNS.Interop
{
    public delegate void MsgMonitorPointUpdateHandler(object MsgMonitorPoint, short UpdateType, object InputDp, object OutputDp, object Src);

    public interface LcaObjectServer
    {
        bool RemoteFlag { get; set; }
        ILcaNetworks Networks { get; }
        void Open();
        void Close();
        event MsgMonitorPointUpdateHandler OnMsgMonitorPointUpdateEvent;
    }

    public interface ILcaNetworks
    {
        int Count { get; }
        ILcaNetwork this[int index] { get; }
    }

    public interface ILcaNetwork
    {
        string Name { get; }
        LcaSystems Systems { get; }
        void Open();
        void Close();
    }

    public interface ILcaSystem
    {
        bool IsOpen { get; }
        object Parent { get; }
        LcaTemplateLibrary TemplateLibrary { get; }
        ILcaComponentApps ComponentApps { get; }
        void Open();
        void Close();
    }

    public interface ILcaDeviceTemplates
    {
        ILcaDeviceTemplate ItemByProgramId(string programId);
        ILcaDeviceTemplate Add(string name, short type);
        void Remove(string name);
    }

    public interface ILcaDeviceTemplate
    {
        string Name { get; }
        int ManufacturerId { get; }
        ILcaComponentApps ComponentApps { get; }
        LcaInterface Interface { get; }
        LcaAppDevices AppDevices { get; }
        void Import(string path);
    }

    public interface ILcaComponentApps
    {
        int Count { get; }
        ILcaComponentApp this[int index] { get; }
        ILcaComponentApp Add(string name, string registeredServer, short componentClassId);
        void Remove(int index);
    }

    public interface ILcaComponentApp
    {
        string Name { get; }
        string RegisteredServer { get; }
        int ComponentClassId { get; }
        int CommandId { get; set; }
        string Description { get; set; }
        string VersionNumber { get; set; }
        int ManufacturerId { get; set; }
    }

    public interface ILcaLonMarkObjects
    {
        int Count { get; }
        LcaLonMarkObject this[int index] { get; }
        object Parent { get; }
        object ItemByProgrammaticName(string name);
    }

    /// <summary>
    /// The stand-in's settings: LNS_DATA names the folder of its network files (default: LNS beside
    /// the program). Like an installation, it enters its LonWorks folder (LonWorks beside the
    /// program) in the registry when the registry names none that exists.
    /// </summary>
    internal static class Store
    {
        static Store()
        {
            const string KEY = @"HKEY_LOCAL_MACHINE\Software\LonWorks";
            try
            {
                if (!Directory.Exists(Registry.GetValue(KEY, "LonWorks Path", null) as string ?? ""))
                    Registry.SetValue(KEY, "LonWorks Path", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LonWorks"));
            }
            catch (Exception)
            {
                // A registry that can't be written leaves the paths to the user.
            }
        }

        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("LNS_DATA") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LNS");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    /// <summary>
    /// LNS collections count from 1.
    /// </summary>
    public class LcaCollection<T>
    {
        internal readonly List<T> Items = new List<T>();

        public int Count { get { return Items.Count; } }

        public T this[int index] { get { return Items[index - 1]; } }
    }

    public class LcaObjectServerClass : LcaObjectServer
    {
        public bool RemoteFlag { get; set; }

        public ILcaNetworks Networks { get { return new LcaNetworks(this); } }

        public event MsgMonitorPointUpdateHandler OnMsgMonitorPointUpdateEvent;

        /// <summary>
        /// Open and Close do nothing here, while in LNS they open and close the object server.
        /// </summary>
        public void Open()
        {
        }

        public void Close()
        {
        }

        internal void RaiseMsgMonitorPointUpdate(LcaMsgMonitorPoint point, LcaDataPoint input)
        {
            if (OnMsgMonitorPointUpdateEvent != null)
                OnMsgMonitorPointUpdateEvent(point, 0, input, point.OutputDataPoint, null);
        }
    }

    public class LcaNetworks : LcaCollection<ILcaNetwork>, ILcaNetworks
    {
        internal LcaNetworks(LcaObjectServerClass server)
        {
            foreach (string file in Directory.GetFiles(Store.Folder, "*.xml").OrderBy(f => f))
                Items.Add(new LcaNetwork(server, file));
        }
    }

    /// <summary>
    /// A network is its file: its name is the file's, its data is read at its first use (at the latest
    /// when it is opened) and written at every change.
    /// </summary>
    public class LcaNetwork : ILcaNetwork
    {
        internal readonly LcaObjectServerClass Server;
        private readonly string file;
        private XDocument doc;

        internal LcaNetwork(LcaObjectServerClass server, string file)
        {
            Server = server;
            this.file = file;
        }

        public string Name { get { return Path.GetFileNameWithoutExtension(file); } }

        public bool IsOpen { get; private set; }

        public LcaSystems Systems { get { return new LcaSystems(this); } }

        public LcaMonitorSets MonitorSets { get { return new LcaMonitorSets(this); } }

        internal XElement Root { get { return (doc ?? (doc = XDocument.Load(file))).Root; } }

        public void Open()
        {
            if (doc == null)
                doc = XDocument.Load(file);
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        internal void Save()
        {
            doc.Save(file);
        }
    }

    public class LcaSystems : LcaCollection<ILcaSystem>
    {
        internal LcaSystems(LcaNetwork network)
        {
            foreach (XElement system in network.Root.Elements("System"))
                Items.Add(new LcaSystem(network, system));
        }
    }

    public class LcaSystem : ILcaSystem
    {
        internal readonly LcaNetwork Network;
        internal readonly XElement Element;

        internal LcaSystem(LcaNetwork network, XElement element)
        {
            Network = network;
            Element = element;
        }

        public bool IsOpen { get; private set; }

        public object Parent { get { return Network; } }

        public LcaTemplateLibrary TemplateLibrary { get { return new LcaTemplateLibrary(this); } }

        public ILcaComponentApps ComponentApps { get { return new LcaComponentApps(Network, Element); } }

        public IEnumerable<LcaAppDevice> AppDevices
        {
            get { return Element.Elements("AppDevice").Select(e => new LcaAppDevice(this, e)); }
        }

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }

    public class LcaTemplateLibrary
    {
        internal LcaTemplateLibrary(LcaSystem system)
        {
            DeviceTemplates = new LcaDeviceTemplates(system);
        }

        public ILcaDeviceTemplates DeviceTemplates { get; private set; }
    }

    public class LcaDeviceTemplates : ILcaDeviceTemplates
    {
        private readonly LcaSystem system;

        internal LcaDeviceTemplates(LcaSystem system)
        {
            this.system = system;
        }

        public ILcaDeviceTemplate ItemByProgramId(string programId)
        {
            XElement template = system.Element.Elements("DeviceTemplate").FirstOrDefault(t => (string)t.Attribute("ProgramId") == programId);
            if (template == null)
                throw new ArgumentException("No device template has the program ID " + programId);
            return new LcaDeviceTemplate(system, template);
        }

        public ILcaDeviceTemplate Add(string name, short type)
        {
            XElement template = new XElement("DeviceTemplate", new XAttribute("Name", name));
            system.Element.Add(template);
            system.Network.Save();
            return new LcaDeviceTemplate(system, template);
        }

        public void Remove(string name)
        {
            system.Element.Elements("DeviceTemplate").Where(t => (string)t.Attribute("Name") == name).Remove();
            system.Network.Save();
        }
    }

    public class LcaDeviceTemplate : ILcaDeviceTemplate
    {
        private readonly LcaSystem system;
        private readonly XElement element;

        internal LcaDeviceTemplate(LcaSystem system, XElement element)
        {
            this.system = system;
            this.element = element;
        }

        public string Name { get { return (string)element.Attribute("Name"); } }

        /// <summary>
        /// The five hex digits after the program ID's format digit.
        /// </summary>
        public int ManufacturerId { get { return Convert.ToInt32(((string)element.Attribute("ProgramId")).Substring(1, 5), 16); } }

        public ILcaComponentApps ComponentApps { get { return new LcaComponentApps(system.Network, element); } }

        public LcaInterface Interface { get { return new LcaInterface(this, system.Network, element); } }

        public LcaAppDevices AppDevices
        {
            get { return new LcaAppDevices(system.AppDevices.Where(d => d.ProgramId == (string)element.Attribute("ProgramId"))); }
        }

        /// <summary>
        /// Reads the device interface from its file, one item a line: "ProgramId id", then
        /// "Object count name" and "NV count snvt_id length name"; a count above 1 makes name[0],
        /// name[1], ... Objects and NVs take their indices in the order they are listed.
        /// </summary>
        public void Import(string path)
        {
            int objects = 0, nvs = 0;

            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                string[] f = line.Trim().Split(new[] { ' ' }, line.StartsWith("NV ") ? 5 : 3);
                if (f[0] == "ProgramId")
                    element.SetAttributeValue("ProgramId", f[1]);
                for (int j = 0, n = f[0] == "ProgramId" ? 0 : int.Parse(f[1]); j < n; j++)
                {
                    string name = n == 1 ? f.Last() : string.Format("{0}[{1}]", f.Last(), j);
                    element.Add(f[0] == "Object"
                        ? new XElement("LonMarkObject", new XAttribute("Name", name), new XAttribute("Index", objects++))
                        : new XElement("NetworkVariable", new XAttribute("Name", name), new XAttribute("Index", nvs++), new XAttribute("SnvtId", f[2]), new XAttribute("Length", f[3])));
                }
            }
            system.Network.Save();
        }
    }

    public class LcaAppDevices : LcaCollection<LcaAppDevice>
    {
        internal LcaAppDevices(IEnumerable<LcaAppDevice> devices)
        {
            Items.AddRange(devices);
        }
    }

    public class LcaComponentApps : ILcaComponentApps
    {
        private readonly LcaNetwork network;
        private readonly XElement owner;

        internal LcaComponentApps(LcaNetwork network, XElement owner)
        {
            this.network = network;
            this.owner = owner;
        }

        private List<XElement> Apps { get { return owner.Elements("ComponentApp").ToList(); } }

        public int Count { get { return Apps.Count; } }

        public ILcaComponentApp this[int index] { get { return new LcaComponentApp(network, Apps[index - 1]); } }

        public ILcaComponentApp Add(string name, string registeredServer, short componentClassId)
        {
            XElement app = new XElement("ComponentApp", new XAttribute("Name", name), new XAttribute("RegisteredServer", registeredServer), new XAttribute("ComponentClassId", componentClassId));
            owner.Add(app);
            network.Save();
            return new LcaComponentApp(network, app);
        }

        public void Remove(int index)
        {
            Apps[index - 1].Remove();
            network.Save();
        }
    }

    public class LcaComponentApp : ILcaComponentApp
    {
        private readonly LcaNetwork network;
        private readonly XElement element;

        internal LcaComponentApp(LcaNetwork network, XElement element)
        {
            this.network = network;
            this.element = element;
        }

        private void Set(string name, object value)
        {
            element.SetAttributeValue(name, value);
            network.Save();
        }

        public string Name { get { return (string)element.Attribute("Name"); } }

        public string RegisteredServer { get { return (string)element.Attribute("RegisteredServer"); } }

        public int ComponentClassId { get { return (int)element.Attribute("ComponentClassId"); } }

        public int CommandId { get { return (int?)element.Attribute("CommandId") ?? 0; } set { Set("CommandId", value); } }

        public string Description { get { return (string)element.Attribute("Description"); } set { Set("Description", value); } }

        public string VersionNumber { get { return (string)element.Attribute("VersionNumber"); } set { Set("VersionNumber", value); } }

        public int ManufacturerId { get { return (int?)element.Attribute("ManufacturerId") ?? 0; } set { Set("ManufacturerId", value); } }
    }

    /// <summary>
    /// A device's records and state; its interface is that of the template with its program ID.
    /// </summary>
    public class LcaAppDevice
    {
        private readonly LcaSystem system;
        private readonly XElement element;

        internal LcaAppDevice(LcaSystem system, XElement element)
        {
            this.system = system;
            this.element = element;
        }

        public string ProgramId { get { return (string)element.Attribute("ProgramId"); } }

        public string Name { get { return (string)element.Attribute("Name"); } }

        public bool HasBeenCommissioned { get { return (bool?)element.Attribute("Commissioned") ?? false; } }

        public LcaInterface Interface
        {
            get { return new LcaInterface(this, system.Network, system.Element.Elements("DeviceTemplate").First(t => (string)t.Attribute("ProgramId") == ProgramId)); }
        }

        public LcaExtensions Extensions { get { return new LcaExtensions(system.Network, element); } }
    }

    public class LcaInterface
    {
        private readonly LcaNetwork network;
        private readonly XElement template;

        internal LcaInterface(object parent, LcaNetwork network, XElement template)
        {
            Parent = parent;
            this.network = network;
            this.template = template;
        }

        public object Parent { get; private set; }

        public LcaLonMarkObjects LonMarkObjects { get { return new LcaLonMarkObjects(this, network, template); } }

        public LcaNetworkVariables NetworkVariables { get { return new LcaNetworkVariables(template); } }
    }

    public class LcaLonMarkObjects : LcaCollection<LcaLonMarkObject>, ILcaLonMarkObjects
    {
        internal LcaLonMarkObjects(LcaInterface parent, LcaNetwork network, XElement template)
        {
            Parent = parent;
            foreach (XElement lmo in template.Elements("LonMarkObject"))
                Items.Add(new LcaLonMarkObject(this, network, lmo));
        }

        public object Parent { get; private set; }

        public object ItemByProgrammaticName(string name)
        {
            return Items.First(o => o.Name == name);
        }
    }

    public class LcaLonMarkObject
    {
        private readonly LcaNetwork network;
        private readonly XElement element;

        internal LcaLonMarkObject(LcaLonMarkObjects parent, LcaNetwork network, XElement element)
        {
            Parent = parent;
            this.network = network;
            this.element = element;
        }

        public object Parent { get; private set; }

        public string Name { get { return (string)element.Attribute("Name"); } }

        public int Index { get { return (int)element.Attribute("Index"); } }

        public ILcaComponentApps ComponentApps { get { return new LcaComponentApps(network, element); } }
    }

    public class LcaNetworkVariables
    {
        private readonly XElement template;

        internal LcaNetworkVariables(XElement template)
        {
            this.template = template;
        }

        public LcaNetworkVariable ItemByProgrammaticName(string name)
        {
            return new LcaNetworkVariable(template.Elements("NetworkVariable").First(nv => (string)nv.Attribute("Name") == name));
        }
    }

    /// <summary>
    /// An NV of the device, by the index the firmware gives it.
    /// </summary>
    public class LcaNetworkVariable
    {
        private readonly XElement element;

        internal LcaNetworkVariable(XElement element)
        {
            this.element = element;
        }

        public int SnvtId { get { return (int)element.Attribute("SnvtId"); } }

        public int Length { get { return (int)element.Attribute("Length"); } }

        public LcaDataPoint GetDataPoint(int index)
        {
            int nv = (int)element.Attribute("Index");
            return new LcaDataPoint(null, () => LonNet.ReadNv(nv), data => LonNet.WriteNv(nv, data));
        }
    }

    /// <summary>
    /// With AutoRead, reading the value fetches it from the device; with AutoWrite, writing it sends
    /// it to the device.
    /// </summary>
    public class LcaDataPoint
    {
        private readonly Func<byte[]> read;
        private readonly Action<byte[]> write;
        private byte[] value;

        internal LcaDataPoint(byte[] value, Func<byte[]> read, Action<byte[]> write)
        {
            this.value = value;
            this.read = read;
            this.write = write;
        }

        public bool AutoRead { get; set; }

        public bool AutoWrite { get; set; }

        public object RawValue
        {
            get
            {
                if (AutoRead && read != null)
                    value = read();
                return value;
            }
            set
            {
                this.value = (byte[])value;
                if (AutoWrite && write != null)
                    write(this.value);
            }
        }
    }

    /// <summary>
    /// The records an application keeps with a device, by key.
    /// </summary>
    public class LcaExtensions
    {
        private readonly LcaNetwork network;
        private readonly XElement owner;

        internal LcaExtensions(LcaNetwork network, XElement owner)
        {
            this.network = network;
            this.owner = owner;
        }

        public LcaExtension ItemByKey(string key)
        {
            XElement record = owner.Elements("Extension").FirstOrDefault(e => (string)e.Attribute("Key") == key);
            if (record == null)
                throw new ArgumentException("No extension record has the key " + key);
            return new LcaExtension(network, record);
        }

        public LcaExtension Add(string key)
        {
            XElement record = new XElement("Extension", new XAttribute("Key", key));
            owner.Add(record);
            network.Save();
            return new LcaExtension(network, record);
        }
    }

    public class LcaExtension
    {
        private readonly LcaNetwork network;
        private readonly XElement element;

        internal LcaExtension(LcaNetwork network, XElement element)
        {
            this.network = network;
            this.element = element;
        }

        public object Value
        {
            get { return Convert.FromBase64String(element.Value); }
            set
            {
                element.Value = Convert.ToBase64String((byte[])value);
                network.Save();
            }
        }
    }

    public class LcaMonitorSets
    {
        private readonly LcaNetwork network;

        internal LcaMonitorSets(LcaNetwork network)
        {
            this.network = network;
        }

        /// <summary>
        /// The name is ignored and nothing is stored, so each call gives a new unnamed set, whereas
        /// LNS adds a named monitor set to the network.
        /// </summary>
        public LcaMonitorSet Add(string name)
        {
            return new LcaMonitorSet(network);
        }
    }

    public class LcaMonitorSet
    {
        internal LcaMonitorSet(LcaNetwork network)
        {
            MsgMonitorPoints = new LcaMsgMonitorPoints(network);
        }

        public LcaMsgMonitorPoints MsgMonitorPoints { get; private set; }
    }

    public class LcaMsgMonitorPoints
    {
        private readonly LcaNetwork network;

        internal LcaMsgMonitorPoints(LcaNetwork network)
        {
            this.network = network;
        }

        public LcaMsgMonitorPoint Add(string name, LcaAppDevice target, int msgCode)
        {
            return new LcaMsgMonitorPoint(network.Server, msgCode);
        }
    }

    /// <summary>
    /// Writing the output data point sends an explicit message with the point's code; the device's
    /// messages with that code come back through the server's OnMsgMonitorPointUpdateEvent, raised
    /// on the thread that made the point when that thread runs a window loop (through a control of
    /// its own: Mono's synchronization context posts to the first window thread of the process).
    /// </summary>
    public class LcaMsgMonitorPoint
    {
        internal readonly int MsgCode;
        private readonly LcaObjectServerClass server;
        private readonly Control owner;

        internal LcaMsgMonitorPoint(LcaObjectServerClass server, int msgCode)
        {
            this.server = server;
            MsgCode = msgCode;
            OutputDataPoint = new LcaDataPoint(null, null, data => LonNet.SendMessage(msgCode, data)) { AutoWrite = true };
            if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
            {
                owner = new Control();
                owner.CreateControl();
            }
            lock (LonNet.MonitorPoints)
                LonNet.MonitorPoints.Add(this);
        }

        public LcaDataPoint OutputDataPoint { get; private set; }

        /// <summary>
        /// A point whose window has gone gets nothing.
        /// </summary>
        internal void Receive(byte[] data)
        {
            Action raise = () => server.RaiseMsgMonitorPointUpdate(this, new LcaDataPoint(data, null, null));
            try
            {
                if (owner != null)
                    owner.BeginInvoke(raise);
                else
                    raise();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
