/*
 * Opens an SQLite database file under Application.persistentDataPath at start. It reads every row
 * of TaskInfo into a log string and to the console, then closes the connection. OnGUI draws that
 * string as a 40-point label on each GUI pass.
 */
using UnityEngine;

using Mono.Data.Sqlite;

using System.Data;



public class SQLiteDemo : MonoBehaviour   

{

	private		SQLiteHelper	sql;

	private		GUIStyle		labelStyle = new GUIStyle();

	private		string			logStr = string.Empty;



	private void	OnGUI()

	{	

		labelStyle.fontSize = 40;

		GUI.Label(new Rect(100, 200, 200, 100), logStr, labelStyle); 

	}



	void Start()

	{		

		// The path is wrapped in a URI=file: connection string for SQLiteHelper.
		sql = new SQLiteHelper("URI=file:" + Application.persistentDataPath + "/sqlite4unity.db");

		Debug.Log("URI=file:" + Application.persistentDataPath + "/sqlite4unity.db");



		SqliteDataReader reader = sql.ReadFullTable("TaskInfo");

		// Each row appends ID, Type and AddUp with no separator, and the label shows the combined
		// text.
		while(reader.Read())

		{			

			logStr += reader.GetInt32(reader.GetOrdinal("ID"));

			logStr += reader.GetInt32(reader.GetOrdinal("Type"));

			logStr += reader.GetBoolean(reader.GetOrdinal("AddUp"));	

						

			Debug.Log( reader.GetInt32( reader.GetOrdinal("ID")) );

			Debug.Log( reader.GetInt32( reader.GetOrdinal("Type")) );

			Debug.Log( reader.GetBoolean( reader.GetOrdinal("AddUp")) );



		}



		 

		sql.CloseConnection();

	}

}
