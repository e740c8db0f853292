/*
 * Stores access exceptions in SQLite as two tables: the main table has one row per exception ID,
 * and the interval table has one row per interval slot, keyed by ID and IntervalID. Each public
 * operation opens its own connection from the stored connection string. Writes run inside a
 * transaction, so a failed batch is rolled back whole. Initialize must run first: it creates both
 * tables, or reads the TTableStatus row and rebuilds the tables on a version mismatch. Reads
 * rebuild an ACException slot by slot, and CheckException uses that to rule on an ID at the
 * current time.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace ZallaNex
{
    /// <summary>
    /// The table names are fixed by the constructor; TableName, the connection string, initialized
    /// and UpdateCount come from the base class.
    /// </summary>
    public class ExceptionFile : DataFile
    {
        #region DB Table

        /// <summary>
        /// Compared with TExceptionVer in TTableStatus during Initialize; a stored value other than
        /// 1 triggers ConvertTable, and every successful Initialize writes this value back.
        /// </summary>
        public const int    DB_TABLE_VERSION    = 1;
        /// <summary>
        /// Holds one row per exception ID; the unique ID column keeps each exception listed once.
        /// </summary>
        public const string DB_TABLE_NAME       = "TException";
        /// <summary>
        /// Holds the interval slots, which Insert writes as NUM_EX_INTERVAL rows per exception,
        /// each tagged with IntervalID.
        /// </summary>
        public const string DB_TABLE2_NAME      = "TExceptionInterval";

        #endregion DB Table

        #region Private Variables and Properties

        private string Table2Name;

        #endregion Private Variables and Properties

        #region Constuctor/Destructor

        /// <summary>
        /// Only stores the names and the connection string; no database access happens until
        /// Initialize or another call opens a connection.
        /// </summary>
        public ExceptionFile(string conn_string)
        {
            TableName     = DB_TABLE_NAME;
            Table2Name    = DB_TABLE2_NAME;
            base.dbConnString = conn_string;
            base.DynamicTable = true;
        }

        #endregion Constuctor and Destructor
 
        #region Initialization

        /// <summary>
        /// Opens a dedicated connection for the rebuild and closes it afterwards; the overload
        /// below does the work.
        /// </summary>
        public void ConvertTable(int old_version)
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
            {
                dbConn.Open();
                ConvertTable(dbConn, old_version);
                dbConn.Close();
            }
        }

        /// <summary>
        /// Leftover _BAK copies are dropped first, so that the renames below do not collide with
        /// them; the live tables are then moved aside, fresh tables are created and the backups are
        /// dropped.
        /// </summary>
        public void ConvertTable(SQLiteConnection dbConn, int old_version)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", Table2Name);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("ALTER TABLE {0} RENAME TO {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format("ALTER TABLE {0} RENAME TO {0}_BAK", Table2Name);
                cmd.ExecuteNonQuery();
                // Index names are global in SQLite and a renamed table keeps its indexes, so these
                // must be dropped or CreateTable's CREATE INDEX statements would fail on the
                // existing names.
                cmd.CommandText = "DROP INDEX IF EXISTS IDException_Index";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "DROP INDEX IF EXISTS IDException_Interval_Index";
                cmd.ExecuteNonQuery();

                CreateTable(dbConn);


                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}_BAK", Table2Name);
                cmd.ExecuteNonQuery();

                UpdateCount(cmd);
            }
        }

        /// <summary>
        /// Drops and recreates both tables with their indexes, so any existing rows are discarded;
        /// Initialize calls it for missing tables or a forced reset.
        /// </summary>
        private void CreateTable(SQLiteConnection dbConn)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
            {
                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}", this.TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format(@"CREATE TABLE {0} (ID INTEGER NOT NULL UNIQUE)", this.TableName);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format(@"CREATE UNIQUE INDEX IDException_Index ON {0} (ID ASC)", this.TableName);
                cmd.ExecuteNonQuery();

                cmd.CommandText = String.Format("DROP TABLE IF EXISTS {0}", this.Table2Name);
                cmd.ExecuteNonQuery();
                // No unique constraint here, because one exception spans several rows, one per
                // IntervalID; ValidFrom and ValidTo hold DateTime.Ticks as 64-bit integers.
                cmd.CommandText = String.Format(@"CREATE TABLE {0} (
                                                ID           INTEGER   NOT NULL DEFAULT (0),
                                                IntervalID   SMALLINT  NOT NULL DEFAULT (0),
                                                ValidFrom    BIGINT    NOT NULL DEFAULT (0),
                                                ValidTo      BIGINT    NOT NULL DEFAULT (0),
                                                Enabled      BOOLEAN   NOT NULL DEFAULT (0))", 
                                                this.Table2Name);
                cmd.ExecuteNonQuery();
                cmd.CommandText = String.Format(@"CREATE INDEX IDException_Interval_Index ON {0} (ID ASC)", this.Table2Name);
                cmd.ExecuteNonQuery();

                UpdateCount(cmd);
            }
        }

        /// <summary>
        /// Wraps the overload below with its own connection; any failure, including one while
        /// opening the connection, is swallowed and reported as false.
        /// </summary>
        public bool Initialize(bool init)
        {
            bool success = false;
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
                {
                    dbConn.Open();
                    success = Initialize(dbConn, init);
                    dbConn.Close();
                }
            }
            catch { }
            return success;
        }


        public bool Initialize(SQLiteConnection dbConn, bool init)
        {
            int ver;
            // Disposed in the finally block rather than by using, so it is also released on the
            // early return from the catch.
            SQLiteCommand cmd = new SQLiteCommand(dbConn);

            try
            {
                // Either table missing counts as uninitialized, since the read paths query both
                // tables by ID.
                if ((!FilesSQL.TableExists(dbConn, this.TableName)) ||
                    (!FilesSQL.TableExists(dbConn, this.Table2Name)) ||
                    (init))
                {
                    CreateTable(dbConn);
                    this.initialized = true;
                    SysLog.Write(SysLog.LogType.Warning, "Access Data", "Exception table has been initialized.");
                }
                else
                {
                    // Only the first row of TTableStatus is read; if it has no row, reading the
                    // columns throws and Initialize returns false.
                    cmd.CommandText = string.Format("SELECT TExceptionInit, TExceptionVer FROM {0}", "TTableStatus");
                    using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                    {
                        dataReader.Read();
                        this.initialized = Convert.ToBoolean(dataReader["TExceptionInit"]);
                        ver = Convert.ToInt32(dataReader["TExceptionVer"]);
                    }
                    if (ver != DB_TABLE_VERSION)
                        ConvertTable(dbConn, ver);
                }

                //Initialized
                cmd.CommandText = string.Format("UPDATE {0} SET TExceptionInit = {1}, TExceptionVer = {2}", "TTableStatus", 1, DB_TABLE_VERSION);
                // Runs after either branch, so a successful call always leaves TExceptionInit at 1
                // and TExceptionVer at DB_TABLE_VERSION.
                cmd.ExecuteNonQuery();
                UpdateCount();
            }
            catch (Exception e)
            {
                // The placeholders are reordered: {2} and {3} take the table names, while {0} and
                // {1} take the message and the stack trace.
                SysLog.Write(SysLog.LogType.Error, "Access Data", String.Format("Unable to initialize table [{2} / {3}]. {0}\r\n{1}", e.Message, e.StackTrace, TableName, Table2Name));
                return false;
            }
            finally
            {
                cmd.Dispose();
            }
            return true;

        }
        #endregion Initialization

        #region Print Function

        /// <summary>
        /// Loads the record by ID; a missing ID or a load failure yields null, which the overload
        /// below ignores.
        /// </summary>
        public void PrintRecord(UInt16 id)
        {
            PrintRecord(Get(id));
        }

        public void PrintRecord(ACException record)
        {
            if (record == null)
                return;
            OEConsole.WriteLine(String.Format("Exception ID : {0}", record.ID));
            // Prints every slot, including unused ones whose From equals To.
            for (int cnt = 0; cnt < ACException.NUM_EX_INTERVAL; cnt++)
                OEConsole.WriteLine(String.Format("From : {0}, To : {1}, Enabled = {2}", record.From[cnt].ToString(), record.To[cnt].ToString(), record.Enabled[cnt]));
            OEConsole.NewLine();
        }

        /// <summary>
        /// Walks the main table and prints one exception at a time, pausing after each one; Enter
        /// continues and any other key stops the listing. Errors end the listing silently.
        /// </summary>
        public void PrintAll()
        {
            try
            {
                OEConsole.NewLine();
                OEConsole.WriteLine("-----------------  EXCEPTION LIST -----------------");
                OEConsole.WriteLine(String.Concat("Exception Count  : ", this.Count));
                OEConsole.NewLine();

                // One instance is reused for every ID; FormatException overwrites only the slots
                // that have rows.
                ACException excep = new ACException();
                int id;

                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
                {
                    dbConn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = String.Format("SELECT * FROM {0}", this.TableName);
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                id = Convert.ToInt32(dataReader["ID"]);
                                // A second command runs on the same connection while the outer
                                // reader is still open, reading each ID's interval rows with its
                                // own reader.
                                using (SQLiteCommand cmd2 = new SQLiteCommand(dbConn))
                                {
                                    cmd2.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", this.Table2Name, id);
                                    using (SQLiteDataReader dataReader2 = cmd2.ExecuteReader())
                                    {
                                        FormatException(dataReader2, ref excep);
                                        PrintRecord(excep);
                                    }
                                }
                                if (OEConsole.ReadCharNoEcho() != '\r')
                                    break;
                            }
                        }
                    }

                    dbConn.Close();
                }
            }
            catch { }
        }

        #endregion Print Function

        #region Private Functions


        /// <summary>
        /// Fills ex from the interval rows of one ID. With no rows it replaces the caller's
        /// reference with null, which is why ex is passed by ref; callers treat null as not found.
        /// </summary>
        private void FormatException(SQLiteDataReader reader, ref ACException ex)
        {
            if (!reader.HasRows)
            {
                ex = null;
                return;
            }

            while (reader.Read())
            {
                ex.ID = Convert.ToUInt16(reader["ID"]);
                // IntervalID selects the slot, and rows with an IntervalID at or above
                // NUM_EX_INTERVAL are skipped. For example, a row with IntervalID 2 and ValidFrom
                // 0 sets From[2] to DateTime.MinValue.
                int cnt = Convert.ToUInt16(reader["IntervalID"]);
                if (cnt < ACException.NUM_EX_INTERVAL)
                {
                    ex.From[cnt] = new DateTime(Convert.ToInt64(reader["ValidFrom"]));
                    ex.To[cnt] = new DateTime(Convert.ToInt64(reader["ValidTo"]));
                    ex.Enabled[cnt] = Convert.ToBoolean(reader["Enabled"]);
                }
            }
        }

        /// <summary>
        /// Replaces any stored exception with the same ID: both tables are cleared for that ID,
        /// then one main row and NUM_EX_INTERVAL interval rows are written. The Add methods call it
        /// inside their transaction, so a failure partway is rolled back.
        /// </summary>
        private void Insert(SQLiteCommand cmd, ACException ex)
        {
            cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", TableName, ex.ID);
            cmd.ExecuteNonQuery();
            cmd.CommandText = String.Format("DELETE FROM {0} WHERE ID = {1}", Table2Name, ex.ID);
            cmd.ExecuteNonQuery();
            cmd.CommandText = String.Format("INSERT INTO {0} (ID) VALUES ({1})", TableName, ex.ID);
            cmd.ExecuteNonQuery();

            for (int cnt = 0; cnt < ACException.NUM_EX_INTERVAL; cnt++)
            {
                // Every slot is stored even when unused, with DateTime values as Ticks and Enabled
                // as 1 or 0, matching what FormatException reads back.
                cmd.CommandText = String.Format("INSERT INTO {0} (ID, IntervalID, ValidFrom, ValidTo, Enabled) VALUES ({1}, {2}, {3}, {4}, {5})", Table2Name, ex.ID, cnt, ex.From[cnt].Ticks, ex.To[cnt].Ticks, ex.Enabled[cnt] == true ? 1 : 0);
                cmd.ExecuteNonQuery();
            }
        }
        #endregion Private Functions

        #region Add Function

        /// <summary>
        /// Writes all items in one transaction. With reset set, both tables are emptied first
        /// inside that same transaction, so a failure rolls back to the previous contents. When
        /// items share an ID, the last one is stored, because Insert deletes before it inserts.
        /// </summary>
        public FileResult Add(List<ACException> list, bool reset)
        {
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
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
                                    cmd.CommandText = String.Format("DELETE FROM {0}", TableName);
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = String.Format("DELETE FROM {0}", Table2Name);
                                    cmd.ExecuteNonQuery();
                                }

                                foreach (ACException item in list)
                                    Insert(cmd, item);

                                UpdateCount(cmd);
                            }
                            trans.Commit();
                        }
                        catch
                        {
                            trans.Rollback();
                            UpdateCount();
                            return FileResult.EFILEEXCEPTION;
                        }
                    }
                }
            }
            catch
            {
                // Reached on failures outside the inner try, such as opening the connection or
                // starting the transaction.
                UpdateCount();
                return FileResult.EFILEEXCEPTION;
            }
            return FileResult.FILEOK;
        }

        /// <summary>
        /// Single-item form of the batch Add; an existing exception with the same ID is replaced.
        /// </summary>
        public FileResult Add(ACException ex)
        {
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteTransaction trans = dbConn.BeginTransaction())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                            {
                                Insert(cmd, ex);

                                UpdateCount(cmd);
                            }
                            trans.Commit();
                        }
                        catch
                        {
                            trans.Rollback();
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
        /// ex.ID is read outside any try, so a null ex throws to the caller instead of returning
        /// EFILEEXCEPTION.
        /// </summary>
        public FileResult Remove(ACException ex)
        {
            return Remove(ex.ID);
        }

        /// <summary>
        /// Deletes the ID from both tables in one transaction; an ID that is not stored deletes
        /// nothing and still returns FILEOK.
        /// </summary>
        public FileResult Remove(UInt16 id)
        {
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteTransaction trans = dbConn.BeginTransaction())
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
                            trans.Commit();
                        }
                        catch
                        {
                            trans.Rollback();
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

        #endregion Add Function

        #region Get Function

        /// <summary>
        /// Reads only the interval table, so an ID with no interval rows returns null, and any
        /// failure also returns null. Slots without a row keep whatever a new ACException holds.
        /// </summary>
        public ACException Get(UInt16 id)
        {
            try
            {
                ACException ex = new ACException();
                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
                {
                    dbConn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", Table2Name, id);

                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            FormatException(dataReader, ref ex);
                        }
                    }

                    dbConn.Close();
                }
                return ex;
            }
            catch { return null; }
        }


        /// <summary>
        /// Pages through the main table with LIMIT count OFFSET first; for example, first 10 and
        /// count 5 return the 11th to 15th rows. There is no ORDER BY, so the row order is whatever
        /// SQLite yields. An ID without interval rows adds a null entry, and an error returns the
        /// items gathered so far.
        /// </summary>
        public List<ACException> GetExceptions(int first, int count)
        {
            List<ACException> list = new List<ACException>();
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(base.dbConnString))
                {
                    dbConn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = String.Format("SELECT * FROM {0} LIMIT {1} OFFSET {2}", this.TableName, count, first);
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                int id = Convert.ToInt32(dataReader["ID"]);
                                using (SQLiteCommand cmd2 = new SQLiteCommand(dbConn))
                                {
                                    cmd2.CommandText = String.Format("SELECT * FROM {0} WHERE ID = {1}", this.Table2Name, id);
                                    using (SQLiteDataReader dataReader2 = cmd2.ExecuteReader())
                                    {
                                        ACException excep = new ACException();
                                        FormatException(dataReader2, ref excep);
                                        list.Add(excep);
                                    }
                                }
                            }
                        }
                    }
                    dbConn.Close();
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Returns 1 when the ID is unknown, cannot be read, or no slot covers the current time.
        /// Otherwise the first covering slot decides: -1 if it is disabled, 0 if it is enabled.
        /// </summary>
        public int CheckException(UInt16 id)
        {
            ACException ex = Get(id);
            if (ex != null)
            {
                for (int cnt = 0; cnt < ACException.NUM_EX_INTERVAL; cnt++)
                {
                    // A slot with From equal to To is treated as empty. Both bounds are inclusive:
                    // with From 08:00, To 12:00 and Enabled false, a check at exactly 12:00
                    // returns -1.
                    if ((ex.From[cnt] != ex.To[cnt]) && (DateTime.Now >= ex.From[cnt]) && (DateTime.Now <= ex.To[cnt]))
                    {
                        if (ex.Enabled[cnt] == false)
                            return -1;
                        return 0;
                    }
                }
            }
            return 1;

        }
        #endregion Get Function
    }
}
