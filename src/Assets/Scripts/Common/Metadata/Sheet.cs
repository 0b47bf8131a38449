using System.Collections.Generic;
using UnityEngine;


public class Sheet 
{
	// Dictionary for all the rows ordered by ID
	Dictionary<string, Row> rows = new Dictionary<string, Row>();

	public Sheet()
	{  
	}

	/// <summary>
	/// Throws on a duplicate uid.
	/// </summary>
	public void AddRow(string uid, Row row)
	{
		rows.Add(uid, row);
	}

	public bool HasRow(string uid)
	{
		return rows.ContainsKey(uid);
	}


	/// <summary>
	/// Throws KeyNotFoundException for an unknown uid. Callers check HasRow when a miss is
	/// possible.
	/// </summary>
	public Row GetRow(string uid)
	{
		return rows[uid];
	}
		
}
