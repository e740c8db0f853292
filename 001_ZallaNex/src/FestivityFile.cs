/*
 * Stores festivity periods in an SQLite table and answers whether the current moment falls within
 * one. Public operations open their own connection from dbConnString, while the overloads taking
 * an open SQLiteConnection let setup run on a caller's connection. Initialize is the setup step.
 * It creates the table when it is missing or when asked to, or otherwise reads the stored version
 * from TTableStatus and rebuilds the table on a mismatch; it then records the table as
 * initialized. Writes go through Insert, which replaces rows by ID. Every change ends with
 * UpdateCount so the inherited Count tracks the table, and PrintAll and IsFestivity page or read
 * by that Count.
 */
#region [ Includes ]

using System;
using System.Data.SQLite;
using System.Collections.Generic;

#endregion [ Includes ]

namespace ZallaNex
{
    public class FestivityFile : DataFile
    {
        // Festivity Table version
        public const int DB_TABLE_VERSION = 1;

        public const string DB_TABLE_NAME = "TFestivity";

        #region [ Constructors ]

        public FestivityFile(string conn_string)
        {
            TableName = DB_TABLE_NAME;
            dbConnString = conn_string;
            DynamicTable = true;
        }

        #endregion [ Constructors ]

        /// <summary>
        /// Opens a connection of its own for the overload below and closes it afterwards.
        /// </summary>
        public void ConvertTable(int old_version)
        {
            using (var conn = new SQLiteConnection(dbConnString))
            {
                conn.Open();

                ConvertTable(conn, old_version);

                conn.Close();
            }
        }

        /// <summary>
        /// Renames the current table to a _BAK copy, drops its index, and has CreateTable build the
        /// table again. It then drops the backup, so the converted table starts empty. Any earlier
        /// _BAK is dropped first so the rename has no name clash.
        /// </summary>
        public void ConvertTable(SQLiteConnection dbConn, int old_version)
        {
            using (var cmd = new SQLiteCommand(dbConn))
            {
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format("ALTER TABLE {0} RENAME TO {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                // SQLite keeps an index attached to a renamed table under the same name, so
                // without this drop the CREATE INDEX inside CreateTable would fail on a duplicate
                // index name.
                cmd.CommandText = "DROP INDEX IF EXISTS IDFestivity_Index";
                cmd.ExecuteNonQuery();

                CreateTable(dbConn);

                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();

                UpdateCount(cmd);

            }
        }

        /// <summary>
        /// Drops any existing table first, so calling this erases all festivity rows. ValidFrom and
        /// ValidTo hold DateTime.Ticks, and Periodic holds 0 or 1.
        /// </summary>
        private void CreateTable(SQLiteConnection dbConn)
        {
            using (var cmd = new SQLiteCommand(dbConn))
            {
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}", TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format
                                            (
                                                //-------------------------------------------------------------------------------
                                                "CREATE TABLE {0} (\r\n" +
                                                "                                                ID           INTEGER   NOT NULL UNIQUE,\r\n" +
                                                "                                                ValidFrom    BIGINT    NOT NULL DEFAULT (0),\r\n" +
                                                "                                                ValidTo      BIGINT    NOT NULL DEFAULT (0),\r\n" +
                                                "                                                Periodic     BOOLEAN   NOT NULL DEFAULT (0))",
                                                //-------------------------------------------------------------------------------
                                                TableName
                                            );
                cmd.ExecuteNonQuery();

                // The index on ID serves the lookups and deletes by ID done in Get, Remove and
                // Insert.
                cmd.CommandText = String.Format("CREATE INDEX IDFestivity_Index ON {0} (ID ASC)", TableName);
                cmd.ExecuteNonQuery();

                // Count becomes zero here because the new table is empty.
                UpdateCount(cmd);
            }
        }

        /// <summary>
        /// Init a new Festivity table
        /// </summary>
        /// <returns>if operation successfully</returns>
        public bool Initialize(bool init)
        {
            // Any exception, including a failure to open the connection, leaves this false; such a
            // failure is not logged here.
            var ret = false;

            try
            {
                using (var conn = new SQLiteConnection(dbConnString))
                {
                    conn.Open();

                    ret = Initialize(conn, init);

                    conn.Close();
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Init a new Festivity table
        /// </summary>
        /// <param name="dbConn">database connection</param>
        /// <returns>if operation successfully</returns>
        public bool Initialize(SQLiteConnection dbConn, bool init)
        {
            try
            {
                using (var cmd = new SQLiteCommand(dbConn))
                {
                    var ver = 0;

                    // Passing init = true recreates the table even when it exists, which discards
                    // its rows.
                    if ((FilesSQL.TableExists(dbConn, TableName) == false) || init)
                    {
                        // Table doesn't exist or is explicitly required to be re-initialized.
                        CreateTable(dbConn);

                        initialized = true;

                        SysLog.Write(SysLog.LogType.Warning, "Access Data", "Festivity table has been initialized.");
                    }
                    else
                    {
                        // Reads the saved init flag and version from the status table. The table
                        // name is formatted in as a literal.
                        cmd.CommandText = String.Format("SELECT TFestivityInit, TFestivityVer FROM {0}", "TTableStatus");
                        using (var rdr = cmd.ExecuteReader())
                        {
                            rdr.Read();
                            initialized = Convert.ToBoolean(rdr["TFestivityInit"]);
                            ver = Convert.ToInt32(rdr["TFestivityVer"]);
                        }

                        if (ver != DB_TABLE_VERSION)
                        {
                            // Convert the table
                            ConvertTable(dbConn, ver);
                        }
                    }

                    // Runs on both paths, so afterwards TTableStatus records the table as
                    // initialized (Convert.ToInt32(true) is 1) at DB_TABLE_VERSION.
                    cmd.CommandText = String.Format("UPDATE {0} SET TFestivityInit = {1}, TFestivityVer = {2}", "TTableStatus", Convert.ToInt32(true), DB_TABLE_VERSION);
                    cmd.ExecuteNonQuery();

                    UpdateCount(cmd);

                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged with the table name and stack trace, and reported to the
                // caller as false.
                SysLog.Write(SysLog.LogType.Error, "Access Data", String.Format("Unable to initialize table [{2}]. {0}\r\n{1}", ex.Message, ex.StackTrace, TableName));
                return false;
            }
        }

        public void PrintRecord(UInt16 id)
        {
            // Get returns null for an unknown ID or on error, and PrintRecord then prints nothing.
            PrintRecord(Get(id));
        }

        public void PrintRecord(Festivity record)
        {
            if (record == null)
                return;

            OEConsole.WriteLine(String.Format("Festivity ID : {0}, From : {1}, To : {2}, Periodic : {3}",
                                                record.ID,
                                                record.From.ToString(),
                                                record.To.ToString(),
                                                record.Periodic ));
            OEConsole.NewLine();
        }

        /// <summary>
        /// Print all Festivity records on screen
        /// </summary>
        public void PrintAll()
        {
            var idx = 0;

            try
            {
                OEConsole.NewLine();
                OEConsole.WriteLine("-----------------  FESTIVITY LIST -----------------");
                OEConsole.WriteLine("Festivity Count  : " + Count);
                OEConsole.NewLine();

                // One Festivity object is reused and overwritten for every row printed.
                var f = new Festivity();

                // Shows pages of ten rows, opening a new connection for each page. After a page it
                // waits for a key and continues only on Enter while rows remain. With Count = 25
                // it shows offsets 0, 10 and 20, and then idx reaches 30 and the loop ends. It
                // runs at least once even when Count is 0.
                do
                {
                    using (var dbConn = new SQLiteConnection(dbConnString))
                    {
                        dbConn.Open();

                        using (var cmd = new SQLiteCommand(dbConn))
                        {

                            cmd.CommandText = String.Format("SELECT * FROM {0} LIMIT 10 OFFSET {1}", TableName, idx);

                            using (var rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    FormatFestivity(rdr, ref f);

                                    PrintRecord(f);
                                }
                            }
                        }

                        dbConn.Close();
                    }

                    idx += 10;

                } while ((OEConsole.ReadCharNoEcho() == '\r') && (idx < Count));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deleting the ID first stops the UNIQUE constraint on ID from rejecting an existing
        /// festivity, so adding an existing ID replaces it. Dates are stored as Ticks and Periodic
        /// as 1 or 0.
        /// </summary>
        private void Insert(SQLiteCommand cmd, Festivity f)
        {
            cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", TableName, f.ID);
            cmd.ExecuteNonQuery();

            cmd.CommandText = String.Format
                                        (
                                            //-------------------------------------------------------------------------------
                                            "INSERT INTO {0} (ID, ValidFrom, ValidTo, Periodic) VALUES ({1}, {2}, {3}, {4})",
                                            //-------------------------------------------------------------------------------
                                            TableName,
                                            f.ID,
                                            f.From.Ticks,
                                            f.To.Ticks,
                                            (f.Periodic == true) ? 1 : 0
                                        );
            cmd.ExecuteNonQuery();
        }



        /// <summary>
        /// Copies the current row into the caller's Festivity, rebuilding DateTime values from the
        /// stored Ticks. When the reader has no rows it sets the reference to null instead, which
        /// is how Get returns null for an unknown ID.
        /// </summary>
        private void FormatFestivity(SQLiteDataReader reader, ref Festivity f)
        {
            if (reader.HasRows == false)
            {
                f = null;
                return;
            }

            f.ID            = Convert.ToUInt16(reader["ID"]);
            f.From          = new DateTime(Convert.ToInt64(reader["ValidFrom"]));
            f.To            = new DateTime(Convert.ToInt64(reader["ValidTo"]));
            f.Periodic      = Convert.ToBoolean(reader["Periodic"]);
        }

        

        /// <summary>
        /// Add a list of Festivity to file
        /// </summary>
        public DataFile.FileResult Add(List<Festivity> list, bool reset)
        {
            try
            {
                using (var conn = new SQLiteConnection(dbConnString))
                {
                    conn.Open();

                    // The optional clear and all inserts share one transaction, so a failure on
                    // any item rolls back the whole batch, including the DELETE.
                    using (var trans = conn.BeginTransaction())
                    {
                        try
                        {
                            using (var cmd = new SQLiteCommand(conn))
                            {
                                // With reset, the list replaces the whole table; without it, the
                                // listed IDs are added or replaced and the other rows remain.
                                if (reset == true)
                                {
                                    cmd.CommandText = String.Format("DELETE FROM {0}", TableName);
                                    cmd.ExecuteNonQuery();
                                }

                                foreach (var festivity in list)
                                {
                                    Insert(cmd, festivity);
                                }

                                UpdateCount(cmd);
                            }

                            trans.Commit();
                        }
                        catch
                        {
                            trans.Rollback();
                            // Recounts on a fresh connection after the rollback so Count matches
                            // the restored table.
                            UpdateCount();
                            return DataFile.FileResult.EFILEEXCEPTION;
                        }
                    }
                }
            }
            catch
            {
                // Reached when opening the connection or starting the transaction fails.
                UpdateCount();
                return DataFile.FileResult.EFILEEXCEPTION;
            }

            return DataFile.FileResult.FILEOK;
        }

        /// <summary>
        /// Add a new Festivity to file
        /// </summary>
        /// <param name="f">Festivity</param>
        public DataFile.FileResult Add(Festivity f)
        {
            // Runs without a transaction: the delete and insert in Insert are separate statements.
            var res = DataFile.FileResult.FILEOK;

            try
            {
                using (var conn = new SQLiteConnection(dbConnString))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        Insert(cmd, f);

                        UpdateCount(cmd);
                    }
                    conn.Close();
                }
            }
            catch
            {
                return DataFile.FileResult.EFILEEXCEPTION;
            }

            return res;
        }

        /// <summary>
        /// Remove a specific Festivity from file
        /// </summary>
        public DataFile.FileResult Remove(Festivity f)
        {
            return Remove(f.ID);
        }

        /// <summary>
        /// Remove a specific Festivity from file
        /// </summary>
        public DataFile.FileResult Remove(UInt16 id)
        {
            try
            {
                using (var conn = new SQLiteConnection(dbConnString))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        // Deleting an ID that does not exist still ends in FILEOK.
                        cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", TableName, id);
                        cmd.ExecuteNonQuery();

                        UpdateCount(cmd);
                    }
                    conn.Close();
                }
            }
            catch
            {
                return DataFile.FileResult.EFILEEXCEPTION;
            }

            return DataFile.FileResult.FILEOK;
        }

        /// <summary>
        /// Get a specific Festivity by id
        /// </summary>
        /// <param name="id">file Festivity id</param>
        public Festivity Get(UInt16 id)
        {
            try
            {
                // Stays non-null on success; FormatFestivity replaces it with null when the query
                // returns no rows.
                var f = new Festivity();

                using (var conn = new SQLiteConnection(dbConnString))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", TableName, id);

                        using (var rdr = cmd.ExecuteReader())
                        {
                            rdr.Read();

                            FormatFestivity(rdr, ref f);
                        }
                    }

                    conn.Close();
                }

                return f;
            }
            catch
            {
                // Any database or conversion error also gives null, the same result as a missing
                // ID.
                return null;
            }
        }

        /// <summary>
        /// Get a list of Festivity from file
        /// </summary>
        /// <param name="first">start offset</param>
        /// <param name="count">number of Festivity to retrieve</param>
        /// <returns>list of Festivity</returns>
        public List<Festivity> GetFestivities(int first, int count)
        {
            var list = new List<Festivity>();

            try
            {
                using (var conn = new SQLiteConnection(dbConnString))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        // Uses SQLite LIMIT/OFFSET paging: first = 10, count = 5 returns at most
                        // five rows, starting at the eleventh.
                        cmd.CommandText = String.Format("SELECT * FROM {0} LIMIT {1} OFFSET {2}", TableName, count, first);

                        using (var rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                var f = new Festivity();

                                FormatFestivity(rdr, ref f);

                                if (f != null)
                                {
                                    list.Add(f);
                                }
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch
            {
                // On an error, the rows already read are returned rather than an empty list.
                return list;
            }

            return list;
        }


        /// <summary>
        /// Verify if actual day is festivity
        /// </summary>
        /// <returns>true if festivity false otherwise</returns>
        public bool IsFestivity()
        {
            var now = DateTime.Now;
            // Times of day are compared as hour * 100 + minute, so 14:05 becomes 1405 and 9:30
            // becomes 930.
            var nowHM = ((now.Hour * 100) + now.Minute);

             // Reads as many rows as Count, so Count has to match the table for every festivity to
             // be checked.
             var festivities = GetFestivities(0, Count);
             foreach (var fVal in festivities)
             {
                // A non-periodic festivity matches only in the year of its From date; a periodic
                // one matches in any year.
                if ((now.Year == fVal.From.Year) || (fVal.Periodic == true))
                {
                    // Only From's month and day are compared with today, and To supplies only an
                    // end time on that same day. Both ends are inclusive. For example, a periodic
                    // festivity from 00:00 to 23:59 on its From day matches at 10:30 on that day
                    // in any year, since 0 <= 1030 <= 2359.
                    if ((now.Month == fVal.From.Month) &&
                        (now.Day == fVal.From.Day) &&
                        (nowHM >= ((fVal.From.Hour * 100) + fVal.From.Minute)) &&
                        (nowHM <= ((fVal.To.Hour * 100) + fVal.To.Minute))
                    )
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
