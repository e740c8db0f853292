/*
 * Owns the encrypted SQLite database behind the access-control tables. Initialize builds the
 * connection string, stores one instance of each table class in the static fields, and then opens
 * or rebuilds the database. If the file is missing, CreateDB makes it with a single-row status
 * table of per-table versions and init flags and forces each table to initialize. Otherwise each
 * table's Initialize is tried normally, then forced. An exception deletes and recreates the
 * database unless SQLite reports it busy, locked or failing I/O. Initialize must run before any
 * other member, since the table fields and connection string start unset.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.IO;

namespace ZallaNex
{
	public static class FilesSQL	// multiton
	{
		/// <summary>
		/// Passed as Default Timeout in the connection string, which System.Data.SQLite applies to
		/// commands in seconds.
		/// </summary>
		private const int DB_TIMEOUT = 2;
		/// <summary>
		/// Table holding one row of version and init columns for the table classes; EventFile reads
		/// and updates it by this name.
		/// </summary>
		public const string DB_TABLE_STATUS_NAME = "TTableStatus";

		//*** Tables
		public static GateConfigFile GateConfigSQL;
		public static BadgeFile BadgesSQL;
		public static TimeTableFile TimeTablesSQL;
		public static ExceptionFile ExceptionsSQL;
		public static FestivityFile FestivitiesSQL;
		public static EventFile EventsSQL;

		/// <summary>
		/// Empty until Initialize sets it; every table object receives this same string.
		/// </summary>
		private static string connString = "";
		public static string ConnectionString
		{
			get { return connString; }
			set { }
		}

		private static string dbPath;
		private static string dbPwd;

		//============================================================================
		/// <summary>
		/// Initializes the files SQL
		/// </summary>
		/// <returns>
		/// Error code: 0 = OK, 1 = New database created, <0 = error
		/// </returns>
		//----------------------------------------------------------------------------
		public static int Initialize()
		{
			// Return codes: 0 means the existing database was loaded and 1 means a new one was
			// created. -1 to -6 mean the table at that position failed even when forced, and -2
			// also comes back when CreateDB fails. -255 means setup failed or SQLite was busy,
			// locked or had an I/O error.
			try
			{
				dbPath = FileSystem.ACCESS_DATA_DB_NAME;
				dbPwd = SysConfig.EncryptPwd("DB_PASSWORD_PLACEHOLDER");

				if (!Directory.Exists(FileSystem.AccessDataPath))
				{
					Directory.CreateDirectory(FileSystem.AccessDataPath);
				}

				connString = string.Format("data source={0}; Default Timeout={1}; Password={2}",
											dbPath, DB_TIMEOUT, dbPwd);

				// All table objects are created before the file check, so CreateDB can call their
				// Initialize methods.
				GateConfigSQL = new GateConfigFile(connString);
				BadgesSQL = new BadgeFile(connString);
				TimeTablesSQL = new TimeTableFile(connString);
				ExceptionsSQL = new ExceptionFile(connString);
				FestivitiesSQL = new FestivityFile(connString);
				EventsSQL = new EventFile(connString);

				//*** If the database doesn't exit, creates a new one
				if (!File.Exists(dbPath))
				{
					// A missing file takes this early return, so a freshly created database is
					// neither checked again nor vacuumed.
					if (CreateDB() == 0)
					{
						return 1;
					}
					return -2;
				}
			}
			catch (Exception e)
			{
				SysLog.Write(SysLog.LogType.Error, "Access Data",
								string.Format("Unable to connect the Access Control Database. {0}", e.Message));
				return -255;
			}

			try
			{
				//*** Initialize database tables
				using (SQLiteConnection dbConn = new SQLiteConnection(connString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						dbCommand.CommandText = string.Format("SELECT * FROM {0}", DB_TABLE_STATUS_NAME);
						using (SQLiteDataReader dbReader = dbCommand.ExecuteReader())
						{
							dbReader.Read();
							// Reading each version column makes a status table that lacks any of
							// them throw, which lands in the catch below and rebuilds the
							// database; the values themselves are not used.
							int tver = Convert.ToInt32(dbReader["TGateConfigVer"]);
							tver = Convert.ToInt32(dbReader["TBadgeVer"]);
							tver = Convert.ToInt32(dbReader["TTimeTableVer"]);
							tver = Convert.ToInt32(dbReader["TExceptionVer"]);
							tver = Convert.ToInt32(dbReader["TFestivityVer"]);
							tver = Convert.ToInt32(dbReader["TEventVer"]);
						}

						// Each table first gets a normal Initialize, and a forced one, which
						// recreates that table empty, only if the first fails; the order matches
						// the codes -1 to -6.
						if (!GateConfigSQL.Initialize(dbConn, false))
							if (!GateConfigSQL.Initialize(dbConn, true))
								return -1;

						if (!BadgesSQL.Initialize(dbConn, false))
							if (!BadgesSQL.Initialize(dbConn, true))
								return -2;

						if (!TimeTablesSQL.Initialize(dbConn, false))
							if (!TimeTablesSQL.Initialize(dbConn, true))
								return -3;

						if (!ExceptionsSQL.Initialize(dbConn, false))
							if (!ExceptionsSQL.Initialize(dbConn, true))
								return -4;

						if (!FestivitiesSQL.Initialize(dbConn, false))
							if (!FestivitiesSQL.Initialize(dbConn, true))
								return -5;

						if (!EventsSQL.Initialize(dbConn, false))
							if (!EventsSQL.Initialize(dbConn, true))
								return -6;
					}
					dbConn.Close();
				}
				SysLog.Write(SysLog.LogType.Info, "Access Data", "Access Control data successfully loaded");
				// VACUUM runs only after all six tables have initialized; its own errors are
				// logged and do not change the result.
				CompactDB();
			}
			catch (Exception e)
			{
				SysLog.Write(SysLog.LogType.Error, "Access Data",
									string.Format("Unable to initialize the Access Control Database. {0}\r\n{1}", e.Message, e.StackTrace));

				//*** Busy, locked or I/O errors leave the existing database untouched
				SQLiteException sqlEx = e as SQLiteException;
				if (sqlEx != null)
				{
					// Extended result codes keep the primary code in the low eight bits; for
					// example, 517 & 0xFF gives 5 (Busy), and 266 & 0xFF gives 10 (IoErr).
					SQLiteErrorCode code = (SQLiteErrorCode)((int)sqlEx.ResultCode & 0xFF);
					if (code == SQLiteErrorCode.Busy || code == SQLiteErrorCode.Locked || code == SQLiteErrorCode.IoErr)
					{
						// These errors leave the file in place and return -255 instead of deleting
						// and recreating it.
						return -255;
					}
				}

				//*** Database initialization error, delete and recreate
				if (CreateDB() == 0)
				{
					return 1;
				}
				return -2;
			}
			return 0;
		}

		//============================================================================
		/// <summary>
		/// Repacks the database
		///In a sense, the VACUUM command works as if each database table were dumped to a separate text file, 
		///then the database is deleted and recreated from scratch and finally each table is reloaded from
		///its text dump. 
		///The end result is that each database table and index is stored in a contiguous region of the file, 
		///all the unused spaces are eliminated, and indices are completely removed. (There is some 
		///experimental code that will preserve indices during a VACUUM command that can be enabled using 
		///compile-time options.)
		/// </summary>
		/// <returns>0 = Ok, <0 = Error</returns>
		//----------------------------------------------------------------------------
		public static int CompactDB()
		{
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(connString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						dbCommand.CommandText = "VACUUM";
						dbCommand.ExecuteNonQuery();
					}
					dbConn.Close();
				}
				SysLog.Write(SysLog.LogType.Info, "Access Data", "Access DB repacked");
				return 0;
			}
			catch(Exception e)
			{
				SysLog.Write(SysLog.LogType.Error, "Access Data", "Error repacking Access DB. " + e.Message);
				return -1;
			}
		}

		//============================================================================
		/// <summary>
		/// Creates a new Database
		/// </summary>
		/// <returns>
		/// Error code: 0 = OK, <0 = error
		/// </returns>
		//----------------------------------------------------------------------------
		private static int CreateDB()
		{
			try
			{
				//*** Delete the old database
				if (File.Exists(dbPath))
				{
					// Deleting first makes the new connection start from an empty file, so all
					// stored data is discarded.
					File.Delete(dbPath);
				}
				//*** Create a new database file an set the password
				using (SQLiteConnection dbConn = new SQLiteConnection(ConnectionString))
				{
					// SetPassword is called before Open, so the newly created file is encrypted
					// with dbPwd.
					dbConn.SetPassword(dbPwd);
					dbConn.Open();

					//*** Create status table
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// Versions default to 0 and init flags to 1; the single default row
						// inserted next is the row each table's Initialize later updates.
						dbCommand.CommandText = string.Format("CREATE TABLE {0} (\r\n" +
																"                                                        TGateConfigVer smallint NOT NULL DEFAULT 0, \r\n" +
																"                                                        TBadgeVer smallint NOT NULL DEFAULT 0, \r\n" +
																"                                                        TExceptionVer smallint NOT NULL DEFAULT 0, \r\n" +
																"                                                        TTimeTableVer smallint NOT NULL DEFAULT 0, \r\n" +
																"                                                        TFestivityVer smallint NOT NULL DEFAULT 0, \r\n" +
																"                                                        TEventVer smallint NOT NULL DEFAULT 0,\r\n" +
																"                                                        TGateConfigInit boolean NOT NULL DEFAULT 1, \r\n" +
																"                                                        TBadgeInit boolean NOT NULL DEFAULT 1, \r\n" +
																"                                                        TExceptionInit boolean NOT NULL DEFAULT 1, \r\n" +
																"                                                        TTimeTableInit boolean NOT NULL DEFAULT 1, \r\n" +
																"                                                        TFestivityInit boolean NOT NULL DEFAULT 1, \r\n" +
																"                                                        TEventInit boolean NOT NULL DEFAULT 1)", DB_TABLE_STATUS_NAME);
						dbCommand.ExecuteNonQuery();
						dbCommand.CommandText = string.Format("INSERT INTO {0} DEFAULT VALUES", DB_TABLE_STATUS_NAME);
						dbCommand.ExecuteNonQuery();
					}

					//*** Create other tables
					if (!GateConfigSQL.Initialize(dbConn, true))
						return -1;
					// Tables are created, forced, in the same order as in Initialize; a failure
					// returns that table's code and skips the success warning.
					if (!BadgesSQL.Initialize(dbConn, true))
						return -2;
					if (!TimeTablesSQL.Initialize(dbConn, true))
						return -3;
					if (!ExceptionsSQL.Initialize(dbConn, true))
						return -4;
					if (!FestivitiesSQL.Initialize(dbConn, true))
						return -5;
					if (!EventsSQL.Initialize(dbConn, true))
						return -6;

					dbConn.Close();
				}
				SysLog.Write(SysLog.LogType.Warning, "Access Data", "A new Access Control Database has been created.");
			}
			catch (Exception e)
			{
				SysLog.Write(SysLog.LogType.Error, "Access Data",
									string.Format("Unable to create the Access Control Database. {0}\r\n{1}", e.Message, e.StackTrace));
				// Initialize treats any nonzero result as failure and returns -2 for it.
				return -255;
			}
			return 0;
		}

		//============================================================================
		/// <summary>
		/// Gets the SQL global status
		/// </summary>
		//----------------------------------------------------------------------------
		public static byte Status
		{
			get
			{
				// Bits: 1 gate config, 2 badges, 4 time tables, 8 exceptions, 16 festivities; for
				// example, only the first two initialized gives 3.
				byte status = 0;
				if (GateConfigSQL.IsInitialized)
				{
					status |= (byte)1;
				}
				else
				{
					status &= unchecked((byte)~1);
				}
				if (BadgesSQL.IsInitialized)
				{
					status |= (byte)2;
				}
				else
				{
					status &= unchecked((byte)~2);
				}
				if (TimeTablesSQL.IsInitialized)
				{
					status |= (byte)4;
				}
				else
				{
					status &= unchecked((byte)~4);
				}
				if (ExceptionsSQL.IsInitialized)
				{
					status |= (byte)8;
				}
				else
				{
					status &= unchecked((byte)~8);
				}
				if (FestivitiesSQL.IsInitialized)
				{
					status |= (byte)16;
				}
				else
				{
					status &= unchecked((byte)~16);
				}
				return status;
			}
		}

		//============================================================================
		/// <summary>
		/// Checks if a table exists
		/// </summary>
		/// <param name="dbConn">Connection</param>
		/// <param name="table_name">Table name</param>
		/// <returns>
		/// True if exists
		/// </returns>
		//----------------------------------------------------------------------------
		public static bool TableExists(SQLiteConnection dbConn, string table_name)
		{
			bool ret = false;
			try
			{
				using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
				{
					// The table name is bound as a parameter, and any error in the query yields
					// false rather than an exception.
					dbCommand.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name";
					dbCommand.Parameters.AddWithValue("@name", table_name);
					using (SQLiteDataReader dbReader = dbCommand.ExecuteReader())
					{
						dbReader.Read();
						if (dbReader.GetInt32(0) > 0)
							ret = true;
					}
				}
				return ret;
			}
			catch
			{
				return false;
			}
		}

		//============================================================================
		/// <summary>
		/// Clears all the table initialized flag
		/// </summary>
		//----------------------------------------------------------------------------
		public static void ClearAllInitializedFlag()
		{
			// Exceptions are not caught here and reach the caller.
			using (SQLiteConnection dbConn = new SQLiteConnection(connString))
			{
				dbConn.Open();
				using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
				{
					// The UPDATE has no WHERE clause, so every status row gets all six init flags
					// set to 0.
					dbCommand.CommandText = string.Format("UPDATE {0} SET TGateConfigInit = {1}, TBadgeInit = {2}, TExceptionInit = {3}," +
															" TTimeTableInit = {4}, TFestivityInit = {5}, TEventInit = {6}", FilesSQL.DB_TABLE_STATUS_NAME, 0, 0, 0, 0, 0, 0);
					dbCommand.ExecuteNonQuery();
				}
				dbConn.Close();
				// The in-memory flags are cleared only after the database write, so a write that
				// throws leaves them unchanged.
				GateConfigSQL.IsInitialized = false;
				BadgesSQL.IsInitialized = false;
				TimeTablesSQL.IsInitialized = false;
				ExceptionsSQL.IsInitialized = false;
				FestivitiesSQL.IsInitialized = false;
			}
		}
	}
}
