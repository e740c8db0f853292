using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarlaTia.DevicePlugIn
{
    /// <summary>
    ///  Klasa modela COM sterownika
    /// </summary>
    public class COMDriver : XMLBaseConfig
    {
        #region Public enums

        /// <summary>
        ///  Identyfikator portu COM
        /// </summary>
        public enum ComPort
        {
            /// <summary>
            ///  Pierwszy port COM
            /// </summary>
            COM1 = 0,
            /// <summary>
            ///  Drugi port COM
            /// </summary>
            COM2 = 1,
        }

        /// <summary>
        ///  Typ zadania COM sterownika
        /// </summary>
        public enum DriverType
        {
            /// <summary>
            ///  Sterownik portu czytników wg standardu Aperio
            /// </summary>
            Aperio,
            /// <summary>
            ///  Sterownik portu czytników wg standardu OSDP
            /// </summary>
            OSDP,
            /// <summary>
            ///  Niezdefiniowany sterownik
            /// </summary>
            None
        }
        #endregion

        #region Public fields

        // aktualny port modelu
        private ComPort m_Port;

        // aktualny typ sterownika
        private DriverType m_DriverType;

        /// <summary>
        ///  Konfiguracja sterownika Aperio
        /// </summary>
        public AperioConfig Aperio;
        /// <summary>
        ///  Konfiguracja sterownika OSDP
        /// </summary>
        public OSDPConfig Osdp;

        #endregion

        #region Public properties

        /// <summary>
        ///  Aktualny port modelu
        /// </summary>
        public ComPort Port
        {
            // The port can only be set through the constructor, because it determines the file
            // name held in EXT_KEY.
            get { return m_Port; }
        }

        /// <summary>
        ///  Typ zdefiniowanego sterownika
        /// </summary>
        public DriverType Type
        {
            get { return m_DriverType; }
            // Changing the type only selects which section WriteXML writes. Neither configuration
            // object is reset.
            set { m_DriverType = value; }
        }

        #endregion

        #region Public constructor

        /// <summary>
        /// Konstruktor klasy sterownika COM.
        /// </summary>
        /// <param name="ftp_file_index">
        /// Indeks pliku FTP
        /// </param>
        /// <param name="com_port">
        /// Port COM
        /// </param>
        public COMDriver(int ftp_file_index, ComPort com_port)
        {
            // ustaw indeks pliku FTP
            this.ftpFileIndex = ftp_file_index;
            // zapisz port COM
            m_Port = com_port;
            
            // ustaw base_name plików na kartach FTP
            EXT_KEY = String.Format("{0};{1}", "9FFFB13232840400", ((int)com_port == (int)ComPort.COM1) ? "COM2Driver" : "COM3Driver");

            // zainicjalizuj konfigurację domyślną
            DefaultConfig();
        }

        #endregion

        #region Public overrides

        /// <summary>
        /// Zainicjalizuj konfigurację domyślną.
        /// </summary>
        public override void DefaultConfig()
        {
            // domyślna pusta konfiguracja
            Aperio = new AperioConfig();

            // domyślna pusta konfiguracja
            Osdp = new OSDPConfig();

            // nie skonfigurowany sterownik
            m_DriverType = DriverType.None;

            // wywołaj procedurę zapisu plików
            this.WriteXML(null);
        }

        /// <summary>
        ///  Zapisz do pliku XML.
        /// </summary>
        public override bool WriteXML(string file_name)
        {
            //tworzenie nowego dokumentu
            try
            {
                // Builds a fresh document on every call, so nothing from an earlier write
                // survives. Any exception in the block, including a failed save, makes the method
                // return false rather than throw.
                XmlDocument xml_doc = new XmlDocument();

                // dodanie deklaracji pliku
                xml_doc.AppendChild(xml_doc.CreateXmlDeclaration("1.0", null, null));

                // zapisz parametry główne
                XmlNode xml_main, xml_children, xml_child;
                XmlNode xml_node;
                XmlAttribute xml_attr;

                // zapis danych Aperio
                if( m_DriverType == DriverType.Aperio )
                {
                    //korzeń xml
                    xml_main = xml_doc.CreateElement("Aperio");

                    // zapisz wartość Enable
                    xml_node = xml_doc.CreateElement("Enable");
                    // Written as "1" or "0". The reader treats every value except "0" as enabled.
                    xml_node.InnerText = Aperio.Enabled ? "1" : "0";
                    xml_main.AppendChild(xml_node);

                    // zapisz wartość Format
                    xml_node = xml_doc.CreateElement("Format");
                    xml_node.InnerText = Aperio.Format.ToString();
                    xml_main.AppendChild(xml_node);

                    // lista zamków
                    xml_children = xml_doc.CreateElement("Locks");
                    // The limit of MAX_APERIO_DEVICES is not checked here, so every entry in the
                    // list is written.
                    foreach (AperioConfig.Lock lock_item in Aperio.Locks)
                    {
                        xml_child = xml_doc.CreateElement("Lock");

                        // atrybut adresu urządzenia
                        xml_attr = xml_doc.CreateAttribute("Addr");
                        // The address is written as an attribute. When reading, a missing Addr
                        // attribute throws, and ReadXML then returns false.
                        xml_attr.Value = lock_item.Address.ToString();
                        xml_child.Attributes.Append(xml_attr);

                        // nazwa zamka drzwi
                        xml_node = xml_doc.CreateElement("Name");
                        xml_node.InnerText = lock_item.Name;
                        xml_child.AppendChild(xml_node);

                        // przypisane drzwi wyjściowe
                        xml_node = xml_doc.CreateElement("Gate");
                        xml_node.InnerText = lock_item.Gate.ToString();
                        xml_child.AppendChild(xml_node);

                        // przypisane drzwi wejściowe
                        xml_node = xml_doc.CreateElement("Reader");
                        xml_node.InnerText = lock_item.Reader.ToString();
                        xml_child.AppendChild(xml_node);

                        // stan czujnika sabotażu
                        xml_node = xml_doc.CreateElement("Tamper");
                        // Written as "1" or "0". On reading, only "1" counts as enabled, unlike
                        // the Enable field.
                        xml_node.InnerText = lock_item.TamperEnabled ? "1" : "0";
                        xml_child.AppendChild(xml_node);

                        xml_children.AppendChild(xml_child);
                    }
                    xml_main.AppendChild(xml_children);

                    // wstaw do dokumntu XML
                    xml_doc.AppendChild(xml_main);
                }
                
                // zapis danych OSDP
                else if( m_DriverType == DriverType.OSDP )
                {
                    //korzeń xml
                    xml_main = xml_doc.CreateElement("Osdp");

                    // zapisz wartość Enable
                    xml_node = xml_doc.CreateElement("Enable");
                    xml_node.InnerText = Osdp.Enabled ? "1" : "0";
                    xml_main.AppendChild(xml_node);

                    // zapisz wartość BaudRate
                    xml_node = xml_doc.CreateElement("BaudRate");
                    xml_node.InnerText = Osdp.BaudRate.ToString();
                    xml_main.AppendChild(xml_node);

                    // zapisz wartość Format
                    xml_node = xml_doc.CreateElement("Format");
                    xml_node.InnerText = Osdp.Format.ToString();
                    xml_main.AppendChild(xml_node);

                    // lista urządzeń
                    XmlNode xml_devices = xml_doc.CreateElement("Devices");
                    // MAX_OSDP_DEVICES is not checked here, so every entry in the list is written.
                    foreach (OSDPConfig.OsdpDevice osdp in Osdp.Devices)
                    {
                        xml_child = xml_doc.CreateElement("Device");

                        // atrybut adresu urządzenia
                        xml_attr = xml_doc.CreateAttribute("Addr");
                        // The address is written as an attribute. If it is missing when reading,
                        // the whole read fails.
                        xml_attr.Value = osdp.Address.ToString();
                        xml_child.Attributes.Append(xml_attr);

                        // nazwa urządzenia
                        xml_node = xml_doc.CreateElement("Name");
                        xml_node.InnerText = osdp.Name;
                        xml_child.AppendChild(xml_node);

                        // przypisane drzwi wyjściowe
                        xml_node = xml_doc.CreateElement("Gate");
                        xml_node.InnerText = osdp.Gate.ToString();
                        xml_child.AppendChild(xml_node);

                        // przypisane drzwi wejściowe
                        xml_node = xml_doc.CreateElement("Reader");
                        xml_node.InnerText = osdp.Reader.ToString();
                        xml_child.AppendChild(xml_node);

                        // przypisane drzwi wyjściowe
                        xml_node = xml_doc.CreateElement("AltGate");
                        xml_node.InnerText = osdp.AltGate.ToString();
                        xml_child.AppendChild(xml_node);

                        // przypisane drzwi wejściowe
                        xml_node = xml_doc.CreateElement("AltReader");
                        xml_node.InnerText = osdp.AltReader.ToString();
                        xml_child.AppendChild(xml_node);

                        // domyślny kolor
                        xml_node = xml_doc.CreateElement("DefColor");
                        // The colour is stored as its numeric enum value, so reordering OsdpColor
                        // changes the meaning of files already written.
                        xml_node.InnerText = ((byte)osdp.DefColor).ToString();
                        xml_child.AppendChild(xml_node);

                        // dlugość oczekiwania na znak
                        xml_node = xml_doc.CreateElement("KeybTimeout");
                        // The timeout is stored in tenths of a second as an unsigned integer. For
                        // example 5.0 s is written as "50", and 0.25 s rounds to "2" or "3" under
                        // Convert's rounding. A negative value makes ToUInt32 throw, and the whole
                        // write then returns false.
                        xml_node.InnerText = Convert.ToUInt32(osdp.KeybTimeout * 10).ToString();
                        xml_child.AppendChild(xml_node);

                        // stan czujnika sabotażu
                        xml_node = xml_doc.CreateElement("Tamper");
                        xml_node.InnerText = osdp.TamperEnabled ? "1" : "0";
                        xml_child.AppendChild(xml_node);

                        // ustawienia dla dostępu dozwolonego

                        xml_node = xml_doc.CreateElement("OnAllowed");
                        // Each event element holds a Led child followed by a Buzzer child. ReadXML
                        // finds both by name, so their order inside the element does not matter to
                        // the reader.
                        xml_node.AppendChild(osdp.OnAllowedLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        // Adds the buzzer to the same event element created just above. Appending
                        // xml_node to xml_child a second time leaves it as a single child, because
                        // a node that is already attached is moved rather than duplicated.
                        xml_node.AppendChild(osdp.OnAllowedBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        // ustawienia dla dostępu zabronionego

                        xml_node = xml_doc.CreateElement("OnDenied");
                        xml_node.AppendChild(osdp.OnDeniedLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_node.AppendChild(osdp.OnDeniedBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);


                        // ustawienia dla dostępu zamkniętego

                        xml_node = xml_doc.CreateElement("OnLocked");
                        xml_node.AppendChild(osdp.OnLockedLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_node.AppendChild(osdp.OnLockedBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        // ustawienia dla dostępu swobodnego

                        xml_node = xml_doc.CreateElement("OnFreeAccess");
                        xml_node.AppendChild(osdp.OnFreeAccessLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_node.AppendChild(osdp.OnFreeAccessBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        // ustawienia dla preAlarmu

                        xml_node = xml_doc.CreateElement("OnPreAlarm");
                        xml_node.AppendChild(osdp.OnPreAlarmLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_node.AppendChild(osdp.OnPreAlarmBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        // ustawienia dla alarmu

                        xml_node = xml_doc.CreateElement("OnAlarm");
                        xml_node.AppendChild(osdp.OnAlarmLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_node.AppendChild(osdp.OnAlarmBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        // ustawienia dla kasowania alarmu

                        xml_node = xml_doc.CreateElement("OnResetAlarm");
                        xml_node.AppendChild(osdp.OnResetAlarmLed.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_node.AppendChild(osdp.OnResetAlarmBuz.WriteValues(ref xml_doc));
                        xml_child.AppendChild(xml_node);

                        xml_devices.AppendChild(xml_child);
                    }
                    xml_main.AppendChild(xml_devices);

                    // wstaw do dokumntu XML
                    xml_doc.AppendChild(xml_main);
                }

                // nie skonfigurowane sterowniki
                else
                {
                    // znacznik braku konfiguracji
                    xml_main = xml_doc.CreateElement("NotConfigured");
                    // With no driver selected, the file holds only this root element. Reading it
                    // back leaves the driver type unchanged.
                    xml_doc.AppendChild(xml_main);
                }

                // sprawdz czy zapisac do pliku
                if (file_name != null && file_name != "")
                    xml_doc.Save(file_name);

                // zapisz do bufora tymczasowego
                else
                {
                    // Truncates the stream before saving. Without this, a document shorter than
                    // the previous one would leave old trailing bytes, and ReadXML would fail to
                    // parse the stream.
                    dataStream.SetLength(0);
                    xml_doc.Save(dataStream);
                }

                // wynik sukcesu
                return true;
            }

            // w przypadku wyjątku wyjdź z komunikatem
            catch
            {
                // All errors are reported only as false, and the exception itself is discarded.
                return false;
            }
        }

        /// <summary>
        ///  Odczyt konfiguracji z pliku XML.
        /// </summary>
        /// <returns>
        /// Wynik powodzenia odczytu
        /// </returns>
        public override bool ReadXML(string file_name)
        {
            // Fields are updated as they are parsed. If a conversion throws partway through, for
            // example on a non-numeric Format or a missing Addr attribute, the method returns
            // false and leaves the object partly updated. That can include a list that was cleared
            // and only partly refilled.
            try
            {
                XmlNode elem;
                XmlDocument xml_doc = new XmlDocument();

                // odczyt z pliku lub z bufora
                if (file_name != null && file_name != "")
                    xml_doc.Load(file_name);
                else
                {
                    // Rewinds the stream because WriteXML leaves its position at the end. Loading
                    // without rewinding would find no content.
                    dataStream.Seek(0, System.IO.SeekOrigin.Begin);
                    xml_doc.Load(dataStream);
                }

                // odczyt danych Aperio
                if ((elem = xml_doc.SelectSingleNode("Aperio")) != null)
                {
                    // zastosuj sterownik
                    m_DriverType = DriverType.Aperio;

                    // odczyt ustawień ogólnych
                    foreach (XmlNode node in elem.ChildNodes)
                    {
                        // sekcja Enable
                        if (node.Name == "Enable")
                        {
                            // pobierz dane
                            Aperio.Enabled = node.InnerText == "0" ? false : true;
                        }

                        // sekcja Format
                        else if (node.Name == "Format")
                        {
                            // pobierz dane
                            Aperio.Format = Convert.ToUInt32(node.InnerText);
                        }

                        // sekcja Locks
                        else if (node.Name == "Locks")
                        {
                            // wyczyść aktualna listę przed załadowaniem nowej
                            Aperio.Locks.Clear();

                            // dla każdego elementu w liście
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                // podaj kolejne parametry
                                if (child.Name == "Lock")
                                {
                                    // nowy element listy
                                    AperioConfig.Lock lock_item = new AperioConfig.Lock();

                                    // odczyt adresu urządzena
                                    lock_item.Address = Convert.ToUInt32(child.Attributes["Addr"].Value);

                                    // dla każdego wiersza w zgłoszeniu
                                    foreach (XmlNode rows in child.ChildNodes)
                                    {
                                        // odczyt nazwy zamka
                                        if (rows.Name == "Name")
                                            lock_item.Name = rows.InnerText;

                                        // odczyt wyjścia sterującego
                                        else if (rows.Name == "Gate")
                                            lock_item.Gate = Convert.ToInt32(rows.InnerText);

                                        // odczyt wejścia sterującego
                                        else if (rows.Name == "Reader")
                                            lock_item.Reader = Convert.ToInt32(rows.InnerText);

                                        // odczyt stanu sabotażu
                                        else if (rows.Name == "Tamper")
                                            lock_item.TamperEnabled = rows.InnerText == "1" ? true : false;
                                    }

                                    // dodaj element do konfiguracji
                                    Aperio.Locks.Add(lock_item);
                                }
                            }
                        }
                    }
                }

                // odczyt danych OSDP
                else if ((elem = xml_doc.SelectSingleNode("Osdp")) != null)
                {
                    // zastosuj sterownik
                    m_DriverType = DriverType.OSDP;

                    // odczyt ustawień ogólnych
                    foreach (XmlNode node in elem.ChildNodes)
                    {
                        // sekcja Enable
                        if (node.Name == "Enable")
                        {
                            // pobierz dane
                            Osdp.Enabled = node.InnerText == "0" ? false : true;
                        }

                        // sekcja Format
                        else if (node.Name == "Format")
                        {
                            // pobierz dane
                            Osdp.Format = Convert.ToUInt32(node.InnerText);
                        }

                        // sekcja baudRate
                        else if (node.Name == "BaudRate")
                        {
                            // pobierz dane
                            Osdp.BaudRate = Convert.ToUInt32(node.InnerText);
                        }

                        // sekcja urządzeń
                        else if (node.Name == "Devices")
                        {
                            // wyczyść aktualna listę przed załadowaniem nowej
                            Osdp.Devices.Clear();

                            // dla każdego elementu w liście
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                // podaj kolejne parametry
                                if (child.Name == "Device")
                                {
                                    // nowy element listy
                                    OSDPConfig.OsdpDevice osdp = new OSDPConfig.OsdpDevice();

                                    // odczyt adresu urządzena
                                    osdp.Address = Convert.ToUInt32(child.Attributes["Addr"].Value);

                                    // dla każdego wiersza w zgłoszeniu
                                    foreach (XmlNode rows in child.ChildNodes)
                                    {
                                        // odczyt nazwy
                                        if (rows.Name == "Name")
                                            osdp.Name = rows.InnerText;

                                        // odczyt wyjścia sterującego
                                        else if (rows.Name == "Gate")
                                            osdp.Gate = Convert.ToInt32(rows.InnerText);

                                        // odczyt wejścia sterującego
                                        else if (rows.Name == "Reader")
                                            osdp.Reader = Convert.ToInt32(rows.InnerText);

                                        // odczyt alternatywnego wyjścia sterującego
                                        else if (rows.Name == "AltGate")
                                            osdp.AltGate = Convert.ToInt32(rows.InnerText);

                                        // odczyt alternatywnego wejścia sterującego
                                        else if (rows.Name == "AltReader")
                                            osdp.AltReader = Convert.ToInt32(rows.InnerText);

                                        // odczyt domyślnego koloru
                                        else if (rows.Name == "DefColor")
                                            osdp.DefColor = (OSDPConfig.OsdpColor) Convert.ToByte(rows.InnerText);

                                        // odczyt timeoutu oczekiwania na znak
                                        else if (rows.Name == "KeybTimeout")
                                            osdp.KeybTimeout = Convert.ToInt32(rows.InnerText) / 10.0M;

                                        // odczyt stanu sabotażu
                                        else if (rows.Name == "Tamper")
                                            osdp.TamperEnabled = rows.InnerText == "1" ? true : false;

                                        // na zastosowanie dostępu dozwolonego
                                        else if (rows.Name == "OnAllowed")
                                        {
                                            // do LED
                                            osdp.OnAllowedLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnAllowedBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }

                                        // na zastosowanie dostępu zabronionego
                                        else if (rows.Name == "OnDenied")
                                        {
                                            // do LED
                                            osdp.OnDeniedLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnDeniedBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }

                                        // na zastosowanie dostępu zamkniętego
                                        else if (rows.Name == "OnLocked")
                                        {
                                            // do LED
                                            osdp.OnLockedLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnLockedBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }

                                        // na zastosowanie dostępu swobodnego
                                        else if (rows.Name == "OnFreeAccess")
                                        {
                                            // do LED
                                            osdp.OnFreeAccessLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnFreeAccessBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }

                                        // na zastosowanie prewarningu
                                        else if (rows.Name == "OnPreAlarm")
                                        {
                                            // do LED
                                            osdp.OnPreAlarmLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnPreAlarmBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }

                                        // na zastosowanie alarmu
                                        else if (rows.Name == "OnAlarm")
                                        {
                                            // do LED
                                            osdp.OnAlarmLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnAlarmBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }

                                        // na zastosowanie kasowania alarmu
                                        else if (rows.Name == "OnResetAlarm")
                                        {
                                            // do LED
                                            osdp.OnResetAlarmLed.ReadValues(rows.SelectSingleNode("Led"));
                                            // do buzzer
                                            osdp.OnResetAlarmBuz.ReadValues(rows.SelectSingleNode("Buzzer"));
                                        }
                                    }

                                    // dodaj element do konfiguracji
                                    Osdp.Devices.Add(osdp);
                                }
                            }
                        }
                    }
                }

                // Also returns true when the root element is neither Aperio nor Osdp, even though
                // nothing was loaded.
                return true;
            }
            catch(Exception)
            {
                // A parse or conversion failure is reported only as false. Values read before the
                // failure are kept.
                return false;
            }
        }

        #endregion
        #region Sub-classes

        /// <summary>
        ///  Sterownik Aperio
        /// </summary>
        public class AperioConfig
        {
            #region Public fields

            /// <summary>
            ///  Załączenie sterownika
            /// </summary>
            public bool Enabled;
            /// <summary>
            ///  Wybrany format kart
            /// </summary>
            public UInt32 Format;
            /// <summary>
            ///  Lista czytników (max. 16)
            /// </summary>
            public List<Lock> Locks;

            #endregion

            #region Public constructor

            /// <summary>
            ///  Domyślny konstruktor rekordu
            /// </summary>
            public AperioConfig()
            {
                // domyślna deaktywacja urządzenia
                Enabled = false;

                // formatowanie 26-bit
                Format = 0;

                // inicjalizuj listę czytników
                Locks = new List<Lock>();
            }

            #endregion

            #region Public constants

            /// <summary>
            ///  Ilość przechowywanych w ustawieniach sterownika czytników (max. 16)
            /// </summary>
            public static int MAX_APERIO_DEVICES = 16;

            #endregion

            #region Lock sub-class

            /// <summary>
            ///  Zamek podłączony do domu/drzwi
            /// </summary>
            public class Lock
            {
                #region Public fields

                /// <summary>
                ///  Nazwa przypisana do zamka
                /// </summary>
                public string Name;
                /// <summary>
                ///  Adres czytnika
                /// </summary>
                public UInt32 Address;
                /// <summary>
                ///  Brama przypisana do odblokowania
                /// </summary>
                public int Gate;
                /// <summary>
                ///  Brama przypisana do odczytów
                /// </summary>
                public int Reader;
                /// <summary>
                ///  Załączenie czujnika sabotażu
                /// </summary>
                public bool TamperEnabled;

                #endregion

                #region Public constructor

                /// <summary>
                ///  Domyślny konstruktor rekordu zamka
                /// </summary>
                public Lock()
                {
                    // domyślna nazwa
                    Name = "Aperio Lock";
                    // nie ma domyślnego przypisania
                    Address = 0;
                    // A value of -1 marks an output that is not assigned. The file stores it as
                    // "-1", and ToInt32 reads it back unchanged.
                    Gate = -1;
                    Reader = -1;
                    // sabotaż włączony
                    TamperEnabled = true;
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        ///  konfiguracja sterownika OSDP
        /// </summary>
        public class OSDPConfig
        {
            #region Public fields

            /// <summary>
            ///  Załączenie sterownika
            /// </summary>
            public bool Enabled;
            /// <summary>
            ///  Baudrate z pliku COM
            /// </summary>
            public uint BaudRate;
            /// <summary>
            ///  Wybrany format kart
            /// </summary>
            public UInt32 Format;
            /// <summary>
            ///  Lista czytników (max. 16)
            /// </summary>
            public List<OsdpDevice> Devices;

            #endregion

            #region Public constructor

            /// <summary>
            ///  Domyślny konstruktor rekordu
            /// </summary>
            public OSDPConfig()
            {
                // domyślna deaktywacja urządzenia
                Enabled = false;

                // domyślna wartość 9600
                BaudRate = 9600;

                // formatowanie 26-bit
                Format = 0;

                // inicjalizuj listę czytników
                Devices = new List<OsdpDevice>();
            }

            #endregion

            #region Public constants

            /// <summary>
            ///  Ilość przechowywanych w ustawieniach sterownika czytników (max. 16)
            /// </summary>
            public static int MAX_OSDP_DEVICES = 16;

            #endregion

            #region Public classes

            /// <summary>
            ///  Parametry urządzenia OSDP
            /// </summary>
            public class OsdpDevice
            {
                #region Public fields

                /// <summary>
                ///  Nazwa przypisana do zamka
                /// </summary>
                public string Name;
                /// <summary>
                ///  Adres czytnika
                /// </summary>
                public UInt32 Address;
                /// <summary>
                ///  Brama przypisana do odblokowania
                /// </summary>
                public int Gate;
                /// <summary>
                ///  Brama przypisana do odczytów
                /// </summary>
                public int Reader;
                /// <summary>
                ///  Brama alternatywna przypisana do odblokowania
                /// </summary>
                public int AltGate;
                /// <summary>
                ///  Brama alternatywna przypisana do odczytów
                /// </summary>
                public int AltReader;
                /// <summary>
                ///  Domyślny kolor LEDa
                /// </summary>
                public OsdpColor DefColor;
                /// <summary>
                ///  Timeout oczekiwania na znak
                /// </summary>
                public decimal KeybTimeout;
                /// <summary>
                ///  Załączenie czujnika sabotażu
                /// </summary>
                public bool TamperEnabled;
                /// <summary>
                ///  Parametry LED-a dostępu dozwolonego
                /// </summary>
                public Led OnAllowedLed;
                /// <summary>
                ///  Parametry LED-a dostępu zabronionego
                /// </summary>
                public Led OnDeniedLed;
                /// <summary>
                ///  Parametry LED-a dostępu zamkniętego
                /// </summary>
                public Led OnLockedLed;
                /// <summary>
                ///  Parametry LED-a dostępu swobodnego
                /// </summary>
                public Led OnFreeAccessLed;
                /// <summary>
                ///  Parametry LED-a prealarmu
                /// </summary>
                public Led OnPreAlarmLed;
                /// <summary>
                ///  Parametry LED-a alarmu
                /// </summary>
                public Led OnAlarmLed;
                /// <summary>
                ///  Parametry LED-a kasowania alarmu
                /// </summary>
                public Led OnResetAlarmLed;
                /// <summary>
                ///  Parametry buzzer dostępu dozwolonego
                /// </summary>
                public Buzzer OnAllowedBuz;
                /// <summary>
                ///  Parametry buzzer dostępu zabronionego
                /// </summary>
                public Buzzer OnDeniedBuz;
                /// <summary>
                ///  Parametry buzzer dostępu zamkniętego
                /// </summary>
                public Buzzer OnLockedBuz;
                /// <summary>
                ///  Parametry buzzer dostępu swobodnego
                /// </summary>
                public Buzzer OnFreeAccessBuz;
                /// <summary>
                ///  Parametry buzzer prealarmu
                /// </summary>
                public Buzzer OnPreAlarmBuz;
                /// <summary>
                ///  Parametry buzzer alarmu
                /// </summary>
                public Buzzer OnAlarmBuz;
                /// <summary>
                ///  Parametry buzzer kasowania alarmu
                /// </summary>
                public Buzzer OnResetAlarmBuz;
                #endregion

                #region Public constructor

                /// <summary>
                ///  Domyślny konstruktor rekordu
                /// </summary>
                public OsdpDevice()
                {
                    Name = "OSDP Device";
                    Address = 0;
                    // A value of -1 marks a gate or reader that is not assigned. The same applies
                    // to the alternative gate and reader.
                    Gate = -1;
                    Reader = -1;
                    AltGate = -1;
                    AltReader = -1;
                    DefColor = OsdpColor.Black;
                    // The time is in seconds. It is written to XML as tenths, so this default
                    // appears as "50".
                    KeybTimeout = 5.0M; // 5s
                    TamperEnabled = true;
                    // Defaults for events that are not stored in the file: a 2 s green pulse when
                    // access is allowed and a 2 s red pulse when it is denied.
                    OnAllowedLed = new Led(OsdpAction.Impuls, OsdpColor.Green, 2.0M, 0.0M);
                    OnDeniedLed = new Led(OsdpAction.Impuls, OsdpColor.Red, 2.0M, 0.0M);
                    OnLockedLed = new Led(OsdpAction.On, OsdpColor.Red, 0.0M, 0.0M);
                    OnFreeAccessLed = new Led(OsdpAction.On, OsdpColor.Green, 0.0M, 0.0M);
                    // Blinks with a 1.0 s blink time, which is stored as "10".
                    OnPreAlarmLed = new Led(OsdpAction.Blink, OsdpColor.Red, 0.0M, 1.0M);
                    OnAlarmLed = new Led(OsdpAction.On, OsdpColor.Red, 0.0M, 0.0M);
                    // Uses DefColor, which was set to Black a few lines above. Moving this line
                    // above that assignment would pick up the enum default instead, which is also
                    // Black. Changing DefColor later does not update this LED.
                    OnResetAlarmLed = new Led(OsdpAction.On, DefColor, 0.0M, 0.0M);
                    // The buzzer pulses are 0.4 s when access is allowed and 0.8 s when it is
                    // denied. A count of 0 means the blinking has no limit, according to the field
                    // description.
                    OnAllowedBuz = new Buzzer(OsdpAction.Impuls, 0.4M, 0.0M, 0);
                    OnDeniedBuz = new Buzzer(OsdpAction.Impuls, 0.8M, 0.0M, 0);
                    OnLockedBuz = new Buzzer(OsdpAction.None, 0.0M, 0.0M, 0);
                    OnFreeAccessBuz = new Buzzer(OsdpAction.None, 0.0M, 0.0M, 0);
                    OnPreAlarmBuz = new Buzzer(OsdpAction.Blink, 0.0M, 1.0M, 0);
                    OnAlarmBuz = new Buzzer(OsdpAction.On, 0.0M, 0.0M, 0);
                    OnResetAlarmBuz = new Buzzer(OsdpAction.Off, 0.0M, 0.0M, 0);
                }

                /// <summary>
                /// Funkcja kopiująca definicję zadania do innego urządzenia
                /// </summary>
                public OsdpDevice Copy()
                {
                    // The Led and Buzzer objects are copied rather than shared, so editing the
                    // copy's signalling does not change the source device.
                    return new OsdpDevice()
                    {
                        Name = this.Name,
                        Address = this.Address,
                        Gate = this.Gate,
                        Reader = this.Reader,
                        AltGate = this.AltGate,
                        AltReader = this.AltReader,
                        DefColor = this.DefColor,
                        KeybTimeout = this.KeybTimeout,
                        TamperEnabled = this.TamperEnabled,
                        OnAllowedLed = this.OnAllowedLed.Copy(),
                        OnDeniedLed = this.OnDeniedLed.Copy(),
                        OnLockedLed = this.OnLockedLed.Copy(),
                        OnFreeAccessLed = this.OnFreeAccessLed.Copy(),
                        OnPreAlarmLed = this.OnPreAlarmLed.Copy(),
                        OnAlarmLed = this.OnAlarmLed.Copy(),
                        OnResetAlarmLed = this.OnResetAlarmLed.Copy(),
                        OnAllowedBuz = this.OnAllowedBuz.Copy(),
                        OnDeniedBuz = this.OnDeniedBuz.Copy(),
                        OnLockedBuz = this.OnLockedBuz.Copy(),
                        OnFreeAccessBuz = this.OnFreeAccessBuz.Copy(),
                        OnPreAlarmBuz = this.OnPreAlarmBuz.Copy(),
                        OnAlarmBuz = this.OnAlarmBuz.Copy(),
                        OnResetAlarmBuz = this.OnResetAlarmBuz.Copy()
                    };
                }
                #endregion

                #region Public sub-classes

                /// <summary>
                ///  Ustawienia pod definicję LED-a
                /// </summary>
                public class Led
                {
                    #region Public fields

                    /// <summary>
                    ///  Akcja podejmowana
                    /// </summary>
                    public OsdpAction Action;
                    /// <summary>
                    ///  Kolor wyświetlany (jeśli włączony)
                    /// </summary>
                    public OsdpColor Color;
                    /// <summary>
                    ///  Czas wyświetlany kolor (gdy impuls)
                    /// </summary>
                    public decimal Duration;
                    /// <summary>
                    ///  Czas mrugania LED-a (gdy mruganie)
                    /// </summary>
                    public decimal BlinkTime;
                    #endregion

                    #region Public constructor

                    /// <summary>
                    ///  Domyślny konstruktor rekordu
                    /// </summary>
                    public Led()
                    {
                        // With no action and black colour, the LED does nothing until it is
                        // configured.
                        Action = OsdpAction.None;
                        Color = OsdpColor.Black;
                        Duration = 0.0M;
                        BlinkTime = 0.0M;
                    }

                    /// <summary>
                    ///  Konstruktor rekordu z właściwościami
                    /// </summary>
                    public Led(OsdpAction action, OsdpColor color, decimal duration, decimal blink_time)
                    {
                        // The values are stored without range checks. Times are in seconds and
                        // must not be negative, because WriteValues converts them to unsigned
                        // integers.
                        Action = action;
                        Color = color;
                        Duration = duration;
                        BlinkTime = blink_time;
                    }
                    /// <summary>
                    /// Funkcja kopiująca definicję zadania do innego urządzenia
                    /// </summary>
                    public Led Copy()
                    {
                        // Returns a separate instance so that two devices never share one Led
                        // object.
                        return new Led()
                        {
                            Action = this.Action,
                            Color = this.Color,
                            Duration = this.Duration,
                            BlinkTime = this.BlinkTime
                        };
                    }

                    /// <summary>
                    ///  Wczytanie definicji LED
                    /// </summary>
                    public void ReadValues(XmlNode node)
                    {
                        // A missing Led element leaves the current values, so a device with no
                        // stored setting keeps its constructor defaults.
                        if (node == null)
                            return;

                        // Expected text is "action,color,duration,blink", with both times in
                        // tenths of a second. For example "3,2,20,0" gives Impuls, Green, 2.0 s
                        // and 0.0 s.
                        string[] elem = node.InnerText.Split(',');
                        // Text with any other number of parts is ignored and the current values
                        // are kept. A value that is not a number throws, and the exception reaches
                        // the caller.
                        if (elem.Length == 4)
                        {
                            // The casts do not check range, so a byte beyond the last enum member
                            // is stored as an undefined enum value.
                            Action = (OsdpAction)Convert.ToByte(elem[0]);
                            Color = (OsdpColor)Convert.ToByte(elem[1]);
                            // Dividing by 10.0M turns the stored tenths back into seconds, so "20"
                            // becomes 2.0.
                            Duration = Convert.ToDecimal(elem[2]) / 10.0M;
                            BlinkTime = Convert.ToDecimal(elem[3]) / 10.0M;
                        }
                    }

                    /// <summary>
                    ///  Zapisanie definicji LED
                    /// </summary>
                    public XmlNode WriteValues(ref XmlDocument doc)
                    {
                        XmlNode led = doc.CreateElement("Led");
                        // Mirror of ReadValues: numeric action, numeric colour, then both times
                        // multiplied by 10 and rounded to unsigned integers. For example Impuls,
                        // Red, 2.0 and 0.0 gives "3,1,20,0". A negative time throws.
                        led.InnerText = String.Format("{0},{1},{2},{3}",
                            (byte)Action,
                            (byte)Color,
                            Convert.ToUInt32(Duration * 10.0M),
                            Convert.ToUInt32(BlinkTime * 10.0M));
                        // The element is only created from the document and is not attached here.
                        // The caller has to append it.
                        return led;
                    }
                    #endregion
                }

                /// <summary>
                ///  Ustawienia pod definicję Buzzer-a
                /// </summary>
                public class Buzzer
                {
                    #region Public fields

                    /// <summary>
                    ///  Akcja podejmowana
                    /// </summary>
                    public OsdpAction Action;
                    /// <summary>
                    ///  Czas wyświetlany dźwięk (gdy impuls)
                    /// </summary>
                    public decimal Duration;
                    /// <summary>
                    ///  Czas mrugania dźwięku (gdy mruganie)
                    /// </summary>
                    public decimal BlinkTime;
                    /// <summary>
                    ///  Ilość mrugnięć dźwięku (gdy mruganie), 0 - bezterminowo
                    /// </summary>
                    public uint BlinkNum;
                    #endregion

                    #region Public constructor

                    /// <summary>
                    ///  Domyślny konstruktor rekordu
                    /// </summary>
                    public Buzzer()
                    {
                        // With no action, the buzzer stays silent until it is configured.
                        Action = OsdpAction.None;
                        Duration = 0.0M;
                        BlinkTime = 0.0M;
                        BlinkNum = 0;
                    }

                    /// <summary>
                    ///  Konstruktor rekordu z właściwościami
                    /// </summary>
                    public Buzzer(OsdpAction action, decimal duration, decimal blink_time, uint blink_num)
                    {
                        // The values are stored without range checks. Times are in seconds and
                        // must not be negative, because WriteValues converts them to unsigned
                        // integers.
                        Action = action;
                        Duration = duration;
                        BlinkTime = blink_time;
                        BlinkNum = blink_num;
                    }

                    /// <summary>
                    /// Funkcja kopiująca definicję zadania do innego urządzenia
                    /// </summary>
                    public Buzzer Copy()
                    {
                        // Returns a separate instance so that two devices never share one Buzzer
                        // object.
                        return new Buzzer()
                        {
                            Action = this.Action,
                            Duration = this.Duration,
                            BlinkTime = this.BlinkTime,
                            BlinkNum = this.BlinkNum
                        };
                    }

                    /// <summary>
                    ///  Wczytanie definicji Buzzer
                    /// </summary>
                    public void ReadValues(XmlNode node)
                    {
                        // A missing Buzzer element leaves the current values unchanged.
                        if (node == null)
                            return;

                        // Expected text is "action,duration,blink,count", with both times in
                        // tenths of a second. For example "3,4,0,0" gives Impuls, 0.4 s, 0.0 s and
                        // a count of 0. Any other number of parts is ignored.
                        string[] elem = node.InnerText.Split(',');
                        if (elem.Length == 4)
                        {
                            Action = (OsdpAction)Convert.ToByte(elem[0]);
                            Duration = Convert.ToDecimal(elem[1]) / 10.0M;
                            BlinkTime = Convert.ToDecimal(elem[2]) / 10.0M;
                            // The count is stored as is, without scaling to tenths.
                            BlinkNum = Convert.ToUInt32(elem[3]);
                        }
                    }

                    /// <summary>
                    ///  Zapisanie definicji Buzzer
                    /// </summary>
                    public XmlNode WriteValues(ref XmlDocument doc)
                    {
                        XmlNode buzzer = doc.CreateElement("Buzzer");
                        // The field order here, with no colour and a count last, must match
                        // ReadValues exactly. For example Impuls with 0.8 s gives "3,8,0,0".
                        buzzer.InnerText = String.Format("{0},{1},{2},{3}",
                            (byte)Action,
                            Convert.ToUInt32(Duration * 10.0M),
                            Convert.ToUInt32(BlinkTime * 10.0M),
                            BlinkNum);
                        // The element is only created from the document and is not attached here.
                        // The caller has to append it.
                        return buzzer;
                    }
                    #endregion
                }
                #endregion
            }

            /// <summary>
            /// Identyfikacja akcji na LED-zie/Buzzer-ze
            /// </summary>
            public enum OsdpAction
            {
                /// <summary>
                /// Stored in files by numeric value, with None = 0 up to Blink = 4. New members
                /// must be added at the end so that existing files keep their meaning.
                /// </summary>
                None,
                Off,
                On,
                Impuls,
                Blink,
            }

            /// <summary>
            /// Identyfikacja koloru na LED-zie
            /// </summary>
            public enum OsdpColor
            {
                /// <summary>
                /// Stored by numeric value from Black = 0 to White = 7, so the order of the members
                /// must not change.
                /// </summary>
                Black,
                Red,
                Green,
                Amber,
                Blue,
                Magenta,
                Cyan,
                White,
            }

            #endregion
        }

        #endregion
    }
}
