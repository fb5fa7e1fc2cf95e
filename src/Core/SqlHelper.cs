/*
 * Each call opens its own SQLite connection, runs one command and disposes the connection before
 * returning, so calls share no connection. CreateCommand binds the values by position.
 */
using System;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace Datamate.Mediware.CAS.Core
{
  // Runs the hospital database's queries: the connection string "Mediware" comes from the configuration,
  // with environment variables (%MEDIWARE_DB%) expanded; the values are bound as @p0, @p1, ...
  public static class SqlHelper
  {
    private static SqliteCommand CreateCommand(SqliteConnection Connection, string Sql, object[] Values)
    {
      SqliteCommand Command = new SqliteCommand(Sql, Connection);

      for (int Index = 0; Index < Values.Length; Index++)
      {
        // A null value is bound as DBNull.Value so it reaches SQL as NULL; the value at Index
        // always fills @p + Index.
        Command.Parameters.AddWithValue("@p" + Index, Values[Index] ?? DBNull.Value);
      }

      return Command;
    }

    private static SqliteConnection OpenConnection()
    {
      SqliteConnection Connection = new SqliteConnection(Environment.ExpandEnvironmentVariables(ConfigurationManager.ConnectionStrings["Mediware"].ConnectionString));
      Connection.Open();
      return Connection;
    }

    public static DataTable GetDataTable(string Sql, params object[] Values)
    {
      DataTable DataTable = new DataTable();

      using (SqliteConnection Connection = OpenConnection())
      using (SqliteDataAdapter Adapter = new SqliteDataAdapter(CreateCommand(Connection, Sql, Values)))
      {
        // Fill copies every row into the disconnected DataTable, which stays usable after the
        // connection is disposed.
        Adapter.Fill(DataTable);
      }

      return DataTable;
    }

    public static int ExecuteNonQuery(string Sql, params object[] Values)
    {
      using (SqliteConnection Connection = OpenConnection())
      using (SqliteCommand Command = CreateCommand(Connection, Sql, Values))
      {
        // Returns the number of rows the statement changed.
        return Command.ExecuteNonQuery();
      }
    }
  }
}
