// Stand-in for the LNS plug-in framework (Echelon.LNS.Plugin), with only the members the plug-in
// uses: the plug-in object, its form and its server. There is no COM here: registering a plug-in
// makes it a component app of the system of every network of the object server stand-in, and
// /regplugin and /unregplugin run the plug-in's COM registration functions and command hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Echelon.LNS.Interop;

namespace Echelon.LNS.Plugin
{
    public enum EnumCommandIds
    {
        ePluginCommand1 = 1
    }

    public enum EnumClassIds
    {
        eProductivTemplate = 1,
        ePluginObject = 2
    }

    public enum ComponentAppScope
    {
        eCasNet,
        eDeviceType
    }

    public enum Feature
    {
        ePlcMode,
        eRemoteMode
    }

    public class PluginException : Exception
    {
        public PluginException(string message)
            : base(message)
        {
        }
    }

    public class PluginInfo
    {
        public PluginInfo(string pluginName, string description, string lcaVersion, string manufacturerName, string name,
            ComponentAppScope scope, string version, Feature multiObject, Feature singleInstance, Feature prelaunch)
        {
            PluginName = pluginName;
            Description = description;
            Name = name;
            Version = version;
        }

        public string PluginName { get; private set; }

        public string Description { get; private set; }

        public string Name { get; private set; }

        public string Version { get; private set; }
    }

    public class PluginCommand
    {
        public PluginCommand(string name, string description, EnumCommandIds commandId, EnumClassIds componentClassId,
            bool defaultAppFlag, ComponentAppScope scope, string programId, string templateName)
        {
            Name = name;
            Description = description;
            CommandId = commandId;
            ComponentClassId = componentClassId;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public EnumCommandIds CommandId { get; private set; }

        public EnumClassIds ComponentClassId { get; private set; }
    }

    /// <summary>
    /// A command the host sends for the object (device or LonMark object) it is given on.
    /// </summary>
    public class PluginAction
    {
        public PluginAction(EnumCommandIds commandId, object lcaObject)
        {
            CommandId = commandId;
            LcaObject = lcaObject;
        }

        public EnumCommandIds CommandId { get; private set; }

        public object LcaObject { get; private set; }
    }

    /// <summary>
    /// The object server as a plug-in gets it, with the network and system it works on.
    /// </summary>
    public class LcaClass : LcaObjectServerClass
    {
        public LcaNetwork Network { get; internal set; }

        public LcaSystem System { get; internal set; }
    }

    public class PluginFormBase : Form
    {
        /// <summary>
        /// The window exists from the start, so that calls can be marshalled to it before it is shown.
        /// </summary>
        public PluginFormBase()
        {
            CreateHandle();
        }

        public PluginObjectBase Plugin { get; internal set; }
    }

    public abstract class PluginObjectBase
    {
        private PluginFormBase form;

        public LcaClass Lca { get; private set; } = new LcaClass();

        public IList<PluginAction> Actions { get; } = new List<PluginAction>();

        public abstract PluginCommand[] PluginCommands { get; }

        public virtual string NetworkInterfaceName { get; set; }

        /// <summary>
        /// The host names the network it works on; the plug-in gets it and its first system, both
        /// still closed, in Lca.
        /// </summary>
        public string NetworkName
        {
            get { return Lca.Network == null ? null : Lca.Network.Name; }
            set
            {
                for (int i = 1; i <= Lca.Networks.Count; i++)
                {
                    if (Lca.Networks[i].Name == value)
                        Lca.Network = (LcaNetwork)Lca.Networks[i];
                }
                Lca.System = (LcaSystem)Lca.Network.Systems[1];
            }
        }

        public PluginFormBase PluginForm
        {
            get { return form; }
            set
            {
                form = value;
                if (value != null)
                    value.Plugin = this;
            }
        }

        public virtual void ActivatePlugin()
        {
        }

        protected virtual LcaComponentApps PreRegisterPluginCommand(PluginCommand command)
        {
            return null;
        }

        protected virtual LcaComponentApps PreUnregisterPluginCommand(PluginCommand command)
        {
            return null;
        }

        /// <summary>
        /// Adds the plug-in, by its PluginInfo and ProgId, to the component apps of every system.
        /// </summary>
        public static void RegisterClass(Type t)
        {
            PluginInfo info = InfoOf(t);
            string server = ProgIdOf(t);
            ForEachSystem(new LcaClass(), lca =>
            {
                if (IndexOf(lca.System.ComponentApps, info.PluginName, server) == 0)
                {
                    ILcaComponentApp app = lca.System.ComponentApps.Add(info.PluginName, server, 0);
                    app.Description = info.Description;
                    app.VersionNumber = info.Version;
                }
            });
        }

        public static void UnregisterClass(Type t)
        {
            PluginInfo info = InfoOf(t);
            string server = ProgIdOf(t);
            ForEachSystem(new LcaClass(), lca =>
            {
                int i = IndexOf(lca.System.ComponentApps, info.PluginName, server);
                if (i > 0)
                    lca.System.ComponentApps.Remove(i);
            });
        }

        /// <summary>
        /// The class's COM registration function, then in every network the hook of each of its
        /// commands (a hook that returns no collection has done the work itself); for an
        /// unregistration the other way round.
        /// </summary>
        internal static void Register(Type t, bool register)
        {
            Type mark = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            MethodInfo com = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).FirstOrDefault(m => m.IsDefined(mark, false));

            if (register)
                com?.Invoke(null, new object[] { t });
            PluginObjectBase plugin = (PluginObjectBase)Activator.CreateInstance(t);
            ForEachSystem(plugin.Lca = new LcaClass(), lca =>
            {
                foreach (PluginCommand command in plugin.PluginCommands)
                {
                    if (register)
                        plugin.PreRegisterPluginCommand(command);
                    else
                        plugin.PreUnregisterPluginCommand(command);
                }
            });
            if (!register)
                com?.Invoke(null, new object[] { t });
        }

        internal static PluginInfo InfoOf(Type t)
        {
            return (PluginInfo)t.GetProperty("PluginInfo", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        private static string ProgIdOf(Type t)
        {
            return ((ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute))).Value;
        }

        private static int IndexOf(ILcaComponentApps apps, string name, string server)
        {
            for (int i = 1; i <= apps.Count; i++)
            {
                if (apps[i].Name == name && apps[i].RegisteredServer == server)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Opens the first system of every network in turn and hands it to the action.
        /// </summary>
        private static void ForEachSystem(LcaClass lca, Action<LcaClass> action)
        {
            lca.Open();
            for (int i = 1; i <= lca.Networks.Count; i++)
            {
                lca.Network = (LcaNetwork)lca.Networks[i];
                lca.Network.Open();
                lca.System = (LcaSystem)lca.Network.Systems[1];
                lca.System.Open();
                action(lca);
                lca.System.Close();
                lca.Network.Close();
            }
            lca.Close();
        }
    }

    public abstract class PluginServerBase
    {
        internal static Type[] Plugins = new Type[0];

        /// <summary>
        /// /regplugin and /unregplugin register and unregister the plug-in classes; without them the
        /// program runs stand-alone.
        /// </summary>
        public void StartPluginServer(string[] args, Type[] plugins)
        {
            bool register = args.Any(a => a.Trim().ToLower() == "/regplugin");
            bool unregister = args.Any(a => a.Trim().ToLower() == "/unregplugin");

            Plugins = plugins;
            if (register || unregister)
            {
                foreach (Type t in plugins)
                    PluginObjectBase.Register(t, register);
            }
            else
                RunStandalone();
        }

        protected virtual void RunStandalone()
        {
        }
    }
}
