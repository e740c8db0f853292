/*
 * Base for classes that each keep one SQLite table, whose name and connection string the derived
 * class sets in TableName and dbConnString. The table's row count is cached in count and refreshed
 * by UpdateCount. Clear empties the table only while DynamicTable stays true. Each public
 * operation opens and closes its own connection, while the UpdateCount overload taking a command
 * lets callers reuse a connection they already hold open.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace ZallaNex
{
    
    abstract public class DataFile
    {
        public enum FileResult
        {
            FILEOK              =  0,
            EFILENOTFOUND       = -1,
            EFILEFORMAT         = -2,
            EFILEVERSION        = -3,
            EFILEOPEN           = -4,
            EFILEWRITE          = -5,
            EFILEREAD           = -6,
            EFILEEXCEPTION      = -7,
            EFILEFULL           = -8,
            EDATAINVALID        = -9
        }
        protected bool  initialized = false;
        protected bool  DynamicTable = true;
        /// <summary>
        /// Cached row count; it keeps its last value when a refresh fails, because the
        /// parameterless UpdateCount swallows every exception.
        /// </summary>
        private int     count       = 0;

        protected string TableName;
        protected string dbConnString;

        public int Count
        {
            get { return count; }
        }
        protected void UpdateCount()
        {
            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        UpdateCount(cmd);
                    }
                    dbConn.Close();
                }
            }
            catch 
            {
            }
        }
        protected void UpdateCount(SQLiteCommand cmd)
        {
            // TableName is placed straight into the SQL text, so it must hold a plain valid table
            // name.
            cmd.CommandText = String.Format("SELECT COUNT() FROM {0}", TableName);
            
            using (SQLiteDataReader dr = cmd.ExecuteReader())
            {
                dr.Read();
                count = dr.GetInt32(0);
            }           
        }
        public bool Clear() // Clear content (if dynamic)
        {
            if (!DynamicTable)  // Generic file
                return true;

            try
            {
                using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
                {
                    dbConn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = String.Format("DELETE FROM {0}", TableName);
                        cmd.ExecuteNonQuery();
                        // Recounting after the delete sets Count to 0 when the delete succeeded.
                        UpdateCount(cmd);
                    }
                    dbConn.Close();
                }
                return true;
            }
            catch
            {
                // Any exception, including a failed open, gives false and leaves Count at its
                // previous value.
                return false;
            }
        }
        public bool IsInitialized
        {
            get { return initialized; }
            set { initialized = value; }
        }
    }
}
