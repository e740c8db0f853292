/*
 * Each configuration file is held as its FTP index plus two in-memory XML streams. dataStream
 * holds the current serialized state sent to or received from the device. loadedStream is a
 * snapshot against which edits are detected. Subclasses serialize their fields into dataStream
 * with WriteXML(null) and parse it back with ReadXML(null). NeedToSave rebuilds dataStream and
 * compares it byte by byte with the snapshot, and ResetModifiedFlag takes a new snapshot.
 * SysConfig maps network, HTTP, FTP, gateway and log-retention settings onto children of a
 * SysConfig root element.
 */
using System;
using System.IO;
using System.Xml;

using Echelon.LNS.Interop;
using DevExpress.XtraEditors;

namespace GarlaTia.DevicePlugIn
{
    public abstract partial class XMLBaseConfig
    {
        /// <summary>
        /// Stays -1 until a subclass constructor sets it; the FTP calls below use it as-is.
        /// </summary>
        protected int ftpFileIndex = -1;
        protected string EXT_KEY;

        /// <summary>
        /// The working copy of the file. Reads from the device land here, WriteXML(null) rewrites
        /// it, and SaveToDevice sends it.
        /// </summary>
        protected MemoryStream dataStream;
        /// <summary>
        /// The reference copy used by NeedToSave; it changes only through ResetModifiedFlag.
        /// </summary>
        protected MemoryStream loadedStream;
        /// <summary>
        /// Exposed read-only as DownloadRequired; nothing in this class sets it.
        /// </summary>
        protected bool deviceUpdateRequired;
        protected bool deviceRebootRequired;

        //============================================================================
        // ReadXML / WriteXML / DefaultConfig
        // Implementati dalla classe figlio
        //============================================================================
        public abstract bool ReadXML(string file_name);
        public abstract bool WriteXML(string file_name);
        public abstract void DefaultConfig();

        //============================================================================
        // FileIndex
        // Restituisce l'indice del file impostato dalla classe figlio
        //============================================================================
        public int FileIndex
        {
            get{return ftpFileIndex;}
        }

        //============================================================================
        // DownloadRequired
        // Solo lettura - indica se è' richiesto il download del file su device
        //============================================================================
        public bool DownloadRequired
        {
            get{return deviceUpdateRequired;}
        }

        //============================================================================
        // RebootRequired
        // Lettura/scrittura - indica se è' richiesto il reboot del device
        //============================================================================
        public bool RebootRequired
        {
            set {deviceRebootRequired = value;}
            get {return deviceRebootRequired;}
        }

        //============================================================================
        // Costruttore (protected)
        //============================================================================
        protected XMLBaseConfig()
        {
            // Both streams start empty. Because SysConfig writes its defaults into dataStream at
            // construction, NeedToSave reports a change until ResetModifiedFlag copies dataStream
            // into the snapshot.
            dataStream = new MemoryStream();
            loadedStream = new MemoryStream();
        }

        //============================================================================
        // LoadFromDevice
        // Legge il file dal device FTP
        //============================================================================
        public void LoadFromDevice(ref LonWorksFTP ftp)
        {
            // The stream is emptied first, so it holds only what this read delivers.
            dataStream.SetLength(0);
            ftp.ReadFile(ftpFileIndex, ref dataStream);
        }

        //============================================================================
        // SaveToDevice
        // Scrive il file sul device FTP
        //============================================================================
        public void SaveToDevice(ref LonWorksFTP ftp)
        {
            // The stream is rewound so the write starts at its first byte. It is sent as last
            // produced by WriteXML or by a device read; it is not regenerated here.
            dataStream.Seek(0, SeekOrigin.Begin);
            ftp.WriteFile(ftpFileIndex, ref dataStream);
        }

        //============================================================================
        // NeedToSave
        // Verifica se i dati da scrivere sono modificati rispetto a quanto caricato
        //============================================================================
        public bool NeedToSave()
        {
            // Rebuilding from the fields first means edits made directly to public fields are
            // detected. It also replaces any bytes read from the device with the fields'
            // serialization.
            WriteXML(null);
            
            // A length difference settles the question without reading any bytes. For example,
            // changing HTTPPort from 80 to 8080 makes the text two characters longer.
            if (dataStream.Length != loadedStream.Length)
                return true;

            dataStream.Seek(0, SeekOrigin.Begin);
            loadedStream.Seek(0, SeekOrigin.Begin);
            for (int i=0; i<dataStream.Length; i++)
            {
                if (dataStream.ReadByte() != loadedStream.ReadByte())
                    return true;
            }

            return false;
        }

        //============================================================================
        // ResetModifiedFlag
        // Resetta il flag di stream modificato
        //============================================================================
        public void ResetModifiedFlag()
        {
            // The snapshot is truncated and then filled from dataStream rewound to position 0,
            // because CopyTo copies only from the current position. Afterwards NeedToSave returns
            // false until a field changes.
            loadedStream.SetLength(0);
            dataStream.Seek(0, SeekOrigin.Begin);
            dataStream.CopyTo(loadedStream);
        }
    }


    /// <summary>
    /// The system configuration file, with all of its values held in public fields.
    /// </summary>
    public class SysConfig : XMLBaseConfig
    {
        //============================================================================
        // Config
        // Parametri di configurazione
        //============================================================================
        public bool DstEnabled;
        
        public bool DhcpEnabled;
        public string IPAddress;
        public string SubnetMask;
        public string DefGateway;

        public bool HTTPEnabled;
        public int HTTPPort;
        public string HTTPPwd;

        public string FTPPwd;

        /// <summary>
        /// OmniGTWTimeout is kept in seconds here and written to the XML in milliseconds.
        /// </summary>
        public int OmniGTWPort;
        public int OmniGTWTimeout;
        public string AuthKey;

        public int SysLogDays;
        public int AccessEventsDays;

        //============================================================================
        // Costruttore
        //............................................................................
        // Valori di default e inizializzazione
        //============================================================================
        public SysConfig(int ftp_file_index)
        {
            ftpFileIndex = ftp_file_index;

            // The key is two parts joined by a semicolon, the second being the element name.
            EXT_KEY = string.Format(
                        "{0};{1}",
                        "9FFFB13232840400",
                        "SYSConfig");

            // Ending the constructor with DefaultConfig leaves dataStream holding the default XML
            // as soon as the object exists.
            DefaultConfig();
        }

        //============================================================================
        // DefaultConfig
        //............................................................................
        // Imposta i valori di default e inizializza lo stream di dati
        //============================================================================
        public override void DefaultConfig()
        {
            DstEnabled = true;
        
            DhcpEnabled = false;
            IPAddress   = "192.168.1.201";
            SubnetMask  = "255.255.255.0";
            DefGateway  = "192.168.1.1";

            HTTPEnabled = true;
            HTTPPort    = 80;
            HTTPPwd     = "admin";

            FTPPwd      = "ftpadmin";

            OmniGTWPort    = 50000;
            OmniGTWTimeout = 30;
            AuthKey        = "";

            SysLogDays        = 180;
            AccessEventsDays  = 180;

            // Serializing right away keeps dataStream in step with the defaults. This is also how
            // the invalid-format path in Config replaces the bytes it could not parse.
            WriteXML(null);
        }

        //============================================================================
        // WriteXML
        //............................................................................
        // Restituisce il file xml della struttura dati corrente da scrivere su database LON
        //
        // RITORNA: true/false se generato o meno
        //============================================================================
        public override bool WriteXML(string file_name)
        {
            // Booleans are written as "1" or "0", numbers in invariant-free ToString form, and
            // strings as-is. Element names partly differ from field names, for example GTWIPPort
            // for OmniGTWPort.
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.AppendChild(xml.CreateXmlDeclaration("1.0", null, null));

                XmlNode sys = xml.CreateElement("SysConfig");

                XmlNode ptr = xml.CreateElement("DST");
                ptr.InnerText = (DstEnabled?"1":"0");
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("DHCP");
                ptr.InnerText = (DhcpEnabled?"1":"0");
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("IPAddress");
                ptr.InnerText = IPAddress;
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("SubnetMask");
                ptr.InnerText = SubnetMask;
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("DefGateway");
                ptr.InnerText = DefGateway;
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("HTTPEnabled");
                ptr.InnerText = (HTTPEnabled?"1":"0");
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("HTTPPort");
                ptr.InnerText = HTTPPort.ToString();
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("HTTPPwd");
                ptr.InnerText = HTTPPwd;
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("FTPPwd");
                ptr.InnerText = FTPPwd;
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("GTWIPPort");
                ptr.InnerText = OmniGTWPort.ToString();
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("GTWTimeout");
                // Seconds become milliseconds: the default 30 is written as "30000".
                ptr.InnerText = string.Format("{0}", (OmniGTWTimeout*1000));
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("GTWAuthKey");
                ptr.InnerText = AuthKey;
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("SysLogDays");
                ptr.InnerText = (SysLogDays).ToString();
                sys.AppendChild(ptr);

                ptr = xml.CreateElement("AccessEventsDays");
                ptr.InnerText = (AccessEventsDays).ToString();
                sys.AppendChild(ptr);

                xml.AppendChild(sys);

                // save xml onto file / stream
                if (file_name != "" && file_name != null)
                {
                    xml.Save(file_name);
                }
                else
                {
                    // The stream is truncated before saving, so a shorter document leaves no
                    // trailing bytes from a longer one.
                    dataStream.SetLength(0);
                    xml.Save(dataStream);
                }

                return true;
            }
            catch
            {
                // Any exception is turned into false instead of propagating to the caller.
                return false;
            }
        }

        //============================================================================
        // ReadXML
        //............................................................................
        // Imposta la struttura dati corrente leggendo il file xml
        //
        // RITORNA: true/false in caso di errori
        //============================================================================
        public override bool ReadXML(string file_name)
        {
            try
            {
                XmlNode node;
                XmlDocument xml = new XmlDocument();
                // With no resolver, no external DTDs or entities are fetched while loading.
                xml.XmlResolver = null;

                if (file_name != "" && file_name != null)
                {
                    xml.Load(file_name);
                }
                else
                {
                    // Rewinding is needed because a read or write leaves the position at the end
                    // of the stream.
                    dataStream.Seek(0, SeekOrigin.Begin);
                    xml.Load(dataStream);
                }

                // The root element must be named SysConfig. Otherwise the method returns false and
                // no field is touched.
                if ((node = xml.SelectSingleNode("SysConfig")) == null)
                {
                    return false;
                }
                
                // Elements are matched by name, so order doesn't matter. Unknown elements are
                // ignored, missing ones leave their field unchanged, and for a repeated element
                // the last one wins. Any boolean text other than "0", including "", reads as true.
                foreach (XmlNode sys in node.ChildNodes)
                {
                    if (sys.Name == "DST")
                    {
                        DstEnabled = (sys.InnerText != "0");
                    }
                    else if (sys.Name == "DHCP")
                    {
                        DhcpEnabled = (sys.InnerText != "0");
                    }
                    else if (sys.Name == "IPAddress")
                    {
                        IPAddress = sys.InnerText;
                    }
                    else if (sys.Name == "SubnetMask")
                    {
                        SubnetMask = sys.InnerText;
                    }
                    else if (sys.Name == "DefGateway")
                    {
                        DefGateway = sys.InnerText;
                    }
                    else if (sys.Name == "HTTPEnabled")
                    {
                        HTTPEnabled = (sys.InnerText != "0");
                    }
                    else if (sys.Name == "HTTPPort")
                    {
                        // Convert.ToInt32 throws on non-numeric text, which makes the method
                        // return false. Fields already assigned earlier in the loop keep their new
                        // values.
                        HTTPPort = Convert.ToInt32(sys.InnerText);
                    }
                    else if (sys.Name == "HTTPPwd")
                    {
                        HTTPPwd = sys.InnerText;
                    }
                    else if (sys.Name == "FTPPwd")
                    {
                        FTPPwd = sys.InnerText;
                    }
                    else if (sys.Name == "GTWIPPort")
                    {
                        OmniGTWPort = Convert.ToInt32(sys.InnerText);
                    }
                    else if (sys.Name == "GTWTimeout")
                    {
                        // Integer division turns milliseconds back into whole seconds: "30500"
                        // gives 30, and "999" gives 0.
                        OmniGTWTimeout = Convert.ToInt32(sys.InnerText)/1000;
                    }
                    else if (sys.Name == "GTWAuthKey")
                    {
                        AuthKey = sys.InnerText;
                    }
                    else if (sys.Name == "SysLogDays")
                    {
                        SysLogDays = Convert.ToInt32(sys.InnerText);
                    }
                    else if (sys.Name == "AccessEventsDays")
                    {
                        AccessEventsDays = Convert.ToInt32(sys.InnerText);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

}
