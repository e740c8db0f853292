/*
 * Holds one node record, eight gate records, two digital-input records and one digital-output
 * record, and converts them to and from an XML document whose root is LONConfig. In memory, time
 * values are decimal seconds. In the XML they are whole tenths, so WriteXML multiplies by 10 and
 * rounds, and ReadXML divides by 10. The constructor fills every record with defaults and at once
 * serialises them into the inherited dataStream, so the stream matches the objects from the start.
 * WriteXML and ReadXML take a file name, or null or empty to use dataStream instead. Both catch
 * every exception and return false rather than throwing.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;



namespace GarlaTia.DevicePlugIn
{
    /// <summary>
    /// Uses the inherited ftpFileIndex, EXT_KEY and dataStream members and overrides DefaultConfig,
    /// WriteXML and ReadXML. The public record fields are the in-memory form that callers edit
    /// between a ReadXML and a WriteXML.
    /// </summary>
    public class LonConfig : XMLBaseConfig
    {
        #region "Const"

            /// <summary>
            /// Sets the length of gateObj and the number of Gate elements WriteXML emits, with Id 0
            /// to 7. ReadXML indexes gateObj directly with the Id it finds, so an Id of 8 or more
            /// throws, and the read returns false.
            /// </summary>
            public const int NUM_GATE = 8;
            /// <summary>
            /// Sets the length of diObj and the number of DI elements written, with Id 0 and 1. As
            /// with gates, a larger Id in the XML makes ReadXML fail.
            /// </summary>
            public const int NUM_DI   = 2;
            /// <summary>
            /// Used only by ReadXML, to cap how many FC children of FacilityCodes are taken for one
            /// gate. GateObj keeps the three codes in separate fields, so raising this value alone
            /// adds no storage.
            /// </summary>
            public const int NUM_FC   = 3;

        #endregion

        #region "Definitions"

            /// <summary>
            /// Local Object: Node
            /// </summary>                        
            public class NodeObj
            {
                /// <summary>
                /// Written verbatim as the text of the Location element and read back unchanged. An
                /// empty string gives an empty element, which reads back as empty.
                /// </summary>
                public string Location;
                /// <summary>
                /// Serialised as dd/MM/yyyy HH:mm:ss with zero-padded fields, so anything finer
                /// than a second is lost on a write and read round trip. ReadXML parses with
                /// exactly that pattern under the invariant culture, so hand-edited text in any
                /// other layout makes the read fail.
                /// </summary>
                public DateTime InstallDate;


              
                /// <summary>
                /// Held in seconds and written as a MaxSendT element with Id nvoDateTime, in
                /// tenths. For example, 2.5 becomes "25" and reads back as 2.5. Zero is written as
                /// "0".
                /// </summary>
                public decimal nvoDateTime_MaxSendT;               
                public decimal nvoMasterAlm_MaxSendT;                                
                  
                /// <summary>
                /// InstallDate takes the clock time at construction, so every DefaultConfig call
                /// produces a new timestamp rather than a fixed one.
                /// </summary>
                public NodeObj()
                {
                    Location = "";
                    InstallDate = DateTime.Now;
                   
                    nvoDateTime_MaxSendT = 0;
                    nvoMasterAlm_MaxSendT = 0;

                }
            }

            /// <summary>
            /// Local Object: Gate
            /// </summary>
            public class GateObj
            {                                
                public bool UseFb;   /* Use nviDOValueFb to confirm that a Gate output has reached the correct state. */

                /*0.1 Secs*/

                public decimal ReaderFilter_1; 
                /// <summary>
                /// Both reader filters are held in seconds and written as whole tenths to Filter1
                /// and Filter2 inside GateConfig. A value with more than one decimal place is
                /// rounded on the way out, so 0.25 is written as "2" (ties go to even) and reads
                /// back as 0.2.
                /// </summary>
                public decimal ReaderFilter_2;                 
                /// <summary>
                /// Written to BadgePinTime as tenths. The default of 5 seconds is stored as "50".
                /// </summary>
                public decimal BadgePinTime;
                
                /// <summary>
                /// Written and read as a plain byte, with no scaling. ReadXML uses Convert.ToByte,
                /// so text above 255 or not a number makes the whole read fail.
                /// </summary>
                public byte ExternalEventFunction;
                
                /// <summary>
                /// The timeout is held in seconds and written as tenths. The three flags that
                /// follow are written as "1" or "0". All four sit together in a nested CommControl
                /// element under GateConfig.
                /// </summary>
                public Decimal CommCtrlTimeout;
                public bool CommCtrlReader_1;                 
                public bool CommCtrlReader_2;
                public bool CommCtrlSecLock;

                /*0.1 Secs*/ 

                public decimal NoTransitAlmDuration;
                /// <summary>
                /// These durations and the two pre-alarm times are held in seconds and written as
                /// tenths directly under GateConfig. The defaults give "30" for both alarm
                /// durations and "10" for pre-alarm on and off.
                /// </summary>
                public decimal SilentAlmDuration;
                public decimal PreAlarmOn;
                public decimal PreAlarmOff;
   
                /// <summary>
                /// Each format string is written verbatim as a BadgeFormat element, with Id "0" for
                /// the first and "1" for the second. ReadXML matches on that Id, not on position,
                /// and does not check the content.
                /// </summary>
                public string BadgeFormat_1;
                public string BadgeFormat_2;

                /// <summary>
                /// The three codes are written as FC elements that carry no attribute. On read,
                /// only their order inside FacilityCodes decides which field each one fills.
                /// </summary>
                public string FacilityCode_1;
                public string FacilityCode_2;
                public string FacilityCode_3;

                /// <summary>
                /// Each of these is written as a MaxSendT element whose Id attribute is the field
                /// name without the _MaxSendT suffix. ReadXML relies on that exact Id text to route
                /// the value back, so renaming either side breaks the round trip silently. The
                /// value is then simply left unchanged.
                /// </summary>
                public decimal nvoDisabled_MaxSendT;
                public decimal nvoFreeAccess_MaxSendT;                
                public decimal nvoOpenCmd_MaxSendT;
                public decimal nvoGateBusy_MaxSendT;
                public decimal nvoGateLocked_MaxSendT;
                public decimal nvoLeftOpenAlm_MaxSendT;
                public decimal nvoIntrusionAlm_MaxSendT;
                public decimal nvoSabotageAlm_MaxSendT;
                public decimal nvoNoTransitAlm_MaxSendT;
                public decimal nvoSilentAlm_MaxSendT;
                public decimal nvoCommAlm_MaxSendT;
                
                /// <summary>
                /// Defaults in seconds: 5 s badge/PIN time, 60 s communication timeout, 3 s for
                /// both alarm durations, 1 s for pre-alarm on and off. In the XML they are written
                /// as 50, 600, 30 and 10.
                /// </summary>
                public GateObj()
                {                                                           
                    UseFb = true;                    
                    ReaderFilter_1 = 0;
                    ReaderFilter_2 = 0;
                    /*0.1 Secs*/
                    BadgePinTime = (decimal)5.0;
                    ExternalEventFunction = 0;
                    CommCtrlTimeout = (decimal)60.0;
                    CommCtrlReader_1 = false;
                    CommCtrlReader_2 = false;
                    CommCtrlSecLock = false;
                    NoTransitAlmDuration = (decimal)3.0;
                    SilentAlmDuration = (decimal)3.0;
                    PreAlarmOn = (decimal)1.0;
                    PreAlarmOff = (decimal)1.0;

                    // Both readers start with the same format string, and it is written out as is.
                    BadgeFormat_1 = "FFFBBBBB";
                    BadgeFormat_2 = "FFFBBBBB";

                    // Empty codes produce empty FC elements. These still count towards the three
                    // slots when read back.
                    FacilityCode_1 = "";
                    FacilityCode_2 = "";
                    FacilityCode_3 = "";

                    // Zero is written as "0" for every MaxSendT value, like any other scaled time.
                    nvoDisabled_MaxSendT = 0;
                    nvoFreeAccess_MaxSendT = 0;
                    nvoOpenCmd_MaxSendT = 0;
                    nvoGateBusy_MaxSendT = 0;
                    nvoGateLocked_MaxSendT = 0;
                    nvoLeftOpenAlm_MaxSendT = 0;
                    nvoIntrusionAlm_MaxSendT = 0;
                    nvoSabotageAlm_MaxSendT = 0;
                    nvoNoTransitAlm_MaxSendT = 0;
                    nvoSilentAlm_MaxSendT = 0;
                    nvoCommAlm_MaxSendT = 0;
                }
            }


            /// <summary>
            /// Local Object: Digital Output (DO)
            /// </summary>
            public class DOObj
            {

                /// <summary>
                /// Written and read as an unscaled byte inside the DO Config element.
                /// </summary>
                public byte DefState;
                /// <summary>
                /// The four delays are held in seconds and written as tenths. A negative value
                /// cannot convert to UInt32, so WriteXML fails and returns false.
                /// </summary>
                public decimal OnDelay;
                public decimal OffDelay;
                public decimal ReturnOnDelay;
                public decimal ReturnOffDelay;
                /// <summary>
                /// Written as the single MaxSendT element of the DO object, with Id nvoDOValueFb,
                /// after its Config element.
                /// </summary>
                public decimal nvoDOValueFb_MaxSendT;


                public DOObj()
                {
                    this.DefState = 0;                  /* 0= Off, 1=On.*/
                    this.OnDelay = 0;                   /*0.1sec*/
                    this.OffDelay = 0;                  /*0.1sec*/
                    this.ReturnOnDelay = 0;             /*0.1sec*/
                    this.ReturnOffDelay = 0;            /*0.1sec*/
                    this.nvoDOValueFb_MaxSendT = 0;
                }
            }

            /// <summary>
            /// Local Object: Digital Input (DI)
            /// </summary>
            public class DIObj
            {
                /// <summary>
                /// Fixes the length of SwitchOn and SwitchOff. ReadXML uses it to decide how many
                /// comma-separated parts to take, while WriteXML always writes elements 0 and 1
                /// directly.
                /// </summary>
                public const int SWITCH_SIZE = 2;
                /// <summary>
                /// Fixes the length of UserOn and UserOff. ReadXML takes this many comma-separated
                /// parts, and WriteXML writes elements 0 to 3 directly.
                /// </summary>
                public const int USER_SIZE = 4;
                /// <summary>
                /// Type, SwitchFunction and UserFunction are written and read as unscaled integers.
                /// </summary>
                public int Type;                    /*IN_TYPE_GENERIC, etc.. */
                public decimal OnDelay;
                public decimal OffDelay;
                public int SwitchFunction;
                /// <summary>
                /// ReadXML overwrites these arrays element by element in place rather than
                /// replacing them. Any array assigned here must therefore hold at least SWITCH_SIZE
                /// or USER_SIZE bytes, or both the write and the read throw and return false.
                /// </summary>
                public byte[] SwitchOn;
                public byte[] SwitchOff;
                public int UserFunction;
                public byte[] UserOn;
                public byte[] UserOff;

                /// <summary>
                /// Both DI send times are held in seconds and written as tenths, with Id nvoDIValue
                /// and nvoDIUserValue.
                /// </summary>
                public decimal nvoDIValue_MaxSendT;
                public decimal nvoDIUserValue_MaxSendT;

                public DIObj()
                {
                    Type = 0;                           /*IN_TYPE_GENERIC*/
                    OnDelay = 0;                        /*0.1sec*/
                    OffDelay = 0;                       /*0.1sec*/
                    SwitchFunction = 0;                 /*SWITCH_FUN_NONE*/
                    // The default SwitchOn is serialised as "200,1". The zero-filled SwitchOff
                    // becomes "0,0".
                    SwitchOn = new byte[SWITCH_SIZE] { (byte)200, (byte)1 };
                    SwitchOff = new byte[SWITCH_SIZE];
                    UserFunction = 0;                   /* USER_FUN_NONE */
                    // The default UserOn is serialised as "1,200,0,0". The zero-filled UserOff
                    // becomes "0,0,0,0".
                    UserOn = new byte[USER_SIZE] { (byte)1, (byte)200, (byte)0, (byte)0 };
                    UserOff = new byte[USER_SIZE];

                    nvoDIValue_MaxSendT = 0;
                    nvoDIUserValue_MaxSendT = 0;
                }

            }

            /// <summary>
            /// DefaultConfig replaces these objects and arrays outright. A reference taken by a
            /// caller before that call keeps pointing at the old objects and no longer affects what
            /// is written.
            /// </summary>
            public NodeObj nodeObj;            
            public GateObj[] gateObj;
            public DIObj [] diObj;
            public DOObj doObj;

        #endregion


            /// <summary>
            /// The base constructor runs first. After this body, the object already holds defaults,
            /// and dataStream already holds their XML.
            /// </summary>
            public LonConfig(int ftp_file_index)
            {
                // Stored as given; nothing in this class reads it back.
                ftpFileIndex = ftp_file_index;

                /* Identify this configuration data*/
                EXT_KEY = string.Format("{0};{1}", "9FFFB13232840400", "LonConfig");

            
                /* Create Default Configuration*/
                DefaultConfig();
            }                        

            /// <summary>
            /// Builds fresh records, eight gates and two inputs, then writes them into dataStream.
            /// Calling it again discards every value read or set since.
            /// </summary>
            public override void DefaultConfig()
            {
                nodeObj = new NodeObj();

                // Each slot gets its own GateObj, so changing one gate never changes another.
                gateObj = new GateObj[NUM_GATE];
                for (int i=0; i < NUM_GATE; i++)                
                    gateObj[i] = new GateObj();                
               
                diObj = new DIObj[NUM_DI];
                for (int i=0; i < NUM_DI; i++)
                    diObj[i] = new DIObj();

                // After the last record is set, WriteXML(null) serialises the defaults into
                // dataStream. Its true or false result is not checked here.
                doObj = new DOObj();


                /* store the configurations in XML*/
                WriteXML(null);
            }

            /// <summary>
            /// Builds the whole document in memory first and only then saves it. An exception while
            /// building, such as a negative or oversized time, returns false before any file or
            /// stream is touched.
            /// </summary>
            public override bool WriteXML(string file_name)
            {
                try
                {
                    XmlDocument xml_doc = new XmlDocument();
                    // Passing null for encoding and standalone gives a declaration with only the
                    // version.
                    xml_doc.AppendChild(xml_doc.CreateXmlDeclaration("1.0", null, null));
                    
                    // The element names and the Name and Id attributes used below are exactly what
                    // ReadXML matches on. A name changed on one side only leaves that value
                    // unread.
                    XmlNode node = xml_doc.CreateElement("LONConfig");
                    {
                        // These three variables are reused for every element. Each one is appended
                        // before it is reassigned, so reuse drops nothing.
                        XmlNode lm, leaf, subleaf;
                        XmlAttribute attrib;


                        /* Node Object(LMObj) */
                        lm = xml_doc.CreateElement("LMObj");
                        {
                            // The Name attribute of each LMObj is the key ReadXML uses to choose
                            // the node, gate, DI or DO branch.
                            attrib = xml_doc.CreateAttribute("Name");                            
                            attrib.Value = "NodeObject";
                            lm.Attributes.Append(attrib);

                            leaf = xml_doc.CreateElement("Location");                            
                            leaf.InnerText = nodeObj.Location;                            
                            lm.AppendChild(leaf);

                            leaf = xml_doc.CreateElement("InstallDate");
                            // Day comes before month, with a four-digit year and a 24-hour clock,
                            // matching the dd/MM/yyyy HH:mm:ss pattern parsed in ReadXML.
                            leaf.InnerText = string.Format("{0:D2}/{1:D2}/{2:D4} {3:D2}:{4:D2}:{5:D2}",
                                                            nodeObj.InstallDate.Day, nodeObj.InstallDate.Month, nodeObj.InstallDate.Year,
                                                            nodeObj.InstallDate.Hour, nodeObj.InstallDate.Minute, nodeObj.InstallDate.Second );
                            lm.AppendChild(leaf);

                            leaf = xml_doc.CreateElement("MaxSendT");
                            attrib = xml_doc.CreateAttribute("Id");
                            attrib.Value = "nvoDateTime";
                            leaf.Attributes.Append(attrib);                            
                            // Convert.ToUInt32 on a decimal rounds to the nearest whole number,
                            // with ties to even. So 1.25 s becomes 12.5 and is written as "12",
                            // while 1.35 s becomes 13.5 and is written as "14". A negative result
                            // throws, which ends the write with false.
                            leaf.InnerText = Convert.ToUInt32(nodeObj.nvoDateTime_MaxSendT * 10).ToString();
                            lm.AppendChild(leaf);

                            leaf = xml_doc.CreateElement("MaxSendT");
                            attrib = xml_doc.CreateAttribute("Id");
                            attrib.Value = "nvoMasterAlm";
                            leaf.Attributes.Append(attrib);
                            leaf.InnerText = Convert.ToUInt32(nodeObj.nvoMasterAlm_MaxSendT * 10).ToString();
                            lm.AppendChild(leaf);


                        }
                        // The node object is always the first child of the root. ReadXML does not
                        // depend on this order.
                        node.AppendChild(lm);


                        // The counter is unsigned so it can both index gateObj and give the Id
                        // attribute text, "0" to "7".
                        for (uint i = 0; i < NUM_GATE; i++)
                        {
                            /* Gate Objects (LMObj) */
                            lm = xml_doc.CreateElement("LMObj");
                            {
                                attrib = xml_doc.CreateAttribute("Name");
                                attrib.Value = "Gate";
                                lm.Attributes.Append(attrib);

                                // ReadXML turns this Id back into the gateObj index, so it must
                                // stay the zero-based array position.
                                attrib = xml_doc.CreateAttribute("Id");
                                attrib.Value = i.ToString();
                                lm.Attributes.Append(attrib);

                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");

                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoDisabled";
                                    leaf.Attributes.Append(attrib);
                                    // Every gate MaxSendT block follows this pattern: a fresh
                                    // element, an Id naming the value, and the value in tenths.
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoDisabled_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");

                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoFreeAccess";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoFreeAccess_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoOpenCmd";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoOpenCmd_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoGateBusy";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoGateBusy_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoGateLocked";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoGateLocked_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoLeftOpenAlm";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoLeftOpenAlm_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoIntrusionAlm";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoIntrusionAlm_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoSabotageAlm";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoSabotageAlm_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoNoTransitAlm";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoNoTransitAlm_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoSilentAlm";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoSilentAlm_MaxSendT * 10).ToString();
                                }
                                lm.AppendChild(leaf);
                                //////////////////
                                leaf = xml_doc.CreateElement("MaxSendT");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "nvoCommAlm";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].nvoCommAlm_MaxSendT * 10).ToString();
                                }
                                // All eleven MaxSendT elements come before GateConfig. The reader
                                // matches by element name, so their order carries no meaning.
                                lm.AppendChild(leaf);

                                ///////////////////////

                                // Config Structure
                                subleaf = xml_doc.CreateElement("GateConfig");
                                {
                                    leaf = xml_doc.CreateElement("UseFb");
                                    // Booleans are written as "1" or "0". ReadXML treats any text
                                    // other than "0" as true.
                                    leaf.InnerText = (gateObj[i].UseFb) ? "1" : "0"; 
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("Filter1");
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].ReaderFilter_1 * 10).ToString();
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("Filter2");
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].ReaderFilter_2 * 10).ToString();
                                    subleaf.AppendChild(leaf);
  
                                    leaf = xml_doc.CreateElement("BadgePinTime");
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].BadgePinTime * 10).ToString();
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("ExtEvent");
                                    // The byte is written unscaled, unlike the time values around
                                    // it.
                                    leaf.InnerText = gateObj[i].ExternalEventFunction.ToString();
                                    subleaf.AppendChild(leaf);
 

                                    // This nested element exists only to group the
                                    // communication-control settings. ReadXML recognises it by
                                    // name inside GateConfig.
                                    XmlNode cfgListSubLeaf = xml_doc.CreateElement("CommControl");
                                    {
                                        leaf = xml_doc.CreateElement("Timeout");
                                        leaf.InnerText = Convert.ToUInt32(gateObj[i].CommCtrlTimeout * 10).ToString();
                                        cfgListSubLeaf.AppendChild(leaf);

                                        leaf = xml_doc.CreateElement("Reader1");
                                        leaf.InnerText = (gateObj[i].CommCtrlReader_1) ? "1" : "0"; ;
                                        cfgListSubLeaf.AppendChild(leaf);

                                        leaf = xml_doc.CreateElement("Reader2");
                                        leaf.InnerText = (gateObj[i].CommCtrlReader_2) ? "1" : "0"; ;
                                        cfgListSubLeaf.AppendChild(leaf);

                                        leaf = xml_doc.CreateElement("SecLock");
                                        leaf.InnerText = (gateObj[i].CommCtrlSecLock) ? "1" : "0"; ;
                                        cfgListSubLeaf.AppendChild(leaf);
                                    }
                                    subleaf.AppendChild(cfgListSubLeaf);

                                    leaf = xml_doc.CreateElement("NoTransitAlmDuration");
                                    // With the defaults, both alarm durations are written as "30"
                                    // and both pre-alarm times as "10".
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].NoTransitAlmDuration * 10).ToString();
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("SilentAlmDuration");
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].SilentAlmDuration * 10).ToString();
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("PreAlarmOn");
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].PreAlarmOn * 10).ToString();
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("PreAlarmOff");
                                    leaf.InnerText = Convert.ToUInt32(gateObj[i].PreAlarmOff * 10).ToString();
                                    subleaf.AppendChild(leaf);                                    

                                }
                                lm.AppendChild(subleaf);

                                ////////////////
                                leaf = xml_doc.CreateElement("BadgeFormat");
                                {
                                    // Id "0" carries BadgeFormat_1 and Id "1" carries
                                    // BadgeFormat_2. ReadXML ignores a BadgeFormat with any other
                                    // Id.
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "0";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = gateObj[i].BadgeFormat_1;
                                }
                                lm.AppendChild(leaf);

                                leaf = xml_doc.CreateElement("BadgeFormat");
                                {
                                    attrib = xml_doc.CreateAttribute("Id");
                                    attrib.Value = "1";
                                    leaf.Attributes.Append(attrib);
                                    leaf.InnerText = gateObj[i].BadgeFormat_2;
                                }
                                lm.AppendChild(leaf);


                                // The three FC elements are written in field order, because
                                // ReadXML assigns them by position and cannot tell them apart
                                // otherwise.
                                subleaf = xml_doc.CreateElement("FacilityCodes");
                                {
                                    
                                    leaf = xml_doc.CreateElement("FC");
                                    leaf.InnerText = gateObj[i].FacilityCode_1;
                                    subleaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("FC");
                                    leaf.InnerText = gateObj[i].FacilityCode_2;
                                    subleaf.AppendChild(leaf);


                                    leaf = xml_doc.CreateElement("FC");
                                    leaf.InnerText = gateObj[i].FacilityCode_3;
                                    subleaf.AppendChild(leaf);


                                }
                                lm.AppendChild(subleaf);
                                ////////////////


                            }
                            node.AppendChild(lm);
                        }

                        /* Digital Output Object(LMObj) */
                        lm = xml_doc.CreateElement("LMObj");
                        {
                            // Only one DO object exists, so this LMObj carries no Id attribute,
                            // and ReadXML does not look for one.
                            attrib = xml_doc.CreateAttribute("Name");
                            attrib.Value = "DO";
                            lm.Attributes.Append(attrib);


                            // DO settings go in a Config element, followed by one MaxSendT
                            // element.
                            subleaf = xml_doc.CreateElement("Config");
                            { 
                                // The alias points to the same Config element, so appending
                                // through it fills subleaf.
                                XmlNode cfgListSubLeaf = subleaf;
                                leaf = xml_doc.CreateElement("DefState");
                                // DefState is written as a plain number, 0 by default.
                                leaf.InnerText = doObj.DefState.ToString();
                                cfgListSubLeaf.AppendChild(leaf);

                                leaf = xml_doc.CreateElement("OnDelay");
                                leaf.InnerText = Convert.ToUInt32(doObj.OnDelay * 10).ToString();
                                cfgListSubLeaf.AppendChild(leaf);

                                leaf = xml_doc.CreateElement("OffDelay");
                                leaf.InnerText = Convert.ToUInt32(doObj.OffDelay * 10).ToString();
                                cfgListSubLeaf.AppendChild(leaf);

                                leaf = xml_doc.CreateElement("ReturnOnDelay");
                                leaf.InnerText = Convert.ToUInt32(doObj.ReturnOnDelay * 10).ToString();
                                cfgListSubLeaf.AppendChild(leaf);

                                leaf = xml_doc.CreateElement("ReturnOffDelay");
                                leaf.InnerText = Convert.ToUInt32(doObj.ReturnOffDelay * 10).ToString();
                                cfgListSubLeaf.AppendChild(leaf);
                                

                            }
                            lm.AppendChild(subleaf);

                            leaf = xml_doc.CreateElement("MaxSendT");
                            attrib = xml_doc.CreateAttribute("Id");
                            attrib.Value = "nvoDOValueFb";
                            leaf.Attributes.Append(attrib);
                            leaf.InnerText = Convert.ToUInt32(doObj.nvoDOValueFb_MaxSendT * 10).ToString();
                            lm.AppendChild(leaf);
                        }            
                        node.AppendChild(lm);


                        /* Digital Inputs (LMObj) */
                        for (uint i = 0; i < NUM_DI; i++)
                        {                            
                            // One LMObj per input. The Id attribute holds the diObj index, "0" or
                            // "1".
                            lm = xml_doc.CreateElement("LMObj");
                            {
                                attrib = xml_doc.CreateAttribute("Name");
                                attrib.Value = "DI";
                                lm.Attributes.Append(attrib);

                                attrib = xml_doc.CreateAttribute("Id");
                                attrib.Value = i.ToString();
                                lm.Attributes.Append(attrib);

                                subleaf = xml_doc.CreateElement("Config");
                                {
                                    XmlNode cfgListSubLeaf = subleaf;

                                    leaf = xml_doc.CreateElement("Type");
                                    leaf.InnerText = diObj[i].Type.ToString();
                                    cfgListSubLeaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("OnDelay");
                                    leaf.InnerText = Convert.ToUInt32(diObj[i].OnDelay * 10).ToString();
                                    cfgListSubLeaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("OffDelay");
                                    leaf.InnerText = Convert.ToUInt32(diObj[i].OffDelay * 10).ToString();
                                    cfgListSubLeaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("SwitchFunction");
                                    leaf.InnerText = diObj[i].SwitchFunction.ToString();
                                    cfgListSubLeaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("SwitchOn");
                                    // The two switch bytes are joined with a comma in index order.
                                    // ReadXML splits on commas to restore them.
                                    leaf.InnerText = $"{diObj[i].SwitchOn[0]},{diObj[i].SwitchOn[1]}";
                                    cfgListSubLeaf.AppendChild(leaf);


                                    leaf = xml_doc.CreateElement("SwitchOff");
                                    leaf.InnerText = $"{diObj[i].SwitchOff[0]},{diObj[i].SwitchOff[1]}";
                                    cfgListSubLeaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("UserFunction");
                                    leaf.InnerText = diObj[i].UserFunction.ToString();
                                    cfgListSubLeaf.AppendChild(leaf);

                                    
                                    leaf = xml_doc.CreateElement("UserOn");
                                    // The four user bytes are written the same way. The default
                                    // UserOn gives "1,200,0,0".
                                    leaf.InnerText = $"{diObj[i].UserOn[0]},{diObj[i].UserOn[1]},{diObj[i].UserOn[2]},{diObj[i].UserOn[3]}";
                                    cfgListSubLeaf.AppendChild(leaf);

                                    leaf = xml_doc.CreateElement("UserOff");
                                    leaf.InnerText = $"{diObj[i].UserOff[0]},{diObj[i].UserOff[1]},{diObj[i].UserOff[2]},{diObj[i].UserOff[3]}";
                                    cfgListSubLeaf.AppendChild(leaf);
                                }
                                lm.AppendChild(subleaf);

                                // DI send times follow the Config element as two MaxSendT entries
                                // with different Ids.
                                leaf = xml_doc.CreateElement("MaxSendT");
                                attrib = xml_doc.CreateAttribute("Id");
                                attrib.Value = "nvoDIValue";
                                leaf.Attributes.Append(attrib);
                                leaf.InnerText = Convert.ToUInt32(diObj[i].nvoDIValue_MaxSendT * 10).ToString();
                                lm.AppendChild(leaf);

                                leaf = xml_doc.CreateElement("MaxSendT");
                                attrib = xml_doc.CreateAttribute("Id");
                                attrib.Value = "nvoDIUserValue";
                                leaf.Attributes.Append(attrib);
                                leaf.InnerText = Convert.ToUInt32(diObj[i].nvoDIUserValue_MaxSendT * 10).ToString();
                                lm.AppendChild(leaf);

                                
                            }
                            node.AppendChild(lm);
                        }

                    }
                    // The root is attached to the document only after all its children are built,
                    // so a failure above leaves nothing to save.
                    xml_doc.AppendChild(node);

                    // A null or empty name selects the in-memory stream. Any other name is saved
                    // as a file, and that path does not touch dataStream.
                    if ((file_name != null) && (file_name != ""))
                    {
                        /* write to file */
                        xml_doc.Save(file_name);
                    }
                    else
                    {
                        // Truncating first stops a shorter document from leaving old trailing
                        // bytes in the stream. If Save then throws, the stream is left empty or
                        // only partly written, and the method returns false.
                        dataStream.SetLength(0);
                        xml_doc.Save(dataStream);
                    }

                    // True means the document was built and saved. It says nothing about whether
                    // another reader accepts the values.
                    return true;
                }
                catch
                {
                    // Every exception, from number conversion, a bad path or stream access, ends
                    // as false with no detail kept.
                    return false;
                }
            }


            /// <summary>
            /// Updates the existing records in place from whatever elements it recognises. Elements
            /// that are absent leave their fields as they were, whether defaults or earlier values,
            /// and nothing is reset first.
            /// </summary>
            public override bool ReadXML(string file_name)
            {
                try
                {
                    XmlNode configNode;

                    /* get the Ext Keyword data */
                    XmlDocument xml_doc = new XmlDocument();

                    // Same rule as WriteXML: null or empty reads from dataStream, anything else
                    // loads the named file.
                    if ((file_name != null) && (file_name != ""))
                    {
                        /* load from file */
                        xml_doc.Load(file_name);
                    }
                    else
                    {
                        /* load from stream */
                        dataStream.Seek(0, SeekOrigin.Begin);
                        // Seeking to the start is needed because the last Save left the stream
                        // position at its end. Without it, Load would find no content.
                        xml_doc.Load(dataStream);

                    }

                    // The root element must be named LONConfig, or the method returns false
                    // without changing any field.
                    if ((configNode = xml_doc.SelectSingleNode("LONConfig")) == null) return false;                    
                    // Only direct children of the root are examined. Children named anything other
                    // than LMObj are skipped.
                    foreach (XmlNode node in configNode.ChildNodes)
                    {
                        if ((node.Name == "LMObj"))
                        {
                            // An LMObj without a Name attribute makes this lookup throw a
                            // NullReferenceException, so the read stops there and returns false.
                            // An unknown Name is simply ignored.
                            if (node.Attributes["Name"].Value == "NodeObject")
                            {
                                foreach (System.Xml.XmlNode leaf in node.ChildNodes)
                                {
                                    if (leaf.Name == "Location")
                                        {nodeObj.Location = leaf.InnerText;}
                                    else if (leaf.Name == "InstallDate")
                                        {/* Read time frame from XML file*/
                                            // The parse is exact: day first, two-digit fields, a
                                            // four-digit year and a 24-hour clock, under the
                                            // invariant culture, so the local culture cannot
                                            // change the result.
                                            nodeObj.InstallDate = DateTime.ParseExact(leaf.InnerText, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);}
                                    else if (leaf.Name == "MaxSendT")
                                    {
                                        // MaxSendT elements with an Id not listed here are ignored
                                        // without error.
                                        if (leaf.Attributes["Id"].Value == "nvoDateTime")
                                            {nodeObj.nvoDateTime_MaxSendT = (Convert.ToDecimal(leaf.InnerText)/(decimal)10.0);}
                                        else if (leaf.Attributes["Id"].Value == "nvoMasterAlm")
                                            { nodeObj.nvoMasterAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0); }
                                    }
                                }
                            }
                            else if (node.Attributes["Name"].Value == "Gate")
                            {
                                // The Id picks the gate slot directly. A missing Id throws, and so
                                // does a value of NUM_GATE or more. Either way the read returns
                                // false, and earlier gates keep the values already read.
                                uint i = Convert.ToUInt32(node.Attributes["Id"].Value);
                                // Counts FC elements for this gate only. It is not reset between
                                // FacilityCodes blocks, so a second block in the same gate
                                // continues where the first stopped.
                                uint fc_count = 0;                                

                                foreach (System.Xml.XmlNode leaf in node.ChildNodes)
                                {
                                    if (leaf.Name == "MaxSendT")
                                    {
                                        // The Id is read once and compared against each send-time
                                        // name in turn. If nothing matches, nothing is stored.
                                        string id = leaf.Attributes["Id"].Value;
                                        if (id == "nvoDisabled")
                                        {
                                            // Stored text is in tenths, so "25" becomes 2.5 s. A
                                            // value that does not parse as a number throws and
                                            // ends the read.
                                            gateObj[i].nvoDisabled_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoFreeAccess")
                                        {
                                            gateObj[i].nvoFreeAccess_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoOpenCmd")
                                        {
                                            gateObj[i].nvoOpenCmd_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoGateBusy")
                                        {
                                            gateObj[i].nvoGateBusy_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoGateLocked")
                                        {
                                            gateObj[i].nvoGateLocked_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoLeftOpenAlm")
                                        {
                                            gateObj[i].nvoLeftOpenAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoIntrusionAlm")
                                        {
                                            gateObj[i].nvoIntrusionAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoSabotageAlm")
                                        {
                                            gateObj[i].nvoSabotageAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoNoTransitAlm")
                                        {
                                            gateObj[i].nvoNoTransitAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoSilentAlm")
                                        {
                                            gateObj[i].nvoSilentAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                        else if (id == "nvoCommAlm")
                                        {
                                            gateObj[i].nvoCommAlm_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0);
                                        }
                                    }
                                    else if(leaf.Name == "GateConfig")
                                    {
                                        // The alias only names the GateConfig element, and its
                                        // children are handled one level down here.
                                        XmlNode cfgListSubLeaf = leaf;

                                        foreach (System.Xml.XmlNode subleaf in cfgListSubLeaf.ChildNodes)
                                        {
                                            // Only the exact text "0" gives false. "1", "true" and
                                            // even an empty element all give true.
                                            if (subleaf.Name == "UseFb")
                                                {gateObj[i].UseFb = ((subleaf.InnerText == "0") ? (false) : (true));}                                            
                                            else if (subleaf.Name == "Filter1")
                                                {gateObj[i].ReaderFilter_1 = (Convert.ToDecimal(subleaf.InnerText)/(decimal)10.0);}                                            
                                            else if (subleaf.Name == "Filter2")
                                                {gateObj[i].ReaderFilter_2 = (Convert.ToDecimal(subleaf.InnerText)/(decimal)10.0);}
                                            else if (subleaf.Name == "BadgePinTime")
                                                {gateObj[i].BadgePinTime = (Convert.ToDecimal(subleaf.InnerText)/(decimal)10.0);}
                                            else if (subleaf.Name == "ExtEvent")
                                                {gateObj[i].ExternalEventFunction = Convert.ToByte(subleaf.InnerText);}

                                            else if (subleaf.Name == "CommControl")
                                            {
                                                // The children of CommControl are handled at one
                                                // further level. The flags use the same rule:
                                                // anything but "0" is true.
                                                foreach (System.Xml.XmlNode subsubleaf in subleaf.ChildNodes)
                                                {
                                                    if (subsubleaf.Name == "Timeout")
                                                        {gateObj[i].CommCtrlTimeout = (Convert.ToDecimal(subsubleaf.InnerText)/(decimal)10.0);}
                                                    else if (subsubleaf.Name == "Reader1")
                                                        {gateObj[i].CommCtrlReader_1 = ((subsubleaf.InnerText == "0") ? (false) : (true));}

                                                    else if (subsubleaf.Name == "Reader2")
                                                        {gateObj[i].CommCtrlReader_2 = ((subsubleaf.InnerText == "0") ? (false) : (true));}

                                                    else if (subsubleaf.Name == "SecLock")
                                                        {gateObj[i].CommCtrlSecLock = ((subsubleaf.InnerText == "0") ? (false) : (true));}                                                
                                                }
                                            }
                                            else if (subleaf.Name == "NoTransitAlmDuration")
                                            {gateObj[i].NoTransitAlmDuration = (Convert.ToDecimal(subleaf.InnerText)/(decimal)10.0);}
                                            else if (subleaf.Name == "SilentAlmDuration")
                                            {gateObj[i].SilentAlmDuration = (Convert.ToDecimal(subleaf.InnerText) / (decimal)10.0);}
                                            else if (subleaf.Name == "PreAlarmOn")
                                            { gateObj[i].PreAlarmOn = (Convert.ToDecimal(subleaf.InnerText) / (decimal)10.0); }
                                            else if (subleaf.Name == "PreAlarmOff")
                                            { gateObj[i].PreAlarmOff = (Convert.ToDecimal(subleaf.InnerText) / (decimal)10.0); }
                                        }

                                    }
                                    else if(leaf.Name == "BadgeFormat")
                                    {
                                        // Only Id "0" and "1" are used. A BadgeFormat without an
                                        // Id attribute throws and fails the read.
                                        string id = leaf.Attributes["Id"].Value;

                                        if(id == "0")
                                            { gateObj[i].BadgeFormat_1 = leaf.InnerText; }
                                        else if(id == "1")
                                            { gateObj[i].BadgeFormat_2 = leaf.InnerText; }                                        
                                    }
                                    else if (leaf.Name == "FacilityCodes")
                                    {
                                        // Every child of FacilityCodes takes a slot, whatever its
                                        // element name, so order alone decides which code goes
                                        // where.
                                        foreach (System.Xml.XmlNode subleaf in leaf.ChildNodes)
                                        {
                                            // Children after the third are skipped, so extra FC
                                            // elements are harmless.
                                            if (fc_count < NUM_FC)
                                            {
                                                if (fc_count == 0)
                                                {gateObj[i].FacilityCode_1 = subleaf.InnerText;}
                                                else if (fc_count == 1)
                                                {gateObj[i].FacilityCode_2 = subleaf.InnerText;}
                                                else if (fc_count == 2)
                                                {gateObj[i].FacilityCode_3 = subleaf.InnerText;}

                                                // The counter moves on only while below NUM_FC. For
                                                // example, five FC elements fill slots 0, 1 and 2
                                                // and skip the other two.
                                                fc_count++;
                                            }
                                        }
                                    }
                                }
                            }                            
                            else if (node.Attributes["Name"].Value == "DI")
                            {
                                // As with gates, this Id is used directly as the diObj index. A
                                // value of 2 or more makes the read throw and return false.
                                uint i = Convert.ToUInt32(node.Attributes["Id"].Value);



                                foreach (System.Xml.XmlNode leaf in node.ChildNodes)
                                {
                                    if (leaf.Name == "MaxSendT")
                                    {
                                        if (leaf.Attributes["Id"].Value == "nvoDIValue")
                                            { diObj[i].nvoDIValue_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0); }
                                        else if (leaf.Attributes["Id"].Value == "nvoDIUserValue")
                                            { diObj[i].nvoDIUserValue_MaxSendT = (Convert.ToDecimal(leaf.InnerText) / (decimal)10.0); }
                                    }
                                    else if (leaf.Name == "Config")
                                    {
                                        foreach (System.Xml.XmlNode subleaf in leaf.ChildNodes)
                                        {
                                            if (subleaf.Name == "Type")
                                                { diObj[i].Type = Convert.ToInt32(subleaf.InnerText); }
                                            else if (subleaf.Name == "OnDelay")
                                                { diObj[i].OnDelay = (Convert.ToDecimal(subleaf.InnerText) / (decimal)10.0); }
                                            else if (subleaf.Name == "OffDelay")
                                                { diObj[i].OffDelay = (Convert.ToDecimal(subleaf.InnerText) / (decimal)10.0); }
                                            else if (subleaf.Name == "SwitchFunction")
                                                { diObj[i].SwitchFunction = Convert.ToInt32(subleaf.InnerText); }
                                            else if (subleaf.Name == "SwitchOn")
                                            {
                                                // At least SWITCH_SIZE comma-separated parts are
                                                // needed. Extra parts are ignored. With too few
                                                // parts, the first byte is already overwritten when
                                                // the index error ends the read. Each part must be 0
                                                // to 255.
                                                string[] parts = subleaf.InnerText.Split(',');
                                                for (int l = 0; l < DIObj.SWITCH_SIZE; l++)
                                                    { diObj[i].SwitchOn[l] = Convert.ToByte(parts[l]); }                                                
                                            }
                                            else if (subleaf.Name == "SwitchOff")
                                            {
                                                string[] parts = subleaf.InnerText.Split(',');
                                                for (int l = 0; l < DIObj.SWITCH_SIZE; l++)
                                                    { diObj[i].SwitchOff[l] = Convert.ToByte(parts[l]); }
                                            }
                                            else if (subleaf.Name == "UserFunction")
                                                { diObj[i].UserFunction = Convert.ToInt32(subleaf.InnerText); }
                                            else if (subleaf.Name == "UserOn")
                                            {
                                                // Needs four parts, such as "1,200,0,0". Each
                                                // becomes one byte of UserOn, stored in place.
                                                string[] parts = subleaf.InnerText.Split(',');
                                                for (int l = 0; l < DIObj.USER_SIZE; l++)
                                                    { diObj[i].UserOn[l] = Convert.ToByte(parts[l]); }
                                            }
                                            else if (subleaf.Name == "UserOff")
                                            {
                                                string[] parts = subleaf.InnerText.Split(',');
                                                for (int l = 0; l < DIObj.USER_SIZE; l++)
                                                    { diObj[i].UserOff[l] = Convert.ToByte(parts[l]); }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (node.Attributes["Name"].Value == "DO")
                            {
                                // The DO branch walks its children by index instead of foreach. It
                                // matches names the same way as the other branches.
                                XmlNodeList cfgList = node.ChildNodes;
                                for (int i = 0; i < cfgList.Count; i++)
                                {
                                    if (cfgList.Item(i).Name == "MaxSendT")
                                    {
                                        // Only the Id nvoDOValueFb is recognised here. Any other
                                        // MaxSendT under DO is ignored.
                                        if (cfgList.Item(i).Attributes["Id"].Value == "nvoDOValueFb")
                                            { doObj.nvoDOValueFb_MaxSendT = (Convert.ToDecimal(cfgList.Item(i).InnerText) / (decimal)10.0); }
                                    }
                                    else if (cfgList.Item(i).Name == "Config")
                                    {
                                        XmlNode cfgListSubLeaf = cfgList.Item(i);

                                        for (int j = 0; j < cfgListSubLeaf.ChildNodes.Count; j++)
                                        {
                                            // DefState is a byte, and the four delays are tenths
                                            // divided back to seconds, the reverse of what
                                            // WriteXML produced for the DO Config element.
                                            if (cfgListSubLeaf.ChildNodes.Item(j).Name == "DefState")
                                                {this.doObj.DefState = Convert.ToByte(cfgListSubLeaf.ChildNodes.Item(j).InnerText);}
                                            else if (cfgListSubLeaf.ChildNodes.Item(j).Name == "OnDelay")
                                                {this.doObj.OnDelay = (Convert.ToDecimal(cfgListSubLeaf.ChildNodes.Item(j).InnerText) / (decimal)10.0);}
                                            else if (cfgListSubLeaf.ChildNodes.Item(j).Name == "OffDelay")
                                                {this.doObj.OffDelay = (Convert.ToDecimal(cfgListSubLeaf.ChildNodes.Item(j).InnerText) / (decimal)10.0);}
                                            else if (cfgListSubLeaf.ChildNodes.Item(j).Name == "ReturnOnDelay")
                                                {this.doObj.ReturnOnDelay = (Convert.ToDecimal(cfgListSubLeaf.ChildNodes.Item(j).InnerText) / (decimal)10.0);}
                                            else if (cfgListSubLeaf.ChildNodes.Item(j).Name == "ReturnOffDelay")
                                                {this.doObj.ReturnOffDelay = (Convert.ToDecimal(cfgListSubLeaf.ChildNodes.Item(j).InnerText) / (decimal)10.0);}
                                        }
                                    }
                                }

                            }
                        }
                    }
                   
                    // Reaching here means every recognised element parsed. Fields with no matching
                    // element keep their previous values.
                    return true;
                }
                catch (Exception) 
                {
                    // A failure part way through is not rolled back. Fields assigned before the
                    // exception keep their new values even though the method reports false.
                    return false;
                }
            }

        
    }

}
