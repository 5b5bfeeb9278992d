/*
 * Runs SQLite statements over one connection, which the constructor opens and which stays open
 * until CloseConnection. Every call goes through NewCommand, which first closes the previous
 * reader and disposes of the previous command. A returned SqliteDataReader is therefore valid only
 * until the next call on the same helper. Table names, column names and operators are pasted into
 * the SQL text, while the values of inserts, updates and deletes are bound as @p, @v and @k
 * parameters.
 */
using Mono.Data.Sqlite;

/// <summary>
/// Thin wrapper over one SqliteConnection. Table names, column names and operators go into the
/// SQL text; values are always bound as parameters.
/// </summary>
public class SQLiteHelper
{
    private SqliteConnection dbConnection;
    private SqliteCommand dbCommand;
    private SqliteDataReader dataReader;

    public SQLiteHelper(string connectionString)
    {
        dbConnection = new SqliteConnection(connectionString);
        dbConnection.Open();
    }

    // Closes the previous reader and command so the connection is free for the next one.
    private void CloseCommand()
    {
        if (dataReader != null)
        {
            dataReader.Close();
            dataReader = null;
        }
        if (dbCommand != null)
        {
            dbCommand.Dispose();
            dbCommand = null;
        }
    }

    private SqliteCommand NewCommand(string sql)
    {
        CloseCommand();
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = sql;
        return dbCommand;
    }

    private SqliteDataReader ExecuteReader(SqliteCommand cmd)
    {
        // Kept in the field so that the next command or CloseConnection closes it; for CREATE,
        // INSERT, UPDATE and DELETE the reader has no rows.
        dataReader = cmd.ExecuteReader();
        return dataReader;
    }

    public SqliteDataReader ReadFullTable(string tableName)
    {
        return ExecuteReader(NewCommand("SELECT * FROM " + tableName));
    }

    public SqliteDataReader CreateTable(string name, string[] colNames, string[] colTypes)
    {
        string[] cols = new string[colNames.Length];
        // colTypes needs at least as many entries as colNames; each column becomes "name type".
        for (int i = 0; i < colNames.Length; i++)
            cols[i] = colNames[i] + " " + colTypes[i];
        return ExecuteReader(NewCommand("CREATE TABLE " + name + " (" + string.Join(", ", cols) + ")"));
    }

    /// <summary>
    /// Values come written as SQL literals ("'1'", "500"); a surrounding pair of single quotes is
    /// dropped and the column affinity converts the bound text.
    /// </summary>
    public SqliteDataReader InsertValues(string tableName, string[] values)
    {
        string[] names = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
            names[i] = "@p" + i;
        SqliteCommand cmd = NewCommand("INSERT INTO " + tableName + " VALUES (" + string.Join(", ", names) + ")");
        for (int i = 0; i < values.Length; i++)
        {
            string v = values[i];
            // A value of "'1'" is bound as the text 1, "500" stays 500, and a lone "'" is kept as
            // it is; a null value is passed on to AddWithValue unchanged.
            if (v != null && v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'')
                v = v.Substring(1, v.Length - 2);
            cmd.Parameters.AddWithValue(names[i], v);
        }
        return ExecuteReader(cmd);
    }

    public SqliteDataReader UpdateValues(string tableName, string[] colNames, string[] colValues, string key, string operation, string value)
    {
        string[] sets = new string[colNames.Length];
        for (int i = 0; i < colNames.Length; i++)
            sets[i] = colNames[i] + "=@v" + i;
        // For example, colNames {"gold"}, key "id" and operation "=" build "UPDATE t SET gold=@v0
        // WHERE id = @k". Unlike InsertValues, quotes around the values are kept.
        SqliteCommand cmd = NewCommand("UPDATE " + tableName + " SET " + string.Join(", ", sets) + " WHERE " + key + " " + operation + " @k");
        for (int i = 0; i < colValues.Length; i++)
            cmd.Parameters.AddWithValue("@v" + i, colValues[i]);
        cmd.Parameters.AddWithValue("@k", value);
        return ExecuteReader(cmd);
    }

    public SqliteDataReader DeleteValuesAND(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        string[] conds = new string[colNames.Length];
        for (int i = 0; i < colNames.Length; i++)
            conds[i] = colNames[i] + " " + operations[i] + " @v" + i;
        SqliteCommand cmd = NewCommand("DELETE FROM " + tableName + " WHERE " + string.Join(" AND ", conds));
        for (int i = 0; i < colValues.Length; i++)
            cmd.Parameters.AddWithValue("@v" + i, colValues[i]);
        return ExecuteReader(cmd);
    }

    public int checkCout(string sql)
    {
        // Convert.ToInt32 turns a null result into 0.
        return System.Convert.ToInt32(NewCommand(sql).ExecuteScalar());
    }

    public void executeCmd(string sql)
    {
        NewCommand(sql).ExecuteNonQuery();
    }

    public void CloseConnection()
    {
        CloseCommand();
        if (dbConnection != null)
        {
            dbConnection.Close();
            dbConnection = null;
        }
    }
}
