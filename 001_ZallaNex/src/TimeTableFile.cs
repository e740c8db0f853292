/*
 * Stores access-control timetables in two SQLite tables, with one ID row per timetable in the main
 * table and one row per interval in a companion table holding the start and end times as TimeSpan
 * ticks plus a day bitmask. Initialize must run before use: it creates both tables or upgrades
 * them and records the state in TTableStatus. Add, Remove and Get then open a fresh connection per
 * call and go through the shared Insert and FormatTimeTable helpers. CheckTimeTable loads a
 * timetable through Get and tests the current time against it. ACException is a separate holder of
 * dated exception ranges.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using static ZallaNex.FilesSQL;

namespace ZallaNex
{
    /// <summary>
    /// Reads and writes TimeTable records split across two tables that share the ID column. Every
    /// public operation builds its own SQLiteConnection from dbConnString, so instances hold no
    /// open connection between calls.
    /// </summary>
    public class TimeTableFile : DataFile
    {
        /// <summary>
        /// Compared with the TTimeTableVer value stored in TTableStatus during Initialize; any
        /// other stored value triggers ConvertTable.
        /// </summary>
        public const int DB_TABLE_VERSION = 1;

        public const string DB_TABLE_NAME = "TTimeTable";
        /// <summary>
        /// Holds up to TimeTable.NUM_TT_INTERVAL rows per timetable ID, keyed by IntervalID.
        /// </summary>
        public const string DB_TABLE2_NAME = "TTimeTableInterval";

        private String Table2Name;

        /// <summary>
        /// Only stores names and the connection string; nothing touches the database until
        /// Initialize or another operation runs.
        /// </summary>
        public TimeTableFile(string conn_string)
        {
            TableName = DB_TABLE_NAME;
            Table2Name = DB_TABLE2_NAME;
            dbConnString = conn_string;
            DynamicTable = true;
        }

        /// <summary>
        /// Opens its own connection and runs the conversion on it, for callers that have no
        /// connection open.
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
        /// Rebuilds both tables on an open connection. The order matters: old backups are dropped
        /// first so the renames cannot collide, then the current tables become _BAK and fresh ones
        /// are created. The old_version argument does not influence the steps.
        /// </summary>
        public void ConvertTable(SQLiteConnection dbConn, int old_version)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {

                // Drop BAK table
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", Table2Name);
                cmd.ExecuteNonQuery();

                // Rename current table as _BAK
                cmd.CommandText = String.Format("ALTER TABLE {0} RENAME TO {0}_BAK", TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("ALTER TABLE {0} RENAME TO {0}_BAK", Table2Name);
                cmd.ExecuteNonQuery();

                // Release index names kept by renamed tables
                cmd.CommandText = "DROP INDEX IF EXISTS IDTimetable_Index";
                // SQLite index names are unique across the whole schema, and renamed tables keep
                // their indexes under the same names. Without these drops, the CREATE INDEX
                // statements in CreateTable would fail with a name clash.
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DROP INDEX IF EXISTS IDTimetable_Interval_Index";
                cmd.ExecuteNonQuery();

                // Create blank tables
                CreateTable(dbConn);

                // Drop BAK tables
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                // Nothing copies rows from the _BAK tables into the new ones, so after these drops
                // both tables are empty once a conversion finishes.
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", Table2Name);
                cmd.ExecuteNonQuery();

                UpdateCount(cmd);
            }

        }

        // Crate tables according to DB file
        private void CreateTable(SQLiteConnection dbConn)
        {

            // Drops and recreates both tables with their indexes, so calling it on existing tables
            // discards all stored timetables.
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {

                // Drop main table and create new from defined list
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}", TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("CREATE TABLE {0} (ID INTEGER NOT NULL UNIQUE)", TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("CREATE UNIQUE INDEX IDTimetable_Index ON {0} (ID ASC)", TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}", Table2Name);
                cmd.ExecuteNonQuery();

                // Times are stored as TimeSpan.Ticks in BIGINT columns. No constraint stops
                // duplicate (ID, IntervalID) pairs; Insert avoids them by deleting every row of an
                // ID before writing it again.
                cmd.CommandText = String.Format(@"CREATE TABLE {0} (
                                                ID           INTEGER   NOT NULL DEFAULT (0),
                                                IntervalID   SMALLINT  NOT NULL DEFAULT (0),
                                                ValidFrom    BIGINT    NOT NULL DEFAULT (0),
                                                ValidTo      BIGINT    NOT NULL DEFAULT (0),
                                                DayMask      TINYINT   NOT NULL DEFAULT (0))", Table2Name);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("CREATE INDEX IDTimetable_Interval_Index ON {0} (ID ASC)", Table2Name);
                cmd.ExecuteNonQuery();

                // Update file status
                UpdateCount(cmd);
            }
        }

        // Create database and tables
        public bool Initialize(bool init)
        {           
            // Returns false both when initialization fails and when opening the connection throws,
            // since the empty catch leaves init_val at false.
            bool init_val = false;

            try
            {

                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    init_val = Initialize(dbConn, init);

                    dbConn.Close();
                }

            }
            catch
            {
            }

            return init_val;
        }


        /// <summary>
        /// Creates the tables when either one is missing or init is true. Otherwise it reads the
        /// stored flags and converts on a version mismatch. In both cases it then writes the
        /// current version to TTableStatus. Failures are logged and reported as false rather than
        /// thrown.
        /// </summary>
        public bool Initialize(SQLiteConnection dbConn, bool init)
        {
            try
            {
                int version = 0;

                // Update
                using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                {
                    // Check if table exists    
                    if (!FilesSQL.TableExists(dbConn, TableName) || !FilesSQL.TableExists(dbConn, Table2Name) || init)
                    {
                        // Wipes any existing table of the pair, so a missing interval table also
                        // empties the main table.
                        CreateTable(dbConn);
                        initialized = true;
                        SysLog.Write(SysLog.LogType.Warning, "Access Data", "Timetable table has been initialized.");
                    }
                    else
                    {
                        // Check if requires upgrade            
                        cmd.CommandText = String.Format("SELECT TTimeTableInit, TTimeTableVer FROM {0}", "TTableStatus");

                        using (SQLiteDataReader sqlData = cmd.ExecuteReader())
                        {
                            // The result of Read is not checked. If TTableStatus has no row,
                            // reading the columns throws, and the outer catch logs the error and
                            // returns false.
                            sqlData.Read();

                            initialized = Convert.ToBoolean(sqlData["TTimeTableInit"]);
                            version = Convert.ToInt32(sqlData["TTimeTableVer"]);
                        }

                        // Any difference triggers a rebuild, whether the stored version is older
                        // or newer.
                        if (version != DB_TABLE_VERSION)
                        {
                            ConvertTable(dbConn, version);
                        }
                    }

                    // Update table status
                    cmd.CommandText = String.Format("UPDATE {0} SET TTimeTableInit = {1}, TTimeTableVer = {2}",
                                                        "TTableStatus", 1, DB_TABLE_VERSION);
                    // The UPDATE has no WHERE clause, so it sets these two columns on every row of
                    // TTableStatus.
                    cmd.ExecuteNonQuery();
                    UpdateCount();
                }

                return true;

            }
            catch (Exception ex)
            {
                // The format places the table names in slots 2 and 3 and the exception text in
                // slots 0 and 1.
                SysLog.Write(SysLog.LogType.Error, "Access Data", String.Format("Unable to initialize table [{2} / {3}]. {0}\r\n{1}", ex.Message, ex.StackTrace, TableName, Table2Name));
                return false;
            }
        }


        /// <summary>
        /// Loads the record with Get; when Get returns null, the public overload prints nothing.
        /// </summary>
        private void PrintRecord(ushort id)
        {
            PrintRecord(Get(id));
        }

        /// <summary>
        /// Prints the ID and then every interval slot, including unused ones where From equals To.
        /// </summary>
        public void PrintRecord(TimeTable record)
        {
            if (record == null)
                return;

            OEConsole.WriteLine(String.Format("TimeTabe ID : {0}", record.ID));

            for (int ii = 0; ii < TimeTable.NUM_TT_INTERVAL; ii++)
            {
                // Each TimeSpan prints as two-digit hours, minutes and seconds, and the mask
                // prints as two hex digits. For example, a From of 8 hours with DayMask 62 prints
                // "From : 08:00:00, ... Day Mask = 3E".
                OEConsole.WriteLine(String.Format("From : {0:d2}:{1:d2}:{2:d2}, To : {3:d2}:{4:d2}:{5:d2}, Day Mask = {6:X2}",
                    record.From[ii].Hours, record.From[ii].Minutes, record.From[ii].Seconds,
                    record.To[ii].Hours, record.To[ii].Minutes, record.To[ii].Seconds, record.DayMask[ii]));
            }



            OEConsole.NewLine();
        }


        /// <summary>
        /// Lists every timetable, pausing after each one. Any exception ends the listing silently
        /// through the empty catch.
        /// </summary>
        public void PrintAll()
        {
            try
            {

                OEConsole.NewLine();
                OEConsole.WriteLine("-----------------  TIMETABLE LIST -----------------");
                OEConsole.WriteLine("Timetable Count  : " + Count);
                OEConsole.NewLine();

                // A single TimeTable instance is reused for every record, so FormatTimeTable
                // overwrites its slots on each pass.
                TimeTable tTable = new TimeTable();


                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                     
                        // Load records
                        cmd.CommandText = String.Format("SELECT * FROM {0}", TableName);

                        using (SQLiteDataReader sqlData = cmd.ExecuteReader())
                        {

                            while (sqlData.Read())
                            {

                                int id = Convert.ToInt32(sqlData["ID"]);

                                // A second command runs on the same connection while the outer
                                // reader is still open, which lets the intervals load row by row
                                // without reading the whole ID list first.
                                using (SQLiteCommand cmdTT = new SQLiteCommand(dbConn))
                                {
                                    // Load intervals of the record
                                    cmdTT.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", Table2Name, id);

                                    using (SQLiteDataReader sqlDataTT = cmdTT.ExecuteReader())
                                    {
                                        FormatTimeTable(sqlDataTT, ref tTable);
                                        PrintRecord(tTable);                                       
                                    }
                                }

                                // Only Enter continues to the next record; any other key stops the
                                // listing early.
                                if (OEConsole.ReadCharNoEcho() != '\r')
                                    break;

                            }

                        }


                    }

                    dbConn.Close();
                }

            }
            catch
            {
            }
        }


        /// <summary>
        /// FormatTimeTable from Sql
        /// </summary>
        private void FormatTimeTable(SQLiteDataReader reader, ref TimeTable tt)
        {          

            // Sets the caller's reference to null when no interval rows exist, which is why tt is
            // passed by ref. Get and GetTimeTables rely on this to report a missing timetable.
            if (!reader.HasRows)
            {
                tt = null;
                return;
            }

            while (reader.Read())
            {

                tt.ID = Convert.ToUInt16(reader["ID"]);

                // Convert.ToUInt16 throws OverflowException for a negative IntervalID, which
                // aborts the whole read in the caller.
                int index = Convert.ToUInt16(reader["IntervalID"]);

                // Rows whose IntervalID is NUM_TT_INTERVAL or higher are skipped. Slots with no
                // matching row keep whatever the TimeTable already held.
                if (index < TimeTable.NUM_TT_INTERVAL)
                {
                    // One tick is 100 ns, so a stored ValidFrom of 288000000000 becomes a TimeSpan
                    // of 08:00:00.
                    tt.From[index] = new TimeSpan(Convert.ToInt64(reader["ValidFrom"]));
                    tt.To[index] = new TimeSpan(Convert.ToInt64(reader["ValidTo"]));
                    tt.DayMask[index] = Convert.ToByte(reader["DayMask"]);
                }

            }

        }


        // Insert row
        private void Insert(SQLiteCommand cmd, TimeTable tt)
        {
            // Check if record exist, remove if available and insert
            cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", TableName, tt.ID);
            // Replaces a timetable in full: both tables lose all rows for the ID before the new
            // rows are written. The caller supplies the command and owns any transaction around
            // it, so a failure midway is undone only if the caller rolls back.
            cmd.ExecuteNonQuery();

            cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", Table2Name, tt.ID);
            cmd.ExecuteNonQuery();

            cmd.CommandText = String.Format("INSERT INTO {0} (ID) VALUES ({1})",
                                        TableName, tt.ID);
            cmd.ExecuteNonQuery();

            // Writes every slot, blank ones included, so each stored timetable has exactly
            // NUM_TT_INTERVAL interval rows with IntervalID 0 upward.
            for (int ii = 0; ii < TimeTable.NUM_TT_INTERVAL; ii++)
            {
                cmd.CommandText = String.Format("INSERT INTO {0} (ID, IntervalID, ValidFrom, ValidTo, DayMask) VALUES ({1}, {2}, {3}, {4}, {5})",
                                                Table2Name, tt.ID, ii, tt.From[ii].Ticks, tt.To[ii].Ticks, tt.DayMask[ii]);
                cmd.ExecuteNonQuery();

            }

        }


        // Add to Table
        public DataFile.FileResult Add(List<TimeTable> list, bool reset)
        {
            // Writes the whole list inside one transaction, so either every timetable is stored
            // or, on any exception, none is. An ID repeated in the list ends up holding its last
            // entry, because Insert deletes before each insert.
            try
            {
                // Open the SQLite database
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteTransaction transaction = dbConn.BeginTransaction())
                    {

                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                            {

                                // With reset, both tables are emptied inside the same transaction.
                                // A failure later in the batch therefore also restores the old
                                // contents.
                                if (reset)
                                {
                                    // Clear records
                                    cmd.CommandText = String.Format("DELETE FROM {0}", TableName);
                                    cmd.ExecuteNonQuery();

                                    cmd.CommandText = String.Format("DELETE FROM {0}", Table2Name);
                                    cmd.ExecuteNonQuery();
                                }

                                foreach (TimeTable tt in list)
                                {
                                    Insert(cmd, tt);
                                }

                                UpdateCount(cmd);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            // After rollback the count is refreshed without a command, so it
                            // reflects the data that is actually committed.
                            transaction.Rollback();
                            UpdateCount();

                            return FileResult.EFILEEXCEPTION;
                        }
                    }

                }


            }
            catch
            {
                // Reached when opening the connection or starting the transaction throws; nothing
                // has been written at that point.
                UpdateCount();
                return FileResult.EFILEEXCEPTION;
            }

            return FileResult.FILEOK;
        }


        /// <summary>
        /// Stores or replaces one timetable in its own transaction, using the same
        /// delete-then-insert path as the list overload.
        /// </summary>
        public DataFile.FileResult Add(TimeTable tt)
        {
            try
            {
                // Open the SQLite database
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteTransaction transaction = dbConn.BeginTransaction())
                    {

                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                            {
                                Insert(cmd, tt); 
                                UpdateCount(cmd);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            UpdateCount();

                            return FileResult.EFILEEXCEPTION;
                        }
                    }

                    dbConn.Close();
                }


            }
            catch
            {
                UpdateCount();
                return FileResult.EFILEEXCEPTION;
            }

            return FileResult.FILEOK;
        }



        /// <summary>
        /// Reads record.ID before any try block, so record must be non-null or the exception
        /// reaches the caller.
        /// </summary>
        public DataFile.FileResult Remove(TimeTable record)
        {
            return Remove(record.ID);
        }



        /// <summary>
        /// Deletes the ID from both tables in one transaction. An ID that does not exist deletes
        /// nothing and still returns FILEOK.
        /// </summary>
        public DataFile.FileResult Remove(ushort id)
        {

            try
            {
                // Open the SQLite database
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteTransaction transaction = dbConn.BeginTransaction())
                    {
                        try
                        {

                            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                            {
                                cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", TableName, id);
                                cmd.ExecuteNonQuery();

                                cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", Table2Name, id);
                                cmd.ExecuteNonQuery();

                                UpdateCount(cmd);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            UpdateCount();

                            return FileResult.EFILEEXCEPTION;
                        }
                    }

                    dbConn.Close();
                }


            }
            catch
            {
                UpdateCount();
                return DataFile.FileResult.EFILEEXCEPTION;
            }

            return DataFile.FileResult.FILEOK;
        }



        /// <summary>
        /// Queries only the interval table, so a timetable whose ID row exists but has no interval
        /// rows comes back as null. Null is also returned when any database error occurs.
        /// </summary>
        public TimeTable Get(ushort id)
        {
                       

            try
            {

                TimeTable tt = new TimeTable();


                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();


                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        // Get Table
                        cmd.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", Table2Name, id);

                        using (SQLiteDataReader sqlData = cmd.ExecuteReader())
                        {
                            // May replace tt with null, as described for FormatTimeTable, before
                            // tt is returned.
                            FormatTimeTable(sqlData, ref tt);
                        }
                    }

                    dbConn.Close();
                }


                return tt;
            }
            catch
            {
            }

            return null;
        }



        /// <summary>
        /// Pages through the main table with LIMIT count OFFSET first, in the order SQLite returns
        /// rows since the query has no ORDER BY. In SQLite a negative count removes the limit. On
        /// an error the method returns whatever was collected before it.
        /// </summary>
        public List<TimeTable> GetTimeTables(int first, int count)
        {
            List<TimeTable> tlist = new List<TimeTable>();

            try
            {

                TimeTable tTable = new TimeTable();


                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                       // Load records
                        cmd.CommandText = String.Format("SELECT * FROM {0} LIMIT {1} OFFSET {2}", TableName, count, first);

                        using (SQLiteDataReader sqlData = cmd.ExecuteReader())
                        {

                            while (sqlData.Read())
                            {

                                int id = Convert.ToInt32(sqlData["ID"]);

                                using (SQLiteCommand cmdTT = new SQLiteCommand(dbConn))
                                {
                                     // Load intervals of the record
                                    cmdTT.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", Table2Name, id);
                                    
                                    using (SQLiteDataReader sqlDataTT = cmdTT.ExecuteReader())
                                    {
                                        // A new instance per record keeps list entries
                                        // independent. An ID with no interval rows adds a null
                                        // entry rather than being skipped.
                                        TimeTable t = new TimeTable();
                                        FormatTimeTable(sqlDataTT, ref t);
                                        tlist.Add(t);
                                    }
                                }

                            }

                        }

                    }

                    dbConn.Close();

                }

            }
            catch
            {
            }


            return tlist;
        }


        // Function returns true if no timetable is specified (sched_id == 0)
        // or if timetable check is successful
        public bool CheckTimeTable(ushort id)
        {

            // Return true if no timetable is specified
            if ( id == 0 )
                return true;

            // Retrieve table
            TimeTable tTable = Get(id);



            // Each interval matches only when the current time of day lies between From and To,
            // with both ends inclusive. An interval whose From is later than its To can therefore
            // never match.
            try
            {                
                // Table exist
                if (tTable != null)
                {

                    // Check if FESTIVITIES
                    if (FestivitiesSQL.IsFestivity())
                    {

                        // For each table entry
                        for (int ii = 0; ii < TimeTable.NUM_TT_INTERVAL; ii++)
                        {
                            // Slots where From equals To count as unused and are skipped; the
                            // blank default slots fall into this case.
                            if (tTable.From[ii] != tTable.To[ii])
                            {
                                // Check if FESTIVITY
                                if (Convert.ToBoolean(tTable.DayMask[ii] & 0x80))
                                {
                                    // Check if curent time is within interval
                                    if (DateTime.Now.TimeOfDay >= tTable.From[ii] && DateTime.Now.TimeOfDay <= tTable.To[ii])
                                    {
                                        // On a festivity day, only intervals flagged with bit 0x80
                                        // of DayMask count, whatever the weekday is.
                                        return true;
                                    }
                                }
                            }
                        }

                        // On a festivity day, weekday intervals are never checked, so a timetable
                        // without flagged intervals denies access all day.
                        return false;
                    }
                    // Interval
                    else
                    {
                        // For each table entry
                        for (int ii = 0; ii < TimeTable.NUM_TT_INTERVAL; ii++)
                        {
                            // On ordinary days the festivity bit is ignored, and only the weekday
                            // bits 0 to 6 decide whether a slot applies.
                            if (tTable.From[ii] != tTable.To[ii])
                            {
                                // Check if curent day and within interval
                                if (Convert.ToBoolean(tTable.DayMask[ii] & (0x01 << Convert.ToByte(DateTime.Now.DayOfWeek))))
                                {
                                    // DayOfWeek runs from Sunday as 0 to Saturday as 6. On a
                                    // Wednesday the tested bit is 1 << 3 = 0x08, so a DayMask of
                                    // 0x3E (Monday through Friday) matches.
                                    if (DateTime.Now.TimeOfDay >= tTable.From[ii])
                                    {
                                        if (DateTime.Now.TimeOfDay <= tTable.To[ii])
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }

                        return false;
                    }


                }

            }
            catch
            {
            }


            // A timetable that is missing or cannot be read grants no access
            return false;
        }



    }


    // AccessControl Exception for Public Holidays
    public class ACException
    {
        /// <summary>
        /// Fixes the length of each of the three parallel arrays; index i of From, To and Enabled
        /// together describe one range.
        /// </summary>
        public const int NUM_EX_INTERVAL = 16;
        public UInt16 ID;
        /// <summary>
        /// The dates are full DateTime values, unlike the time-of-day TimeSpans used by TimeTable.
        /// </summary>
        public DateTime[] From;
        public DateTime[] To;
        public bool[] Enabled;

        /// <summary>
        /// Allocates all three arrays so callers can index them at once. Each element starts at
        /// DateTime.MinValue or false.
        /// </summary>
        public ACException()
        {
            From = new DateTime[NUM_EX_INTERVAL];
            To = new DateTime[NUM_EX_INTERVAL];
            Enabled = new bool[NUM_EX_INTERVAL];
        }
    }

}
