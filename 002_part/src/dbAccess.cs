using System;
using System.Collections;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// The game's SQLite database. Rows come back as Hashtables keyed by column name, with whole numbers
/// as int, decimals as float, text as string and NULL as null.
/// </summary>
public class dbAccess
{
	private SqliteConnection m_Connection;

	/// <summary>
	/// Opens persistentDataPath/name; a missing file is made from the SQL text Resources/name_sql.txt.
	/// </summary>
	public virtual void OpenDB(string name)
	{
		string path = Application.persistentDataPath + "/" + name;
		string sql = File.Exists(path) ? null : ((TextAsset)Resources.Load(name + "_sql", typeof(TextAsset))).text;
		if (sql == string.Empty)
			throw new FileNotFoundException("No " + name + "_sql in Resources to make " + path);
		m_Connection = new SqliteConnection("Data Source=" + path + ";Version=3");
		m_Connection.Open();
		if (sql != null)
		{
			SMDebug.Log("Create DB:" + path);
			ExcuteQueryTable(sql, false);
		}
	}

	public virtual void CloseDB()
	{
		if (m_Connection != null)
			m_Connection.Close();
		m_Connection = null;
	}

	/// <summary>
	/// Every row of the table, or of the rows matching whereStr (an SQL condition) when it is given.
	/// </summary>
	public virtual ArrayList ReadFullTable(string tableName, string whereStr)
	{
		string query = "SELECT * FROM " + tableName;
		if (!string.IsNullOrEmpty(whereStr))
			query += " WHERE " + whereStr;
		return ExcuteQueryTable(query, true);
	}

	/// <summary>
	/// Runs one or more ';'-separated statements. With wantRows the rows of every statement are
	/// returned; the list is empty when there are none.
	/// </summary>
	public virtual ArrayList ExcuteQueryTable(string query, bool wantRows)
	{
		ArrayList rows = new ArrayList();
		using (SqliteCommand cmd = m_Connection.CreateCommand())
		{
			cmd.CommandText = query;
			if (!wantRows)
			{
				cmd.ExecuteNonQuery();
				return rows;
			}
			using (SqliteDataReader reader = cmd.ExecuteReader())
			{
				do
				{
					while (reader.Read())
					{
						Hashtable row = new Hashtable();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							object value = reader.GetValue(i);
							if (value is long) value = (int)(long)value;
							else if (value is double) value = (float)(double)value;
							else if (value is DBNull) value = null;
							row[reader.GetName(i)] = value;
						}
						rows.Add(row);
					}
				} while (reader.NextResult());
			}
		}
		return rows;
	}
}
