/*
 * Stores access badges in a SQLite table named TBadge, one row per badge number with sixteen
 * time-table and sixteen exception ID columns, and keeps the table's init flag and schema version
 * in TTableStatus. Initialize runs at startup and either builds the table afresh with CreateTable
 * or, when the stored version differs from DB_TABLE_VERSION, rebuilds it through ConvertTable. The
 * public add, remove, get and print methods each open their own connection from the stored
 * connection string, build SQL text with string.Format, and turn rows into Badge objects through
 * FormatBadge. Insert is the only path that writes a badge row, and the methods that change rows
 * call UpdateCount afterwards; PrintAll relies on the inherited Count to stop paging.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ZallaNex
{
    public class BadgeFile : DataFile
    {
        /// <summary>
        /// Schema version this code writes. Initialize compares it with TBadgeVer in TTableStatus,
        /// calls ConvertTable on any mismatch, and then stores this value.
        /// </summary>
        public const int DB_TABLE_VERSION = 1;
        /// <summary>
        /// Name of the badge table, also used for the _BAK backup in ConvertTable. The status
        /// columns TBadgeInit and TBadgeVer read in Initialize are hard-coded separately, so
        /// renaming this does not rename them.
        /// </summary>
        public const string DB_TABLE_NAME = "TBadge";

        /// <summary>
        /// Only stores settings and touches no database. The badge table must already exist, which
        /// Initialize ensures, before the other methods can succeed.
        /// </summary>
        public BadgeFile(string conn_string)
        {
            TableName = DB_TABLE_NAME;
            dbConnString = conn_string;
            DynamicTable = true;
        }

        /// <summary>
        /// Converts the table to a new validation version.
        /// The table is renamed to a backup, a new table is created,
        /// and the backup is then dropped again.
        /// </summary>
        /// <param name="old_version"></param>
        public void ConvertTable(int old_version)
        {
            // Opens a dedicated connection for the conversion and disposes it afterwards.
            // Exceptions from the inner overload are not caught here and reach the caller.
            using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
            {
                dbConn.Open();
                
                ConvertTable(dbConn, old_version);

                dbConn.Close();
            }

            return;
        }

        /// <summary>
        /// Converts the table to a new validation version.
        /// The table is renamed to a backup, a new table is created,
        /// and the backup is then dropped again.
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="old_version"></param>
        public void ConvertTable(SQLiteConnection dbConn, int old_version)
        {
            // The steps run in order on the caller's connection without a transaction. Any old
            // _BAK is cleared so the rename cannot collide, the live table becomes TBadge_BAK,
            // CreateTable builds an empty table under the original name, and the backup is
            // dropped. No rows are copied across, so after a conversion the badge table is empty.
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {
                // Delete backup table if it exists
                cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();

                // Rename existing table to backup table
                cmd.CommandText = string.Format("ALTER TABLE {0} RENAME TO {0}_BAK", TableName);
                // If TBadge does not exist, this ALTER throws and the remaining steps do not run.
                cmd.ExecuteNonQuery();

                // Create a new version of this table
                CreateTable(dbConn);       
         
                // Drop the temp table again
                cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();

                // Update the file count
                UpdateCount(cmd);
            }

            return;
        }

        /// <summary>
        /// Drops and recreates the badge table with its full schema, so any rows under TableName
        /// are discarded. Every column except BadgeNr defaults to 0, and BadgeNr is UNIQUE, which
        /// is why Insert deletes before inserting. The caller's connection is used and left open.
        /// </summary>
        private void CreateTable(System.Data.SQLite.SQLiteConnection dbConn)
        {
            using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(dbConn))
            {
                // Delete table if it exists
                cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}", TableName);
                cmd.ExecuteNonQuery();

                // Create new table
                // Drop the table if it exists then create it with the correct fields
                cmd.CommandText = string.Format(
                        @"CREATE TABLE {0} (
                                                BadgeNr        BIGINT    NOT NULL UNIQUE,
                                                PinNr          INTEGER   NOT NULL DEFAULT (0),
                                                ReaderMask     INTEGER   NOT NULL DEFAULT (0),
                                                Options        SMALLINT  NOT NULL DEFAULT (0),
                                                AccessLevel    TINYINT   NOT NULL DEFAULT (0),
                                                ValidFrom      BIGINT    NOT NULL DEFAULT (0),
                                                ValidTo        BIGINT    NOT NULL DEFAULT (0),
                                                TimeTableID_0  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_1  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_2  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_3  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_4  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_5  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_6  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_7  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_8  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_9  SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_10 SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_11 SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_12 SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_13 SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_14 SMALLINT  NOT NULL DEFAULT (0),
                                                TimeTableID_15 SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_0  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_1  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_2  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_3  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_4  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_5  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_6  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_7  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_8  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_9  SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_10 SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_11 SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_12 SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_13 SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_14 SMALLINT  NOT NULL DEFAULT (0),
                                                ExceptionID_15 SMALLINT  NOT NULL DEFAULT (0))", TableName);

                // This column layout must match the column list in Insert and the names read in
                // FormatBadge, which builds TimeTableID_n and ExceptionID_n for n from 0 to 15.
                cmd.ExecuteNonQuery();

                // This index name is fixed and not prefixed with the table name. A renamed backup
                // table keeps its index under this name, so any existing one is dropped before the
                // index is created right after the table.
                cmd.CommandText = "DROP INDEX IF EXISTS BadgePinNr_Index";
                cmd.ExecuteNonQuery();

                // The composite index leads with BadgeNr, the column that Get, Remove and Insert
                // filter on.
                cmd.CommandText = string.Format("CREATE INDEX BadgePinNr_Index ON {0} (BadgeNr ASC, PinNr ASC)", TableName);

                cmd.ExecuteNonQuery();

                // Refreshes Count, which for a freshly created table covers zero rows.
                UpdateCount(cmd);
       
            }
            return;
        }

        /// <summary>
        /// Initializes the badge data table.
        /// Tablename, database path, and existing entries are initiated.
        /// </summary>
        /// <returns>success</returns>
        public bool Initialize(bool init)
        {
            // The inner overload already catches and logs its own errors. This catch handles a
            // failure to open the connection, which returns false without any log entry.
            bool success = false;

            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();
                    
                    success = Initialize(dbConn, init);

                    dbConn.Close();
                }
            }
            catch
            {
                // Something caused the initialization to fail - PANIC!
            }

            return success;
        }

        /// <summary>
        /// With init true or no existing table, the table is recreated empty. Otherwise the stored
        /// version is read from TTableStatus and a mismatch triggers ConvertTable. Both paths then
        /// set TTableStatus to init 1 and the current version and refresh Count. For example, a
        /// stored TBadgeVer of 0 leads to ConvertTable(dbConn, 0), and then 1 is written. Any
        /// exception is logged with the table name and stack trace and returns false.
        /// </summary>
        public bool Initialize(SQLiteConnection dbConn, bool init)
        {
            try
            {
                int existingVersion;
                using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                {
                    // Check if table exists and create it if it doesn't
                    // Otherwise check if version codes are the same
                    if (!FilesSQL.TableExists(dbConn, TableName) || init)
                    {
                        CreateTable(dbConn);
                        
                        // Set the file controller handle up to be initiated
                        initialized = true;

                        // Send a log message regarding the init of the table
                        SysLog.Write(SysLog.LogType.Warning, "Access Data", "Badge table has been initialized.");
                    }
                    else
                    {
                        // Only the first row of TTableStatus is read, and the result of Read is
                        // not checked. With no row present, reading the columns throws, and the
                        // catch below returns false.
                        cmd.CommandText = string.Format("SELECT TBadgeInit, TBadgeVer FROM {0}", "TTableStatus");
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            // The field takes the stored flag, while the UPDATE below writes 1 to
                            // the table whatever was read.
                            initialized = Convert.ToBoolean(reader["TBadgeInit"]);
                            existingVersion = Convert.ToInt32(reader["TBadgeVer"]);
                        }
                        
                        if (existingVersion != DB_TABLE_VERSION)
                        {
                            ConvertTable(dbConn, existingVersion);
                        }                       
                    }

                    // Update TBadgeInit and TBadgeVer
                    cmd.CommandText
                        = string.Format("UPDATE {0} SET TBadgeInit = {1}, TBadgeVer = {2}", "TTableStatus", 1, DB_TABLE_VERSION);

                    // The UPDATE has no WHERE clause, so it sets both columns on every row of
                    // TTableStatus. It runs after either branch above.
                    cmd.ExecuteNonQuery();
                    UpdateCount(cmd);
                }            
                return true;
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, "Access Data", string.Format("Unable to initialize table [{2}]. {0}\r\n{1}", ex.Message, ex.StackTrace, TableName));
                return false;
            }
        }


        /// <summary>
        /// Prints the record of the badge with the given number.
        /// </summary>
        /// <param name="badge_nr"></param>
        private void PrintRecord(UInt64 badge_nr)
        {
            // Get returns null when no badge matches or the query fails, and the public overload
            // then prints nothing.
            PrintRecord(Get(badge_nr));
        }
        /// <summary>
        /// Writes the record on four lines plus a blank line: the scalar fields, the validity range
        /// through DateTime.ToString, then the time-table IDs and the exception IDs. A null record
        /// prints nothing.
        /// </summary>
        public void PrintRecord(Badge record)
        {
            if (record == null)
                return;

            string strTimeTableIDs = "";
            string strExceptionIDs = "";
            string strLine = "BadgeNr : {0}, PIN : {1}, ReaderMask : {2}, Options : {3}, Access Level : {4}";
            OEConsole.WriteLine(string.Format(strLine, record.BadgeNr, record.PinNr, record.ReaderMask, record.Options, record.AccessLevel));
            OEConsole.WriteLine(string.Format("ValidFrom : {0}, ValidTo : {1}", record.ValidFrom.ToString(), record.ValidTo.ToString()));
            // Prints exactly 16 entries from each array, matching the 16 columns of each kind, so
            // both arrays must hold at least 16 items. Output looks like "[3] [0] [0] ...".
            for (int i = 0; i < 16; i++)
            {
                strTimeTableIDs += string.Format("[{0}] ", record.TimeTableID[i]);
                strExceptionIDs += string.Format("[{0}] ", record.ExceptionID[i]);
            }
            OEConsole.WriteLine("TimeTable IDs : " + strTimeTableIDs);
            OEConsole.WriteLine("Exception IDs : " + strExceptionIDs);
            OEConsole.NewLine();
        }

        /// <summary>
        /// Prints all badge data.
        /// </summary>
        public void PrintAll()
        {
            // offset counts the rows already shown and advances by the page size of 5.
            int offset = 0;

            try
            {
                OEConsole.NewLine();
                OEConsole.WriteLine("-----------------  BADGE LIST -----------------");
                OEConsole.WriteLine("Badge Count  : " + Count);
                OEConsole.NewLine();

                // One Badge instance is reused for every row. FormatBadge overwrites all of its
                // fields, so each printed record shows only the current row.
                Badge badge = new Badge();
                // Each page opens a fresh connection. The loop condition calls ReadCharNoEcho
                // first, so a key is awaited after every page, including the last, and any key
                // other than Enter stops early. With Count 12, pages start at offsets 0, 5 and 10;
                // after the third page offset is 15 and the loop ends. Errors end the listing
                // silently.
                do
                {
                    using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                    {
                        dbConn.Open();

                        using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                        {
                            // Read 5 entries at a time
                            cmd.CommandText = string.Format("SELECT * FROM {0} LIMIT 5 OFFSET {1}", TableName, offset);

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    FormatBadge(reader, ref badge);
                                    PrintRecord(badge);
                                }
                            }
                        }
                        dbConn.Close();
                    }
                    offset += 5;
                }
                while (OEConsole.ReadCharNoEcho() == '\r' && offset < Count);
            }
            catch 
            { 
            }


            return;
        }

        /// <summary>
        /// Replaces by badge number: the DELETE clears any row with the same BadgeNr so the UNIQUE
        /// constraint cannot reject the INSERT. It only sets CommandText on the caller's command
        /// and runs it, so it joins any transaction open on that connection. It does not refresh
        /// Count.
        /// </summary>
        private void Insert(SQLiteCommand cmd, Badge badge)
        {
            // Remove any existing records and insert the new one
            cmd.CommandText = string.Format("DELETE FROM {0} WHERE BadgeNr = {1}", TableName, badge.BadgeNr);
            cmd.ExecuteNonQuery();

            // Dates are stored as DateTime.Ticks in the BIGINT columns, and FormatBadge rebuilds
            // them with new DateTime(ticks). The 39 values map one to one to placeholders {1}
            // through {39} and must stay in the same order as the column list. Only indexes 0 to
            // 15 of each ID array are written.
            cmd.CommandText
                = string.Format(@"INSERT INTO {0}
                                    (BadgeNr, PinNr, ReaderMask, Options, AccessLevel, ValidFrom, ValidTo,
                                    TimeTableID_0, TimeTableID_1, TimeTableID_2, TimeTableID_3, TimeTableID_4, TimeTableID_5, TimeTableID_6, TimeTableID_7, 
                                    TimeTableID_8, TimeTableID_9, TimeTableID_10, TimeTableID_11, TimeTableID_12, TimeTableID_13, TimeTableID_14, TimeTableID_15, 
                                    ExceptionID_0, ExceptionID_1, ExceptionID_2, ExceptionID_3, ExceptionID_4, ExceptionID_5, ExceptionID_6, ExceptionID_7, 
                                    ExceptionID_8, ExceptionID_9, ExceptionID_10, ExceptionID_11, ExceptionID_12, ExceptionID_13, ExceptionID_14, ExceptionID_15)
                                    VALUES ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, {19}, {20}, {21}, {22}, {23}, {24}, {25}, {26}, {27}, {28}, {29}, {30}, {31}, {32}, {33}, {34}, {35}, {36}, {37}, {38}, {39})",
                                TableName,
                                badge.BadgeNr, badge.PinNr, badge.ReaderMask, badge.Options, badge.AccessLevel, badge.ValidFrom.Ticks, badge.ValidTo.Ticks, 
                                badge.TimeTableID[0], badge.TimeTableID[1], badge.TimeTableID[2], badge.TimeTableID[3], badge.TimeTableID[4], badge.TimeTableID[5], badge.TimeTableID[6], badge.TimeTableID[7], badge.TimeTableID[8], badge.TimeTableID[9], badge.TimeTableID[10], badge.TimeTableID[11], badge.TimeTableID[12], badge.TimeTableID[13], badge.TimeTableID[14], badge.TimeTableID[15], 
                                badge.ExceptionID[0], badge.ExceptionID[1], badge.ExceptionID[2], badge.ExceptionID[3], badge.ExceptionID[4], badge.ExceptionID[5], badge.ExceptionID[6], badge.ExceptionID[7], badge.ExceptionID[8], badge.ExceptionID[9], badge.ExceptionID[10], badge.ExceptionID[11], badge.ExceptionID[12], badge.ExceptionID[13], badge.ExceptionID[14], badge.ExceptionID[15]);

            cmd.ExecuteNonQuery();

        }

        /// <summary>
        /// Expects the reader to be positioned on a row by a prior Read. The ref parameter lets it
        /// replace the caller's Badge with null when the result set is empty, which is how Get and
        /// GetBadgeByPin return null for an unknown number. A stored value too large for its target
        /// type, such as a ReaderMask above 65535, makes Convert throw OverflowException. Each
        /// caller's catch then yields null, a partial list or an ended listing.
        /// </summary>
        private void FormatBadge(SQLiteDataReader reader, ref Badge badge)
        {
            if (!reader.HasRows)
            {
                badge = null;
                return;
            }

            // Fill fields based on the results of the Badge query
            badge.BadgeNr       = Convert.ToUInt64(reader["BadgeNr"]);
            badge.PinNr         = Convert.ToUInt32(reader["PinNr"]);
            badge.ReaderMask    = Convert.ToUInt16(reader["ReaderMask"]);
            badge.Options       = Convert.ToUInt16(reader["Options"]);
            badge.AccessLevel   = Convert.ToByte(reader["AccessLevel"]);
            // The kind is not stored, so times read back as DateTimeKind.Unspecified, and a stored
            // 0 becomes DateTime.MinValue.
            badge.ValidFrom     = new DateTime(Convert.ToInt64(reader["ValidFrom"]));
            badge.ValidTo       = new DateTime(Convert.ToInt64(reader["ValidTo"]));
            // Column names are built from the loop index, so they must match TimeTableID_0..15 and
            // ExceptionID_0..15 in CreateTable.
            for(int i = 0; i < 16; i++)
            {
                badge.TimeTableID[i] = Convert.ToUInt16(reader[string.Format("TimeTableID_{0}", i)]);
                badge.ExceptionID[i] = Convert.ToUInt16(reader[string.Format("ExceptionID_{0}", i)]);
            }

        }

        /// <summary>
        /// Add list of badges to database.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="reset"></param>
        /// <returns></returns>
        public DataFile.FileResult Add(List<Badge> list, bool reset)
        {
            // All deletes and inserts run in one transaction, so either the whole list is applied
            // or, on any exception, none of it is. With reset true every existing row is removed
            // first, so an empty list with reset true leaves the table empty. If the list holds
            // the same BadgeNr twice, the later entry wins because Insert deletes before
            // inserting.
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteTransaction trans = dbConn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                            {
                                if (reset)
                                {
                                    cmd.CommandText = string.Format("DELETE FROM {0}", TableName);
                                    cmd.ExecuteNonQuery();
                                }

                                foreach (Badge badge in list)
                                {
                                    Insert(cmd, badge);
                                }

                                UpdateCount(cmd);
                            }
                            
                            trans.Commit();
                        }
                        catch   // Exceptions occurred during the update
                        {
                            // After the rollback, UpdateCount is called without the command,
                            // because cmd has already been disposed by its using block at this
                            // point.
                            trans.Rollback();

                            // Update the file count
                            UpdateCount();

                            return FileResult.EFILEEXCEPTION;
                        }
                    }
                }
            }
            catch   // File not opened/created
            {
                // Update the file count
                UpdateCount();

                return FileResult.EFILEEXCEPTION;
            }

            return FileResult.FILEOK;
        }

        /// <summary>
        /// Add single badge to database.
        /// </summary>
        /// <param name="badge"></param>
        /// <returns></returns>
        public DataFile.FileResult Add(Badge badge)
        {
            // Runs without a transaction, so the DELETE and INSERT inside Insert each take effect
            // separately. An existing badge with the same number is replaced. Any failure returns
            // EFILEEXCEPTION without refreshing Count.
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        Insert(cmd, badge);
                        UpdateCount(cmd);
                    }
                    dbConn.Close();
                }
            }
            catch   // File not opened/created
            {
                return FileResult.EFILEEXCEPTION;
            }

            return FileResult.FILEOK; 
        }
        
        public DataFile.FileResult Remove(Badge badge)
        {
            // badge must not be null, because it is dereferenced here, outside the try block of
            // the overload it calls.
            return Remove(badge.BadgeNr);
        }

        public DataFile.FileResult Remove(UInt64 badge_nr)
        {
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        // Removing a number that has no row deletes nothing and still returns
                        // FILEOK.
                        cmd.CommandText = string.Format("DELETE FROM {0} WHERE BadgeNr = {1}", TableName, badge_nr);
                        cmd.ExecuteNonQuery();

                        // update count
                        UpdateCount(cmd);
                    }
                    dbConn.Close();
                }
            }
            catch
            {
                return FileResult.EFILEEXCEPTION;
            }

            return FileResult.FILEOK;
        }

        /// <summary>
        /// Gets badge data by badge number
        /// </summary>
        /// <param name="badge_nr"></param>
        /// <returns></returns>
        public Badge Get(UInt64 badge_nr)
        {
            // Returns a filled Badge, or null both when no row has this number and when any step
            // throws, so callers cannot tell the two cases apart. BadgeNr is UNIQUE, so at most
            // one row matches.
            Badge badge = new Badge();

            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = string.Format("SELECT * FROM {0} WHERE BadgeNr = {1}", TableName, badge_nr);

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            FormatBadge(reader, ref badge);
                        }
                    }
                    dbConn.Close();
                }
            }
            catch
            {
                return null;
            }

            return badge;
        }

        /// <summary>
        /// Gets badge data by pin number
        /// </summary>
        /// <param name="pin_nr"></param>
        /// <returns></returns>
        public Badge GetBadgeByPin(UInt32 pin_nr)
        {
            Badge badge = new Badge();

            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        // PinNr is not unique and defaults to 0, so several badges can match. Only
                        // the first row SQLite returns is used, and with no ORDER BY that choice
                        // follows SQLite's own row order.
                        cmd.CommandText = string.Format("SELECT * FROM {0} WHERE PinNr = {1}", TableName, pin_nr);

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            reader.Read();

                            FormatBadge(reader, ref badge);
                        }
                    }
                    dbConn.Close();
                }
            }
            catch
            {
                return null;
            }

            return badge;
        }

        /// <summary>
        /// first is the zero-based offset and count is the page size. With first 10 and count 5,
        /// the result holds the 11th to 15th rows in SQLite's row order, since there is no ORDER
        /// BY. A failure partway through returns the badges read so far, and the method always
        /// returns a list, never null.
        /// </summary>
        public List<Badge> GetBadges(int first, int count)
        {
            List<Badge> badges = new List<Badge>();

            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = string.Format("SELECT * FROM {0} LIMIT {1} OFFSET {2}", TableName, count, first);

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A new Badge is needed for each row here, unlike in PrintAll,
                                // because every instance is kept in the list.
                                Badge badge = new Badge();
                                FormatBadge(reader, ref badge);
                                badges.Add(badge);
                            }
                        }
                    }
                    dbConn.Close();
                }
            }
            catch
            { }

            return badges;
        }

        public bool IsValidationBadge(Badge badge)
        {
            // Tests only bit 0 of Options. For Options 0x05, 0x05 & 0x01 = 1, so the result is
            // true; for 0x04 the result is 0, so false.
            return Convert.ToBoolean(badge.Options & 0x01);
        }
    }
}
