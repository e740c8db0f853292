using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace ZallaNex
{
    /// <summary>
    /// The system log, kept in the SQLite database FileSystem.LOG_DB_NAME. Every method may be
    /// called from any thread and none throws: a log that cannot be written is dropped.
    /// </summary>
    public static class SysLog
    {
        public enum LogType
        {
            Null,
            Info,
            Warning,
            Error
        }

        public class LogEntry
        {
            public LogType type;
            public DateTime date_time;
            public string module;
            public string msg;
        }

        /// <summary>
        /// One lock serializes every access; each call opens and closes its own connection.
        /// </summary>
        private static readonly object sync = new object();
        private static string connString;

        /// <summary>
        /// Opens (or creates) the log and writes a blank separator row that marks this start.
        /// </summary>
        public static void Initialize()
        {
            lock (sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileSystem.LOG_DB_NAME));
                    // Default Timeout is in seconds: a busy database is waited on for up to 2 s.
                    connString = string.Format("data source={0}; Default Timeout=2", FileSystem.LOG_DB_NAME);
                    Execute("CREATE TABLE IF NOT EXISTS TLog (ID INTEGER PRIMARY KEY AUTOINCREMENT, Time INTEGER, Type INTEGER, Module TEXT, Msg TEXT)");
                }
                catch
                {
                    // With no connection string every later call fails inside its try, so entries
                    // are dropped and queries return empty.
                    connString = null;
                }
            }
            // Called outside the lock, as Write takes it itself. The Null type, empty module and
            // empty message make up the separator row.
            Write(LogType.Null, "", "");
        }

        public static void Write(LogType type, string module, string msg)
        {
            lock (sync)
            {
                try
                {
                    // Time holds local DateTime ticks, the same scale DeleteOldEntries compares
                    // with.
                    Execute("INSERT INTO TLog (Time, Type, Module, Msg) VALUES (@time, @type, @module, @msg)",
                            "@time", DateTime.Now.Ticks, "@type", (int)type, "@module", module ?? "", "@msg", msg ?? "");
                }
                catch
                {
                }
            }
        }

        public static int LogCount
        {
            get
            {
                lock (sync)
                {
                    try
                    {
                        using (SQLiteConnection conn = Open())
                        using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM TLog", conn))
                        {
                            // 0 is also returned on failure, so it cannot be told apart from an
                            // empty log.
                            return Convert.ToInt32(cmd.ExecuteScalar());
                        }
                    }
                    catch
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns up to count entries, newest first, skipping the first from entries.
        /// </summary>
        public static List<LogEntry> GetLogs(int from, int count)
        {
            List<LogEntry> logs = new List<LogEntry>();
            lock (sync)
            {
                try
                {
                    using (SQLiteConnection conn = Open())
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT Time, Type, Module, Msg FROM TLog ORDER BY ID DESC LIMIT @count OFFSET @from", conn))
                    {
                        cmd.Parameters.AddWithValue("@count", count);
                        cmd.Parameters.AddWithValue("@from", from);
                        using (SQLiteDataReader r = cmd.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                LogEntry e = new LogEntry();
                                // Read back with Kind Unspecified, as local ticks were stored.
                                e.date_time = new DateTime(r.GetInt64(0));
                                e.type = (LogType)r.GetInt32(1);
                                e.module = r.GetString(2);
                                e.msg = r.GetString(3);
                                logs.Add(e);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Empty on failure; a failure in mid-read returns the rows read so far.
            return logs;
        }

        public static void Clear()
        {
            lock (sync)
            {
                try
                {
                    Execute("DELETE FROM TLog");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Deletes the entries older than SysConfig.LogMaxDays days.
        /// </summary>
        public static void DeleteOldEntries()
        {
            lock (sync)
            {
                try
                {
                    // With LogMaxDays 30, rows logged more than 30 days before now are deleted.
                    Execute("DELETE FROM TLog WHERE Time < @limit", "@limit", DateTime.Now.AddDays(-SysConfig.LogMaxDays).Ticks);
                }
                catch
                {
                }
            }
        }

        private static SQLiteConnection Open()
        {
            SQLiteConnection conn = new SQLiteConnection(connString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Runs one statement; args are parameter name and value pairs.
        /// </summary>
        private static void Execute(string sql, params object[] args)
        {
            using (SQLiteConnection conn = Open())
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                // Arguments go in name/value pairs; an odd last argument is ignored.
                for (int i = 0; i + 1 < args.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)args[i], args[i + 1]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
