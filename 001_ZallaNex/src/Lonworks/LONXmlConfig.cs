using System;
using System.Globalization;
using System.IO;
using System.Xml;
using ZallaNex.Xml;

namespace ZallaNex.Lonworks
{
    internal static partial class LON
    {
        /// <summary>
        /// LOAD XML CP VALUES
        /// </summary>
        public static int LoadXmlCPValues()
        {
            // Returns 0 when loaded, 1 when there is no file (the CPs keep their values), -1 when
            // the root is not LONConfig and -255 when the file cannot be read or a value does not
            // parse. Objects and elements missing from the file keep their current values.
            Program.AppStatus.LONConfigError = false;
            // Any exception in here returns -255, and the objects loaded before it keep their new
            // values.
            try
            {
                string file_name = FileSystem.LON_CONFIG_FILE;
                // A missing file is not an error: LONConfigError stays false.
                if (!File.Exists(file_name))
                {
                    SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "CP values are not configured");
                    return 1;
                }

                XmlDocument xml_doc = new XmlDocument();
                xml_doc.Load(file_name);
                XmlNode root = xml_doc.SelectSingleNode("LONConfig");
                if (root == null)
                {
                    Program.AppStatus.LONConfigError = true;
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Wrong CP config file format");
                    return -1;
                }

                // NODE
                XmlNode lm = root.SelectSingleNode("LMObj[@Name='NodeObject']");
                // Each section is optional: an object missing from the file leaves its CPs
                // unchanged.
                if (lm != null)
                {
                    cpLocation.LoadValues(XmlValue.Text(lm, "Location", cpLocation.Value));
                    string date = XmlValue.Text(lm, "InstallDate", null);
                    // The date needs exactly two digits per field and a four-digit year; any other
                    // form throws FormatException, so the whole load returns -255.
                    if (date != null)
                        cpInstallDate.LoadValues(DateTime.ParseExact(date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                    LoadMaxSendTime(lm, "nvoDateTime", cpDateTime_MaxSendTime);
                    LoadMaxSendTime(lm, "nvoMasterAlm", cpMasterAlm_MaxSendTime);
                }

                // GATE
                for (int j = 0; j < NUM_GATE; j++)
                {
                    // Id is compared as text, so Id='00' does not match gate 0.
                    lm = root.SelectSingleNode(String.Format("LMObj[@Name='Gate' and @Id='{0}']", j));
                    if (lm == null)
                        continue;
                    LoadMaxSendTime(lm, "nvoDisabled", cpDisabled_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoFreeAccess", cpFreeAccess_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoOpenCmd", cpOpenCmd_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoGateBusy", cpGateBusy_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoGateLocked", cpGateLocked_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoLeftOpenAlm", cpLeftOpenAlm_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoIntrusionAlm", cpIntrusionAlm_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoSabotageAlm", cpSabotageAlm_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoNoTransitAlm", cpNoTransitAlm_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoSilentAlm", cpSilentAlm_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoCommAlm", cpCommAlm_MaxSendTime[j]);

                    // The arrays are cloned, because Value shares them with the stored config.
                    XmlCP_GateConfig.ConfigStruct gate = cpGateConfig[j].Value;
                    gate.ReaderFilter = (uint[])gate.ReaderFilter.Clone();
                    gate.ComCtrlReader = (bool[])gate.ComCtrlReader.Clone();
                    gate.UseGateFb = XmlValue.Bool(lm, "GateConfig/UseFb", gate.UseGateFb);
                    // ReaderFilter must hold at least two entries and ComCtrlReader too, or the
                    // index throws.
                    gate.ReaderFilter[0] = XmlValue.UInt(lm, "GateConfig/Filter1", gate.ReaderFilter[0]);
                    gate.ReaderFilter[1] = XmlValue.UInt(lm, "GateConfig/Filter2", gate.ReaderFilter[1]);
                    gate.BadgePinWaitTime = XmlValue.UInt(lm, "GateConfig/BadgePinTime", gate.BadgePinWaitTime);
                    // The cast does not check that the number is a defined ExtEvent value.
                    gate.ExternalEvent = (XmlCP_GateConfig.ExtEvent)XmlValue.UInt(lm, "GateConfig/ExtEvent", (uint)gate.ExternalEvent);
                    gate.CommCtrlTimeout = XmlValue.UInt(lm, "GateConfig/CommControl/Timeout", gate.CommCtrlTimeout);
                    gate.ComCtrlReader[0] = XmlValue.Bool(lm, "GateConfig/CommControl/Reader1", gate.ComCtrlReader[0]);
                    gate.ComCtrlReader[1] = XmlValue.Bool(lm, "GateConfig/CommControl/Reader2", gate.ComCtrlReader[1]);
                    gate.ComCtrlSecLock = XmlValue.Bool(lm, "GateConfig/CommControl/SecLock", gate.ComCtrlSecLock);
                    gate.NoTransitAlmDuration = XmlValue.UInt(lm, "GateConfig/NoTransitAlmDuration", gate.NoTransitAlmDuration);
                    gate.SilentAlmDuration = XmlValue.UInt(lm, "GateConfig/SilentAlmDuration", gate.SilentAlmDuration);
                    gate.PreAlarmOn = XmlValue.UInt(lm, "GateConfig/PreAlarmOn", gate.PreAlarmOn);
                    gate.PreAlarmOff = XmlValue.UInt(lm, "GateConfig/PreAlarmOff", gate.PreAlarmOff);
                    // The whole struct is loaded in one call, after every field has been read.
                    cpGateConfig[j].LoadValues(gate);

                    // A missing BadgeFormat element keeps that reader's current format.
                    for (int k = 0; k < NUM_READER; k++)
                        cpBadgeFormat[j, k].LoadValues(XmlValue.Text(lm, String.Format("BadgeFormat[@Id='{0}']", k), cpBadgeFormat[j, k].Value));
                    // The FC elements carry no Id; their order gives the index.
                    XmlNodeList fc = lm.SelectNodes("FacilityCodes/FC");
                    // FC elements past NUM_FC are ignored; with fewer elements the higher codes
                    // keep their values.
                    for (int k = 0; (k < NUM_FC) && (k < fc.Count); k++)
                        cpFacilityCode[j, k].LoadValues(fc[k].InnerText);
                }

                // DI
                for (int j = 0; j < NUM_DI; j++)
                {
                    lm = root.SelectSingleNode(String.Format("LMObj[@Name='DI' and @Id='{0}']", j));
                    if (lm == null)
                        continue;
                    // User values must hold USER_LEN bytes, or LoadValues throws.
                    XmlCP_DIConfig.ConfigStruct di = cpDIConfig[j].Value;
                    // As with ExtEvent, Type and the functions are cast without a range check.
                    di.Type = (XmlCP_DIConfig.DIType)XmlValue.UInt(lm, "Config/Type", (uint)di.Type);
                    di.OnDelay = XmlValue.UInt(lm, "Config/OnDelay", di.OnDelay);
                    di.OffDelay = XmlValue.UInt(lm, "Config/OffDelay", di.OffDelay);
                    di.SwitchFunction = (XmlCP_DIConfig.DIFunction)XmlValue.UInt(lm, "Config/SwitchFunction", (uint)di.SwitchFunction);
                    di.SwitchOnValue = LoadSwitch(lm, "Config/SwitchOn", di.SwitchOnValue);
                    di.SwitchOffValue = LoadSwitch(lm, "Config/SwitchOff", di.SwitchOffValue);
                    di.UserFunction = (XmlCP_DIConfig.DIFunction)XmlValue.UInt(lm, "Config/UserFunction", (uint)di.UserFunction);
                    di.UserOnValue = XmlValue.Bytes(lm, "Config/UserOn", di.UserOnValue);
                    di.UserOffValue = XmlValue.Bytes(lm, "Config/UserOff", di.UserOffValue);
                    cpDIConfig[j].LoadValues(di);
                    LoadMaxSendTime(lm, "nvoDIValue", cpDIValue_MaxSendTime[j]);
                    LoadMaxSendTime(lm, "nvoDIUserValue", cpDIUserValue_MaxSendTime[j]);
                }

                // DO
                lm = root.SelectSingleNode("LMObj[@Name='DO']");
                if (lm != null)
                {
                    XmlCP_DOConfig.ConfigStruct dout = cpDOConfig.Value;
                    dout.DefaultState = (XmlCP_DOConfig.DOState)XmlValue.UInt(lm, "Config/DefState", (uint)dout.DefaultState);
                    dout.OnDelay = XmlValue.UInt(lm, "Config/OnDelay", dout.OnDelay);
                    dout.OffDelay = XmlValue.UInt(lm, "Config/OffDelay", dout.OffDelay);
                    dout.ReturnOnDelay = XmlValue.UInt(lm, "Config/ReturnOnDelay", dout.ReturnOnDelay);
                    dout.ReturnOffDelay = XmlValue.UInt(lm, "Config/ReturnOffDelay", dout.ReturnOffDelay);
                    cpDOConfig.LoadValues(dout);
                    LoadMaxSendTime(lm, "nvoDOValueFb", cpDOValueFb_MaxSendTime);
                }

                SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "CP values successfully loaded");
                return 0;
            }
            catch (Exception e)
            {
                Program.AppStatus.LONConfigError = true;
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, String.Format("Error reading CP config file - {0}", e.Message));
                return -255;
            }
        }

        // Times are tenths of a second, as the 100 ms handlers count them.
        private static void LoadMaxSendTime(XmlNode lm, string nv_name, XmlCP_MaxSendTime cp)
        {
            // A missing MaxSendT element keeps the current time.
            cp.LoadValues(XmlValue.UInt(lm, String.Format("MaxSendT[@Id='{0}']", nv_name), cp.Value));
        }

        // "level,state" in SNVT_switch form: the level in half percent, state 255 for null.
        private static XmlCP_DIConfig.Switch LoadSwitch(XmlNode lm, string path, XmlCP_DIConfig.Switch current)
        {
            // The text must give at least two bytes, or b[1] throws and the load returns -255.
            byte[] b = XmlValue.Bytes(lm, path, null);
            if (b == null)
                return current;
            XmlCP_DIConfig.Switch sw;
            // Half percent steps: a level byte of 200 gives 100, and 0xFF as state gives SW_NUL.
            sw.value = b[0] / 2m;
            sw.state = (b[1] == 0xFF) ? SNVT_switch.SwState.SW_NUL : (SNVT_switch.SwState)b[1];
            return sw;
        }
    }
}
