/*
 * Holds the device's system configuration as static state, loaded once by Initialize from hardware
 * info calls and registry values, with a built-in default written back whenever a value is
 * missing. Each Set method updates its field, writes the registry value and returns the result of
 * update.Upd_RegistrySave on the handle Initialize opened, so Initialize must run before any
 * setter. Passwords and the gateway key are kept in the registry as Base64 TripleDES ciphertext
 * whose key comes from the MAC address, which Initialize reads before decrypting them. SaveXML and
 * LoadXML move the same settings through an XML file for download and upload, and
 * RestoreFactoryDefaults replays the defaults through the setters.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Microsoft.Win32;

namespace ZallaNex
{
    /// <summary>
    /// Most setters return true at once when the value is unchanged and so skip the registry write.
    /// The address setters, SetDhcp, SetHTTPPort and SetOmniGTWPort also raise networkConfigChanged
    /// when they do change something.
    /// </summary>
    public static class SysConfig
    {
        #region System Config defaults

        /// <summary>
        /// The user names are returned unchanged through HttpAdminUser and FtpAdminUser; only the
        /// passwords have setters.
        /// </summary>
        const string DEF_HTTP_USER = "admin";
        const string DEF_HTTP_PWD = "admin";
        const string DEF_FTP_USER = "admin";
        const string DEF_FTP_PWD = "ftpadmin";

        const string DEF_IP_ADDR = "192.168.1.201";
        const string DEF_SUBNET_MASK = "255.255.255.0";
        const string DEF_GATEWAY = "192.168.1.1";

        /// <summary>
        /// Initialize treats a stored 0 for the gateway port or timeout as absent and writes these
        /// defaults back.
        /// </summary>
        const int DEF_OMNIGTW_PORT = 50000;
        const int DEF_OMNIGTW_TIMEOUT = 30000;   // ms


        const bool DEF_HTTP_ENABLED = true;
        const int DEF_HTTP_PORT = 80;

        const bool DEF_DST = true;

        /// <summary>
        /// These are retention limits in days for the system log and access events; as with the
        /// ports, a stored 0 counts as unset.
        /// </summary>
        const int DEF_LOG_MAX_DAYS = 180;
        const int DEF_EVENTS_MAX_DAYS = 180;
        #endregion

        #region Gateway authentication
        /// <summary>
        /// Fallback gateway key, used when the stored key does not decrypt to exactly 16
        /// characters.
        /// </summary>
        const string STD_AUTH_KEY = "AUTH_KEY_16CHARS";
        /// <summary>
        /// Sixteen spaces mark "no key": SetAuthKey stores this when given an empty string, and
        /// Initialize maps it back to a null authKey.
        /// </summary>
        private const string NULL_AUTH_KEY = "                ";
        #endregion

        #region Private variables
        private static bool dstEnabled;

        /// <summary>
        /// Starts at the default; when the registry has no HTTPEnabled value, Initialize's call to
        /// SetHTTPEnabled with that same default returns at the equality check.
        /// </summary>
        private static bool httpEnabled = DEF_HTTP_ENABLED;

        #region Network settings

        /// <summary>
        /// The six bytes from GetMacAddress are exposed by MacAddress and are also the source of
        /// the EncryptPwd/DecryptPwd key, so they must be set before any password is encrypted or
        /// decrypted.
        /// </summary>
        private static byte[] macAddress;

        /// <summary>
        /// The TCP/IP registry values are multi-string arrays. The setters edit only index 0 of the
        /// static arrays, and the getters read index 0 of either the static or the DHCP array
        /// depending on dhcpEnabled.
        /// </summary>
        private static string[] ipAddress;
        /// <summary>
        /// The DHCP arrays are only filled in Initialize, from the registry or from the defaults,
        /// and have no setters here.
        /// </summary>
        private static string[] ipAddressDhcp;

        private static string[] subnetMask;
        private static string[] subnetMaskDhcp;

        private static string[] defGateway;
        private static string[] defGatewayDhcp;

        private static bool dhcpEnabled;

        private static int gtwIPPort;
        private static int gtwTimeout;

        private static int httpPort;

        /// <summary>
        /// Raised by the network setters when a value actually changes and cleared at the end of
        /// Initialize; nothing else in this class clears it.
        /// </summary>
        private static bool networkConfigChanged = false;

        #endregion

        #region Passwords

        private static string httpPwd = "";
        private static string ftpPwd = "";

        #endregion

        private static int sysLogDays;
        private static int accessEventDays;

        private static string vncPath;

        /// <summary>
        /// Holds either 16 ASCII bytes or null when no key is configured.
        /// </summary>
        private static byte[] authKey;

        private static string toradexCore;

        /// <summary>
        /// Raw integers from sysinfo.Sys_GetConfigInt. BspVersion and EbootVersion split them into
        /// version fields, and productId feeds the hardware string.
        /// </summary>
        private static uint bspVersion;
        private static uint ebootVersion;
        private static uint serialNumber;
        private static uint productId;
        private static uint ramMB;      // [MB]
        private static uint flashMB;    //  [MB]

        private static eSoc socType;
        
        /// <summary>
        /// Both handles are opened in Initialize. hUpdate is passed to every registry save call, so
        /// all setters depend on it.
        /// </summary>
        private static IntPtr hUpdate;
        private static IntPtr hSysInfo;

        private static string reg_key_omnibus = @"HKEY_LOCAL_MACHINE\Software\Omnibus";
        private static string reg_key_clock = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Clock";
        /// <summary>
        /// Initialize replaces this with the second path when the SoC is Soc_VF50 or Soc_VF61, and
        /// every TCP/IP read and write goes through this field.
        /// </summary>
        private static string reg_key_tcpip = @"HKEY_LOCAL_MACHINE\Comm\ENET1\Parms\TcpIp";
        private static string reg_key_tcpip_Vybrid = @"HKEY_LOCAL_MACHINE\Comm\ENET2\Parms\TcpIp";
        #endregion

        /// <summary>
        /// Passed by ref to native code, so the field order and the 16-bit sizes follow the Win32
        /// SYSTEMTIME layout and must not change.
        /// </summary>
        public struct SYSTEMTIME
        {
            public short year;
            public short month;
            public short dayOfWeek;
            public short day;
            public short hour;
            public short minute;
            public short second;
            public short milliseconds;
        }

        /// <summary>
        /// These are the values returned by Cop_GetSoc. Initialize names only four of them and
        /// leaves the hardware string empty for the rest.
        /// </summary>
        public enum eSoc  
        {
            Soc_None = -1,
            Soc_PXA270 = 17,
            Soc_PXA320 = 0x00000002,
            Soc_PXA300 = 0x00000008,
            Soc_PXA310 = 0x00000009,
            Soc_TEGRA2 = 0x0411FC09,
            Soc_TEGRA3 = 0x0412FC09,
            Soc_VF50 = 0x00500000,
            Soc_VF61 = 0x00610000,
            Soc_IMX6S = 0x00000200,
            Soc_IMX6DL = 0x00000201,
            Soc_IMX6D = 0x00000202,
            Soc_IMX6Q = 0x00000203,
            Soc_IMX7S = 0x00700000,
            Soc_IMX7D = 0x00710000,
        };

        #region Dll Imports

        /// <summary>
        /// GetMacAddress calls this twice: first with a null buffer to learn the required size in
        /// size, then with a buffer of that size.
        /// </summary>
        [DllImport("iphlpapi.dll", SetLastError = true)]
        public static extern int GetAdaptersInfo(byte[] info, ref uint size);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref SYSTEMTIME time);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

		// ZENVETOR7 only function
        [DllImport("ntlmssp.dll")] 
        private static extern bool NTLMSetUserInfo(string user, string pwd);

        [DllImport("dll\\TdxAllLibrariesDll.dll", SetLastError = false)]
        public static extern eSoc Cop_GetSoc();


        #endregion
        #region Public methods
        /// <returns>
        /// Returns 0 if successful.
        /// </returns>
        public static int Initialize()
        {
            // Hardware identity is read first, then the registry. Each missing registry value is
            // replaced by its default through the matching setter, which also writes it back. Any
            // exception is logged and gives -255, possibly after some fields have already been
            // set.
            try
            {
                // Must come before the fallback setters below, since each of them saves through
                // hUpdate.
                hUpdate = update.Upd_Init("SOFTWARE\\Toradex\\Update");
                hSysInfo = sysinfo.Sys_Init();

                sysinfo.Sys_GetConfigInt(hSysInfo, "PID8", ref productId);
            
                sysinfo.Sys_GetConfigInt(hSysInfo, "Serial8", ref serialNumber);
                sysinfo.Sys_GetConfigInt(hSysInfo, "BspVersion", ref bspVersion);
                sysinfo.Sys_GetConfigInt(hSysInfo, "EbootVersion", ref ebootVersion);
                sysinfo.Sys_GetConfigInt(hSysInfo, "RamMB", ref ramMB);
                sysinfo.Sys_GetConfigInt(hSysInfo, "FlashMB", ref flashMB);

                // The SoC type picks the hardware description and, for VF50/VF61, the TCP/IP
                // registry key, so it has to run before any network value is read.
                socType = Cop_GetSoc();
                // Core
                switch (socType)
                {
                    case eSoc.Soc_IMX6S:
                        toradexCore = "Colibri iMX6 Solo 1.0 GHz";
                        break;
                    case eSoc.Soc_IMX6DL:
                        toradexCore = "Colibri iMX6 DualLite 1.0 GHz";
                        break;
                    case eSoc.Soc_VF50:
                        toradexCore = "Colibri VF50 400 MHz";
                        reg_key_tcpip = reg_key_tcpip_Vybrid;
                        break;
                    case eSoc.Soc_VF61:
                        toradexCore = "Colibri VF61 500 MHz";
                        reg_key_tcpip = reg_key_tcpip_Vybrid;
                        break;
                     default:
                        toradexCore = "";
                        break;
                }

                // The version fields come from productId: bits 12-15 give the major number, bits
                // 8-11 the minor, and the low byte is an offset from 'A'. For example, productId
                // 0x1201 gives major 1, minor 2 and stage 'B'. With 512 MB of RAM and 512 MB of
                // Flash it appends " - V1.2B, 512 MB RAM, 512 MB Flash".
                if (toradexCore != "")
                {
                    uint version_major = (productId & 0xf000) >> 12;
                    uint version_minor = (productId & 0x0f00) >> 8;
                    char version_stage = (char)((productId & 0x00ff) + (uint)'A');
                    toradexCore += string.Format(" - V{0}.{1}{2}, {3} MB RAM, {4} MB Flash",
                                                    version_major,
                                                    version_minor,
                                                    version_stage,
                                                    ramMB,
                                                    flashMB);
                }

                /* Daylight variables */
                dstEnabled = Convert.ToBoolean(Registry.GetValue(reg_key_clock, "AutoDST", 0));
                /*************************************************/

                macAddress = GetMacAddress();

                /* Network variables */
                dhcpEnabled = Convert.ToBoolean(Registry.GetValue(reg_key_tcpip, "EnableDHCP", 0));

                // A registry value that is not a string array, because it is missing or of another
                // type, falls back to a default. The static address goes through its setter, which
                // creates the array and writes it; the DHCP address only gets an in-memory array.
                object _obj = Registry.GetValue(reg_key_tcpip, "IpAddress", null);
                if (_obj is string[])
                    ipAddress = (string[])_obj;
                else
                    SetIpAddress(DEF_IP_ADDR);


                _obj = Registry.GetValue(reg_key_tcpip, "DhcpIPAddress", null);
                if (_obj is string[])
                    ipAddressDhcp = (string[])_obj;
                else
                    ipAddressDhcp = new string[] { DEF_IP_ADDR };

                _obj = Registry.GetValue(reg_key_tcpip, "Subnetmask", null);
                if (_obj is string[])
                    subnetMask = (string[])_obj;
                else
                    SetSubnetMask(DEF_SUBNET_MASK);
                
                _obj = Registry.GetValue(reg_key_tcpip, "DhcpSubnetMask", null);
                if (_obj is string[])
                    subnetMaskDhcp = (string[])_obj;
                else
                    subnetMaskDhcp = new string[] { DEF_SUBNET_MASK };

                _obj = Registry.GetValue(reg_key_tcpip, "DefaultGateway", null);
                if (_obj is string[])
                    defGateway = (string[])_obj;
                else
                    SetDefGateway(DEF_GATEWAY);

                _obj = Registry.GetValue(reg_key_tcpip, "DhcpDefaultGateway", null);
                if (_obj is string[])
                    defGatewayDhcp = (string[])_obj;
                else
                    defGatewayDhcp = new string[] { DEF_GATEWAY };
                    

                /***************************************/
                /* HTTP settings */
                gtwIPPort = Convert.ToInt32(Registry.GetValue(reg_key_omnibus, "OmniGTWPort", 0));
                // A stored 0 and a missing value are treated alike, so 0 can never be kept as a
                // port, timeout or day count; the setter writes the default back.
                if (gtwIPPort == 0)
                    SetOmniGTWPort(DEF_OMNIGTW_PORT);
                
                
                gtwTimeout = Convert.ToInt32(Registry.GetValue(reg_key_omnibus, "OmniGTWTimeout", 0));
                if (gtwTimeout == 0)
                    SetOmniGTWTimeout(DEF_OMNIGTW_TIMEOUT);
                
                // Here -1 marks a missing value, because 0 is a valid stored value meaning
                // disabled; any nonzero value enables HTTP.
                int httpEnabledValue = Convert.ToInt32(Registry.GetValue(reg_key_omnibus, "HTTPEnabled", -1));
                if (httpEnabledValue == -1)
                    SetHTTPEnabled(DEF_HTTP_ENABLED);
                else
                    httpEnabled = httpEnabledValue == 0 ? false : true;

                httpPort = Convert.ToInt32(Registry.GetValue(reg_key_omnibus, "HTTPPort", 0));
                if (httpPort == 0)
                    SetHTTPPort(DEF_HTTP_PORT);
                /***************************************/
                /* Other settings */
                sysLogDays = Convert.ToInt32(Registry.GetValue(reg_key_omnibus, "LogMaxDays", 0));
                if (sysLogDays == 0)
                    SetLogMaxDays(DEF_LOG_MAX_DAYS);

                accessEventDays = Convert.ToInt32(Registry.GetValue(reg_key_omnibus, "AccessEventMaxDays", 0));
                if (accessEventDays == 0)
                    SetAccessEventMaxDays(DEF_EVENTS_MAX_DAYS);

                // An empty or missing value means no password was stored. Otherwise the Base64
                // ciphertext is decrypted with the MAC-derived key read above. A value that fails
                // to decrypt leaves the password empty, since DecryptPwd returns "" on any error.
                httpPwd = (string)Registry.GetValue(reg_key_omnibus, "HTTPPwd", "");
                if (httpPwd == "")
                    SetHTTPPassword(DEF_HTTP_PWD);
                else
                    httpPwd = DecryptPwd(httpPwd);

                // The FTP password is handled the same way; the default path goes through
                // SetFTPPassword, which also calls NTLMSetUserInfo.
                ftpPwd = (string)Registry.GetValue(reg_key_omnibus, "FTPPwd", "");
                if (ftpPwd == "")
                    SetFTPPassword(DEF_FTP_PWD); 
                else
                    ftpPwd = DecryptPwd(ftpPwd);

                vncPath = (string)Registry.GetValue(reg_key_omnibus, "VNCPath", @"\FlashDisk\Programs\vnc\winvnc.exe2"); // if path does not exists, return null
                /***************************************/
                /* Authentication key */
                try
                {
                    // A missing value decrypts to "" and fails the 16-character check, so the
                    // standard key is used. Only the stored sixteen-space marker leads to a null
                    // key.
                    string authKeyStr = (string)Registry.GetValue(reg_key_omnibus, "AuthKey", "");
                    authKeyStr = DecryptPwd(authKeyStr);
                    if (authKeyStr.Length != 16)
                        authKeyStr = STD_AUTH_KEY;

                    if (string.Compare(authKeyStr, NULL_AUTH_KEY) != 0)
                        authKey = Encoding.ASCII.GetBytes(authKeyStr);
                    else
                        authKey = null;
                }
                catch
                {
                    // Covers a stored value that is not a string, for which the cast throws.
                    authKey = null;
                }
                /****************/

                networkConfigChanged = false;
                
                // Reached only when every step above ran. The flag was cleared just before,
                // because the fallback setters may have raised it during loading.
                return 0;
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, "System", string.Format("Exception. {0}\r\n{1}", ex.Message, ex.StackTrace));
                return -255;
            }
        }

        /// <summary>
        /// Applies each default through its setter in turn and stops at the first false, leaving
        /// the earlier settings already changed; an exception also gives false. DHCP is turned off
        /// before the static addresses, so the address getters then report the values just written.
        /// The gateway key is cleared rather than set to the standard key.
        /// </summary>
        public static bool RestoreFactoryDefaults()
        {
            try
            {
                SysLog.Write(SysLog.LogType.Warning, "System", "Restoring default configuration ...");
                // CAREFUL !!!
                if (!SetFTPPassword(DEF_FTP_PWD))
                    return false;

                if (!SetHTTPPassword(DEF_HTTP_PWD))
                    return false;

                if (!SetDhcp(false))
                    return false;

                if (!SetIpAddress(DEF_IP_ADDR))
                    return false;

                if (!SetSubnetMask(DEF_SUBNET_MASK))
                    return false;

                if (!SetDefGateway(DEF_GATEWAY))
                    return false;

                if (!SetOmniGTWPort(DEF_OMNIGTW_PORT))
                    return false;

                if (!SetOmniGTWTimeout(DEF_OMNIGTW_TIMEOUT))
                    return false;


                if (!SetHTTPEnabled(DEF_HTTP_ENABLED))
                    return false;

                if (!SetHTTPPort(DEF_HTTP_PORT))
                    return false;

                if (!SetLogMaxDays(DEF_LOG_MAX_DAYS))
                    return false;

                if (!SetAccessEventMaxDays(DEF_EVENTS_MAX_DAYS))
                    return false;

                if (!SetAuthKey(""))  // clear authentication key
                    return false;

                if (!SetDST(DEF_DST))
                    return false;

                SysLog.Write(SysLog.LogType.Info, "System", "Default configuration has been successfully restored.");
                return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// Builds a SysConfig root with one element per setting, writing flags as "1"/"0" and
        /// numbers as decimal text, and saves it to FileSystem.SYS_CONFIG_FILE; any exception gives
        /// false. Passwords are written as held in memory, and GTWAuthKey is written with its
        /// padding spaces trimmed, so LoadXML can hand them back to the plain setters, which
        /// encrypt and pad again.
        /// </summary>
        public static bool SaveXML()
        {
            try
            {
                XmlNode node;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", null, null));
                XmlNode rootNode = xmlDoc.CreateElement("SysConfig");

                node = xmlDoc.CreateElement("DST");
                node.InnerText = dstEnabled ? "1" : "0";
                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("DHCP");
                node.InnerText = dhcpEnabled ? "1" : "0";
                rootNode.AppendChild(node);
                // The address fields use the public getters, so with DHCP on they hold the DHCP
                // values, and LoadXML later stores those as the static ones.
                node = xmlDoc.CreateElement("IPAddress");
	                node.InnerText = IpAddress;
	                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("SubnetMask");
	                node.InnerText = SubnetMask;
	                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("DefGateway");
	                node.InnerText = DefGateway;
	                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("HTTPEnabled");
                node.InnerText = httpEnabled ? "1" : "0";
                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("HTTPPort");
	                node.InnerText = HTTPPort.ToString();
	                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("HTTPPwd");
	                node.InnerText = httpPwd;
	                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("FTPPwd");
	                node.InnerText = ftpPwd;
	                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("GTWIPPort");
                node.InnerText = gtwIPPort.ToString();
                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("GTWTimeout");
                node.InnerText = gtwTimeout.ToString();
                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("GTWAuthKey");
                node.InnerText = AuthKeyAsString;  // empty if no key is set
                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("SysLogDays");
                node.InnerText = sysLogDays.ToString();
                rootNode.AppendChild(node);
                node = xmlDoc.CreateElement("AccessEventsDays");
                node.InnerText = accessEventDays.ToString();
                rootNode.AppendChild(node);

                xmlDoc.AppendChild(rootNode);
                xmlDoc.Save(FileSystem.SYS_CONFIG_FILE);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Applies each element found under the SysConfig root through its setter; a missing
        /// element leaves its setting unchanged, and setter results are ignored. A flag is false
        /// only for the exact text "0". A malformed number makes Convert.ToInt32 throw, which
        /// returns false with the elements before it already applied.
        /// </summary>
        public static bool LoadXML()
        {
            try
            {
                XmlNode node;
                XmlNode nodeRoot;
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(FileSystem.SYS_CONFIG_FILE);

                nodeRoot = xDoc.SelectSingleNode("SysConfig");
                if (nodeRoot == null)
                    return false;
                node = nodeRoot.SelectSingleNode("DST");
                if (node != null)
                    SetDST(node.InnerText != "0" ? true : false);
                
                node = nodeRoot.SelectSingleNode("DHCP");
                if (node != null)
                    SetDhcp(node.InnerText != "0" ? true : false);

                node = nodeRoot.SelectSingleNode("IPAddress");
                if (node != null)
                    SetIpAddress(node.InnerText);

                node = nodeRoot.SelectSingleNode("SubnetMask");
                if (node != null)
                    SetSubnetMask(node.InnerText);

                node = nodeRoot.SelectSingleNode("DefGateway");
                if (node != null)
                    SetDefGateway(node.InnerText);

                node = nodeRoot.SelectSingleNode("HTTPEnabled");
                if (node != null)
                    SetHTTPEnabled(node.InnerText != "0" ? true : false);

                node = nodeRoot.SelectSingleNode("HTTPPort");
                if (node != null)
                    SetHTTPPort(Convert.ToInt32(node.InnerText));
                
                node = nodeRoot.SelectSingleNode("HTTPPwd");
                if (node != null)
                    SetHTTPPassword(node.InnerText);
                
                node = nodeRoot.SelectSingleNode("FTPPwd");
                if (node != null)
                    SetFTPPassword(node.InnerText);

                node = nodeRoot.SelectSingleNode("GTWIPPort");
                if (node != null)
                    SetOmniGTWPort(Convert.ToInt32(node.InnerText));

                node = nodeRoot.SelectSingleNode("GTWTimeout");
                if (node != null)
                    SetOmniGTWTimeout(Convert.ToInt32(node.InnerText));

                // An empty GTWAuthKey element clears the key, matching how SaveXML writes a
                // missing key.
                node = nodeRoot.SelectSingleNode("GTWAuthKey");
                if (node != null)
                    SetAuthKey(node.InnerText);

                node = nodeRoot.SelectSingleNode("SysLogDays");
                if (node != null)
                    SetLogMaxDays(Convert.ToInt32(node.InnerText));

                node = nodeRoot.SelectSingleNode("AccessEventsDays");
                if (node != null)
                    SetAccessEventMaxDays(Convert.ToInt32(node.InnerText));

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Records the load result in Program.AppStatus.SYSConfigError and deletes the uploaded
        /// file whether or not it loaded.
        /// </summary>
        public static void OnFileUpload(int file_index)
        {
            if (LoadXML())
            {
                Program.AppStatus.SYSConfigError = false;
                OEConsole.WriteLine(string.Format("File [{0}] uploaded.", FileSystem.SYS_CONFIG_FILE));
            }
            else
            {
                Program.AppStatus.SYSConfigError = true;
                OEConsole.WriteLine("System Config error");
            }

            File.Delete(FileSystem.SYS_CONFIG_FILE);
        }

        // this saves System Configuration to an XML file before download
        public static void OnFileDownload()
        {
            SaveXML();
        }

        public static bool DSTEnabled
        {
            get { return dstEnabled; }
        }
        /// <summary>
        /// Unlike most setters, this one writes the registry even when the value is unchanged.
        /// </summary>
        public static bool SetDST(bool dst)
        {
            dstEnabled = dst;
            Registry.SetValue(reg_key_clock, "AutoDST", dst ? 1 : 0);
            return update.Upd_RegistrySave(hUpdate);
        }

        /// <summary>
        /// Copies only the date and the time down to the second into SYSTEMTIME, leaving day of
        /// week and milliseconds at 0. SetLocalTime is called, so dt is applied as local time
        /// whatever its Kind; a native failure or an exception gives false.
        /// </summary>
        public static bool SetSystemTime(DateTime dt)
        {
            try
            {
                SYSTEMTIME time = new SYSTEMTIME();
                time.year = (short)dt.Year;
                time.month = (short)dt.Month;
                time.day = (short)dt.Day;
                time.hour = (short)dt.Hour;
                time.minute = (short)dt.Minute;
                time.second = (short)dt.Second;
                return SetLocalTime(ref time);
            }
            catch 
            { 
                return false; 
            }	
        }

        /// <summary>
        /// Reads only the first adapter in the buffer: it takes a 32-bit length at byte offset 400
        /// and, when that is 6, copies six bytes from offset 404. On a failed call or any other
        /// length the result is six zero bytes, which then also become the key material for
        /// EncryptPwd/DecryptPwd.
        /// </summary>
        private static byte[] GetMacAddress()
        {
            byte[] buff = new byte[6];
            uint len = 0;
            GetAdaptersInfo(null, ref len);
            byte[] _buff = new byte[len];
            if (GetAdaptersInfo(_buff, ref len) == 0)
            {
                int mac_len = BitConverter.ToInt32(_buff, 400);
                if (mac_len == 6)
                    for (int i = 0; i < mac_len; i++)
                        buff[i] = _buff[404 + i];
            }
            return buff;
        }

        public static byte[] MacAddress
        {
            get { return macAddress; }
        }

        /// <summary>
        /// Formats the bytes through Utility.ByteArrayToHexString with ":" between them.
        /// </summary>
        public static string MacAddressAsString()
        {
            return Utility.ByteArrayToHexString(macAddress, ":");
        }

        public static bool NetworkConfigHasChanged
        {
            get { return networkConfigChanged; }
        }

        public static int HTTPPort
        {
            get { return httpPort;}
        }

        /// <summary>
        /// Marks the network config as changed, unlike the timeout and day-count setters.
        /// </summary>
        public static bool SetHTTPPort(int port)
        {
            if (httpPort == port)
                return true;

            httpPort = port;
            networkConfigChanged = true;
            Registry.SetValue(reg_key_omnibus, "HTTPPort", httpPort);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static bool HTTPEnabled
        {
            get
            {
                return httpEnabled;
            }
        }
        /// <summary>
        /// WebServer.HTTPEnabled is updated before the registry write, so it is set even when the
        /// save then fails.
        /// </summary>
        public static bool SetHTTPEnabled(bool enable)
        {
            if (httpEnabled == enable)
                return true;

            httpEnabled = enable;
            WebServer.HTTPEnabled = HTTPEnabled;
            Registry.SetValue(reg_key_omnibus, "HTTPEnabled", httpEnabled ? 1 : 0);
            return update.Upd_RegistrySave(hUpdate);
        }

        /// <summary>
        /// Returns index 0 of either array depending on DHCP. Before Initialize the arrays are null
        /// and this throws.
        /// </summary>
        public static string IpAddress
        {
            get 
            {
                if (!dhcpEnabled)
                    return ipAddress[0];
                return ipAddressDhcp[0];
            }
        }

        /// <summary>
        /// Only index 0 of the multi-string value is replaced; any further entries read from the
        /// registry are written back unchanged.
        /// </summary>
        public static bool SetIpAddress(string addr)
        {
            if (ipAddress == null)
                ipAddress = new string[] { addr };
            else
            {
                if (ipAddress[0] == addr)
                    return true;
                ipAddress[0] = addr;
            }
            
            networkConfigChanged = true;
            Registry.SetValue(reg_key_tcpip, "IpAddress", ipAddress);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static string SubnetMask
        {
            get { 
                if (!dhcpEnabled)
                    return subnetMask[0]; 
                return subnetMaskDhcp[0];
            }
        }

        /// <summary>
        /// As with SetIpAddress, only the first mask entry is compared and replaced.
        /// </summary>
        public static bool SetSubnetMask(string mask)
        {
            if (subnetMask == null)
                subnetMask = new string[] { mask };
            else
            {
                if (subnetMask[0] == mask)
                    return true;
                subnetMask[0] = mask;
            }
           
            networkConfigChanged = true;
            Registry.SetValue(reg_key_tcpip, "Subnetmask", subnetMask);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static string DefGateway
        {
            get
            {                
                if (!dhcpEnabled)
                    return defGateway[0];

                return defGatewayDhcp[0];
            }
        }

        /// <summary>
        /// As with SetIpAddress, only the first gateway entry is compared and replaced.
        /// </summary>
        public static bool SetDefGateway(string addr)
        {
            if (defGateway == null)
                defGateway = new string[] { addr };
            else
            {
                if (defGateway[0] == addr)
                    return true;
                defGateway[0] = addr;
            }

            networkConfigChanged = true;
            Registry.SetValue(reg_key_tcpip, "DefaultGateway", defGateway);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static bool DhcpEnabled
        {
            get { return dhcpEnabled; }
        }

        /// <summary>
        /// Stored as 1 or 0. Switching DHCP changes which array the address getters read from.
        /// </summary>
        public static bool SetDhcp(bool enabled)
        {
            if (dhcpEnabled == enabled)
                return true;

            dhcpEnabled = enabled;
            networkConfigChanged = true;
            Registry.SetValue(reg_key_tcpip, "EnableDHCP", Convert.ToInt32(enabled));
            return update.Upd_RegistrySave(hUpdate);
        }

        /// <summary>
        /// Splits on '.'. Input that does not give exactly four parts returns four zero bytes, and
        /// a part that is not a number from 0 to 255 makes Convert.ToByte throw. For "a.b.c.d" each
        /// part becomes one byte in the same order.
        /// </summary>
        public static byte[] IPaddrToByteArray(string addr)
        {
            byte[] buff = new byte[4];
            string[] stringBuff = addr.Split('.');
            if (stringBuff.Length == 4)
            {
                for (int i = 0; i < 4; i++)
                    buff[i] = Convert.ToByte(stringBuff[i]);
            }
            return buff;
        }

        public static int OmniGTWPort
        {
            get { return gtwIPPort; }
        }

        public static bool SetOmniGTWPort(int port)
        {
            if (gtwIPPort == port)
                return true;

            gtwIPPort = port;
            networkConfigChanged = true;
            Registry.SetValue(reg_key_omnibus, "OmniGTWPort", port);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static int OmniGTWTimeout
        {
            get { return gtwTimeout; }
        }

        /// <summary>
        /// Not counted as a network change, unlike SetOmniGTWPort.
        /// </summary>
        public static bool SetOmniGTWTimeout(int timeout)
        {
            if (gtwTimeout == timeout)
                return true;

            gtwTimeout = timeout;
            Registry.SetValue(reg_key_omnibus, "OmniGTWTimeout", timeout);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static byte[] AuthKey
        {
            get { return authKey; }
        }
        /// <summary>
        /// Decodes the key bytes and trims trailing spaces, so a key set as "abc" (stored padded to
        /// 16) comes back as "abc"; a null key gives "".
        /// </summary>
        public static string AuthKeyAsString
        {
            get
            {
                if (authKey != null)
                {
                    string authKeyStr = Encoding.UTF8.GetString(authKey, 0, authKey.Length);
                    return authKeyStr.TrimEnd(new char[] { ' ' });
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Normalizes the key to exactly 16 characters: longer keys are cut to their first 16,
        /// shorter ones are padded with spaces, so a 10-character key gets 6 spaces. Characters
        /// outside ASCII become '?' in authKey. An empty key means no key: authKey becomes null,
        /// and the sixteen-space marker is what gets encrypted and stored.
        /// GTWAuthentication.AuthenticationKey is updated before the registry write.
        /// </summary>
        public static bool SetAuthKey(string key)
        {
            if (key.Length != 0)
            {
                if (key.Length > 16)
                    key = key.Substring(0, 16);
                else if (key.Length < 16)
                {
                    int dif = 16 - key.Length;
                    for (int i = 0; i < dif; i++)
                        key += " ";
                }

                authKey = Encoding.ASCII.GetBytes(key);
            }
            else
            {
                authKey = null;
                key = NULL_AUTH_KEY;
            }

            GTWAuthentication.AuthenticationKey = AuthKey;
           
            Registry.SetValue(reg_key_omnibus, "AuthKey", EncryptPwd(key));
            return update.Upd_RegistrySave(hUpdate);
        }

        /// <summary>
        /// ftpPwd changes at once, but NTLMSetUserInfo must succeed before the encrypted password
        /// is written; if it fails, false is returned and the registry is left untouched.
        /// </summary>
        public static bool SetFTPPassword(string pwd)
        {
            ftpPwd = pwd;

            if (!NTLMSetUserInfo(DEF_FTP_USER, ftpPwd))
                return false;

            Registry.SetValue(reg_key_omnibus, "FTPPwd", EncryptPwd(pwd));
            return update.Upd_RegistrySave(hUpdate);
        }

        /// <summary>
        /// Takes the password already in Base64 ciphertext form, decrypts it for memory and NTLM,
        /// and stores the given text unchanged. Text that fails to decrypt sets the password to "".
        /// </summary>
        public static bool SetFTPPasswordEncrypted(string pwd)
        {
            ftpPwd = DecryptPwd(pwd);
            if (!NTLMSetUserInfo(DEF_FTP_USER, ftpPwd))
                return false;

            Registry.SetValue(reg_key_omnibus, "FTPPwd", pwd);
            return update.Upd_RegistrySave(hUpdate);
        }

        /// <summary>
        /// The registry gets the encrypted form. WebServer.ChangePassword is called only when the
        /// save returns true, but httpPwd has already been replaced either way.
        /// </summary>
        public static bool SetHTTPPassword(string pwd)
        {
            httpPwd = pwd;

            Registry.SetValue(reg_key_omnibus, "HTTPPwd", EncryptPwd(pwd));
            if (update.Upd_RegistrySave(hUpdate))
            {
                WebServer.ChangePassword(httpPwd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as SetHTTPPassword but for ciphertext input: the decrypted text goes to memory and
        /// the web server, and the given Base64 is stored as is.
        /// </summary>
        public static bool SetHTTPPasswordEncrypted(string pwd)
        {
            httpPwd = DecryptPwd(pwd);
            
            Registry.SetValue(reg_key_omnibus, "HTTPPwd", pwd);
            if (update.Upd_RegistrySave(hUpdate))
            {
                WebServer.ChangePassword(httpPwd);
                return true;
            }
            return false;
        }

        public static string HttpAdminUser
        {
            get
            {
                return DEF_HTTP_USER;
            }
        }
        public static string HttpAdminPassword
        {
            get
            {
                return httpPwd;
            }
        }
        public static string FtpAdminUser
        {
            get
            {
                return DEF_FTP_USER;
            }
        }
        public static string FtpAdminPassword
        {
            get
            {
                return ftpPwd;
            }
        }

        /// <summary>
        /// Builds the 16-byte TripleDES key by repeating the 6-byte MAC: bytes 0-5, then 0-5 again,
        /// then 0-3. Encrypts the UTF-8 bytes in ECB mode with PKCS7 padding and returns Base64.
        /// Any exception, including a null macAddress before Initialize, returns "". A password of
        /// up to 7 UTF-8 bytes fills one 8-byte block, which is 12 Base64 characters.
        /// </summary>
        public static string EncryptPwd(string toEncrypt)
        {
            try
            {
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
                byte[] keyArray = new byte[16];
                int _p = 0;
                for (int i = 0; i < keyArray.Length; i++)
                {
                    keyArray[i] = macAddress[_p++];
                    if (_p >= macAddress.Length) _p = 0;
                }

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Mirrors EncryptPwd with the same MAC-derived key. Invalid Base64, a wrong key and bad
        /// padding all end in "", so callers cannot tell a failure from an empty password.
        /// </summary>
        public static string DecryptPwd(string cipherString)
        {
            try
            {
                byte[] toDecryptArray = Convert.FromBase64String(cipherString);
                byte[] keyArray = new byte[16];
                int _p = 0;
                for (int i = 0; i < keyArray.Length; i++)
                {
                    keyArray[i] = macAddress[_p++];
                    if (_p >= macAddress.Length) _p = 0;
                }

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                tdes.Clear();
                return Encoding.UTF8.GetString(resultArray, 0, resultArray.Length);
            }
            catch
            {
                return "";
            }
        }
        public static eSoc SocType
        {
            get { return socType; }
        }
        public static string Hardware
        {
            get { return toradexCore; }
        }

        public static uint RamSize
        {
            get { return ramMB; }
        }

        public static uint FlashSize
        {
            get { return flashMB; }
        }
        public static uint SerialNumber
        {
            get { return serialNumber; }
        }

        /// <summary>
        /// Bits 24-31 give the major number, bits 16-23 the minor, and bits 8-15 a beta number,
        /// where 0 or 0xFF means a release. For example, 0x01020300 gives "1.2 beta3" and
        /// 0x0102FF00 gives "1.2".
        /// </summary>
        public static string EbootVersion
        {
            get
            {
                uint betaVersion = (ebootVersion >> 8) & 0xff;
                if (betaVersion == 0xff || betaVersion == 0)
                    return string.Format("{0}.{1}", ebootVersion >> 24, (ebootVersion & 0x00ff0000) >> 16);

                return string.Format("{0}.{1} beta{2}", ebootVersion >> 24, (ebootVersion & 0x00ff0000) >> 16, betaVersion);
            }
        }
        /// <summary>
        /// Decoded the same way as EbootVersion.
        /// </summary>
        public static string BspVersion
        {
            get
            {
                uint betaVersion = (bspVersion >> 8) & 0xff;
                if (betaVersion == 0xff || betaVersion == 0)
                    return string.Format("{0}.{1}", bspVersion >> 24, (bspVersion & 0x00ff0000) >> 16);

                return string.Format("{0}.{1} beta{2}", bspVersion >> 24, (bspVersion & 0x00ff0000) >> 16, betaVersion);
            }
        }
        /// <summary>
        /// Gives Major.Minor.Build of the running assembly's version; Revision is left out.
        /// </summary>
        public static string FirmwareVersion
        {
            get
            {
                return string.Format("{0}.{1}.{2}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major,
                                            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor,
                                            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build);
            }
        }
        public static string FirmwareName
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
        }

        /// <summary>
        /// Produces eight uppercase hex digits with leading zeros, so 255 gives "0x000000FF".
        /// </summary>
        public static string SerialNumberAsHexString()
        {
            return string.Format("0x{0:X8}", serialNumber);
        }

        public static string SerialNumberAsString()
        {
            return serialNumber.ToString();
        }

        public static int LogMaxDays
        {
            get { return sysLogDays; }
        }

        /// <summary>
        /// A 0 stored here is read by Initialize as unset and replaced by the default on the next
        /// start.
        /// </summary>
        public static bool SetLogMaxDays(int days)
        {
            if (sysLogDays == days)
                return true;

            sysLogDays = days;
            Registry.SetValue(reg_key_omnibus, "LogMaxDays", days);
            return update.Upd_RegistrySave(hUpdate);
        }

        public static int AccessEventMaxDays
        {
            get { return accessEventDays; }
        }

        /// <summary>
        /// As with SetLogMaxDays, a stored 0 is replaced by the default on the next Initialize.
        /// </summary>
        public static bool SetAccessEventMaxDays(int days)
        {
            if (accessEventDays == days)
                return true;

            accessEventDays = days;
            Registry.SetValue(reg_key_omnibus,"AccessEventMaxDays", days);
            return update.Upd_RegistrySave(hUpdate);
        }



        public static string VNCPath
        {
            get { return vncPath; }
        }



        #endregion
    }
}
