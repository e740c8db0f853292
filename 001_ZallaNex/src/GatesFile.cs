/*
 * Keeps the settings of eight gates, each with two readers, in an in-memory array backed by a
 * SQLite table with one row per GateID 0 to 7. Initialize must run first: it builds the table when
 * missing or on request, or else reads TTableStatus and rebuilds on a version mismatch, then
 * stamps TTableStatus and loads every row into the array. Save updates one row and then replaces
 * the array entry, while Get, PrintRecord, PrintAll and GeteUsedCount read only the array.
 * GateConfig turns its alarm and event bit masks into separator-joined names.
 */
using System;
using System.Data.SQLite;

namespace ZallaNex
{
    /// <summary>
    /// One gate's settings; ID_Mode and AccessLevel hold one entry per reader, index 0 and 1,
    /// matching the IDMode_0/1 and AccessLevel_0/1 columns.
    /// </summary>
    public class GateConfig
    {
        /// <summary>
        /// Bound to GateConfigFile.NUM_GATE, so it is 8 and follows any change there.
        /// </summary>
        public const int MAX_GATES = GateConfigFile.NUM_GATE;

        /// <summary>
        /// Stored as a TINYINT per reader; Initialize casts the stored byte straight back, so any
        /// value up to 255 loads, named or not.
        /// </summary>
        public enum IDMode
        {
            Disabled    = 0,
            ExitButton  = 1,
            Badge       = 2,
            Pin         = 3,
            BadgePin    = 4,
            DoubleBadge = 5,
            Null        =255
        }

        public enum SilentAlm
        {
            Disabled    = 0,
            PinPlusOne  = 1
        }

        public enum LocalApb
        {
            Disabled    = 0,
            In_Out      = 1,
            Time        = 2
        }

        /// <summary>
        /// Bit flags tested against AlarmMask; AlarmMaskAsString names only the six lowest of them.
        /// </summary>
        public enum AlmMask
        {
            IntrusionAlm        = 0x01,
            LeftOpenAlm         = 0x02,
            NoTransitAlm        = 0x04,
            SilentAlm           = 0x08,
            SabotageAlm         = 0x10,
            CommunicationAlarm  = 0x20,
            PreAlarm            = 0x800000
        }

        /// <summary>
        /// Bit flags tested against EventMask; EventMaskAsString names all fourteen, in
        /// alphabetical order rather than bit order.
        /// </summary>
        public enum EvtMask
        {
            AccessDenied            = 0x0001,
            WrongFacilityCode       = 0x0002,
            TransitDone             = 0x0004,
            DoorClose               = 0x0008,
            GateState               = 0x0010,
            RemoteOpenCmd           = 0x0020,
            IDModeModified          = 0x0040,
            AccessLevelModified     = 0x0080,
            ExternalEvent           = 0x0100,
            PinUnknow               = 0x0200,
            ExitButtonCmd           = 0x0400,
            DoorOpen                = 0x0800,
            OnOffLine               = 0x1000,
            BatteryStatus           = 0x2000
        }


        /// <summary>
        /// NotUsed is the value GeteUsedCount skips when counting gates in use.
        /// </summary>
        public enum GateFuntion // Function
        {
            NotUsed         = 0,
            Normal          = 1,
            FreeAccees      = 2,
            Locked          = 3,
            FirstAccess     = 4
        }

        public GateFuntion  Function;
        public IDMode[]     ID_Mode;
        public byte[]       AccessLevel;
        /// <summary>
        /// Time values are stored and read as plain integers; PrintRecord labels them as seconds.
        /// </summary>
        public uint         UnlockTime;
        public uint         MaxOpenTime;
        public uint         MaxTransactionTime;
        public uint         PreAlarmTime;
        /// <summary>
        /// AlarmMask holds AlmMask bits and EventMask holds EvtMask bits, saved and loaded as
        /// INTEGER columns.
        /// </summary>
        public uint         AlarmMask;
        public uint         EventMask;
        public SilentAlm    SilentAlarm;
        public LocalApb     LocalAPB;
        public uint         LocalAPBTime;
        public uint         MaxPinError;
        public uint         PinErrorLockTime;

        
        /// <summary>
        /// Allocates the two per-reader slots; every other field starts at zero, so a new gate has
        /// Function NotUsed and both ID modes Disabled.
        /// </summary>
        public GateConfig()
        {
            ID_Mode     = new IDMode[2];
            AccessLevel = new byte[2];
        }

        public bool EventEnabled(EvtMask mask)
        {
            // A nonzero result after masking means the bit is set; for example EventMask 0x0005
            // enables AccessDenied and TransitDone.
            return Convert.ToBoolean(this.EventMask & (uint)mask);
        }
        public bool AlarmEnabled(AlmMask mask)
        {
            // Example: AlarmMask 0x11 enables IntrusionAlm and SabotageAlm, and a mask of 0
            // enables none.
            return Convert.ToBoolean(this.AlarmMask & (UInt16)mask);
        }
        public string AlarmMaskAsString()
        {
            return AlarmMaskAsString("|");
        }
        /// <summary>
        /// Appends each enabled flag's name in bit order, putting sep only before the second and
        /// later names; AlarmMask 0x11 gives "IntrusionAlm|SabotageAlm", and no matching bits give
        /// an empty string. PreAlarm is not checked here.
        /// </summary>
        public string AlarmMaskAsString(string sep)
        {
            string innerString = "";
            if (AlarmEnabled(AlmMask.IntrusionAlm))
            {
                innerString += ((innerString != "") ? sep : "") + (AlmMask.IntrusionAlm).ToString();
            }
            if (AlarmEnabled(AlmMask.LeftOpenAlm))
            {
                innerString += ((innerString != "") ? sep : "") + (AlmMask.LeftOpenAlm).ToString();
            }
            if (AlarmEnabled(AlmMask.NoTransitAlm))
            {
                innerString += ((innerString != "") ? sep : "") + (AlmMask.NoTransitAlm).ToString();
            }
            if (AlarmEnabled(AlmMask.SilentAlm))
            {
                innerString += ((innerString != "") ? sep : "") + (AlmMask.SilentAlm).ToString();
            }
            if (AlarmEnabled(AlmMask.SabotageAlm))
            {
                innerString += ((innerString != "") ? sep : "") + (AlmMask.SabotageAlm).ToString();
            }
            if (AlarmEnabled(AlmMask.CommunicationAlarm))
            {
                innerString += ((innerString != "") ? sep : "") + (AlmMask.CommunicationAlarm).ToString();
            }
                  
            return innerString;
        }
        public string EventMaskAsString()
        {
            return EventMaskAsString("|");
        }
        /// <summary>
        /// Same joining as AlarmMaskAsString but in alphabetical name order; EventMask 0x0005 gives
        /// "AccessDenied|TransitDone".
        /// </summary>
        public string EventMaskAsString(string sep)
        {
            string innerString = "";
            if (EventEnabled(EvtMask.AccessDenied))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.AccessDenied).ToString();
            }
            if (EventEnabled(EvtMask.AccessLevelModified))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.AccessLevelModified).ToString();
            }
            if (EventEnabled(EvtMask.BatteryStatus))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.BatteryStatus).ToString();
            }
            if (EventEnabled(EvtMask.DoorClose))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.DoorClose).ToString();
            }
            if (EventEnabled(EvtMask.DoorOpen))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.DoorOpen).ToString();
            }
            if (EventEnabled(EvtMask.ExitButtonCmd))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.ExitButtonCmd).ToString();
            }
            if (EventEnabled(EvtMask.ExternalEvent))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.ExternalEvent).ToString();
            }
            if (EventEnabled(EvtMask.GateState))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.GateState).ToString();
            }
            if (EventEnabled(EvtMask.IDModeModified))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.IDModeModified).ToString();
            }
            if (EventEnabled(EvtMask.OnOffLine))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.OnOffLine).ToString();
            }
            if (EventEnabled(EvtMask.PinUnknow))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.PinUnknow).ToString();
            }
            if (EventEnabled(EvtMask.RemoteOpenCmd))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.RemoteOpenCmd).ToString();
            }
            if (EventEnabled(EvtMask.TransitDone))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.TransitDone).ToString();
            }
            if (EventEnabled(EvtMask.WrongFacilityCode))
            {
                innerString += ((innerString != "") ? sep : "") + (EvtMask.WrongFacilityCode).ToString();
            }

            return innerString;
        }
    }

    /// <summary>
    /// A fixed table: DynamicTable is false, so Clear returns true without deleting rows.
    /// </summary>
    public class GateConfigFile:DataFile
    {
        /// <summary>
        /// Compared with TGateConfigVer in TTableStatus; any difference makes Initialize call
        /// ConvertTable.
        /// </summary>
        public const Int32 DB_TABLE_VERSION     = 1;
        public const String DB_TABLE_NAME       = "TGateConfig";

        public const int NUM_GATE               = 8;
        public const int NUM_GATE_READER        = 2;
        /// <summary>
        /// 8 gates times 2 readers gives 16 readers in total.
        /// </summary>
        public const int NUM_TOTAL_READERS      = NUM_GATE * NUM_GATE_READER;

        /// <summary>
        /// Holds NUM_GATE entries indexed by GateID, filled with defaults by the constructor, so
        /// Get returns a non-null config for any id in range even before Initialize.
        /// </summary>
        private GateConfig[] gateArray;
                
        /// <summary>
        /// Touches no database; the array stays at defaults until Initialize loads the stored
        /// values.
        /// </summary>
        public GateConfigFile(String conn_string)
        {
            TableName           = GateConfigFile.DB_TABLE_NAME;
            dbConnString        = conn_string;
            DynamicTable        = false;
            gateArray           = new GateConfig[GateConfigFile.NUM_GATE];
            for (int i = 0; i < NUM_GATE; i++)
                gateArray[i] = new GateConfig();
        }

        /// <summary>
        /// Recreates the table with every column defaulting to 0 and one row per gate, so each
        /// Save's UPDATE finds its row; Count becomes 8.
        /// </summary>
        private void CreateTable(SQLiteConnection dbConn)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {
                // Dropping first makes this a reset: every stored gate setting is lost.
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}", TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format(@"CREATE TABLE {0} (
                                                GateID              INTEGER NOT NULL UNIQUE,
                                                Function            TINYINT NOT NULL DEFAULT 0,
                                                IDMode_0            TINYINT NOT NULL DEFAULT 0,
                                                IDMode_1            TINYINT NOT NULL DEFAULT 0,
                                                AccessLevel_0       TINYINT NOT NULL DEFAULT 0,
                                                AccessLevel_1       TINYINT NOT NULL DEFAULT 0,
                                                UnlockTime          INTEGER NOT NULL DEFAULT 0,
                                                MaxOpenTime         INTEGER NOT NULL DEFAULT 0,
                                                MaxTransactionTime  INTEGER NOT NULL DEFAULT 0,
                                                PreAlarmTime        INTEGER NOT NULL DEFAULT 0,
                                                AlarmMask           INTEGER NOT NULL DEFAULT 0,
                                                EventMask           INTEGER NOT NULL DEFAULT 0,
                                                SilentAlarm         TINYINT NOT NULL DEFAULT 0,
                                                LocalAPB            TINYINT NOT NULL DEFAULT 0,
                                                LocalAPBTime        INTEGER NOT NULL DEFAULT 0,
                                                MaxPinError         INTEGER NOT NULL DEFAULT 0,
                                                PinErrorLockTime    INTEGER NOT NULL DEFAULT 0)", TableName);
                cmd.ExecuteNonQuery();
                
                // GateIDs 0 to 7 are listed literally to match NUM_GATE = 8, so a different gate
                // count needs this list changed as well.
                cmd.CommandText = String.Format("INSERT INTO {0} (GateID) VALUES (0), (1), (2), (3), (4), (5), (6), (7)", TableName);
                cmd.ExecuteNonQuery();
                
                base.UpdateCount(cmd);
            }
        }
        /// <summary>
        /// Opens its own connection and does not catch exceptions, so failures reach the caller.
        /// </summary>
        public void ConvertTable(int old_version)
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
            {
                dbConn.Open();
                ConvertTable(dbConn, old_version);
                dbConn.Close();
            }            
        }
        /// <summary>
        /// Moves the current table aside as a _BAK copy, builds a fresh default table and drops the
        /// copy, so conversion resets every gate to defaults.
        /// </summary>
        public void ConvertTable(SQLiteConnection dbConn, int old_version)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {
                // Removes a backup left by an earlier run so the rename below does not fail on an
                // existing name.
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format("ALTER TABLE {0} RENAME TO {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                CreateTable(dbConn);

                // The backup is discarded without copying any rows back into the new table.
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                UpdateCount(cmd);
            }
        }
        /// <summary>
        /// Returns false when the connection cannot be opened; the inner overload logs and reports
        /// its own failures.
        /// </summary>
        public bool Initialize(bool init)
        {
            bool ret_val = false;
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();
                    ret_val = Initialize(dbConn, init);
                    dbConn.Close();
                }
            }
            catch
            {
            }
            return ret_val;
        }
        /// <summary>
        /// Passing init as true forces a rebuild that wipes stored settings. Requires a
        /// TTableStatus table whose first row holds TGateConfigInit and TGateConfigVer; it is read
        /// when the gate table already exists and updated on both paths.
        /// </summary>
        public bool Initialize(SQLiteConnection dbConn, bool init)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                {
                    // Builds the table when it is missing or when init asks for it; on this path
                    // initialized becomes true without reading TTableStatus.
                    if (!(FilesSQL.TableExists(dbConn, TableName)) || init)
                    {
                        CreateTable(dbConn);

                        initialized = true;

                        SysLog.Write(SysLog.LogType.Warning, "Access Data", "GateConfig table has been initialized.");
                    }
                    // Convert if necessary
                    else
                    {
                        // Only the first row of TTableStatus is read.
                        cmd.CommandText = String.Format("SELECT TGateConfigInit, TGateConfigVer FROM {0}", "TTableStatus");
                        Int32 db_ver;
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            dr.Read();
                            initialized = Convert.ToBoolean(dr["TGateConfigInit"]);
                            db_ver      = Convert.ToInt32(dr["TGateConfigVer"]);
                        }
                        
                        // Any mismatch, older or newer, rebuilds the table with default values.
                        if (db_ver != GateConfigFile.DB_TABLE_VERSION)  // Requires converting
                        {
                            ConvertTable(dbConn, db_ver); // Will use latest
                        }
                    }

                    // Runs on both paths and stamps the status row as initialized at the current
                    // version even when the stored flag was 0; the initialized field keeps the
                    // value read above until the next call.
                    cmd.CommandText = String.Format("UPDATE {0} SET TGateConfigInit = {1}, TGateConfigVer = {2}", "TTableStatus", 1, GateConfigFile.DB_TABLE_VERSION);
                    cmd.ExecuteNonQuery();
                    
                    cmd.CommandText = String.Format("SELECT * FROM {0}", TableName);

                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            Int32 gate_id = Convert.ToInt32(dr["GateID"]);

                            // Rows with a GateID outside 0 to 7 are skipped, and gates without a
                            // row keep their earlier in-memory values.
                            if (gate_id >= 0 && gate_id < GateConfigFile.NUM_GATE)
                            {
                                // Each stored byte is cast straight to its enum, so values that
                                // match no member still load as unnamed numbers.
                                gateArray[gate_id].Function             = (GateConfig.GateFuntion)Convert.ToByte(dr["Function"]);
                                gateArray[gate_id].ID_Mode[0]           = (GateConfig.IDMode)Convert.ToByte(dr["IDMode_0"]);
                                gateArray[gate_id].ID_Mode[1]           = (GateConfig.IDMode)Convert.ToByte(dr["IDMode_1"]);

                                gateArray[gate_id].AccessLevel[0]       = Convert.ToByte(dr["AccessLevel_0"]);
                                gateArray[gate_id].AccessLevel[1]       = Convert.ToByte(dr["AccessLevel_1"]);

                                gateArray[gate_id].UnlockTime           = Convert.ToUInt32(dr["UnlockTime"]);
                                gateArray[gate_id].MaxOpenTime          = Convert.ToUInt32(dr["MaxOpenTime"]);
                                gateArray[gate_id].MaxTransactionTime   = Convert.ToUInt32(dr["MaxTransactionTime"]);
                                gateArray[gate_id].PreAlarmTime         = Convert.ToUInt32(dr["PreAlarmTime"]);
                                
                                gateArray[gate_id].AlarmMask            = Convert.ToUInt32(dr["AlarmMask"]);
                                gateArray[gate_id].EventMask            = Convert.ToUInt32(dr["EventMask"]);

                                gateArray[gate_id].SilentAlarm          = (GateConfig.SilentAlm)Convert.ToByte(dr["SilentAlarm"]);
                                gateArray[gate_id].LocalAPB             = (GateConfig.LocalApb)Convert.ToByte(dr["LocalAPB"]);
                                gateArray[gate_id].LocalAPBTime         = Convert.ToUInt32(dr["LocalAPBTime"]);
                                gateArray[gate_id].MaxPinError          = Convert.ToUInt32(dr["MaxPinError"]);
                                gateArray[gate_id].PinErrorLockTime     = Convert.ToUInt32(dr["PinErrorLockTime"]);
                            }
                        }
                    }
                    // Counts every row in the table, including any skipped above.
                    base.UpdateCount(cmd);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, including a missing TTableStatus, is logged with message and stack
                // trace and gives false; gates already read before the failure stay updated in the
                // array.
                SysLog.Write(SysLog.LogType.Error, "Access Data", String.Format("Unable to initialize table [{2}]. {0}\r\n{1}", e.Message, e.StackTrace, TableName));
                return false;
            }
        }
        /// <summary>
        /// Writes every field of gate to row gate_id, then stores that same object reference in the
        /// array, so later edits to the caller's object show through Get without another Save.
        /// </summary>
        public DataFile.FileResult Save(int gate_id, GateConfig gate) // Save record
        {
            // Out-of-range ids give EDATAINVALID before any database access.
            if (gate_id < 0 || gate_id >= NUM_GATE)
                return FileResult.EDATAINVALID;

            string sqlString;

            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        string mod_str =        @"Function = {0}, IDMode_0 = {1}, IDMode_1 = {2}, AccessLevel_0 = {3}, AccessLevel_1 = {4}, UnlockTime = {5},
                                                     MaxOpenTime = {6}, MaxTransactionTime = {7}, PreAlarmTime = {8}, AlarmMask = {9}, EventMask = {10},
                                                     SilentAlarm = {11}, LocalAPB = {12}, LocalAPBTime = {13}, MaxPinError = {14}, PinErrorLockTime = {15}";
                        // Enum fields are written as their byte values and the rest as decimal
                        // numbers; gate's ID_Mode and AccessLevel must have at least two entries,
                        // or the resulting exception gives EFILEEXCEPTION.
                        sqlString               = String.Format(mod_str,
                                                    Convert.ToByte(gate.Function), 
                                                    Convert.ToByte(gate.ID_Mode[0]), 
                                                    Convert.ToByte(gate.ID_Mode[1]),
                                                    gate.AccessLevel[0],
                                                    gate.AccessLevel[1],
                                                    gate.UnlockTime,
                                                    gate.MaxOpenTime,
                                                    gate.MaxTransactionTime,
                                                    gate.PreAlarmTime,
                                                    gate.AlarmMask,
                                                    gate.EventMask,
                                                    Convert.ToByte(gate.SilentAlarm),
                                                    Convert.ToByte(gate.LocalAPB),
                                                    gate.LocalAPBTime,
                                                    gate.MaxPinError,
                                                    gate.PinErrorLockTime);

                        // Changes only an existing row; if no row has this GateID nothing changes,
                        // yet the array is still updated and FILEOK is returned.
                        cmd.CommandText         = String.Format("UPDATE {0} SET {1} WHERE GateID = {2}", TableName, sqlString, gate_id);
                            
                        cmd.ExecuteNonQuery();

                        UpdateCount(cmd);
                    }
                    dbConn.Close();
                    // Reached only after the UPDATE ran without throwing, so a failed save leaves
                    // the in-memory gate as it was.
                    gateArray[gate_id] = gate;
                    return FileResult.FILEOK;
                }
            }
            catch (Exception e)
            {
                // Failures go to the console, not to SysLog, and give EFILEEXCEPTION.
                OEConsole.WriteLine(e.Message);
                return FileResult.EFILEEXCEPTION;
            }
        }
        /// <summary>
        /// Prints the in-memory values, not the table contents; an out-of-range id prints nothing.
        /// </summary>
        public void PrintRecord(int gate_id)
        {
            if (gate_id < 0 || gate_id >= NUM_GATE)
                return;

            OEConsole.WriteLine("Gate ID                     : " + gate_id.ToString());
            OEConsole.WriteLine("Function                    : " + gateArray[gate_id].Function.ToString());
            OEConsole.WriteLine("ID Mode [0]                 : " + gateArray[gate_id].ID_Mode[0].ToString());
            OEConsole.WriteLine("ID Mode [1]                 : " + gateArray[gate_id].ID_Mode[1].ToString());
            OEConsole.WriteLine("Access level [0]            : " + gateArray[gate_id].AccessLevel[0].ToString());
            OEConsole.WriteLine("Access level [1]            : " + gateArray[gate_id].AccessLevel[1].ToString());
            OEConsole.WriteLine("Unlock Time (sec)           : " + gateArray[gate_id].UnlockTime.ToString());
            OEConsole.WriteLine("Max Open Time (sec)         : " + gateArray[gate_id].MaxOpenTime.ToString());
            OEConsole.WriteLine("Max Transaction Time (sec)  : " + gateArray[gate_id].MaxTransactionTime.ToString());
            OEConsole.WriteLine("PreAlarm Time (sec)         : " + gateArray[gate_id].PreAlarmTime.ToString());
            OEConsole.WriteLine("Silent Alarm                : " + gateArray[gate_id].SilentAlarm.ToString());
            OEConsole.WriteLine("Local APB                   : " + gateArray[gate_id].LocalAPB.ToString());
            OEConsole.WriteLine("Local APB Time (sec)        : " + gateArray[gate_id].LocalAPBTime.ToString());
            OEConsole.WriteLine("Max Pin Error               : " + gateArray[gate_id].MaxPinError.ToString());
            OEConsole.WriteLine("Pin Error Lock Time (sec)   : " + gateArray[gate_id].PinErrorLockTime.ToString());
            OEConsole.WriteLine("Alarm Mask                  : " + gateArray[gate_id].AlarmMaskAsString());
            OEConsole.WriteLine("Event Mask                  : " + gateArray[gate_id].EventMaskAsString());
            OEConsole.NewLine();
        }

        /// <summary>
        /// After each gate it waits for a key: Enter moves on to the next gate, and any other key
        /// ends the listing.
        /// </summary>
        public void PrintAll()
        {
            OEConsole.NewLine();
            OEConsole.WriteLine("-----------------  GATE LIST -----------------");
            OEConsole.NewLine();
            for (int i = 0; i < NUM_GATE; i++)
            {
                OEConsole.NewLine();
                PrintRecord(i);

                if (OEConsole.ReadCharNoEcho() != '\r')
                    return;
            }
        }
        /// <summary>
        /// Returns the live array entry, so changes to it alter the cached config but reach the
        /// database only through Save.
        /// </summary>
        public GateConfig Get(int gate_id)
        {
            if (gate_id >= 0 && gate_id < NUM_GATE)
                return gateArray[gate_id];
            else
                return null;
        }
        /// <summary>
        /// Counts from memory the gates whose Function is not NotUsed; right after a fresh
        /// CreateTable and Initialize the result is 0.
        /// </summary>
        public int GeteUsedCount()
        {
            int count = 0;
            for (int i = 0; i < NUM_GATE; i++)
            {
                if (gateArray[i].Function != GateConfig.GateFuntion.NotUsed)
                    count++;
            }
            return count;
        }
    }
}
