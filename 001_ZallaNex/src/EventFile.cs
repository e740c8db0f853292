/*
 * Stores access-control events in one SQLite table and keeps a cached count of rows whose
 * OmniGTWNotified flag is 0. Initialize must run first. It creates the table when it is absent or
 * when init is forced. Otherwise it reads the init flag and version from FilesSQL's status table,
 * rebuilds the table on a version mismatch, writes the current version back and fills both counts.
 * After that, each query or change opens its own connection from the stored connection string, and
 * each change refreshes the counts on that same command. Rows are mapped back onto Event objects
 * by FormatEvent, and Time is stored as DateTime ticks.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace ZallaNex
{
	public class EventFile : DataFile
	{
		/// <summary>
		/// Compared in Initialize with the TEventVer column of the status table; any other stored
		/// value triggers ConvertTable, and afterwards this value is written back to that column.
		/// </summary>
		public const int DB_TABLE_VERSION = 1;
		public const string DB_TABLE_NAME = "TEvent";

		/// <summary>
		/// Cached result of UpdateNotNotifiedCount, which CountNotNotified returns without touching
		/// the database; it stays zero until Initialize or a changing method has run, and it only
		/// changes when one of them runs again.
		/// </summary>
		private int event_cnt_not_notified;



		/// <summary>
		/// Only stores settings; no database access happens until Initialize is called.
		/// </summary>
		public EventFile(string conn_string)
		{
			TableName = DB_TABLE_NAME;
			dbConnString = conn_string;
			DynamicTable = true;
		}

		//============================================================================
		/// <summary>
		/// Update the number of events not notified to Dradaro
		/// </summary>
		/// <param name="cmd"></param>
		//----------------------------------------------------------------------------
		private void UpdateNotNotifiedCount(SQLiteCommand cmd)
		{
			// Reuses the caller's command and overwrites its CommandText, so callers run this only
			// after their own statement has finished.
			cmd.CommandText = string.Format("SELECT COUNT() FROM {0} WHERE OmniGTWNotified = 0", TableName);
			using (SQLiteDataReader dbReader = cmd.ExecuteReader())
			{
				dbReader.Read();
				event_cnt_not_notified = dbReader.GetInt32(0);
			}
		}

		//============================================================================
		/// <summary>
		/// Get the number of events not notified to Dradaro
		/// </summary>
		//----------------------------------------------------------------------------
		public int CountNotNotified
		{
			get
			{
				return event_cnt_not_notified;
			}
		}

		//============================================================================
		/// <summary>
		/// Converts an old table version to a new version
		/// </summary>
		/// <param name="old_version"></param>
		//----------------------------------------------------------------------------
		public void ConvertTable(int old_version)
		{
			// Opens a dedicated connection for the conversion; exceptions from opening or
			// converting are not caught here and reach the caller.
			using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
			{
				dbConn.Open();
				ConvertTable(dbConn, old_version);
				dbConn.Close();
			}
		}

		//============================================================================
		/// <summary>
		/// Converts an old table version to a new version
		/// </summary>
		/// <param name="old_version"></param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public void ConvertTable(SQLiteConnection dbConn, int old_version)
		{
			// The first drop clears a _BAK table left by an interrupted earlier run, which would
			// otherwise make the RENAME fail. CreateTable then builds an empty table in the
			// current layout, and the backup is dropped without its rows being copied, so events
			// held before the call are not carried over.
			using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
			{
				//*** Cleanup table
				cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
				cmd.ExecuteNonQuery();
				//*** Rename current table
				cmd.CommandText = string.Format("ALTER TABLE {0} RENAME TO {0}_BAK", TableName);
				cmd.ExecuteNonQuery();
				//*** Create the new table
				CreateTable(dbConn);
				//*** Cleanup old table
				cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}_BAK", TableName);
				cmd.ExecuteNonQuery();
				//*** Update the table count
				UpdateCount(cmd);
			}
		}

		//============================================================================
		/// <summary>
		/// Creates the events table
		/// </summary>
		//----------------------------------------------------------------------------
		private void CreateTable(SQLiteConnection dbConn)
		{
			// Any table of this name is dropped first, so calling this discards every stored
			// event; Initialize relies on this when init is forced.
			using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
			{
				cmd.CommandText = string.Format("DROP TABLE IF EXISTS {0}", TableName);
				cmd.ExecuteNonQuery();
				// Time holds DateTime.Ticks as a 64-bit integer. Sender, Code and the nine Data
				// columns hold one byte each, matching the Convert.ToByte reads in FormatEvent and
				// the writes in Add. OmniGTWNotified is stored as 0 or 1, and new rows default to
				// 0.
				cmd.CommandText = string.Format(@"CREATE TABLE {0} (
                                                Time             BIGINT    NOT NULL DEFAULT (0),
                                                Sender           TINYINT   NOT NULL DEFAULT (0),
                                                Code             TINYINT   NOT NULL DEFAULT (0),
                                                Data_0           TINYINT   NOT NULL DEFAULT (0),
                                                Data_1           TINYINT   NOT NULL DEFAULT (0),
                                                Data_2           TINYINT   NOT NULL DEFAULT (0),
                                                Data_3           TINYINT   NOT NULL DEFAULT (0),
                                                Data_4           TINYINT   NOT NULL DEFAULT (0),
                                                Data_5           TINYINT   NOT NULL DEFAULT (0),
                                                Data_6           TINYINT   NOT NULL DEFAULT (0),
                                                Data_7           TINYINT   NOT NULL DEFAULT (0),
                                                Data_8           TINYINT   NOT NULL DEFAULT (0),
                                                OmniGTWNotified  BOOLEAN   NOT NULL DEFAULT (0))", TableName);
				cmd.ExecuteNonQuery();
				//*** Update count field
				UpdateCount(cmd);
			}
		}

		//============================================================================
		/// <summary>
		/// Initializes the events table
		/// </summary>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public bool Initialize(bool init)
		{
			// Any exception, including a failure to open the connection, is swallowed and reported
			// only as false; the inner overload logs its own errors.
			bool init_ok = false;
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					init_ok = Initialize(dbConn, init);
					dbConn.Close();
				}
			}
			catch { }

			return init_ok;
		}

		//============================================================================
		/// <summary>
		/// Initializes the events table
		/// </summary>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public bool Initialize(SQLiteConnection dbConn, bool init)
		{
			try
			{
				using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
				{
					// A missing table and a forced init take the same path; TableExists also
					// returns false when its own query fails, which leads here too.
					if (!FilesSQL.TableExists(dbConn, TableName) || init)
					{
						//*** Table doesn't exist or init was forced, create a new table
						CreateTable(dbConn);
						initialized = true;
						SysLog.Write(SysLog.LogType.Warning, "Access Data", "Events table has been initialized.");
					}
					else
					{
						//*** Check database version, upgrade if necessary
						int dbver;
						// Reads the first row of the shared status table, which CreateDB fills
						// with a single row; the stored init flag becomes the in-memory state when
						// the table already exists.
						cmd.CommandText = string.Format("SELECT TEventInit, TEventVer FROM {0}", FilesSQL.DB_TABLE_STATUS_NAME);
						using (SQLiteDataReader dbReader = cmd.ExecuteReader())
						{
							dbReader.Read();
							initialized = Convert.ToBoolean(dbReader["TEventInit"]);
							dbver = Convert.ToInt32(dbReader["TEventVer"]);
						}
						// Any difference, higher or lower, triggers conversion; for example, a
						// stored 0 against DB_TABLE_VERSION 1 rebuilds the table.
						if (dbver != DB_TABLE_VERSION)
						{
							ConvertTable(dbConn, dbver);
						}
					}

					// The UPDATE has no WHERE clause, so it sets these columns in every status
					// row; after this the stored version matches and a later Initialize skips
					// conversion.
					cmd.CommandText = string.Format("UPDATE {0} SET TEventInit = {1}, TEventVer = {2}",
													FilesSQL.DB_TABLE_STATUS_NAME, 1, DB_TABLE_VERSION);   // init OK
					cmd.ExecuteNonQuery();

					// Counts are refreshed only after the table has its final layout, so they
					// describe the created or converted table.
					UpdateCount(cmd);
					UpdateNotNotifiedCount(cmd);
				}
				return true;
			}
			catch (Exception e)
			{
				// The format places the table name in slot {2} although it is the last argument.
				SysLog.Write(SysLog.LogType.Error, "Access Data", string.Format("Unable to initialize table [{2}]. {0}\r\n{1}", e.Message, e.StackTrace, TableName));
				// A false return lets FilesSQL retry with init forced, which recreates the table
				// empty.
				return false;
			}
		}

		//============================================================================
		/// <summary>
		/// Echoes an event record
		/// </summary>
		/// <param name="record">The event to echo</param>
		//----------------------------------------------------------------------------
		public void PrintRecord(Event record)
		{
			// A null record is ignored, which also covers an event that FormatEvent has set to
			// null.
			if (record == null)
				return;

			// Fields are left-aligned and padded to fixed widths; for example, {1,-15} pads the
			// sender text to 15 characters, so successive records line up as columns.
			string sform = "Date Time: {0,-25:dd.MM.yyyy  HH:mm:ss}  Sender: {1,-15}  Code: {2,-20}  Data: {3,-20}  Notified: {4}";
			OEConsole.WriteLine(string.Format(sform, record.Time, record.SenderToString(), record.Code, record.DataToString(), record.OmniGTWNotified));
		}

		//============================================================================
		/// <summary>
		/// Echoes all the events
		/// </summary>
		//----------------------------------------------------------------------------
		public void PrintAll()
		{
			// Offset into the newest-first ordering; it grows by ten for each page shown.
			int idx = 0;
			try
			{
				OEConsole.NewLine();
				OEConsole.WriteLine("-----------------  EVENTS LIST -----------------");
				OEConsole.NewLine();
				OEConsole.WriteLine("Number of logged events        : " + Count);
				OEConsole.WriteLine("Number of events not notified  : " + CountNotNotified);
				long id;
				Event evt = FilesSQL.EventsSQL.GetNewestEvent(out id);
				if (evt != null)
				{
					OEConsole.WriteLine("Most recent event              : " + string.Format("{0:dd.MM.yyyy  HH:mm:ss}", evt.Time));
				}
				evt = FilesSQL.EventsSQL.GetOldestEvent(out id);
				if (evt != null)
				{
					OEConsole.WriteLine("Oldest event                   : " + string.Format("{0:dd.MM.yyyy  HH:mm:ss}", evt.Time));
				}
				OEConsole.NewLine();

				// Nothing is listed unless the first key read is Enter ('\r'); any other key
				// leaves after the summary.
				if (OEConsole.ReadCharNoEcho() != '\r')
					return;

				// One Event instance is reused, because FormatEvent overwrites every field for
				// each row before it is printed and nothing is kept between rows.
				evt = new Event();
				do
				{
					using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
					{
						dbConn.Open();
						using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
						{
							// Each page opens a fresh connection and fetches at most ten rows,
							// newest first, starting at offset idx.
							dbCommand.CommandText = string.Format("SELECT ROWID, * FROM {0} ORDER BY Time DESC LIMIT 10 OFFSET {1}", TableName, idx);
							using (SQLiteDataReader dbReader = dbCommand.ExecuteReader())
							{
								while (dbReader.Read())
								{
									FormatEvent(dbReader, ref evt);
									PrintRecord(evt);
								}
							}
						}
						dbConn.Close();
					}
					// The loop condition reads a key before checking idx. With Count 25, pages
					// start at 0, 10 and 20; after the third page a key is still read, but idx is
					// 30, which is not below 25, so the loop ends. Any key other than Enter ends
					// it earlier.
					idx += 10;
				}
				while (OEConsole.ReadCharNoEcho() == '\r' && idx < Count);  // until end or Esc key
			}
			catch { }
		}

		//============================================================================
		/// <summary>
		/// Creates a TEvent structure from data read from the events table
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="evt">The resulting structure</param>
		/// <returns>The record ID of -1 if error</returns>
		//----------------------------------------------------------------------------
		private long FormatEvent(SQLiteDataReader reader, ref Event evt)
		{
			// HasRows is checked rather than the caller's Read result, so on an empty result set
			// the event is set to null and -1 is returned; the single-row readers use this to
			// report no match.
			if (!reader.HasRows)
			{
				evt = null;
				return -1;
			}

			// The ticks become a DateTime whose Kind is Unspecified, whatever Kind the value had
			// when it was added.
			evt.Time = new DateTime(Convert.ToInt64(reader["Time"]));
			evt.Sender = Convert.ToByte(reader["Sender"]);
			evt.Code = (Event.EvtCode)Convert.ToByte(reader["Code"]);
			// evt.Data must hold at least nine entries, one for each Data_n column.
			evt.Data[0] = Convert.ToByte(reader["Data_0"]);
			evt.Data[1] = Convert.ToByte(reader["Data_1"]);
			evt.Data[2] = Convert.ToByte(reader["Data_2"]);
			evt.Data[3] = Convert.ToByte(reader["Data_3"]);
			evt.Data[4] = Convert.ToByte(reader["Data_4"]);
			evt.Data[5] = Convert.ToByte(reader["Data_5"]);
			evt.Data[6] = Convert.ToByte(reader["Data_6"]);
			evt.Data[7] = Convert.ToByte(reader["Data_7"]);
			evt.Data[8] = Convert.ToByte(reader["Data_8"]);
			evt.OmniGTWNotified = Convert.ToBoolean(reader["OmniGTWNotified"]);
			try
			{
				// The rowid column exists because every query here selects ROWID ahead of *; if
				// reading it throws, -1 is returned and the event stays filled.
				return Convert.ToInt64(reader["rowid"]);
			}
			catch { }   // no rowid
			return -1;
		}

		//============================================================================
		/// <summary>
		/// Gets the oldest event of the events table
		/// </summary>
		/// <param name="id">Resulting record ID</param>
		/// <param name="not_notified_only">True to consider only the events not yet notified to Dradaro</param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public Event GetOldestEvent(out long id, bool not_notified_only = false)
		{
			try
			{
				Event record = new Event();
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// All matching rows are sorted by ascending Time and only the first is
						// read; the optional WHERE keeps rows with the flag at 0. An empty result
						// gives null with id -1 by way of FormatEvent.
						dbCommand.CommandText = string.Format("SELECT ROWID, * FROM {0} {1} ORDER BY Time ASC", TableName,
																not_notified_only ? "WHERE OmniGTWNotified = 0" : "");
						using (SQLiteDataReader dbReader = dbCommand.ExecuteReader())
						{
							dbReader.Read();
							id = FormatEvent(dbReader, ref record);
						}
					}
					dbConn.Close();
				}
				return record;
			}
			catch { }

			// Reached only after an exception; id is still assigned because an out parameter must
			// be set on every path.
			id = -1;
			return null;
		}

		//============================================================================
		/// <summary>
		/// Gets the newest event of the events table
		/// </summary>
		/// <param name="id">Resulting record ID</param>
		/// <param name="not_notified_only">True to consider only the events not yet notified to Dradaro</param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public Event GetNewestEvent(out long id, bool not_notified_only = false)
		{
			try
			{
				Event record = new Event();
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// Same as GetOldestEvent but in descending order, so the first row read
						// has the latest Time.
						dbCommand.CommandText = string.Format("SELECT ROWID, * FROM {0} {1} ORDER BY Time DESC", TableName,
																not_notified_only ? "WHERE OmniGTWNotified = 0" : "");
						using (SQLiteDataReader dbReader = dbCommand.ExecuteReader())
						{
							dbReader.Read();
							id = FormatEvent(dbReader, ref record);
						}
					}
					dbConn.Close();
				}
				return record;
			}
			catch {}
			
			id = -1;
			return null;
		}

		//============================================================================
		/// <summary>
		/// Gets the required event list
		/// </summary>
		/// <param name="first">Sequence of the first event in the list</param>
		/// <param name="count">Number of events</param>
		/// <returns>The event list</returns>
		//----------------------------------------------------------------------------
		public List<Event> GetEvents(int first, int count)
		{
			// The list is created before the try, so the caller always gets a list, possibly
			// partial if an exception stops reading midway.
			List<Event> evt_list = new List<Event>();
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// first is an offset into the newest-first ordering and count is the page
						// size; for example, first 20 and count 10 return the 21st to 30th most
						// recent events.
						dbCommand.CommandText = string.Format("SELECT ROWID, * FROM {0} ORDER BY Time DESC LIMIT {1} OFFSET {2}", TableName, count, first);
						using (SQLiteDataReader dbReader = dbCommand.ExecuteReader())
						{
							while (dbReader.Read())
							{
								// A new Event is needed for each row because the list keeps
								// references; a shared instance would leave every entry equal to
								// the last row.
								Event record = new Event();
								FormatEvent(dbReader, ref record);
								if (record != null)
									evt_list.Add(record);
							}
						}
					}
					dbConn.Close();
				}
			}
			catch { }
			return evt_list;
		}

		//============================================================================
		/// <summary>
		/// Adds a new event to the event table
		/// </summary>
		/// <param name="evt">Event structure to add</param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public DataFile.FileResult Add(Event evt)
		{
			try
			{
				// Sender 0 is rejected with EDATAINVALID before any database access; a null evt
				// throws here and the catch returns EFILEEXCEPTION.
				if (evt.Sender == 0)
					return DataFile.FileResult.EDATAINVALID;

				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// Values are formatted straight into the SQL text: Time as ticks, Code as
						// its byte value and the notified flag as 1 or 0.
						dbCommand.CommandText = string.Format(@"INSERT INTO {0} (Time, Sender, Code, Data_0, Data_1, Data_2, Data_3, Data_4, Data_5, Data_6, Data_7, Data_8, OmniGTWNotified)
                                                        VALUES ({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13})",
													TableName,
													evt.Time.Ticks,
													evt.Sender,
													(byte)evt.Code,
													evt.Data[0],
													evt.Data[1],
													evt.Data[2],
													evt.Data[3],
													evt.Data[4],
													evt.Data[5],
													evt.Data[6],
													evt.Data[7],
													evt.Data[8],
													evt.OmniGTWNotified ? 1 : 0);
						dbCommand.ExecuteNonQuery();
						// Both counts are refreshed on the same command after the insert, since
						// the new row can be either notified or not.
						UpdateCount(dbCommand);
						UpdateNotNotifiedCount(dbCommand);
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

		//============================================================================
		/// <summary>
		/// Removes the record with the input ID
		/// </summary>
		/// <param name="id">Record ID</param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public DataFile.FileResult Remove(long id)
		{
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// A ROWID that matches no row deletes nothing and still returns FILEOK.
						dbCommand.CommandText = string.Format("DELETE FROM {0} WHERE ROWID = {1}", TableName, id);
						dbCommand.ExecuteNonQuery();
						UpdateCount();
						UpdateNotNotifiedCount(dbCommand);
					}
					dbConn.Close();
				}
				return FileResult.FILEOK;
			}
			catch
			{
				return FileResult.EFILEEXCEPTION;
			}
		}

		//============================================================================
		/// <summary>
		/// Marks an event as notified to Dradaro
		/// </summary>
		/// <param name="id">Record ID</param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public DataFile.FileResult MarkEventAsNotified(long id)
		{
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// Only the not-notified count is refreshed, since marking a row does not
						// change the number of rows; an unknown ROWID changes nothing and still
						// returns FILEOK.
						dbCommand.CommandText = string.Format("UPDATE {0} SET OmniGTWNotified = 1 WHERE ROWID = {1}", TableName, id);
						dbCommand.ExecuteNonQuery();
						UpdateNotNotifiedCount(dbCommand);
					}
					dbConn.Close();
				}
				return FileResult.FILEOK;
			}
			catch
			{
				return FileResult.EFILEEXCEPTION;
			}
		}

		//============================================================================
		/// <summary>
		/// Deletes all the events before the input date
		/// </summary>
		/// <param name="date">Date (events older than this will be deleted)</param>
		/// <param name="notified_only">True to delete only the events already notified</param>
		/// <returns></returns>
		//----------------------------------------------------------------------------
		public DataFile.FileResult DeleteEventsBeforeDate(DateTime date, bool notified_only)
		{
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// Time < date is strict, so an event stamped exactly at date is kept; with
						// notified_only set, only rows whose flag is 1 are removed.
						dbCommand.CommandText = string.Format("DELETE FROM {0} WHERE Time < {1} {2}", TableName, date.Ticks,
																notified_only ? "AND OmniGTWNotified = 1" : "");
						dbCommand.ExecuteNonQuery();
						UpdateCount();
						UpdateNotNotifiedCount(dbCommand);
					}
					dbConn.Close();
				}
				return FileResult.FILEOK;
			}
			catch
			{
				return FileResult.EFILEEXCEPTION;
			}
		}

		//============================================================================
		/// <summary>
		/// Clears the OmniGTWNotified flag from a date
		/// </summary>
		/// <param name="date">Date</param>
		//----------------------------------------------------------------------------
		public DataFile.FileResult ClearNotifyFromDate(DateTime date)
		{
			try
			{
				using (SQLiteConnection dbConn = new SQLiteConnection(dbConnString))
				{
					dbConn.Open();
					using (SQLiteCommand dbCommand = new SQLiteCommand(dbConn))
					{
						// Every event at or after date becomes not-notified again, so
						// GetOldestEvent with not_notified_only returns such events again and
						// CountNotNotified grows to match.
						dbCommand.CommandText = string.Format("UPDATE {0} SET OmniGTWNotified = 0 WHERE Time >= {1}", TableName, date.Ticks);
						dbCommand.ExecuteNonQuery();
						UpdateNotNotifiedCount(dbCommand);
					}
					dbConn.Close();
				}
				return FileResult.FILEOK;
			}
			catch
			{
				return FileResult.EFILEEXCEPTION;
			}
		}

		//============================================================================
		/// <summary>
		/// Deletes events older than the default timespan from the database table
		/// </summary>
		//----------------------------------------------------------------------------
		public void DeleteOldEvents()
		{
			// Keeps AccessEventMaxDays days of history. With 30, lim_date is the current time
			// minus 30 days in ticks, and every earlier event is deleted whether notified or not;
			// the FileResult is discarded, so failures go unreported.
			TimeSpan evt_timespan = new TimeSpan(SysConfig.AccessEventMaxDays, 0, 0, 0);
			DateTime lim_date = new DateTime(DateTime.Now.Ticks - evt_timespan.Ticks);
			DeleteEventsBeforeDate(lim_date, false);
		}
	}
}
